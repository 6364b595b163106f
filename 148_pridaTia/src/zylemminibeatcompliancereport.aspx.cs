/*
 * Serves a web page that builds a beat compliance report for a chosen month-year and set of users,
 * shows it as an HTML table, and offers spreadsheet, CSV and text downloads plus a
 * favourite-report popup. Page_Load first checks this page's URL against the control-access tables
 * and, when a registered page isn't granted, redirects to the menu and sets isAccessDenied; every
 * event handler returns early on that flag. On first load it fills the user list with the login
 * user's child users, and the include-all checkbox rebinds that list. btnGo_Click runs the stored
 * procedure and puts the result DataSet, the criteria HTML, a timestamp key and a selection string
 * in session. The export and favourite handlers read only those session entries, so they have data
 * only after a Go.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using System.Text;
using System.IO;

namespace pridaTia
{
    public partial class SelsalixMiniBeatComplianceReport : System.Web.UI.Page
    {
        /// <summary>
        /// Helper instances shared by the handlers: export writes log entries and builds the CSV
        /// and text attachments, and genClass runs queries, returns scalars and converts saved
        /// files.
        /// </summary>
        private Export export = new Export();
        private GenClass genClass = new GenClass();
        /// <summary>
        /// Read when the page is constructed and used by getUser; the other methods re-read the
        /// same ConnectionString setting themselves.
        /// </summary>
        string strConnetionString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
        /// <summary>
        /// Reused as scratch space by Page_Load and chkIncludeAll_CheckedChanged, and for the
        /// procedure call in btnGo_Click. A new page instance is built for each request, so nothing
        /// carries over between requests.
        /// </summary>
        string strQuery = string.Empty;
        /// <summary>
        /// Filled from Session["LoginId"] only in Page_Load. Postback handlers such as
        /// chkIncludeAll_CheckedChanged can rely on it because Load runs before postback events in
        /// the same request.
        /// </summary>
        string strLoginId = string.Empty;
        /// <summary>
        /// Holds the per-report session key: btnGo_Click builds it and lnkBtnFavoutrite_Click reads
        /// it back from Session["BeatDtTimeStamp"].
        /// </summary>
        string dtTimeStamp =string.Empty;

        /// <summary>
        /// Chooses the login page used when the access check fails. A missing setting converts to
        /// false, but text that isn't a boolean throws while the page is being constructed.
        /// </summary>
        private bool _IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

        /// <summary>
        /// The connection and two commands used only by the access check in Page_Load.
        /// </summary>
        private OdbcConnection conUrl;
        private OdbcCommand cmdUrl;
        private OdbcCommand cm;

        /// <summary>
        /// Runs at Init, so the user control's Redirect call happens before Page_Load's access
        /// check.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }
        /// <summary>
        /// Defaults to false and is set only by Page_Load within the same request. Every event
        /// handler checks it before doing any work.
        /// </summary>
        private bool isAccessDenied;
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // Opens a separate connection just for the access check and closes it on both the
                // denied and the allowed path.
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                string Url = System.Web.HttpContext.Current.Request.FilePath;

                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }

                //Checking for user menu access
                String sqlStr = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and " +
                "UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";

                // The first command returns a row only if the session user has a right to the
                // control whose Url matches this page. The second command only tests whether the
                // page is registered at all.
                cm = new OdbcCommand(sqlStr, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                // Every slash is removed from the request path, so "/Report.aspx" becomes
                // "Report.aspx" and "/a/Report.aspx" becomes "aReport.aspx". CONTROLMASTER.Url
                // must be stored in that form.
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = Url.Replace("/", "");

                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = Url.Replace("/", "");

                // ExecuteScalar returns null when there are no rows. Access is denied only when
                // the page is registered and the user has no matching right; pages missing from
                // CONTROLMASTER are let through.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    // Redirecting with false plus CompleteRequest does not stop the page
                    // lifecycle, and postback events still run in this request. Setting
                    // isAccessDenied is what makes those handlers skip their work.
                    Response.Redirect("Menu.aspx", false);
                    this.Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    // Returns before the user list is bound, so a denied request never queries
                    // users.
                    return;
                }

                conUrl.Close();
              
                export.WriteToLog("SelsalixMiniBeatComplianceReport.aspx.cs :Page Load ", "");

            }
            catch(Exception ex)
            {
                // Any failure in the access check, such as a failed open or a missing session
                // value, sends the user to one of two login pages chosen by IsOktaLogin.
                if (_IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                export.WriteToLog("SelsalixMiniBeatComplianceReport.aspx.cs :Page Load ", ex.ToString());
            }


            // Only logs today's date; the value is not used anywhere else.
            var tDate = DateTime.Today;
            export.WriteToLog("Page_Load() t:", tDate.ToString());

            try
            {
                strLoginId = (string)Session["LoginId"];
                // The favourite button is disabled on every request. Only btnGo_Click re-enables
                // it, and only when rows come back, because Go's click event runs after this.
                lnkBtnFavoutrite.Enabled = false;
                if (!Page.IsPostBack)
                {
                        // Creates, fills, queries and drops the temporary table in one batch so it
                        // stays within a single database session. The single quotes in the login
                        // id are doubled, so O'Neil is sent as 'O''Neil' and stays inside the
                        // literal.
                        strQuery =  "IF OBJECT_ID('tempdb..#UserIdOfBCR') IS NOT NULL \r\n                             Drop TABLE #UserIdOfBCR\r\n                          \r\n                            CREATE TABLE #UserIdOfBCR\r\n                            (\r\n                               Usercode varchar(15),\r\n                               UserName Nvarchar(500),\r\n                               ShortName Nvarchar(255),\r\n                               ParentCode Varchar(15),\r\n                               ParentName Nvarchar(500),\r\n                               ParentShortName Nvarchar(255),\r\n                               Branch Nvarchar(255),\r\n\t                           UserType Nvarchar(10)\r\n                            ) ";
                        strQuery = strQuery+" Insert into #UserIdOfBCR exec prGetUserChildren '" + (strLoginId ?? string.Empty).Replace("'", "''") + "' ";
                     
                        // The Id and Name aliases match the DataValueField and DataTextField that
                        // getUser binds. This query lists only active users whose PUser type is 2.
                        strQuery += "select USERCODE as Id ,USERNAME as Name from #UserIdOfBCR,PUser\r\n                              where #UserIdOfBCR.Usercode = PUser.UserId and PUser.type = 2 and IsActive = 1 order by #UserIdOfBCR.UserName ";
                        strQuery += "IF OBJECT_ID('tempdb..#UserIdOfBCR') IS NOT NULL \r\n                             Drop TABLE #UserIdOfBCR ";
                        // The list is bound only on the first load; on postbacks its items and
                        // selections come back through view state.
                        getUser(strQuery);
                }
            }
            catch (Exception ex)
            {
                export.WriteToLog("SelsalixMiniBeatComplianceReport.aspx.cs page, Page_Load() function", ex.Message);
            }
        }

        /// <summary>
        /// Opens the favourite-report page in a popup by writing a script straight into the
        /// response ahead of the page markup.
        /// </summary>
        protected void lnkBtnFavoutrite_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Reads the key btnGo_Click stored; before any Go it is empty, and the ID parameter
            // goes out empty.
            dtTimeStamp = Convert.ToString(Session["BeatDtTimeStamp"]);
            string strTitle = string.Empty;
            string strControlId = "594";

            // The title stamp is a four-digit year, an abbreviated month name, then day, 12-hour
            // hour, minutes and seconds. It has no AM/PM marker.
            strTitle = "Beat Compliance Report_" + Convert.ToString
                       (DateTime.Parse(
                       DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));

            // ID carries the same key that btnGo_Click used for Session["selection"+key] and
            // Session["fvrowGrp"+key], so the opened page can find those entries.
            string urlStr = "AddFavouriteReport.aspx?ControlId=" + strControlId + "&RptTitle=" + strTitle + "&selection=''&ReportHead=''&ID=" + dtTimeStamp;
            string strTemp;

            strTemp = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=200\");";
            strTemp += "mywin.location.href=\"" + urlStr + "\";mywin.focus();</script>";

            Response.Write(strTemp);
        }

        /// <summary>
        /// Makes the browser call the client function getAreaTree once the postback page loads.
        /// </summary>
        protected void MyLnkButton_Click(object sender, EventArgs e)
        {   
            if (isAccessDenied)
            {
                return;
            }
            try
            { 
                ClientScript.RegisterStartupScript(this.GetType(), "alert", "getAreaTree();", true);
            }
            catch (OdbcException ex)
            {
                export.WriteToLog("SelsalixMiniBeatComplianceReport.aspx.cs btnGetAreaTree_Click()", ex.ToString());
            }
        }

        /// <summary>
        /// Runs the query through genClass with the field connection string and binds the first
        /// table of the returned DataSet. Any error is logged and the list keeps the items it had.
        /// </summary>
        protected void getUser(string strQuery)
        {
            try
            {
                DataSet ds = new DataSet();
                ds = genClass.ExecuteSQL(strConnetionString, strQuery);
                lstUser.DataSource = ds;
                lstUser.DataValueField = "Id";
                lstUser.DataTextField = "Name";
                lstUser.DataBind();
            }
            catch (Exception ex)
            {
                export.WriteToLog("SelsalixMiniBeatComplianceReport.aspx.cs page, getUser() function", ex.Message);
            }
        }

        /// <summary>
        /// Validates the month-year, collects the users and area filter, runs the report procedure,
        /// and renders the first result table into lblReport. It then stores the data, criteria and
        /// selection in session for the export and favourite handlers.
        /// </summary>
        protected void btnGo_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string selecteditems = string.Empty;
            string fromDate = string.Empty;
            string toDate = string.Empty;
            string month = string.Empty;
            string year = string.Empty;
            DataSet resultDataSet = new DataSet();
            string Criteria = string.Empty;
            string strInnerCriteria = string.Empty;
            string selection = string.Empty;

            lblReport.Text = "";
            string strAreaCode = string.Empty;
            string strAreaCriteria = string.Empty;

            // Opened only after validation passes; when the date is empty the connection is never
            // opened.
            OdbcConnection con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
            try
            {
                fromDate = txtFromDate.Text;
                toDate = txtToDate.Text;

                bool flag = true;

                //FromDate select validation
                if (string.IsNullOrEmpty(fromDate))
                {
                    lblErrorMsg.Text = "Please select date";
                    lblErrorMsg.Visible = true;
                    flag = false;
                }

                if(flag)
                {
                    Criteria = Criteria + "<b>From Date:</b> " + fromDate;
                    string strStringBefore = Criteria;

                    // The from date is split on '-' into month and year, which are only logged and
                    // never sent to the procedure. Text without a hyphen throws at index [1], and
                    // the catch at the end logs it.
                    month = fromDate.Split('-')[0].ToString();
                    year = fromDate.Split('-')[1].ToString();

                    lblErrorMsg.Text = string.Empty;

                    strInnerCriteria = string.Empty;

                    export.WriteToLog("btnGo_Click() strYear:", year.ToString());
                    export.WriteToLog("btnGo_Click() strMonth:", month.ToString());
                    export.WriteToLog("btnGo_Click() strInnerCriteria:", strInnerCriteria.ToString());


                    // Holds the criteria before the user part and is used only for the log line
                    // further down.
                    string strCtBeforeUser = Criteria;

                    strInnerCriteria = string.Empty;
                    Criteria += " <b>User Name:</b>";

                    // Selected values U1 and U2 become "'U1','U2'," and their texts N1 and N2
                    // become "N1,N2,". The trailing commas are trimmed below, so the criteria
                    // reads "User Name:[N1,N2],".
                    foreach (ListItem item in lstUser.Items)
                    {
                        if (item.Selected)
                        {
                            selecteditems = selecteditems + "'" + item.Value + "'" + ",";
                            strInnerCriteria = strInnerCriteria + item.Text + ",";
                        }
                    }
                    // With nothing selected, the procedure receives an empty UserId string and the
                    // criteria shows "All".
                    if (selecteditems.Length > 0)
                    {
                        selecteditems = selecteditems.Substring(0, selecteditems.Length - 1);
                        strInnerCriteria = strInnerCriteria.Substring(0, strInnerCriteria.Length - 1);
                        Criteria = Criteria + "[" + strInnerCriteria + "],";
                    }
                    else
                    {
                        Criteria += "All,";
                    }

                    strInnerCriteria = string.Empty;
                    export.WriteToLog("btnExportCSV_Click() Function : ", strInnerCriteria);

                    // The area filter is built only when the area name box has text; txtAreaID
                    // alone is ignored. Its ids are comma-separated, and single quotes in them are
                    // quadrupled.
                    if (!string.IsNullOrEmpty(txtAreaName.Text))
                    {
                        string[] areaCode;
                        strAreaCode = txtAreaID.Text;
                        areaCode = strAreaCode.Split(',');
                        // Ids "7,9" give " AreaParentId like (''%7%'') or AreaParentId like
                        // (''%9%'') or". An empty txtAreaID still yields one fragment with the
                        // pattern "%%".
                        foreach (string itemcode in areaCode)
                        {
                            string areaValue = itemcode.Replace("'", "''''").Replace("\"", "\"\"");
                            strAreaCriteria = strAreaCriteria + " AreaParentId like (''%" + areaValue + "%'') or";
                        }
                        if (strAreaCriteria.Length > 0)
                        {

                            // Cuts the final "or", leaving a trailing space. From here strAreaCode
                            // holds the whole condition text, not the raw ids.
                            strAreaCode = strAreaCriteria.Substring(0, strAreaCriteria.Length - 2);
                        }
                    }

                                    
                    //To Get Selected Report Header 
                    Criteria = "<b>Beat Compliance Report</b><br>" + Criteria;
                    // Adds the report title to the copy used in the log, matching the criteria
                    // sent to session.
                    strCtBeforeUser = "<b>Beat Compliance Report</b><br>" + strCtBeforeUser;

                    export.WriteToLog("btnGo_Click() strBeforeUser:", strCtBeforeUser.ToString());
                    

                    // Gives a single-line summary, for example "LoginUserID:x UserId:'U1','U2'
                    // FromDate:a ToDate:b AreaCode:...", stored under the timestamp key below.
                    selection = "LoginUserID:" + strLoginId;
                    selection = selection + " UserId:" + selecteditems;
                    selection = selection + " FromDate:" + fromDate;
                        selection = selection + " ToDate:" + toDate;
                    
                    selection = selection + " AreaCode:" + strAreaCode;
                    

                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }                   
                    // ODBC binds ? markers by position, not by name, so the five Parameters.Add
                    // calls must stay in the same order as the markers. The batch also turns
                    // QUOTED_IDENTIFIER off for this session before the call.
                    strQuery = "set quoted_identifier off exec prSelsalixMiniBeatComplianceReport @LoginUserId = ?,@UserId = " +
                    "? ,@FromDate = ?,@ToDate = ?,@AreaCode = ? ";

                    OdbcCommand cmdSummary = new OdbcCommand(strQuery, con);

                    cmdSummary.Parameters.Add(new OdbcParameter("LoginUserId", OdbcType.VarChar)).Value = strLoginId;
                    cmdSummary.Parameters.Add(new OdbcParameter("UserId", OdbcType.NVarChar)).Value = selecteditems;
                    cmdSummary.Parameters.Add(new OdbcParameter("FromDate", OdbcType.VarChar)).Value = fromDate;
                        cmdSummary.Parameters.Add(new OdbcParameter("ToDate", OdbcType.VarChar)).Value = toDate;
                    
                    cmdSummary.Parameters.Add(new OdbcParameter("AreaCode", OdbcType.VarChar)).Value = strAreaCode;



                    export.WriteToLog("SelsalixMiniBeatComplianceReport.aspx.cs :btnGo_Click() Exicuting SP : ", strQuery);
                    

                    OdbcDataAdapter da = new OdbcDataAdapter(cmdSummary);
                    // Zero removes the timeout, so a long-running procedure keeps the request
                    // waiting until it finishes.
                    da.SelectCommand.CommandTimeout = 0;
                    // Results go into a table named "Data", which Tables[0] reads. If the
                    // procedure returns no result set, Tables[0] throws and the catch logs it.
                    da.Fill(resultDataSet, "Data");

                    // The DataSet is stored before the row check, so an empty result still
                    // replaces the previous one in session. btnExport_Click skips empty sets, but
                    // the CSV and text exports do not.
                    Session["dsBeatReport"] = resultDataSet;
                    if (resultDataSet.Tables[0].Rows.Count > 0)
                    {
                        // The on-screen table links each positive UNCOVERED value using the row's
                        // first column.
                        string html = ConvertDataTableToHTMLReport(resultDataSet.Tables[0]);
                        lblReport.Text = html;
                        lnkBtnFavoutrite.Enabled = true;
                    }
                    else
                    {
                        lblErrorMsg.Visible = true;
                        lblErrorMsg.Text = "Data not found";
                        lblErrorMsg.Font.Size = 10;
                    }

                    //Getting Searching Criteria
                    Session["BeatReportCriteria"] = Criteria;


                    // The key is Session["UserId"] followed by the same stamp format used
                    // elsewhere. It is shared through Session["BeatDtTimeStamp"] with
                    // lnkBtnFavoutrite_Click.
                    string dtTmStamp = Convert.ToString(DateTime.Parse(
                       DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));

                    dtTimeStamp = (string)Session["UserId"] + dtTmStamp;
                    Session["BeatDtTimeStamp"] = dtTimeStamp;

                    // Each Go writes fresh per-key entries; entries from earlier keys stay in
                    // session.
                    Session["fvrowGrp" + dtTimeStamp] = "";
                    Session["selection" + dtTimeStamp] = selection;
                }
            }
            catch (Exception ex)
            {
                export.WriteToLog("SelsalixMiniBeatComplianceReport.aspx.cs page, btnGo_Click() function", ex.Message);
            }
        }

        /// <summary>
        /// Resets the filters and drops the stored report and criteria. txtToDate and the
        /// timestamp-keyed entries are left as they were.
        /// </summary>
        protected void btnClear_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            lstUser.ClearSelection();
            // Setting Checked in code does not raise CheckedChanged, so the list keeps its current
            // items instead of being rebound.
            chkIncludeAll.Checked = false;
            txtAreaID.Text = string.Empty;
            txtAreaName.Text = string.Empty;
            txtFromDate.Text = string.Empty;
            Session["dsBeatReport"] = null;
            lblErrorMsg.Text = string.Empty; 
            lblReport.Text = string.Empty;
            Session["BeatReportCriteria"] = null;
        }

        /// <summary>
        /// Writes the stored report as an HTML table into a .xls file under the page's folder,
        /// optionally converts it, and opens it in a new browser window. It does nothing when there
        /// is no stored report or it has no rows.
        /// </summary>
        protected void btnExport_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            DataSet dataSet = (DataSet)Session["dsBeatReport"];
            string strFinalCriteria = string.Empty;
            try
            {
                if (dataSet != null && dataSet.Tables[0].Rows.Count>0)
                {
                    strFinalCriteria = "Beat Compliance Report";

                    string reportid = BeatReportId.Value.ToString();
                    string data = ConvertDataTableToHTML(dataSet.Tables[0], reportid);

                    string str;
                    string path;
                    string serverpath;
                    string finalpath;

                    // The file name is the user name, the report title and the 12-hour stamp, so
                    // exporting twice within one second reuses the same path.
                    str = (string)Session["UserName"] + "_" + strFinalCriteria + "_" + Convert.ToString
                    (DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"))
                    + ".xls";

                    path = Server.MapPath(str);

                    // Deleting first makes AppendText start an empty file instead of adding to an
                    // older export.
                    if (File.Exists(path))
                        File.Delete(path);

                    StreamWriter sw = File.AppendText(path);
                    sw.WriteLine(data);
                    sw.Close();


                    // A missing IsExcel session value throws here after the file is already
                    // written; the catch logs it and no window opens.
                    bool isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                    if (isExcel)
                    {
                        genClass.SaveAsExcel(path);
                    }

                    finalpath = str;

                    serverpath = "<script language=JavaScript>" +
                  "window.open(" + "'" + finalpath + "'" + "" +
                 "" + "," + "'SecondaryAdvanced'" + "," + "'width=1010,height=710,top=0" +
                ",left=0,toolbar=yes" +
                  ",scrollbars=yes,menubar=yes" +
                  ",location=center,resizable=yes,status=yes'" + ");</script>";

                    // The fixed key registers the popup script at most once per request.
                    if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                    {
                        ClientScript.RegisterStartupScript(this.GetType(), "clientScript",
                        serverpath);
                    }
                }
            }
            catch (Exception ex)
            {
                export.WriteToLog("SelsalixMiniBeatComplianceReport.aspx page, btnExport_Click function", ex.InnerException != null ? ex.InnerException.Message : ex.Message); 
            }
        
        }

        /// <summary>
        /// Builds the export table. The criteria HTML goes raw into the first row, column 0 is
        /// skipped, and values are written without HTML encoding.
        /// </summary>
        public string ConvertDataTableToHTML(DataTable dt, string reportId)
        {
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            string strValue = string.Empty;
            string strColumnName = string.Empty;
            string reportHead=string.Empty;
            int startColumn = 1;

            if (Session["BeatReportCriteria"] != null)
            {
                reportHead = (string)Session["BeatReportCriteria"];
            }

            html.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
            html.Append("<tr>" + reportHead + "</tr>");


            html.Append("<tr>");
            for (int j = startColumn; j < dt.Columns.Count; j++)
            {
                strColumnName = dt.Columns[j].ColumnName;

                // Removes the first {...} span from a column name, so "Visited{2}" becomes
                // "Visited". A name with '}' before '{' gives a negative length, and Remove
                // throws.
                if (strColumnName.Contains("{") && strColumnName.Contains("}"))
                {
                    int braceStart = strColumnName.IndexOf('{');
                    strColumnName = strColumnName.Remove(braceStart, strColumnName.IndexOf('}') - braceStart + 1);
                }
                html.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + strColumnName + "</td>");

            }
            html.Append("</tr>");

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                html.Append("<tr>");
                for (int j = startColumn; j < dt.Columns.Count; j++)
                {
                    strValue = dt.Rows[i][j].ToString();
                    DateTime startTime;
                    // Both branches write the same text; values that parse as dates only get an
                    // extra space before the closing tag.
                    if (DateTime.TryParse(strValue.Trim(), out startTime))
                    {
                        html.Append("<td>" + strValue + " </td>");
                    }
                    else
                    {
                        html.Append("<td>" + dt.Rows[i][j].ToString() + "</td>");
                    }
                }
                html.Append("</tr>");
            }
            html.Append("</table>");
            return html.ToString();
        }

        /// <summary>
        /// Builds the on-screen table. Column 0 is hidden but supplies the ID for the
        /// uncovered-route link, and cell values are HTML-encoded while header names are not.
        /// </summary>
        public string ConvertDataTableToHTMLReport(DataTable dt)
        {
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            string strValue = string.Empty;
            string strColumnName = string.Empty;

            html.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");

            html.Append("<tr class=\"TableHeader\">");

            for (int j = 1; j < dt.Columns.Count; j++)
            {
                strColumnName = dt.Columns[j].ColumnName;

                if (strColumnName.Contains("{") && strColumnName.Contains("}"))
                {
                    int braceStart = strColumnName.IndexOf('{');
                    strColumnName = strColumnName.Remove(braceStart, strColumnName.IndexOf('}') - braceStart + 1);
                }
                html.Append("<td>" + strColumnName + "</td>");
                
            }
            html.Append("</tr>");


            for (int i = 0; i < dt.Rows.Count; i++)
            {
                html.Append("<tr  class=\"TableCell\">");
                for (int j = 1; j < dt.Columns.Count; j++)
                {
                    strValue = dt.Rows[i][j].ToString();

                    // The column name is compared case-insensitively. Counts above zero become a
                    // link that calls myFunction with UncoveredRouteDetails.aspx and the
                    // URL-encoded first-column value.
                    if (dt.Columns[j].ColumnName.ToString().ToUpper() == "UNCOVERED") {
                        // A non-integer value such as "1.5" throws here, which stops the whole
                        // render; btnGo_Click logs it and shows no table.
                        if (!string.IsNullOrEmpty(strValue) && Convert.ToInt32(strValue) > 0)
                        {
                            html.Append("<td><b><a href= \"javascript: myFunction('UncoveredRouteDetails.aspx?ID=" + System.Web.HttpUtility.UrlEncode(dt.Rows[i][0].ToString()) + "')\" > " + System.Web.HttpUtility.HtmlEncode(strValue) + "</a></b></td>");
                        }
                        else
                        {
                            html.Append("<td>" + System.Web.HttpUtility.HtmlEncode(strValue) + "</td>");
                        }
                    }
                    else
                    {
                        html.Append("<td>" + System.Web.HttpUtility.HtmlEncode(strValue) + "</td>");
                    }
                }
                html.Append("</tr>");
            }
            html.Append("</table>");
            return html.ToString();
        }

        /// <summary>
        /// Rebinds the user list. When checked it lists every active user of type 2 or 6; otherwise
        /// it lists only the login user's children of those types. Rebinding drops any current
        /// selection.
        /// </summary>
        protected void chkIncludeAll_CheckedChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            strQuery = string.Empty;
            try
            {
                // Bind User dropdown to all users when Include All is selected
                // Bind User dropdown to only his childs users when include all is not selected
                if (chkIncludeAll.Checked)
                {
                    strQuery = "select UserId as Id,Name from PUSER where Puser.Type in (2,6) and IsActive = 1 order by Name";

                }
                else
                {
                    // The login id is embedded as a literal with its single quotes doubled, the
                    // same way as in Page_Load.
                    strQuery = "select UserId as Id,Name from PUSER inner join (select USERCODE from fnGetUserChildren('" + (strLoginId ?? string.Empty).Replace("'", "''") + "')) as au" +
                    " on PUSER.UserId = au.USERCODE where " +
                    "Puser.Type in (2,6) and IsActive = 1 order by Name";


                }

               
                getUser(strQuery);
            }
            catch (Exception ex)
            {
                export.WriteToLog("SelsalixMiniBeatComplianceReport.aspx.cs page, chkIncludeAll_CheckedChanged() function", ex.Message);
            }
        }

        /// <summary>
        /// Streams the stored report as a CSV download. It reads the company name from the settings
        /// table and passes the data with the hidden first column removed.
        /// </summary>
        protected void btnExportCSV_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            DataSet dataSet = (DataSet)Session["dsBeatReport"];
            string strValue = string.Empty;
            try
            {
                if (dataSet != null)
                {
                    string str = (string)Session["UserName"] + "_BeatComplianceReport_" +
                         Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
                    
                    if (Session["BeatReportCriteria"] != null)
                    {
                        strValue = (string)Session["BeatReportCriteria"];
                        // The criteria is read here only to be logged; it is not passed to the CSV
                        // builder.
                        export.WriteToLog("btnExportCSV_Click() Function : ", strValue);

                    }

                    string strCompanyName = genClass.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name from settings where " +
                                                "Id='COMPANYNAME'");

                    Response.Clear();
                    Response.AddHeader("content-disposition", "attachment;filename=" + str + ".csv");
                    Response.Charset = "";
                    Response.ContentType = "application/vnd.csv";

                    string attachment = "";
                    // Copying keeps the first column in the session DataSet, so the screen links
                    // and later exports still have it.
                    DataTable dtTemp = dataSet.Tables[0].Copy();
                    dtTemp.Columns.RemoveAt(0);
                    dtTemp.AcceptChanges();
                    attachment = export.Export_to_CSV(strCompanyName, "Beat Compliance Report", "", "", ""
                                    , dtTemp, true, true);

                    
                    Response.Write(attachment);
                    Response.End();
                }

            }
            catch (Exception ex)
            {
                export.WriteToLog("SelsalixMiniBeatComplianceReport.aspx.cs page, btnExportCSV_Click() function", ex.Message);
            }

        }

        /// <summary>
        /// Streams the stored report as a text download with the company name and the criteria. The
        /// hidden first column is removed from a copy of the whole DataSet, because Export_To_Text
        /// takes a DataSet.
        /// </summary>
        protected void btnExportTxt_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            DataSet dataSet = (DataSet)Session["dsBeatReport"];
            string strCriteria= string.Empty;

            try
            {
                if (dataSet != null)
                {
                    string str = (string)Session["UserName"] + "_BeatComplianceReport_" +
                         Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));

                    if (Session["BeatReportCriteria"] != null)
                    {
                        strCriteria = (string)Session["BeatReportCriteria"];
                    }

                    string strCompanyName = genClass.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name from settings where " +
                                                "Id='COMPANYNAME'");

                    Response.Clear();
                    Response.AddHeader("content-disposition", "attachment;filename=" + str + ".txt");
                    Response.Charset = "";
                    Response.ContentType = "application/vnd.text";

                    string attachment = "";
                    // Copying the DataSet leaves the session copy and its first column untouched
                    // when the column is removed below.
                    DataSet dsText = dataSet.Copy();
                    DataTable dtTemp = dsText.Tables[0];
                    dtTemp.Columns.RemoveAt(0);
                    dtTemp.AcceptChanges();
                    attachment = export.Export_To_Text(strCompanyName, "Beat Compliance Report", "", "", 
                        strCriteria, dsText, true, true);

                    Response.Write(attachment);
                    Response.End();
                }
            }
            catch (Exception ex)
            {
                export.WriteToLog("SelsalixMiniBeatComplianceReport.aspx page, btnExportTxt_Click() function", ex.Message);
            }

        }
    }
}
