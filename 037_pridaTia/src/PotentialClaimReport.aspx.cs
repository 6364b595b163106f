/*
 * Lets a signed-in user choose a state, month and year, list scheme names for that area and
 * period, tick schemes, and run the stored procedure prSelsalixPotentialClaim to write a report
 * file that opens in a new browser window. Page_Load first checks the control-access tables for
 * the user and this page's URL and sets isAccessDenied; every event handler checks that flag
 * before doing any work. On first load it fills the state, year and month lists, and when a
 * DisplayRecent query value is present it loads a saved parameter string and runs the report at
 * once. btnGetSPR_Click fills ddlSPR, ddlSPR_SelectedIndexChanged fills chkScheme, and
 * btnPotential_Click or btnCSV_Click run the procedure and keep the result in Session["dsReport"],
 * which the grid navigator handlers page through.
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
using System.IO;
using System.Data.Odbc;

namespace pridaTia
{
    public partial class PotentialClaimReport : System.Web.UI.Page
    {
        /// <summary>
        /// strLoginId is refilled from Session["LoginId"] on every load, and strConn from the
        /// ConnectionString app setting.
        /// </summary>
        string strLoginId = string.Empty, strConn = string.Empty;

        #region "Procedure"
        GenClass cmGen = new GenClass();
        /// <summary>
        /// A new page object is built for each request, so dsResult, oDS and the strings below
        /// start empty on every request.
        /// </summary>
        DataSet dsResult = new DataSet();
        Export exp = new Export();
        DataSet oDS = new DataSet();
        string execStmt = string.Empty;
        string execStmtCriteria = string.Empty;
        /// <summary>
        /// Set only in Page_Load's DisplayRecent branch on first load, so on a normal postback it
        /// is empty and the report handlers build their parameters from the page controls instead.
        /// </summary>
        string RecentReportParameter = string.Empty;
        string strQuery = string.Empty;
        /// <summary>
        /// Convert.ToBoolean on a missing (null) setting returns false, so without the setting a
        /// failed access check goes to DynamicLogin.html.
        /// </summary>
        private bool _IsOktaLogin = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["IsOktaLogin"]);
        #endregion

        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }

        OdbcConnection odbcConn, conUrl;
        OdbcCommand cmdUrl, cm;
        /// <summary>
        /// Stays false unless the access check below redirects; the event handlers return early
        /// when it is true because postback events still fire after the redirect.
        /// </summary>
        private bool isAccessDenied;
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                conUrl = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);
                // The file path with every slash removed is what gets matched against
                // CONTROLMASTER.Url, e.g. "/app/PotentialClaimReport.aspx" becomes
                // "appPotentialClaimReport.aspx".
                string strurl = System.Web.HttpContext.Current.Request.FilePath;

                if (conUrl.State == ConnectionState.Closed)
                    conUrl.Open();

                // Returns a row only when the logged-in user has an access-rights row for the
                // first control registered under this page's URL.
                string sqlUrl = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(sqlUrl, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strurl.Replace("/", "");

                // This second query only asks whether the page is registered in CONTROLMASTER at
                // all.
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strurl.Replace("/", "");

                // Access is refused only when the page is registered but the user has no rights to
                // it; a page with no CONTROLMASTER row is let through. ExecuteScalar returns null
                // when the query yields no row.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    // Redirect with false does not end the response, so CompleteRequest skips the
                    // rest of the pipeline and isAccessDenied makes the page's own event handlers
                    // do nothing.
                    Response.Redirect("Menu.aspx", false);
                    this.Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                conUrl.Close();
                exp.WriteToLog("PotentialClaimReport.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any failure during the check, such as a database error, sends the user to a
                // login page chosen by the IsOktaLogin setting.
                if (_IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("PotentialClaimReport.aspx.cs :Page Load ", ex.ToString());
            }

            strConn = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
            // The connection is only created here; each handler opens it itself and closes it in
            // its finally block or on success.
            odbcConn = new OdbcConnection(strConn);
            strLoginId = (string)Session["LoginId"];

            try
            {
                if (!Page.IsPostBack)
                {
                    // Finds which area level counts as the state level: the settings row
                    // 'pdistributorstate' gives a sequence number, and AreaLevelSequence maps it
                    // to a level name.
                    strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                    string stateName = cmGen.ReturnScaler(strConn, strQuery);
                    // With an empty level name the state list stays unbound, but the year and
                    // month lists are still filled below.
                    if (stateName == "")
                    {
                        lblErrorMsg.Text = "Required settings are blank.";
                    }
                    else
                    {
                        lblState.Text = stateName + " : ";
                        // The level name becomes part of the column names, e.g. a level named
                        // "Region" selects RegionID as ID and Region as NAME from AreaLevelMaster.
                        strQuery = "select distinct " + stateName + "ID as ID," + stateName + " as NAME from AreaLevelMaster where " + stateName + "ID is not null order by " + stateName;
                        DataSet dsst = new DataSet();
                        dsst = cmGen.FillCombo(strConn, "Satte", strQuery);
                        ddlState.DataSource = dsst;
                        ddlState.DataTextField = "NAME";
                        ddlState.DataValueField = "ID";
                        ddlState.DataBind();
                    }

                    navigatorSetting(false);

                    // To load current & last year
                    strQuery = "select distinct Year from pdate order by Year";
                    ddlYear.DataSource = cmGen.FillCombo(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "", strQuery);
                    ddlYear.DataTextField = "Year";
                    ddlYear.DataValueField = "Year";
                    ddlYear.DataBind();
                    // Selects the current year; if the pdate table lacks that year, the assignment
                    // throws, the catch below logs it, and the month list is left unfilled.
                    ddlYear.SelectedValue = System.DateTime.Now.Year.ToString();

                    // To load All Month
                    strQuery = "select distinct month,monthname,monthnameorder from pdate order by monthnameorder";
                    ddlMonth.DataSource = cmGen.FillCombo(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "", strQuery);
                    ddlMonth.DataTextField = "monthname";
                    ddlMonth.DataValueField = "month";
                    ddlMonth.DataBind();
                    // Month values must be unpadded numbers such as "3" to match
                    // DateTime.Now.Month.ToString().
                    ddlMonth.SelectedValue = System.DateTime.Now.Month.ToString();

                    #region "Display Recent"
                    // The key passed to SearchRecentRecord is the text after the last underscore,
                    // e.g. "prSelsalixPotentialClaim_17" gives "17", matching the ProcedureName +
                    // "_" + SubMenu key written by InsertRecentReport; with no underscore the
                    // whole value is used.
                    if (Request.QueryString["DisplayRecent"] != null && (Request.QueryString["DisplayRecent"].ToString()!=""))
                    {
                        OdbcDataReader odbcDrReport = cmGen.SearchRecentRecord(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"],
                            Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));

                        // When several rows come back, the last one's criteria and parameter win.
                        while (odbcDrReport.Read())
                        {
                            lblRecentCriteria.Text = odbcDrReport["criteria"].ToString();
                            RecentReportParameter = odbcDrReport["parameter"].ToString();
                        }
                        odbcDrReport.Close();
                        // Runs the report straight away; the non-empty RecentReportParameter lets
                        // it pass the scheme check even though no scheme is ticked.
                        btnPotential_Click(sender, e);
                    }
                    #endregion
                }
            }
            catch (Exception objerr)
            {
                exp.WriteToLog("PotentialClaimReport.aspx.cs :Page_Load()", objerr.ToString());
            }
        }
        /// <summary>
        /// Date Function
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public DateTime LastDayOfMonthFromDateTime(DateTime dateTime)
        {
            // Goes to the first of the month, adds a month and steps back a day, so any day in
            // February of a leap year gives the 29th.
            DateTime firstDayOfTheMonth = new DateTime(dateTime.Year, dateTime.Month, 1);
            return firstDayOfTheMonth.AddMonths(1).AddDays(-1);
        }

        protected void btnPotential_Click(object sender, EventArgs e)
        {
            // When access was refused in Page_Load, no query runs and no file is written.
            if (isAccessDenied)
            {
                return;
            }
            string cSummary = "";
            string Scheme = "";
            lblErrorMsg.Text = string.Empty;
            try
            {
                // The summary flag is sent to the procedure as "1" or "0", and the session name
                // chosen here becomes the middle part of the export file name.
                if (chkSummary.Checked == true)
                {
                    cSummary = "1";
                    Session["strCSVName"] = "SelsalixPotentialClaimSummary";
                }
                else
                {
                    cSummary = "0";
                    Session["strCSVName"] = "SelsalixPotentialClaim";
                }

                foreach (ListItem li in chkScheme.Items)
                {
                    if (li.Selected == true)
                    {
                        // Each ticked scheme value is wrapped in single quotes with a trailing
                        // comma, e.g. values 5 and 9 give "'5','9',", and the trailing comma is
                        // trimmed below to leave "'5','9'".
                        Scheme += "'" + li.Value + "',";

                    }
                }

                if (Scheme.Length > 0)
                {
                    Scheme = Scheme.Substring(0, Scheme.Length - 1);
                }

                {
                    // The report needs either at least one ticked scheme or a replayed saved
                    // parameter string; otherwise only the error message is shown.
                    if (Scheme.Length > 0 || RecentReportParameter != "")
                    {
                        // The start date is built from the displayed month name and year text,
                        // e.g. "01-March-" followed by the year, so DateTime.Parse must accept
                        // that month name under the server culture; the procedure receives this
                        // text as FromDate while ToDate uses yyyy-MM-dd.
                        string dtFrom = "01-" + ddlMonth.SelectedItem.ToString() + "-" + ddlYear.SelectedItem.ToString();
                        DateTime dt = LastDayOfMonthFromDateTime(DateTime.Parse(dtFrom.ToString()));
                        string dtTo = dt.ToString("yyyy-MM-dd");
                        odbcConn.Open();

                        OdbcCommand cmd;
                        string strStoredProc; 
                        if (RecentReportParameter != "")
                        {
                            // A replay sends the saved argument text as written. QUOTED_IDENTIFIER
                            // OFF makes SQL Server read double-quoted text as a string literal,
                            // which the saved text needs because the scheme list is wrapped in
                            // double quotes.
                            strStoredProc = "SET QUOTED_IDENTIFIER OFF EXEC [prSelsalixPotentialClaim] " + RecentReportParameter;
                            cmd = new OdbcCommand(strStoredProc, odbcConn);
                        }
                        else
                        {
                            lblRecentCriteria.Text = "";
                            // Argument text kept for the recent-report list. The scheme list
                            // already holds single quotes, so it is wrapped in double quotes,
                            // which the QUOTED_IDENTIFIER OFF replay above reads as one string.
                            execStmt = "'" + strLoginId + "', '" + ddlState.SelectedValue + "','" + cSummary + "','" + dtFrom + "','" + dtTo + "','0',\"" + Scheme + "\"";
                            execStmtCriteria = "STATE:" + ddlState.SelectedItem.Text;
                            Session["ProcedureName"] = "prSelsalixPotentialClaim";
                            // Session["SubMenu"] must be set; if it is null this line throws, the
                            // catch logs the error, and no report is produced.
                            String RandomNo = Session["SubMenu"].ToString();
                            cmGen.InsertRecentReport(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString(),
                                        cmGen.getPageHeading(Path.GetFileName(Request.Path), 0), "0", Session["ProcedureName"] + "_" + RandomNo, execStmt, execStmtCriteria, "");

                            // The live run binds its values as ODBC positional parameters, so the
                            // Add calls below must stay in the same order as the question marks.
                            // The sixth argument is fixed at '0' here, while the CSV handler
                            // passes '1'.
                            strStoredProc = "SET QUOTED_IDENTIFIER OFF EXEC prSelsalixPotentialClaim ?, ?, ?, ?, ?, '0', ?";
                            cmd = new OdbcCommand(strStoredProc, odbcConn);
                            cmd.Parameters.Add(new OdbcParameter("LoginId", OdbcType.VarChar)).Value = strLoginId ?? string.Empty;
                            cmd.Parameters.Add(new OdbcParameter("State", OdbcType.VarChar)).Value = ddlState.SelectedValue;
                            cmd.Parameters.Add(new OdbcParameter("Summary", OdbcType.VarChar)).Value = cSummary;
                            cmd.Parameters.Add(new OdbcParameter("FromDate", OdbcType.VarChar)).Value = dtFrom;
                            cmd.Parameters.Add(new OdbcParameter("ToDate", OdbcType.VarChar)).Value = dtTo;
                            cmd.Parameters.Add(new OdbcParameter("Scheme", OdbcType.VarChar)).Value = Scheme;
                        }

                        // To fill records into a dataset
                        OdbcDataAdapter da = new OdbcDataAdapter(cmd);
                        // Returns the grid to the first page because a new result set replaces the
                        // old one.
                        dgReportGrid.CurrentPageIndex = 0;
                        // A CommandTimeout of 0 lets the procedure run without a time limit.
                        da.SelectCommand.CommandTimeout = 0;

                        da.Fill(dsResult);
                        // The same data set is kept in session so the navigator handlers can page
                        // through it on later requests.
                        Session["dsReport"] = dsResult;

                        #region "Excel Export"
                        String strHeader = "";
                        String strFilename = string.Empty;
                        String strFilepath = string.Empty;
                        string strScript = string.Empty;
                        // Builds "<user name>_<session CSV name>_<timestamp>.xls" and places the
                        // file in the page's folder through MapPath, so the relative name opened
                        // in the browser script below points to it.
                        strFilename = (string)Session["UserName"] + "_" + Session["strCSVName"] + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                        strFilepath = Server.MapPath(strFilename);
                        // File.AppendText further down would otherwise add to an existing file
                        // with the same name.
                        if (File.Exists(strFilepath))
                        {
                            //If File already exists, delete it
                            File.Delete(strFilepath);
                        }

                        // The two calls differ only in the "Summary" argument; the string returned
                        // is written as the whole file content.
                        if (cSummary == "1")
                        {
                            strHeader = exp.Export_Master_Excel(System.Configuration.ConfigurationManager.AppSettings["CompName"], cmGen.getPageHeading(Path.GetFileName(Request.Path), 0), (string)Session["DistMasterCriteria"], "Summary", "", dsResult, true, true);
                        }
                        else
                        {
                            strHeader = exp.Export_Master_Excel(System.Configuration.ConfigurationManager.AppSettings["CompName"], cmGen.getPageHeading(Path.GetFileName(Request.Path), 0), (string)Session["DistMasterCriteria"], "", "", dsResult, true, true);
                        }
                        StreamWriter sw = File.AppendText(strFilepath);
                        sw.WriteLine(strHeader);
                        sw.Close();
                        // Session["IsExcel"] must hold "True" or "False"; when it is true, the
                        // written file is also converted with SaveAsExcel.
                        bool bResult = Convert.ToBoolean(Session["IsExcel"].ToString());
                        // To Convert CSV to Excel
                        if (bResult) cmGen.SaveAsExcel(strFilepath);

                        strScript = "<script language=JavaScript>window.open('" + strFilename + "','PotentialClaim','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                        // The key "clientScript" is registered at most once per response, so only
                        // the first popup script on a request is sent.
                        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                        {
                            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
                        }

                        #endregion
                    }
                    else
                    {
                        lblErrorMsg.Text = "Please select scheme.";
                    }
                }
            }
            catch (Exception objerr)
            {
                exp.WriteToLog("PotentialClaimReport.aspx.cs :btnPotential_Click()", objerr.ToString());
            }
            finally
            {
                // Closes the shared connection even when the query or the file writing threw.
                if (odbcConn.State == ConnectionState.Open)
                {
                    odbcConn.Close();
                }
            }
        }
        /// <summary>
        /// Btn CSV Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnCSV_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Runs the same procedure as btnPotential_Click but with '1' as the sixth argument and
            // an empty scheme list, needs no ticked scheme, and writes the rows itself as a CSV
            // file.
            string strRecords = "";
            string strFilename = string.Empty;
            string strFilepath = string.Empty;
            string strScript = string.Empty;
            OdbcCommand cmd;
            OdbcDataAdapter da;
            string cSummary = "";

            try
            {
                if (chkSummary.Checked == true)
                {
                    cSummary = "1";
                    Session["strCSVName"] = "SelsalixPotentialClaimSummary";
                }
                else
                {
                    cSummary = "0";
                    Session["strCSVName"] = "SelsalixPotentialClaim";
                }
                string dtFrom = "01-" + ddlMonth.SelectedItem.ToString() + "-" + ddlYear.SelectedItem.ToString();
                DateTime dt = LastDayOfMonthFromDateTime(DateTime.Parse(dtFrom.ToString()));
                string dtTo = dt.ToString("yyyy-MM-dd");

                odbcConn.Open();
                string strStoredProc;

                if (RecentReportParameter != "")
                {
                    strStoredProc = "SET QUOTED_IDENTIFIER OFF EXEC [prSelsalixPotentialClaim] " + RecentReportParameter;
                    cmd = new OdbcCommand(strStoredProc, odbcConn);
                }
                else
                {
                    lblRecentCriteria.Text = "";
                    // The saved replay text ends with '1','' to match the live call below.
                    execStmt = "'" + strLoginId + "', '" + ddlState.SelectedValue + "','" + cSummary + "','" + dtFrom + "','" + dtTo + "','1',''";
                    execStmtCriteria = "STATE:" + ddlState.SelectedItem.Text;
                    Session["ProcedureName"] = "prSelsalixPotentialClaim";
                    String RandomNo = Session["SubMenu"].ToString();
                    cmGen.InsertRecentReport(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], (string)Session["UserId"], DateTime.Now.ToString(),
                                cmGen.getPageHeading(Path.GetFileName(Request.Path), 0), "0", Session["ProcedureName"] + "_" + RandomNo, execStmt, execStmtCriteria, "");

                    // No QUOTED_IDENTIFIER OFF is needed here because this batch contains no
                    // double-quoted literal.
                    strStoredProc = "EXEC prSelsalixPotentialClaim ?, ?, ?, ?, ?, '1', ''";
                    cmd = new OdbcCommand(strStoredProc, odbcConn);
                    cmd.Parameters.Add(new OdbcParameter("LoginId", OdbcType.VarChar)).Value = strLoginId ?? string.Empty;
                    cmd.Parameters.Add(new OdbcParameter("State", OdbcType.VarChar)).Value = ddlState.SelectedValue;
                    cmd.Parameters.Add(new OdbcParameter("Summary", OdbcType.VarChar)).Value = cSummary;
                    cmd.Parameters.Add(new OdbcParameter("FromDate", OdbcType.VarChar)).Value = dtFrom;
                    cmd.Parameters.Add(new OdbcParameter("ToDate", OdbcType.VarChar)).Value = dtTo;
                }
                // To fill records into a dataset
                da = new OdbcDataAdapter(cmd);
                dgReportGrid.CurrentPageIndex = 0;
                da.SelectCommand.CommandTimeout = 0;

                da.Fill(dsResult);
                Session["dsReport"] = dsResult;

                strFilename = (string)Session["UserName"] + "_" + Session["strCSVName"] + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
                strFilepath = Server.MapPath(strFilename);
                // Passing false replaces any existing file with the same name.
                StreamWriter sw = new StreamWriter(strFilepath, false);
                // Reads back the data set just stored, so the columns and rows are those of this
                // run's first result table.
                DataSet dataSetCSV = (DataSet)Session["dsReport"];
                strRecords = "";
                int iColCount;
                // The header row lists the column names unquoted and comma-separated; with no
                // columns, no header line is written.
                for (iColCount = 0; iColCount < dataSetCSV.Tables[0].Columns.Count; iColCount++)
                {
                    strRecords = strRecords + dataSetCSV.Tables[0].Columns[iColCount].ColumnName + ",";
                }
                if (strRecords.Length > 0)
                {
                    strRecords = strRecords.Substring(0, strRecords.Length - 1);
                    sw.Write(strRecords);
                    sw.Write(sw.NewLine);
                }
                foreach (DataRow dataRow in dataSetCSV.Tables[0].Rows)
                {
                    strRecords = "";
                    for (iColCount = 0; iColCount < dataSetCSV.Tables[0].Columns.Count; iColCount++)
                    {
                        // Every value is wrapped in double quotes, e.g. a row holding 12 and ABC
                        // becomes "12","ABC".
                        strRecords = strRecords + "\"" + dataRow[iColCount].ToString() + "\",";
                    }
                    if (strRecords.Length > 0)
                    {
                        strRecords = strRecords.Substring(0, strRecords.Length - 1);
                        sw.Write(strRecords);
                        sw.Write(sw.NewLine);
                    }
                }
                sw.Close();

                strScript = "<script language=JavaScript>window.open('" + strFilename + "','PotentialClaimReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
                }
            }
            catch (Exception objerr)
            {
                exp.WriteToLog("PotentialClaimReport.aspx.cs :btnCSV_Click()", objerr.ToString());
            }
        }

        /// <summary>
        /// Shows or hides the three grid navigator controls together.
        /// </summary>
        private void navigatorSetting(bool bVal)
        {
            dgCenterNav.Visible = bVal;
            dgLeftNav.Visible = bVal;
            dgRightNav.Visible = bVal;
        }

        protected void dgLeftNav_Command(object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // The page index is read directly from CommandArgument, which must hold a boxed int.
            dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
            // Binds the result of the last report run in this session; Session["dsReport"] is set
            // only by the two report handlers.
            oDS = (DataSet)Session["dsReport"];
            dgReportGrid.DataSource = oDS;
            dgReportGrid.DataBind();
        }

        protected void dgCenterNav_Command(object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
            oDS = (DataSet)Session["dsReport"];
            dgReportGrid.DataSource = oDS;
            dgReportGrid.DataBind();
            exp.WriteToLog("PotentialClaimReport.aspx.cs :", "dgCenterNav_Command");
        }

        protected void dgRightNav_Command(object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
            oDS = (DataSet)Session["dsReport"];
            dgReportGrid.DataSource = oDS;
            dgReportGrid.DataBind();
            exp.WriteToLog("PotentialClaimReport.aspx.cs :", "dgRightNav_Command");
        }
        /// <summary>
        /// To Load All Spr
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void ddlSPR_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            String strQry = String.Empty;
            try
            {
                lblErrorMsg.Text = "";
                // Empties the shared data set before the scheme query fills its SCHEMEMASTER
                // table.
                oDS.Clear();
                odbcConn.Open();
                OdbcDataAdapter da;
                string dtFrom = "01-" + ddlMonth.SelectedItem.ToString() + "-" + ddlYear.SelectedItem.ToString();
                DateTime dt = LastDayOfMonthFromDateTime(DateTime.Parse(dtFrom.ToString()));
                string dtTo = dt.ToString("yyyy-MM-dd");

                // The temp table lasts as long as the connection session, so it is dropped first
                // so that running the batch again on the same connection does not fail on CREATE
                // TABLE.
                strQry = @"IF OBJECT_ID('tempdb..#AreaWiseScheme') IS NOT NULL 
                             Drop TABLE #AreaWiseScheme
                          
                            CREATE TABLE #AreaWiseScheme
                            (
                               Areaid varchar(15)
                            ) ";

                // Collects every area whose AreaParentId contains the selected state value
                // anywhere in its text, because of the % on both sides.
                strQry = strQry + " Insert into #AreaWiseScheme select Areaid from dbo.AreaParentList where AreaParentId like ('%' + ? + '%') ";
                // Keeps schemes whose ToDate falls in the selected month and whose name up to the
                // first ';' equals the chosen ddlSPR name, e.g. "Alpha;North" matches "Alpha";
                // validated schemes and group schemes are left out.
                strQry = strQry + " Select SCHEMEMASTER.ID,SCHEMEMASTER.Name from SCHEMEMASTER,#AreaWiseScheme where \r\n" +
                                "              SchemeArea = #AreaWiseScheme.AreaId and ToDate >= ?" +
                                " and ToDate <= ?" +
                                " and case when charindex(';',Schememaster.Name) > 0 then SUBSTRING(Schememaster.Name,0,charindex(';',Schememaster.Name)) else Schememaster.Name end = ?" +
                                " and ValidatedOn is null and isnull(groupscheme,0) <> 1";

                da = new OdbcDataAdapter(strQry, odbcConn);
                // The parameters are positional and must stay in this order: state, start date,
                // end date, chosen name.
                da.SelectCommand.Parameters.Add(new OdbcParameter("State", OdbcType.VarChar)).Value = ddlState.SelectedValue;
                da.SelectCommand.Parameters.Add(new OdbcParameter("FromDate", OdbcType.VarChar)).Value = dtFrom;
                da.SelectCommand.Parameters.Add(new OdbcParameter("ToDate", OdbcType.VarChar)).Value = dtTo;
                da.SelectCommand.Parameters.Add(new OdbcParameter("Spr", OdbcType.VarChar)).Value = ddlSPR.SelectedValue;
                da.SelectCommand.CommandTimeout = 0;
                // The table name given here is the one the scheme list binds to below.
                da.Fill(oDS, "SCHEMEMASTER");
                da.Dispose();
                oDS.AcceptChanges();
                odbcConn.Close();
                Session["ErrorPosition"] = "After Checking CheckBox In SchemeRevert Page";
                chkScheme.DataSource = oDS.Tables["SCHEMEMASTER"];
                chkScheme.DataTextField = "Name";
                chkScheme.DataValueField = "Id";
                chkScheme.DataBind();
                // Shows the select-all box unticked so it matches the freshly loaded list.
                chkAllScheme.Visible = true;
                chkAllScheme.Checked = false;
            }
            catch (OdbcException SqlEx)
            {
                exp.WriteToLog("PotentialClaimReport ASPX.CS, ddlSPR_SelectedIndexChanged Function", SqlEx.ToString());
            }
            finally
            {
                if (odbcConn.State == ConnectionState.Open)
                {
                    odbcConn.Close();
                }
            }
        }
        /// <summary>
        /// To load spr
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnGetSPR_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Reveals the name list, scheme list and report button before the query runs, so they
            // stay visible even if the query fails.
            ddlSPR.Visible = true;
            chkScheme.Visible = true;
            btnPotential.Visible = true;
            lblErrorMsg.Text = "";
            string dtFrom = "01-" + ddlMonth.SelectedItem.ToString() + "-" + ddlYear.SelectedItem.ToString();
            DateTime dt = LastDayOfMonthFromDateTime(DateTime.Parse(dtFrom.ToString()));
            string dtTo = dt.ToString("yyyy-MM-dd");

            lblErrorMsg.Text = "";
            // Clears the old scheme list so ticks from an earlier state or period do not carry
            // over to the next report.
            chkScheme.Items.Clear();
            chkAllScheme.Checked = false;

            try
            {
                odbcConn.Open();

                strQuery = @"IF OBJECT_ID('tempdb..#AreaWiseScheme') IS NOT NULL 
                             Drop TABLE #AreaWiseScheme
                          
                            CREATE TABLE #AreaWiseScheme
                            (
                               Areaid varchar(15)
                            ) ";

                strQuery = strQuery + " Insert into #AreaWiseScheme select Areaid from dbo.AreaParentList where AreaParentId like ('%' + ? + '%') ";
                // Lists each distinct scheme name up to its first ';', using the same area, date
                // and validation rules as ddlSPR_SelectedIndexChanged, so each name shown here can
                // map back to schemes there.
                strQuery = strQuery + " SELECT distinct case when charindex(';',Schememaster.Name) > 0 then SUBSTRING(Schememaster.Name,0,charindex(';',Schememaster.Name)) else Schememaster.Name end as Name from SCHEMEMASTER,#AreaWiseScheme where SchemeArea = #AreaWiseScheme.AreaId " +
                                 " and ToDate >= ? and ToDate <= ? " +
                                 " and ValidatedOn is null and isnull(groupscheme,0) <> 1 order by name";

                DataSet dsItem = new DataSet();
                OdbcDataAdapter da = new OdbcDataAdapter(strQuery, odbcConn);
                da.SelectCommand.Parameters.Add(new OdbcParameter("State", OdbcType.VarChar)).Value = ddlState.SelectedValue;
                da.SelectCommand.Parameters.Add(new OdbcParameter("FromDate", OdbcType.VarChar)).Value = dtFrom;
                da.SelectCommand.Parameters.Add(new OdbcParameter("ToDate", OdbcType.VarChar)).Value = dtTo;
                da.SelectCommand.CommandTimeout = 0;
                da.Fill(dsItem);
                ddlSPR.DataSource = dsItem;
                ddlSPR.DataTextField = "Name";
                // Text and value are both the shortened name, which ddlSPR_SelectedIndexChanged
                // sends as its last parameter.
                ddlSPR.DataValueField = "Name";
                ddlSPR.DataBind();
                // The inserted first item is a prompt whose value equals its text.
                ddlSPR.Items.Insert(0, "Select SPR");
                odbcConn.Close();
            }
            catch (OdbcException SqlEx)
            {
                exp.WriteToLog("PotentialClaimReport ASPX.CS, btnGetSPR_Click Function", SqlEx.ToString());
            }
            finally
            {
                if (odbcConn.State == ConnectionState.Open)
                {
                    odbcConn.Close();
                }
            }
        }
        /// <summary>
        /// To Get Checked box to be true
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void chkAllScheme_CheckedChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Copies the select-all state to every scheme item, ticking or unticking them all.
            bool blCheckVal = chkAllScheme.Checked;
            foreach (ListItem item in chkScheme.Items)
            {
                item.Selected = blCheckVal;
            }
        }
    }
}
