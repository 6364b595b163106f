using System;
using System.Data;
using System.Collections;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Runtime.InteropServices;
using System.IO;
using Excel = Microsoft.Office.Interop.Excel;
using System.Data.Odbc;
using System.Collections.Generic;
using System.Configuration;
using System.Text.RegularExpressions;

namespace pridaTia
{
    public partial class MarketPerformanceReports : System.Web.UI.Page
    {
        /// <summary>
        /// Helper used here through ReturnScaler, whose string result drives the settings lookups,
        /// through FillCombo and ExecuteSQL for list data, and through SaveAsExcel in the export; a
        /// new instance is made for each page request.
        /// </summary>
        private GenClass genClass = new GenClass();
        /// <summary>
        /// Used only for WriteToLog; most catch blocks log the inner exception's message when one
        /// exists, while Page_Load and ExportToExcel log the full exception text.
        /// </summary>
        private Export export = new Export();

        /// <summary>
        /// Scratch SQL text reused by Page_Load, ddlState_SelectedIndexChanged and fillCombo; each
        /// use overwrites it before running, so no value carries from one query to the next.
        /// </summary>
        private string strQuery = string.Empty;
        /// <summary>
        /// Copied from Session["LoginId"] on every request in Page_Load, because page fields are
        /// rebuilt per request; it feeds the user-area filter of the distributor list and the first
        /// stored procedure parameter.
        /// </summary>
        private string strLoginId = string.Empty;
        /// <summary>
        /// Human-readable filter summary built in btnGo_Click, for example "Distributor :
        /// North,South,StateId : East"; it is saved in ViewState so the export postback can read it
        /// back.
        /// </summary>
        private string strCriteria = string.Empty;
        /// <summary>
        /// Suffix for per-run Session keys: the Session "UserId" value followed by the current
        /// time, saved under Session["dtTimeStamp"] so lnkBtnFavoutrite_Click can rebuild the same
        /// keys on a later postback.
        /// </summary>
        private string dtTimeStamp = string.Empty;
        /// <summary>
        /// Filled in ExportToExcel from the first cell of a table that is not written as a grid,
        /// then printed as "Data updated till ..." above later grids; it keeps its value from table
        /// to table within one call.
        /// </summary>
        private string strMaxVoucherDate = string.Empty;
        /// <summary>
        /// Copy of hdnMarketShareReportId taken at the start of each handler that needs it; values
        /// "1" to "7" come from the report buttons, and the handlers compare the string without
        /// parsing it.
        /// </summary>
        private string strHdnMarketShareReportId = string.Empty;
        /// <summary>
        /// SQL fragment such as " and PDistributor.StateId in('5')", built only when a state or
        /// branch is chosen and passed to the stored procedure as a parameter value; it stays empty
        /// otherwise.
        /// </summary>
        private string strWhereClause = string.Empty;
        /// <summary>
        /// Section title taken from the first result table for the table being rendered; empty when
        /// that title row mentions "max invoice date".
        /// </summary>
        protected string strTableName = string.Empty;

        /// <summary>
        /// IsHeader is set to true only inside btnExportToExcel_Click, so the exported HTML gets
        /// the "Generated on" line and criteria row while the on-screen grid from btnGo_Click does
        /// not, since each new page instance starts it at false. isMergingIncomplete is true while
        /// a group of "_" columns is open during header building.
        /// </summary>
        protected bool IsHeader, isMergingIncomplete;
        protected string strControlName, ReportTitle, contentType;
        /// <summary>
        /// Colno holds the column count of the last table rendered; the merge indexes record where
        /// the last header group began and ended; intRowSpanCount is the running vertical span of
        /// the body cell being examined.
        /// </summary>
        protected int Colno, mergeColumnEndIndex, intRowSpanCount, mergeColumnStartIndex;
        /// <summary>
        /// First column of the header range being merged in ExportToExcel; reset before each header
        /// pass.
        /// </summary>
        protected int start;
        /// <summary>
        /// Read once per page instance; other statements read the same AppSettings key directly, so
        /// both paths reach the same database.
        /// </summary>
        private string connectionString = ConfigurationManager.AppSettings["ConnectionString"];
        /// <summary>
        /// Evaluated when the page object is built: a missing setting gives false, while text other
        /// than "true" or "false" throws FormatException before any handler runs. It only chooses
        /// which login page a failed Page_Load redirects to.
        /// </summary>
        protected bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

        /// <summary>
        /// Opened and closed by Page_Load for the access check, then left closed for
        /// ddlState_SelectedIndexChanged and fillCombo; OdbcDataAdapter.Fill opens a closed
        /// connection itself and closes it again after filling, so those calls need no Open.
        /// </summary>
        protected OdbcConnection conUrl = null;
        /// <summary>
        /// cm and cmdUrl hold the two access-check queries built in Page_Load.
        /// </summary>
        protected OdbcCommand cmdUrl = null, cm = null, cmd = null, insertCommand = null;
        /// <summary>
        /// Holds the state or branch list bound to ddlState on the first request.
        /// </summary>
        private DataSet dsState;
        /// <summary>
        /// Result of the last btnGo_Click procedure call: table 0 lists section titles and each
        /// later table is one section. A copy goes into ViewState so the export can rebuild the
        /// same HTML without running the procedure again.
        /// </summary>
        protected DataSet dsMarketShare = new DataSet();
        /// <summary>
        /// Holds the EXEC text built in btnGo_Click; fillCombo uses its own local of the same name.
        /// </summary>
        protected StringBuilder strQuery1 = new StringBuilder();
        protected string strFileName, strCellValue, strMaxInvoiceDate;
        /// <summary>
        /// Current section table inside CreateExportString; reassigned per section, so after the
        /// call it refers to the last table seen.
        /// </summary>
        protected DataTable dt = new DataTable();
        /// <summary>
        /// These five tables are replaced with empty ones at the start of ExportToExcel.
        /// </summary>
        protected DataTable dtMarketSharePerformance = new DataTable();
        protected DataTable dtMarketVolumePerformance = new DataTable();
        protected DataTable dtMarketCoveragePerformance = new DataTable();
        protected DataTable dtWallbayInitiative = new DataTable();
        protected DataTable dtMarketLargeGroupInitiative = new DataTable();
        /// <summary>
        /// Group prefix of the previous column while ExportToExcel scans column names; equal
        /// prefixes on neighbouring columns switch on merged headers.
        /// </summary>
        protected string preValue = string.Empty;

        /// <summary>
        /// Runs at the user control's Init, which ASP.NET raises before the page's Load, so
        /// ucId.Redirect acts before Page_Load's access check.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }

        /// <summary>
        /// Set only when the page is registered in CONTROLMASTER and the user lacks the right; it
        /// lives for one request, and every handler below checks it first because Response.Redirect
        /// with false leaves postback events to run.
        /// </summary>
        private bool isAccessDenied;
        /// <summary>
        /// Does two things in order: an access check on every request, then, on the first GET only,
        /// the fill of ddlState and the two list boxes. A denied user is sent to Menu.aspx and the
        /// method returns before the fill; an exception in the check redirects to a login page
        /// chosen by IsOktaLogin.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                // FilePath is the virtual path of this request; removing every "/" turns
                // "/MarketPerformanceReports.aspx" into "MarketPerformanceReports.aspx" and
                // "/app/MarketPerformanceReports.aspx" into "appMarketPerformanceReports.aspx",
                // which is the text matched against CONTROLMASTER.Url.
                string sPath = System.Web.HttpContext.Current.Request.FilePath;

                if (conUrl.State == System.Data.ConnectionState.Closed)
                    conUrl.Open();

                // Returns a CONTROLMASTER row only when CONTROLACCESSRIGHTS links the session user
                // to the first control whose Url equals this page; ODBC binds the two "?" markers
                // by position, so the UserId parameter must be added before Url.
                string strCheckUrl = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(strCheckUrl, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = sPath.Replace("/", "");

                // Separate lookup telling whether the page is registered in CONTROLMASTER at all.
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = sPath.Replace("/", "");

                // Access is allowed when the user holds the right, or when no CONTROLMASTER row
                // has this Url, so an unregistered page is open to any request that gets this far;
                // it is refused only when the page is registered and the rights query finds
                // nothing.
                if (cm.ExecuteScalar() != null || cmdUrl.ExecuteScalar() == null)
                {
                    export.WriteToLog("MarketPerformanceReports.aspx.cs :Page Load ", "User have acces rights of DashBoardGraph.aspx.");
                }
                else
                {
                    export.WriteToLog("MarketPerformanceReports.aspx.cs :Page Load ", "User do not have acces rights of DashBoardGraph.aspx.");
                    // With endResponse false the redirect does not abort the thread;
                    // CompleteRequest skips the rest of the pipeline, but the page's own events
                    // still run, which is why isAccessDenied is set next.
                    Response.Redirect("Menu.aspx", false);
                    this.Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    // Returning here also skips the first-request fill, so a denied user never
                    // gets list data.
                    return;
                }

                conUrl.Close();
            }
            catch (Exception ex)
            {
                // A failure anywhere in the check, such as a connection that cannot open, sends
                // the user to the login page that matches the IsOktaLogin setting.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                export.WriteToLog("MarketPerformanceReports.aspx.cs :Page Load ", ex.ToString());
            }
            // Read again outside the try so the value is set on postbacks too; it is null when the
            // session holds no LoginId.
            strLoginId = (string)Session["LoginId"];
            // Only the first GET binds ddlState; on postbacks its items come back from ViewState,
            // and rebinding here would lose the user's selection before the change and click
            // handlers run.
            if (!Page.IsPostBack)
            {
                // Finds which area level names the distributor's state column: the settings row
                // 'pdistributorstate' gives a sequence number, and AreaLevelSequence maps it to a
                // LevelName that is later used as a column-name prefix.
                strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                string controlName = genClass.ReturnScaler(connectionString, strQuery);
                // With no level name nothing is bound and ViewState["ControlName"] stays unset, so
                // btnGo_Click later shows "Please select " with no name after it.
                if (controlName == "")
                {
                    export.WriteToLog("MarketPerformanceReports.aspx.cs :Page Load ", "Required settings are blank.");
                }
                else
                {
                    strQuery = "select Name from settings where id='LinkFilter'";
                    string linkFilter = genClass.ReturnScaler(connectionString, strQuery);
                    // An empty LinkFilter or "STATE" uses area levels; any other value lists
                    // branches from pdistributor. ddlState_SelectedIndexChanged reads the same
                    // setting again, so both places agree as long as the setting is unchanged.
                    if (linkFilter == "" || linkFilter == "STATE")
                    {
                        // The level name becomes both the ID column and the text column; with
                        // LevelName "State" the query is "SELECT DISTINCT StateID AS ID, State AS
                        // NAME FROM AreaLevelMaster WHERE StateID IS NOT NULL ORDER BY State".
                        strQuery = string.Format(
                            "SELECT DISTINCT {0}ID AS ID, {0} AS NAME FROM AreaLevelMaster WHERE {0}ID IS NOT NULL ORDER BY {0}",
                            controlName
                        );

                        dsState = genClass.FillCombo(connectionString, "State", strQuery);
                        ddlState.DataSource = dsState;
                        ddlState.DataTextField = "NAME";
                        ddlState.DataValueField = "ID";
                        ddlState.DataBind();
                        // The prompt item sits at index 0, and every later check treats
                        // SelectedIndex 0 as nothing chosen.
                        ddlState.Items.Insert(0, new ListItem("Select " + controlName));
                        // Stored so postbacks know the column prefix; btnGo_Click turns it into
                        // "PDistributor.<name>Id" and into the error text.
                        ViewState["ControlName"] = controlName;
                    }
                    else
                    {
                        strQuery = @"select distinct branchid as Id,branch as Name from pdistributor order by Branch";
                        dsState = genClass.FillCombo(connectionString, "Branch", strQuery);
                        ddlState.DataSource = dsState;
                        ddlState.DataTextField = "NAME";
                        ddlState.DataValueField = "ID";
                        ddlState.DataBind();
                        ddlState.Items.Insert(0, new ListItem("Select Branch"));
                        // With "Branch" stored, the filter built in btnGo_Click becomes
                        // "PDistributor.BranchId in(...)".
                        ViewState["ControlName"] = "Branch";
                    }
                }
                // Runs on every first request even when the level lookup was empty, so the octroi
                // zone and customer class lists are bound on first load either way.
                fillCombo();
            }
        }

        /// <summary>
        /// Each report button follows the same steps: store its report number in the hidden field,
        /// show the filter block, hide the favourite link, and call btnReset_Click to clear earlier
        /// selections and results. Reports 1 to 5 hide the customer class and octroi zone filters;
        /// 6 and 7 show them.
        /// </summary>
        protected void btnMarketSharePerformance_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // The hidden field carries the chosen report across postbacks; btnGo_Click, the export
            // and the favourite link all read it.
            hdnMarketShareReportId.Value = "1";
            divControlFilter.Style.Add("display", "block");
            lnkBtnFavoutrite.Visible = false;
            divOctroizone.Style.Add("display", "none");
            divCustomerClass.Style.Add("display", "none");
            lstCustomerClass.Visible = false;
            // Passing null sender and arguments works because btnReset_Click reads neither.
            btnReset_Click(null, null);
        }
        protected void btnVolumePerformance_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // "2" selects prMarketVolumePerformance in btnGo_Click and the volume file name in the
            // export.
            hdnMarketShareReportId.Value = "2";
            divControlFilter.Style.Add("display", "block");
            lnkBtnFavoutrite.Visible = false;
            divOctroizone.Style.Add("display", "none");
            divCustomerClass.Style.Add("display", "none");
            lstCustomerClass.Visible = false;
            btnReset_Click(null, null);
        }
        protected void btnCoveragePerformance_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // "3" selects prMarketCoveragePerformance in btnGo_Click.
            hdnMarketShareReportId.Value = "3";
            divControlFilter.Style.Add("display", "block");
            lnkBtnFavoutrite.Visible = false;
            divOctroizone.Style.Add("display", "none");
            divCustomerClass.Style.Add("display", "none");
            lstCustomerClass.Visible = false;
            btnReset_Click(null, null);
        }
        protected void btnWallbayMarketShare_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // "4" selects prWallBayInitiative, the only procedure called without the ToDate
            // parameter.
            hdnMarketShareReportId.Value = "4";
            divControlFilter.Style.Add("display", "block");
            lnkBtnFavoutrite.Visible = false;
            divOctroizone.Style.Add("display", "none");
            divCustomerClass.Style.Add("display", "none");
            lstCustomerClass.Visible = false;
            btnReset_Click(null, null);
        }
        protected void btnWallbayOtherMetrics_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            hdnMarketShareReportId.Value = "5";
            divControlFilter.Style.Add("display", "block");
            lnkBtnFavoutrite.Visible = false;
            divOctroizone.Style.Add("display", "none");
            divCustomerClass.Style.Add("display", "none");
            lstCustomerClass.Visible = false;
            btnReset_Click(null, null);
        }

        protected void btnLargeGroupMarketInitiative_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Reports 6 and 7 show the extra filters; "initial" restores the divs' default
            // display, and the list box is made visible so that it is rendered at all.
            hdnMarketShareReportId.Value = "6";
            divControlFilter.Style.Add("display", "block");
            divOctroizone.Style.Add("display", "initial");
            divCustomerClass.Style.Add("display", "initial");
            lstCustomerClass.Visible = true;
            lnkBtnFavoutrite.Visible = false;
            btnReset_Click(null, null);
        }

        protected void btnConsolidatedReport_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // "7" selects prConsolidatedReport and is the only report that passes 1 as the last
            // procedure parameter.
            hdnMarketShareReportId.Value = "7";
            divControlFilter.Style.Add("display", "block");
            divOctroizone.Style.Add("display", "initial");
            divCustomerClass.Style.Add("display", "initial");
            lstCustomerClass.Visible = true;
            lnkBtnFavoutrite.Visible = false;
            btnReset_Click(null, null);
        }

        /// <summary>
        /// Rebinds lstDistributor from pdistributor whenever ddlState changes. The query limits
        /// distributors to areas under the user's mapped areas and adds a state or branch filter
        /// when a real item is chosen; inactive distributors keep their row but get " (Closed)"
        /// after the name.
        /// </summary>
        protected void ddlState_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                using (OdbcCommand cmd = new OdbcCommand())
                {
                    // The field connection is closed after Page_Load; the adapter below opens and
                    // closes it around the fill.
                    cmd.Connection = conUrl;
                    cmd.CommandType = System.Data.CommandType.Text;

                    StringBuilder strDistributorQuery = new StringBuilder();
                    strDistributorQuery.Append("SELECT distributorid, ");
                    strDistributorQuery.Append("CASE WHEN isactive = 1 THEN distributor ELSE distributor + ' (Closed)' END AS distributor ");
                    strDistributorQuery.Append("FROM pdistributor ");

                    // ODBC ignores parameter names and binds by the order of the "?" markers, so
                    // each parameter is added right after the text holding its marker; the names
                    // here are only labels.
                    List<OdbcParameter> parameters = new List<OdbcParameter>();

                    if (ddlState.SelectedIndex > 0)
                    {
                        strQuery = "SELECT Name FROM settings WHERE id = 'LinkFilter'";
                        // LinkFilter is read again rather than taken from ViewState, which matches
                        // the choice made in Page_Load as long as the setting has not changed in
                        // between.
                        string linkFilter = genClass.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);

                        if (string.IsNullOrEmpty(linkFilter) || linkFilter == "STATE")
                        {
                            strQuery = "SELECT LevelName FROM AreaLevelSequence WHERE SeqNo = (SELECT Name FROM settings WHERE id = 'pdistributorstate')";
                            string controlName = genClass.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);

                            // If the level name comes back empty, neither the state filter nor the
                            // user-area filter is appended, and the query has no WHERE clause.
                            if (!string.IsNullOrEmpty(controlName))
                            {
                                // The level name is spliced in as a column name, since a parameter
                                // cannot name a column; with "State" this reads "WHERE
                                // pdistributor.StateID = ?".
                                strDistributorQuery.Append(" WHERE pdistributor." + controlName + "ID = ? ");
                                parameters.Add(new OdbcParameter("@StateID", OdbcType.VarChar) { Value = ddlState.SelectedValue });

                                // Keeps a distributor only when its areaid appears in
                                // AreaParentList on a row whose AreaParentId contains one of the
                                // user's UserAreaId values as text; for example a UserAreaId of
                                // "12" matches an AreaParentId of "3,12,40" through LIKE '%12%'.
                                strDistributorQuery.Append(" AND pdistributor.areaid IN (SELECT AreaId FROM AreaParentList, ");
                                strDistributorQuery.Append(" (SELECT UserAreaId FROM UserAreaMapping WHERE UserId = ?) AS usermultiarea ");
                                strDistributorQuery.Append(" WHERE AreaParentId LIKE ('%' + usermultiarea.UserAreaId + '%') )");
                                parameters.Add(new OdbcParameter("@UserId", OdbcType.VarChar) { Value = strLoginId });
                            }
                        }
                        else
                        {
                            // In branch mode the selected value is matched against BranchID, with
                            // the same user-area restriction.
                            strDistributorQuery.Append(" WHERE pdistributor.BranchID = ? ");
                            parameters.Add(new OdbcParameter("@BranchID", OdbcType.VarChar) { Value = ddlState.SelectedValue });

                            strDistributorQuery.Append(" AND pdistributor.areaid IN (SELECT AreaId FROM AreaParentList, ");
                            strDistributorQuery.Append(" (SELECT UserAreaId FROM UserAreaMapping WHERE UserId = ?) AS usermultiarea ");
                            strDistributorQuery.Append(" WHERE AreaParentId LIKE ('%' + usermultiarea.UserAreaId + '%') )");
                            parameters.Add(new OdbcParameter("@UserId", OdbcType.VarChar) { Value = strLoginId });
                        }
                    }
                    else
                    {
                        // With the prompt selected, only the user-area restriction applies, so the
                        // list shows every distributor the user may see.
                        strDistributorQuery.Append(" WHERE pdistributor.areaid IN (SELECT AreaId FROM AreaParentList, ");
                        strDistributorQuery.Append(" (SELECT UserAreaId FROM UserAreaMapping WHERE UserId = ?) AS usermultiarea ");
                        strDistributorQuery.Append(" WHERE AreaParentId LIKE ('%' + usermultiarea.UserAreaId + '%') )");
                        parameters.Add(new OdbcParameter("@UserId", OdbcType.VarChar) { Value = strLoginId });
                    }
                    // Appended last on every path so it follows whatever WHERE clause was built.
                    strDistributorQuery.Append(" ORDER BY distributor");
                    cmd.CommandText = strDistributorQuery.ToString();
                    foreach (OdbcParameter param in parameters)
                    {
                        cmd.Parameters.Add(param);
                    }
                    using (OdbcDataAdapter oda = new OdbcDataAdapter(cmd))
                    {
                        DataSet dsDis = new DataSet();
                        oda.Fill(dsDis);

                        // Binding a DataSet binds its first table, whose columns distributorid and
                        // distributor come from the SELECT aliases.
                        lstDistributor.DataSource = dsDis;
                        lstDistributor.DataTextField = "distributor";
                        lstDistributor.DataValueField = "distributorid";
                        lstDistributor.DataBind();
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the error is logged and the list box keeps whatever items it had.
                export.WriteToLog("MarketSharePerformance.aspx.cs:In ddlState_SelectedIndexChanged() Function", (ex.InnerException ?? ex).Message.ToString());
            }
        }

        /// <summary>
        /// Validates the filters, calls the stored procedure for the chosen report, and shows the
        /// result. Selections are turned into three parallel forms: a quoted, escaped id list for
        /// the procedure, a readable summary in strCriteria, and selectionFormula, a tagged text
        /// kept in Session for the favourite link. A state or branch is required, and reports 6 and
        /// 7 also need a customer class and an octroi zone; the first missing one sets lblErrorMsg
        /// and the procedure is not called.
        /// </summary>
        protected void btnGo_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            strHdnMarketShareReportId = hdnMarketShareReportId.Value.ToString();
            // Clearing both labels first means a failed or invalid run never leaves the previous
            // grid on screen.
            lblTable.Text = string.Empty;
            lblErrorMsg.Text = string.Empty;
            string distributor = string.Empty, distributorName = string.Empty, todate = string.Empty, custclass = string.Empty, octroizone = string.Empty, selectionFormula = string.Empty, octrozoneName = string.Empty, custclassName = string.Empty, selectionFormulaArg = string.Empty;
            bool flag = true;
            // A new, unopened connection local to this handler that hides the field of the same
            // name; the adapter opens and closes it.
            OdbcConnection conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
            try
            {
                // Set in Page_Load on the first request; when it is missing, strControlName stays
                // null and the prompt reads "Please select ".
                if (ViewState["ControlName"] != null)
                {
                    strControlName = (string)ViewState["ControlName"];
                }
                // Passed on as typed text; no date parsing happens here, so its format is whatever
                // the calendar extender writes into the box.
                todate = txtToDate.Text;

                // For values D1 and D2 with texts North and South selected, the loop builds
                // selectionFormulaArg "D1,D2,", distributor "'D1','D2',", and distributorName
                // "North,South,"; the trailing commas are cut below.
                foreach (ListItem item in lstDistributor.Items)
                {
                    if (item.Selected)
                    {
                        selectionFormulaArg = selectionFormulaArg + (item.Value) + ",";
                        // Each value is wrapped in single quotes with embedded quotes doubled, so
                        // a value a'b becomes 'a''b'.
                        distributor = distributor + "'" + EscapeQuotes(item.Value) + "',";
                        distributorName = distributorName + item.Text + ",";
                    }
                }
                if (distributor.Length > 0)
                {
                    // Runs only when something was selected, so Substring never sees an empty
                    // string; the example gives "'D1','D2'" and "DISTRIBUTORID:D1,D2".
                    distributor = distributor.Substring(0, distributor.Length - 1);
                    distributorName = distributorName.Substring(0, distributorName.Length - 1);
                    selectionFormula = "DISTRIBUTORID:" + selectionFormulaArg.Substring(0, selectionFormulaArg.Length - 1);
                    strCriteria = "Distributor : " + distributorName + ",";
                }
                else
                {
                    // With no selection, distributor stays empty and the procedure receives "" for
                    // its distributor list.
                    selectionFormula = "DISTRIBUTORID:";
                    strCriteria = "Distributor : All";
                }

                if (strHdnMarketShareReportId == "6" || strHdnMarketShareReportId == "7")
                {
                    // Cleared so the distributor ids are not carried into the customer class list.
                    selectionFormulaArg = string.Empty;

                    // Same three-way build as for distributors; selected classes C1 and C2 add "
                    // CUSTOMERCLASSID:C1,C2" to selectionFormula and give custclass "'C1','C2'".
                    foreach (ListItem item in lstCustomerClass.Items)
                    {
                        if (item.Selected)
                        {
                            selectionFormulaArg = selectionFormulaArg + (item.Value) + ",";
                            custclass = custclass + "'" + EscapeQuotes(item.Value) + "',";
                            custclassName = custclassName + item.Text + ",";
                        }
                    }
                    if (custclass.Length > 0)
                    {
                        custclass = custclass.Substring(0, custclass.Length - 1);
                        custclassName = custclassName.Substring(0, custclassName.Length - 1);
                        selectionFormula = selectionFormula + " CUSTOMERCLASSID:" + selectionFormulaArg.Substring(0, selectionFormulaArg.Length - 1);
                        strCriteria = strCriteria + "CustomerClass : " + custclassName + ",";
                    }
                    else
                    {
                        selectionFormula += " CUSTOMERCLASSID:";
                        strCriteria = "CustomerClass : All";
                    }

                    selectionFormulaArg = string.Empty;
                    // Same pattern again for octroi zones, adding " OCTROIZONEID:" and the chosen
                    // ids.
                    foreach (ListItem item in lstOctroizone.Items)
                    {
                        if (item.Selected)
                        {
                            selectionFormulaArg = selectionFormulaArg + (item.Value) + ",";
                            octroizone = octroizone + "'" + EscapeQuotes(item.Value) + "',";
                            octrozoneName = octrozoneName + item.Text + ",";
                        }
                    }
                    if (octroizone.Length > 0)
                    {
                        octroizone = octroizone.Substring(0, octroizone.Length - 1);
                        octrozoneName = octrozoneName.Substring(0, octrozoneName.Length - 1);
                        selectionFormula = selectionFormula + " OCTROIZONEID:" + selectionFormulaArg.Substring(0, selectionFormulaArg.Length - 1);
                        strCriteria = strCriteria + "Octroizone : " + octrozoneName + ",";
                    }
                    else
                    {
                        selectionFormula += " OCTROIZONEID:";
                        strCriteria = "Octroizone : All";
                    }
                }

                // Index 0 is the prompt, so only a real choice adds the filter. With
                // strControlName "State" and value 5, strWhereClause becomes " and
                // PDistributor.StateId in('5')", and selectionFormula gains " WHERE:{and
                // PDistributor.StateId in(\"5\")}" with double quotes where the clause has single
                // ones.
                if (ddlState.SelectedIndex > 0)
                {
                    strWhereClause = " and PDistributor." + strControlName + "Id in('" + EscapeQuotes(ddlState.SelectedValue.ToString()) + "')";
                    selectionFormula = selectionFormula + " WHERE:{and PDistributor." + strControlName + "Id in(\"" + ddlState.SelectedValue.ToString() + "\")}";
                    strCriteria = strCriteria + strControlName + "Id : " + ddlState.SelectedItem.ToString();
                }

                // The to-date always closes the formula, for example "DISTRIBUTORID:D1,D2
                // WHERE:{...} ToDate:" followed by the box text; an empty box leaves "ToDate:"
                // with nothing after it.
                selectionFormula = selectionFormula + " ToDate:" + todate;

                // Checks run in this order and stop at the first failure: state or branch, then
                // for reports 6 and 7 customer class, then octroi zone. The lists for 6 and 7 were
                // already built above, so this step only decides whether the procedure is called.
                if (ddlState.SelectedIndex <= 0)
                {
                    flag = false;
                    lblErrorMsg.Text = "Please select " + strControlName;
                }
                else if (strHdnMarketShareReportId == "6" || strHdnMarketShareReportId == "7")
                {
                    if (string.IsNullOrEmpty(custclass))
                    {
                        flag = false;
                        lblErrorMsg.Text = "Please select Customer Class";
                    }
                    else if (string.IsNullOrEmpty(octroizone))
                    {
                        flag = false;
                        lblErrorMsg.Text = "Please select Octroizone";
                    }
                }

                if (flag)
                {

                    distributor = distributor ?? "";
                    // Wraps each quoted list in double quote characters, so custclass "'C1','C2'"
                    // is sent with a double quote before and after it; only reports 6 and 7 pass
                    // these two values.
                    custclass = "\"" + custclass + "\"";
                    octroizone = "\"" + octroizone + "\"";
                    using (OdbcCommand cmd = new OdbcCommand())
                    {
                        cmd.Connection = conUrl;
                        cmd.CommandType = System.Data.CommandType.Text;
                        strQuery1 = new StringBuilder();

                        List<OdbcParameter> parameters = new List<OdbcParameter>();

                        // The batch first turns QUOTED_IDENTIFIER off for this session, under
                        // which SQL Server reads double-quoted text as a string literal rather
                        // than an identifier, then runs the procedure with positional "?" markers.
                        strQuery1.Append("SET QUOTED_IDENTIFIER OFF; EXEC ");

                        // The marker count must equal the number of parameters added below: five
                        // for reports 1 to 3, four for report 4, seven for reports 6 and 7.
                        if (strHdnMarketShareReportId == "1")
                        {
                            strQuery1.Append("prMarketSharePerformance ?, ?, ?, ?, ?");
                        }
                        else if (strHdnMarketShareReportId == "2")
                        {
                            strQuery1.Append("prMarketVolumePerformance ?, ?, ?, ?, ?");
                        }
                        else if (strHdnMarketShareReportId == "3")
                        {
                            strQuery1.Append("prMarketCoveragePerformance ?, ?, ?, ?, ?");
                        }
                        else if (strHdnMarketShareReportId == "4")
                        {
                            strQuery1.Append("prWallBayInitiative ?, ?, ?, ?");
                        }
                        else if (strHdnMarketShareReportId == "6")
                        {
                            strQuery1.Append("prMarketLargeGroupInitiative ?, ?, ?, ?, ?, ?, ?");
                        }
                        else if (strHdnMarketShareReportId == "7")
                        {
                            strQuery1.Append("prConsolidatedReport ?, ?, ?, ?, ?, ?, ?");
                        }

                        // Parameters are added in the order the markers expect: LoginId,
                        // DistributorIds, then CustomerClassIds and OctroiZoneIds for 6 and 7,
                        // WhereClause, ToDate except for report 4, and the trailing integer.
                        // Report 1 gets 5 values, report 4 gets 4 and report 6 gets 7, matching
                        // the markers.
                        parameters.Add(new OdbcParameter("@LoginId", OdbcType.VarChar) { Value = strLoginId });
                        parameters.Add(new OdbcParameter("@DistributorIds", OdbcType.VarChar) { Value = distributor });

                        if (strHdnMarketShareReportId == "6" || strHdnMarketShareReportId == "7")
                        {
                            parameters.Add(new OdbcParameter("@CustomerClassIds", OdbcType.VarChar) { Value = custclass });
                            parameters.Add(new OdbcParameter("@OctroiZoneIds", OdbcType.VarChar) { Value = octroizone });
                        }

                        // strWhereClause travels as a parameter value of the procedure.
                        parameters.Add(new OdbcParameter("@WhereClause", OdbcType.VarChar) { Value = strWhereClause });
                        if (strHdnMarketShareReportId != "4")
                        {
                            parameters.Add(new OdbcParameter("@ToDate", OdbcType.VarChar) { Value = todate });
                        }
                        // 1 for report 7 and 0 for every other report.
                        parameters.Add(new OdbcParameter("@Param5", OdbcType.Int) { Value = strHdnMarketShareReportId == "7" ? 1 : 0 });

                        cmd.CommandText = strQuery1.ToString();
                        cmd.Parameters.AddRange(parameters.ToArray());

                        using (OdbcDataAdapter odapterMarketShare = new OdbcDataAdapter(cmd))
                        {
                            dsMarketShare = new DataSet();
                            // A timeout of 0 makes the command wait without limit for the
                            // procedure to finish.
                            odapterMarketShare.SelectCommand.CommandTimeout = 0;
                            odapterMarketShare.Fill(dsMarketShare);
                        }
                    }

                    string strTable = string.Empty;
                    // Table 0 is read as the list of section titles, so an empty first table
                    // renders nothing; "Data not found" appears only when no table came back at
                    // all.
                    if (dsMarketShare.Tables.Count > 0)
                    {
                        if (dsMarketShare.Tables[0].Rows.Count > 0)
                        {

                            // IsHeader is false on this path, so the grid starts without the
                            // "Generated on" line or criteria row.
                            strTable = CreateExportString("Wall Bay Report", "", "", dsMarketShare, true, true);
                            lblTable.Text = strTable;

                            // The whole DataSet goes into ViewState so the export postback can
                            // rebuild the same HTML; btnReset_Click removes it again.
                            ViewState["dsMarketShare"] = dsMarketShare;
                            ViewState["strCriteria"] = strCriteria;

                            // The current time, as year, abbreviated month, day and a 12-hour
                            // clock down to seconds, is appended to Session["UserId"], and the
                            // result keys the per-run Session entries below.
                            string dtTime = System.Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
                            dtTimeStamp = (string)Session["UserId"] + dtTime;
                            Session["dtTimeStamp"] = dtTimeStamp;
                            // Each report number maps to a fixed control id stored under
                            // "ControlId" plus the timestamp; lnkBtnFavoutrite_Click reads it back
                            // under the same key.
                            if (strHdnMarketShareReportId == "1")
                            {
                                Session["ControlId" + dtTimeStamp] = "579";
                            }
                            else if (strHdnMarketShareReportId == "2")
                            {
                                Session["ControlId" + dtTimeStamp] = "580";
                            }
                            else if (strHdnMarketShareReportId == "3")
                            {
                                Session["ControlId" + dtTimeStamp] = "581";
                            }
                            else if (strHdnMarketShareReportId == "4")
                            {
                                Session["ControlId" + dtTimeStamp] = "582";
                            }
                            else if (strHdnMarketShareReportId == "6")
                            {
                                Session["ControlId" + dtTimeStamp] = "584";
                            }
                            else if (strHdnMarketShareReportId == "7")
                            {
                                Session["ControlId" + dtTimeStamp] = "585";
                            }
                            // The favourite link is shown only after a run that returned data, so
                            // its handler finds the Session keys written here.
                            lnkBtnFavoutrite.Visible = true;
                            Session["fvrowGrp" + dtTimeStamp] = "";
                            // The selection text is stored under the same suffix that
                            // lnkBtnFavoutrite_Click passes as the ID query value.
                            Session["selection" + dtTimeStamp] = selectionFormula;
                        }
                    }
                    else
                    {
                        lblErrorMsg.Text = "Data not found";
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the error is logged and both labels stay as cleared at the start.
                export.WriteToLog("MarketSharePerformance.aspx.cs:In btnGo_Click() Function", (ex.InnerException ?? ex).Message.ToString());
            }
        }

        /// <summary>
        /// Rebuilds the HTML of the last successful run from ViewState and writes it to a file
        /// under ManualExcelsheet, named after the user, report and time. It optionally passes the
        /// file to genClass.SaveAsExcel, then registers a script that opens the file in a new
        /// browser window.
        /// </summary>
        protected void btnExportToExcel_Click(object sender, ImageClickEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                strFileName = string.Empty;
                ReportTitle = string.Empty;

                string ext = string.Empty, html = string.Empty;
                contentType = string.Empty;
                DataSet oDs = null;

                // The file content is the same HTML table markup shown on screen; only the
                // extension and content type mark it as a spreadsheet.
                ext = "xls";
                contentType = "application/xls";

                strHdnMarketShareReportId = hdnMarketShareReportId.Value.ToString();
                // Both values are null when btnGo_Click has not stored a result in this page's
                // ViewState or btnReset_Click has cleared it; CreateExportString then catches the
                // null access, and the file holds only the "Generated on" line.
                oDs = (DataSet)ViewState["dsMarketShare"];
                strCriteria = (string)ViewState["strCriteria"];

                if (strHdnMarketShareReportId == "1")
                {
                    // The name joins the session user name, a report label and the time with
                    // 24-hour hours, giving "<UserName>_MarketSharePerformanceReport_<time>.xls".
                    strFileName = string.Format("{0}_MarketSharePerformanceReport_{1}.{2}", Session["UserName"], DateTime.Now.ToString("yyyyMMMddHHmmss"), ext);
                    ReportTitle = "Market Share Performance Report";
                }
                else if (strHdnMarketShareReportId == "2")
                {
                    strFileName = string.Format("{0}_VolumePerformanceReport_{1}.{2}", Session["UserName"], DateTime.Now.ToString("yyyyMMMddHHmmss"), ext);
                    ReportTitle = "Volume Performance Report";
                }
                else if (strHdnMarketShareReportId == "3")
                {
                    strFileName = string.Format("{0}_CoverageSharePerformanceReport_{1}.{2}", Session["UserName"], DateTime.Now.ToString("yyyyMMMddHHmmss"), ext);
                    ReportTitle = "Coverage Performance Report";
                }
                else if (strHdnMarketShareReportId == "4")
                {
                    strFileName = string.Format("{0}_WallbayMarketShareReport_{1}.{2}", Session["UserName"], DateTime.Now.ToString("yyyyMMMddHHmmss"), ext);
                    ReportTitle = "Wallbay Market Share Report";
                }
                else if (strHdnMarketShareReportId == "5")
                {
                    strFileName = string.Format("{0}_WallbayOtherMetricsReport_{1}.{2}", Session["UserName"], DateTime.Now.ToString("yyyyMMMddHHmmss"), ext);
                    ReportTitle = "Wallbay Other Metrics Report";
                }
                else if (strHdnMarketShareReportId == "6")
                {
                    strFileName = string.Format("{0}_LargeGroupMarketInitiativeReport_{1}.{2}", Session["UserName"], DateTime.Now.ToString("yyyyMMMddHHmmss"), ext);
                    ReportTitle = "Large Group Market Initiative Report";
                }
                else if (strHdnMarketShareReportId == "7")
                {
                    strFileName = string.Format("{0}_ConsolidatedReport_{1}.{2}", Session["UserName"], DateTime.Now.ToString("yyyyMMMddHHmmss"), ext);
                    ReportTitle = "Large Group Market Initiative Report";
                }

                string tPath = string.Empty;
                // An older file with the same name is deleted first because File.AppendText would
                // otherwise add this HTML after the old content.
                tPath = Server.MapPath(@"ManualExcelsheet\" + strFileName);
                if (File.Exists(tPath))
                {
                    File.Delete(tPath);
                }
                // The stored name becomes a relative URL with a forward slash for the browser
                // window opened at the end.
                strFileName = @"ManualExcelsheet/" + strFileName;

                // Turns on the "Generated on" line and criteria row for this render only; the page
                // instance ends with the request, so btnGo_Click renders without them.
                IsHeader = true;

                html = CreateExportString("Wall Bay Report", "", "", oDs, true, true);
                // AppendText creates the file when it is absent; Close flushes the text and
                // releases the file before SaveAsExcel touches it.
                StreamWriter sw = File.AppendText(tPath);
                sw.WriteLine(html);
                sw.Close();

                // A missing Session["IsExcel"] makes ToString throw; the catch logs it, the HTML
                // file stays on disk, and no window opens.
                bool IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                if (IsExcel)
                {
                    genClass.SaveAsExcel(tPath);
                }

                // The script opens the file URL in a window named MarketShareReports; the
                // registered check keeps a second registration under the same key out of one
                // response.
                string script = "<script language=JavaScript>window.open('" + strFileName + "','MarketShareReports','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", script);
                }
            }
            catch (Exception ex)
            {
                export.WriteToLog("MarketSharePerformance.aspx.cs:In btnExportToExcel_Click() Function", (ex.InnerException ?? ex).Message.ToString());
            }
        }

        /// <summary>
        /// Turns every table after the first into an HTML section and returns the joined markup.
        /// Row i-1 of table 0 gives the title of table i. A table with rows and several columns
        /// becomes a grid with a two-row header and merged body cells, a table with rows and one
        /// column becomes a "Data updated till" label, and an empty table adds only its title.
        /// Errors are logged and the markup built so far is returned.
        /// </summary>
        public string CreateExportString(string ReportTitle, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
        {
            ArrayList al = new ArrayList();
            ArrayList arLst = new ArrayList();

            StringBuilder strColumn = null;
            string columnname = "";
            // Progress markers are written to Session at fixed stages of the render.
            HttpContext.Current.Session["ErrorLocation"] = "MarketSharePerformance , Export_Master_WallBayReport Function";
            HttpContext.Current.Session["ErrorPosition"] = "Export_Master_WallBayReport, Begin";
            string prevColumn = "";
            mergeColumnStartIndex = 0;
            mergeColumnEndIndex = 0;
            isMergingIncomplete = false;
            string nextColumn = string.Empty;
            strTableName = string.Empty;
            int spanCount = 0;
            int flagSpanComplete = 0;
            // intRowSpanCount and incrementor start at 1 and are reset only after a body cell with
            // a vertical span is written, so their values carry across rows, columns and sections
            // within one call.
            intRowSpanCount = 1;
            int incrementor = 1;
            dt = new DataTable();
            try
            {

                strColumn = new StringBuilder();

                // Set only by the export handler.
                if (IsHeader)
                {
                    strColumn.Append("Generated on " + System.DateTime.Now.ToString());
                }

                // Starts at 1 because table 0 holds titles; when table 0 has fewer rows than there
                // are later tables, the title lookup throws, the catch logs it, and the sections
                // rendered so far are returned.
                for (int i = 1; i < oDS.Tables.Count; i++)
                {
                    // A line break separates each section from the text before it, including the
                    // "Generated on" line.
                    if (strColumn.Length > 0)
                    {
                        strColumn.Append("<br/>");
                    }

                    dt = oDS.Tables[i];
                    strTableName = string.Empty;

                    // The comparison is on lower-cased text, so a title containing "Max Invoice
                    // Date" in any letter case gets no label.
                    if (!(oDS.Tables[0].Rows[i - 1][0].ToString()).ToLower().Contains("max invoice date"))
                    {
                        strTableName = oDS.Tables[0].Rows[i - 1][0].ToString();
                    }

                    if (!string.IsNullOrEmpty(strTableName))
                    {
                        strColumn.Append("<label>" + strTableName + "</label><br/>");
                    }

                    // Only tables with rows and more than one column become grids; single-column
                    // tables are handled by the final else.
                    if (dt.Rows.Count > 0 && dt.Columns.Count > 1)
                    {
                        // Records the prefix and the full name of each column containing "_" in al
                        // and arLst as the columns are scanned.
                        for (int c = 0; c <= (dt.Columns.Count - 1); c++)
                        {
                            string lstval = dt.Columns[c].ColumnName.ToString();
                            if (lstval.Contains("_"))
                            {
                                bool flag = true;
                                bool flag1 = true;
                                var colname = FirstString(lstval);
                                var colAll = lstval;
                                if (al.Count > 0)
                                {
                                    for (int k = 0; k < al.Count; k++)
                                    {
                                        string lstval1 = (string)al[k];
                                        if (lstval1 == colname)
                                        {
                                            flag = false;
                                        }
                                        else
                                        {
                                            flag = true;
                                        }
                                    }
                                    if (flag)
                                    {
                                        al.Add(colname);
                                    }
                                }
                                else if (al.Count == 0)
                                {
                                    al.Add(colname);
                                }
                                if (arLst.Count > 0)
                                {
                                    for (int j = 0; j < arLst.Count; j++)
                                    {
                                        string lstval1 = (string)arLst[j];
                                        if (lstval1 == colAll)
                                        {
                                            flag1 = false;
                                        }
                                        else
                                        {
                                            flag1 = true;
                                        }
                                    }
                                    if (flag1)
                                    {
                                        arLst.Add(colAll);
                                    }
                                }
                                else if (arLst.Count == 0)
                                {
                                    arLst.Add(colAll);
                                }
                            }
                        }
                        if (oDS.Tables.Count > 0)
                        {
                            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                            if (IsHeader)
                            {
                                // Opens the section with a criteria row spanning all columns; both
                                // calls in this page pass "" as Criteria.
                                strColumn.Append("<table class='table'><table>");
                                strColumn.Append("<tr><td colspan=" + dt.Columns.Count + " style='color: #003ce7;'> " + Criteria);
                                strColumn.Append("</td></tr>");
                            }

                            Colno = dt.Columns.Count;
                            if (isColumnHeader)
                            {
                                // Builds a two-row header from the column names. A name without
                                // "_" fills both rows through rowspan 2, neighbouring names with
                                // the same text before the first "_" share one colspan cell in the
                                // first row, and the text after "_" goes in the second row. For
                                // Region, Sales_Target, Sales_Actual, Share_Pct the first row is
                                // Region, Sales spanning 2, Share spanning 1, and the second row
                                // is Target, Actual, Pct.
                                strColumn.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                                strColumn.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");
                                for (int x = 0; x < dt.Columns.Count; x++)
                                {
                                    columnname = dt.Columns[x].ColumnName.ToString().Trim();
                                    if (columnname.IndexOf("_") == -1)
                                    {
                                        strColumn.Append("<td style='padding:5px' rowspan = 2>" + columnname + "</td>  ");
                                    }
                                    else
                                    {
                                        if (x < dt.Columns.Count - 1)
                                        {
                                            nextColumn = dt.Columns[x + 1].ColumnName.ToString().Trim();
                                        }
                                        else
                                        {
                                            // For the last column a lone "_" stands in for the
                                            // next name; its prefix is "", which never equals a
                                            // real prefix, so the open group closes here.
                                            nextColumn = "_";
                                        }

                                        // A new group starts whenever the previous one closed;
                                        // prevColumn keeps its old value when the name starts with
                                        // "_", since IndexOf then returns 0.
                                        if (spanCount == 0)
                                        {
                                            mergeColumnStartIndex = x;

                                            if (columnname.IndexOf("_") > 0)
                                            {
                                                prevColumn = columnname.Substring(0, columnname.IndexOf("_"));
                                            }
                                            isMergingIncomplete = true;
                                        }

                                        // The group closes when the next column has no "_" or a
                                        // different prefix. In the example, at Sales_Actual the
                                        // next prefix is Share, so spanCount reaches 2 and the
                                        // Sales cell is written with colspan 2.
                                        if (nextColumn.IndexOf("_") == -1 || nextColumn.Substring(0, nextColumn.IndexOf("_")) != prevColumn)
                                        {
                                            flagSpanComplete = 1;
                                            spanCount = spanCount + 1;
                                        }
                                        else
                                        {
                                            spanCount = spanCount + 1;
                                        }
                                        if (flagSpanComplete == 1)
                                        {
                                            mergeColumnEndIndex = x;
                                            strColumn.Append("<td  style='padding:5px' align=\"center\" colspan = " + spanCount + "> " + prevColumn + "</td>  ");
                                            spanCount = 0;
                                            flagSpanComplete = 0;
                                            isMergingIncomplete = false;
                                        }
                                    }
                                }
                                strColumn.Append("</tr>");

                                strColumn.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");
                                for (int x = 0; x < dt.Columns.Count; x++)
                                {
                                    columnname = dt.Columns[x].ColumnName.ToString().Trim();
                                    // Only names with "_" after the first character add a
                                    // second-row cell, matching the columns that did not get
                                    // rowspan 2 above; a name starting with "_" gets neither.
                                    if (columnname.IndexOf("_") > 0)
                                    {
                                        strColumn.Append("<td  style='padding:5px'> " + columnname.Substring(columnname.IndexOf("_") + 1) + "</td>  ");
                                    }
                                }
                                strColumn.Append("</tr>");
                            }

                            // Body rows: the first column is merged by counting equal values over
                            // the whole table, and later columns by scanning down while column 1
                            // and the cell value stay equal.
                            string strCellValue = string.Empty;
                            string columnName = string.Empty;
                            int countOfRow = 0, countOfRowSpan = 0, countOneRowSpan = 0;
                            bool rowspanCount = false;
                            for (int r = 0; r <= (dt.Rows.Count - 1); r++)
                            {
                                bool flag_NEW = false;
                                strColumn.Append("<tr class='TableCell'>");
                                for (int c = 0; c <= (dt.Columns.Count - 1); c++)
                                {
                                    columnName = dt.Columns[c].ColumnName;
                                    strCellValue = dt.Rows[r][c].ToString();
                                    // At the first row of each run in column 0, DataTable.Select
                                    // counts all rows holding that value, so the table is expected
                                    // sorted with those rows adjacent. For column 0 values A, A,
                                    // B: at row 0 Select finds 2, countOfRow becomes 2 and A is
                                    // written with rowspan 2; row 1 writes no first cell; at row 2
                                    // Select finds 1 and B is written plainly.
                                    if (c == 0 && countOfRow == r)
                                    {
                                        // The column name and the cell value are placed straight
                                        // into the filter expression text.
                                        if (dt.Select(columnName + "='" + strCellValue + "'").Length > 1)
                                            countOfRowSpan = countOfRowSpan + dt.Select(columnName + "='" + strCellValue + "'").Length;
                                        else
                                            countOfRowSpan = dt.Select(columnName + "='" + strCellValue + "'").Length;
                                        countOneRowSpan = dt.Select(columnName + "='" + strCellValue + "'").Length;
                                        countOfRow = countOfRow + dt.Select(columnName + "='" + strCellValue + "'").Length;
                                        rowspanCount = true;
                                    }

                                    if (!flag_NEW)
                                    {
                                        strCellValue = dt.Rows[r][c].ToString();
                                        // Both calls in this page pass true for isSrno and
                                        // isColumnHeader; with either false no cells would be
                                        // written and every body row would be empty.
                                        if (isSrno)
                                        {
                                            if (isColumnHeader)
                                            {
                                                // Text with a colon is written as is unless it
                                                // contains ":{" and its first colon is at neither
                                                // index 14 nor 15; then only the text after the
                                                // first colon is kept, so "Label:{x}" becomes "{x}".
                                                // Such cells never take part in row merging.
                                                if (strCellValue.IndexOf(":") >= 0)
                                                {
                                                    if (strCellValue.IndexOf(":") != 14 && strCellValue.IndexOf(":") != 15)
                                                    {
                                                        if (!strCellValue.Contains(":{"))
                                                        {
                                                            strColumn.Append("<td  style='padding:5px' align=left>" + strCellValue + "</td>");
                                                        }
                                                        else
                                                        {
                                                            strColumn.Append("<td  style='padding:5px' align=left>" + strCellValue.Substring(strCellValue.IndexOf(":") + 1) + "</td>");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        strColumn.Append("<td  style='padding:5px' align=left>" + strCellValue + "</td>");
                                                    }
                                                }
                                                else if (strCellValue.IndexOf("}") >= 0)
                                                {
                                                    strColumn.Append("<td align=left  style='padding:5px'>" + strCellValue.Substring(strCellValue.IndexOf("}") + 1) + "</td>");
                                                }
                                                else
                                                {
                                                    // Looks down from row r while column 1 and this
                                                    // column both keep the same value, counting the
                                                    // span. With P, P, P in column 1 and 10, 10, 10 in
                                                    // column 2, at row 0 the loop runs twice,
                                                    // intRowSpanCount reaches 3 and the cell gets
                                                    // rowspan 3. For c equal to 1 both tests compare the
                                                    // same column, so column 1 merges on its own value.
                                                    while (r < dt.Rows.Count - 1 && dt.Rows.Count > r + incrementor && c > 0 && dt.Rows[r][1].ToString() == dt.Rows[r + incrementor][1].ToString() && (dt.Rows[r][c].ToString()) == (dt.Rows[r + incrementor][c].ToString()))
                                                    {
                                                        if (r == 0)
                                                        {
                                                            intRowSpanCount = intRowSpanCount + 1;
                                                        }
                                                        else if (r > 0)
                                                        {
                                                            // Past row 0 the span grows only when row r opens a
                                                            // new column-1 group; rows inside a group are
                                                            // covered by the span written above them.
                                                            if (dt.Rows[r][1].ToString() != dt.Rows[r - 1][1].ToString())
                                                            {
                                                                intRowSpanCount = intRowSpanCount + 1;
                                                            }
                                                        }
                                                        incrementor = incrementor + 1;
                                                    }
                                                    // Skips a cell that a span above already covers:
                                                    // same column-1 value as the previous row and same
                                                    // value in this column. For row 1 of the example
                                                    // both hold, so no cell is written.
                                                    if (!(r > 0 && c > 0 && dt.Rows[r][1].ToString() == dt.Rows[r - 1][1].ToString() && (strCellValue == (dt.Rows[r - 1][c].ToString()))))
                                                    {
                                                        // After a spanned cell is written, both counters go
                                                        // back to 1 for the next merge.
                                                        if (c > 0 && intRowSpanCount > 1)
                                                        {
                                                            strColumn.Append("<td style='padding:5px' align=left rowspan= \"" + intRowSpanCount + "\" >" + HttpUtility.HtmlEncode(strCellValue) + "</td>");
                                                            intRowSpanCount = 1;
                                                            incrementor = 1;
                                                        }
                                                        else if (c == 0 && rowspanCount != false && countOfRowSpan > 1)
                                                        {
                                                            strColumn.Append("<td style='padding:5px' align=left rowspan=" + countOneRowSpan + ">" + HttpUtility.HtmlEncode(strCellValue) + "</td>");
                                                            rowspanCount = false;
                                                        }
                                                        else if (c == 0 && countOfRowSpan == 1)
                                                        {
                                                            strColumn.Append("<td style='padding:5px' align=left>" + HttpUtility.HtmlEncode(strCellValue) + "</td>");
                                                        }
                                                        else if (c != 0)
                                                        {
                                                            strColumn.Append("<td style='padding:5px' align=left>" + HttpUtility.HtmlEncode(strCellValue) + "</td>");
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                strColumn.Append("</tr>");
                            }

                            strColumn.Append("</table>");
                            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
                        }
                    }
                    else if (dt.Rows.Count != 0)
                    {
                        // A table with rows but a single column contributes only its first cell,
                        // as a "Data updated till" label.
                        strColumn.Append(" <label>Data updated till " + dt.Rows[0][0].ToString() + "</label>");
                    }
                }
            }
            catch (Exception ex)
            {
                // The method does not let exceptions out; a failure ends the render and the text
                // built so far is returned.
                export.WriteToLog("MarketSharePerformance.aspx.cs:In Export_Master_Report() Function", (ex.InnerException ?? ex).Message.ToString());
            }
            return strColumn.ToString();
        }

        /// <summary>
        /// Renders the same kind of HTML as CreateExportString, with two differences in the data.
        /// The header of every section is built from table 1's columns, and in the body, columns
        /// after the second are reduced to whole numbers except on the last row, which gets a "%"
        /// sign. Tables from index 1 up to but not including the last are rendered, and one closing
        /// table tag follows all of them.
        /// </summary>
        public string CreateExportStringOtherMetrics(string ReportTitle, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
        {
            ArrayList al = new ArrayList();
            ArrayList arLst = new ArrayList();

            StringBuilder strColumn = null;
            string columnname = "";
            HttpContext.Current.Session["ErrorLocation"] = "MarketSharePerformance , Export_Master_WallBayReport Function";
            HttpContext.Current.Session["ErrorPosition"] = "Export_Master_WallBayReport, Begin";
            string prevColumn = "";
            mergeColumnStartIndex = 0;
            mergeColumnEndIndex = 0;
            isMergingIncomplete = false;
            string nextColumn = string.Empty;
            int spanCount = 0;
            int flagSpanComplete = 0;
            intRowSpanCount = 1;
            int incrementor = 1;
            try
            {

                //To Retrive First String in mulitple coumn
                for (int c = 0; c <= oDS.Tables[1].Columns.Count - 1; c++)
                {
                    string lstval = oDS.Tables[1].Columns[c].ColumnName.ToString();
                    if (lstval.Contains("_"))
                    {
                        bool flag = true;
                        bool flag1 = true;
                        var colname = FirstString(lstval);
                        var colAll = lstval;
                        // Unlike the scan in CreateExportString, the flag here stays false once a
                        // match is found, so al keeps each prefix once and arLst each name once.
                        if (al.Count > 0)
                        {
                            for (int k = 0; k < al.Count; k++)
                            {
                                string lstval1 = (string)al[k];
                                if (lstval1 == colname)
                                {
                                    flag = false;
                                }
                            }
                            if (flag) { al.Add(colname); }
                        }
                        else if (al.Count == 0) { al.Add(colname); }

                        // For Storing Column name in an Array.
                        if (arLst.Count > 0)
                        {
                            for (int j = 0; j < arLst.Count; j++)
                            {
                                string lstval1 = (string)arLst[j];
                                if (lstval1 == colAll)
                                {
                                    flag1 = false;
                                }
                            }
                            if (flag1) { arLst.Add(colAll); }
                        }
                        else if (arLst.Count == 0) { arLst.Add(colAll); }
                    }
                }

                strColumn = new StringBuilder();

                if (oDS.Tables.Count > 0)
                {
                    HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

                    // The last table is left out: for tables titles, A, B and C, sections A and B
                    // are rendered. Table 0 is not read for titles here.
                    for (int i = 1; i < oDS.Tables.Count - 1; i++)
                    {
                        // The header comes from table 1 for every section, so later sections are
                        // expected to share table 1's column layout, while Colno follows each
                        // section's own width.
                        Colno = oDS.Tables[i].Columns.Count;
                        if (isColumnHeader)
                        {
                            if (IsHeader)
                            {
                                // When IsHeader is set, a row holding the WC text precedes each
                                // section's table.
                                strColumn.Append("<tr>" + "<TD colspan=" + Colno + ">" + WC + "</tr>");
                            }
                            strColumn.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                            strColumn.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");
                            for (int x = 0; x < oDS.Tables[1].Columns.Count; x++)
                            {
                                columnname = oDS.Tables[1].Columns[x].ColumnName.ToString().Trim();
                                //Non merge columns
                                if (columnname.IndexOf("_") == -1)
                                {
                                    strColumn.Append("<td style='padding:5px' rowspan = 2>" + columnname + "</td>  ");
                                }
                                else
                                {
                                    if (x < oDS.Tables[1].Columns.Count - 1)
                                    {
                                        nextColumn = oDS.Tables[1].Columns[x + 1].ColumnName.ToString().Trim();
                                    }
                                    else
                                    {
                                        nextColumn = "_";
                                    }
                                    // Here the first column of a group is counted in the start
                                    // branch, and the closing test runs only from the group's
                                    // second column on.
                                    if (spanCount == 0)
                                    {
                                        mergeColumnStartIndex = x;

                                        if (columnname.IndexOf("_") > 0)
                                        {
                                            prevColumn = columnname.Substring(0, columnname.IndexOf("_"));
                                        }
                                        spanCount++;
                                        isMergingIncomplete = true;
                                    }
                                    else if (nextColumn.IndexOf("_") == -1 || nextColumn.Substring(0, nextColumn.IndexOf("_")) != prevColumn)
                                    {
                                        flagSpanComplete = 1;
                                        spanCount = spanCount + 1;
                                    }
                                    else
                                    {
                                        spanCount = spanCount + 1;
                                    }

                                    if (flagSpanComplete == 1)
                                    {
                                        mergeColumnEndIndex = x;
                                        strColumn.Append("<td  style='padding:5px' align=\"center\" colspan = " + spanCount + "> " + prevColumn + "</td>  ");
                                        spanCount = 0;
                                        flagSpanComplete = 0;
                                        isMergingIncomplete = false;
                                    }
                                }
                            }
                            strColumn.Append("</tr>");

                            strColumn.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");
                            for (int x = 0; x < oDS.Tables[1].Columns.Count; x++)
                            {
                                columnname = oDS.Tables[1].Columns[x].ColumnName.ToString().Trim();
                                if (columnname.IndexOf("_") > 0)
                                {
                                    strColumn.Append("<td  style='padding:5px'> " + columnname.Substring(columnname.IndexOf("_") + 1) + "</td>  ");
                                }
                            }
                            strColumn.Append("</tr>");
                        }

                        string strCellValue = string.Empty;
                        string columnName = string.Empty;
                        int countOfRow = 0, countOfRowSpan = 0, countOneRowSpan = 0;
                        bool rowspanCount = false;
                        for (int r = 0; r <= (oDS.Tables[i].Rows.Count - 1); r++)
                        {
                            bool flag_NEW = false;
                            strColumn.Append("<tr class='TableCell'>");
                            for (int c = 0; c <= (oDS.Tables[i].Columns.Count - 1); c++)
                            {
                                columnName = oDS.Tables[i].Columns[c].ColumnName;
                                strCellValue = oDS.Tables[i].Rows[r][c].ToString();
                                if (c == 0 && countOfRow == r)
                                {
                                    if (oDS.Tables[i].Select(columnName + "='" + strCellValue + "'").Length > 1)
                                        countOfRowSpan = countOfRowSpan + oDS.Tables[i].Select(columnName + "='" + strCellValue + "'").Length;
                                    else
                                        countOfRowSpan = oDS.Tables[i].Select(columnName + "='" + strCellValue + "'").Length;
                                    countOfRow = countOfRow + oDS.Tables[i].Select(columnName + "='" + strCellValue + "'").Length;
                                    countOneRowSpan = oDS.Tables[i].Select(columnName + "='" + strCellValue + "'").Length;
                                    rowspanCount = true;
                                }

                                if (!flag_NEW)
                                {
                                    strCellValue = oDS.Tables[i].Rows[r][c].ToString();

                                    int cellValue1 = 0;
                                    double strCellValueDouble = 0.0;
                                    // Columns 0 and 1 pass through unchanged. On the last row a
                                    // non-empty value gains a "%", so "12.5" shows as "12.5%"; on
                                    // other rows it is parsed as a double and cast to int, which
                                    // truncates toward zero, so "45.8" shows as "45" and "-2.7" as
                                    // "-2".
                                    if (c > 1)
                                    {
                                        if (r == oDS.Tables[i].Rows.Count - 1)
                                        {
                                            if (!string.IsNullOrEmpty(strCellValue))
                                            {
                                                strCellValue = strCellValue + "%";
                                            }
                                        }
                                        else
                                        {
                                            if (!string.IsNullOrEmpty(strCellValue))
                                            {
                                                strCellValueDouble = Convert.ToDouble(strCellValue);
                                                cellValue1 = (int)strCellValueDouble;
                                                strCellValue = cellValue1.ToString();
                                            }
                                        }
                                    }

                                    if (isSrno)
                                    {
                                        if (isColumnHeader)
                                        {
                                            if (strCellValue.IndexOf(":") >= 0)
                                            {
                                                if (strCellValue.IndexOf(":") != 14 && strCellValue.IndexOf(":") != 15)
                                                {
                                                    if (!strCellValue.Contains(":{"))
                                                    {
                                                        strColumn.Append("<td  style='padding:5px' align=left>" + strCellValue + "</td>");
                                                    }
                                                    else
                                                    {
                                                        strColumn.Append("<td  style='padding:5px' align=left>" + strCellValue.Substring(strCellValue.IndexOf(":") + 1) + "</td>");
                                                    }
                                                }
                                                else
                                                {
                                                    strColumn.Append("<td  style='padding:5px' align=left>" + strCellValue + "</td>");
                                                }
                                            }
                                            else if (strCellValue.IndexOf("}") >= 0)
                                            {
                                                strColumn.Append("<td align=left  style='padding:5px'>" + strCellValue.Substring(strCellValue.IndexOf("}") + 1) + "</td>");
                                            }
                                            else
                                            {
                                                // Same vertical merge as in CreateExportString,
                                                // walking down this section's table.
                                                while (r < oDS.Tables[i].Rows.Count - 1 &&
                                                    oDS.Tables[i].Rows.Count > r + incrementor &&
                                                    c > 0 &&
                                                    oDS.Tables[i].Rows[r][1].ToString() == oDS.Tables[i].Rows[r + incrementor][1].ToString() &&
                                                    oDS.Tables[i].Rows[r][c].ToString() == oDS.Tables[i].Rows[r + incrementor][c].ToString())
                                                {
                                                    if (r == 0)
                                                    {
                                                        intRowSpanCount = intRowSpanCount + 1;
                                                    }
                                                    else if (r > 0)
                                                    {
                                                        if (oDS.Tables[i].Rows[r][1].ToString() != oDS.Tables[i].Rows[r - 1][1].ToString())
                                                        {
                                                            intRowSpanCount = intRowSpanCount + 1;
                                                        }
                                                    }
                                                    incrementor = incrementor + 1;
                                                }

                                                if (!(r > 0 &&
                                                    c > 0 &&
                                                    oDS.Tables[i].Rows[r][1].ToString() == oDS.Tables[i].Rows[r - 1][1].ToString() &&
                                                    strCellValue == (oDS.Tables[i].Rows[r - 1][c].ToString())))
                                                {
                                                    if (c > 0 && intRowSpanCount > 1)
                                                    {
                                                        strColumn.Append("<td style='padding:5px' align=left rowspan= \"" + intRowSpanCount + "\" >" + strCellValue + "</td>");
                                                        intRowSpanCount = 1;
                                                        incrementor = 1;
                                                    }
                                                    else if (c == 0 && rowspanCount != false && countOfRowSpan > 1)
                                                    {
                                                        strColumn.Append("<td style='padding:5px' align=left rowspan=" + countOneRowSpan + ">" + strCellValue + "</td>");
                                                        rowspanCount = false;
                                                    }
                                                    else if (c == 0 && countOfRowSpan == 1)
                                                    {
                                                        strColumn.Append("<td style='padding:5px' align=left>" + strCellValue + "</td>");
                                                    }
                                                    else if (c != 0)
                                                    {
                                                        strColumn.Append("<td style='padding:5px' align=left>" + strCellValue + "</td>");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            strColumn.Append("</tr>");
                        }
                    }
                    // One closing tag follows all sections, while each section opened its own
                    // table.
                    strColumn.Append("</table>");
                    HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
                }

            }
            catch (Exception ex)
            {
                export.WriteToLog("MarketSharePerformance.aspx.cs:In Export_Master_Report() Function", (ex.InnerException ?? ex).Message.ToString());
            }
            return strColumn.ToString();
        }

        /// <summary>
        /// Returns the text before the first "_": "Sales_Target" gives "Sales" and "A_B_C" gives
        /// "A". A name with no "_" or one starting with "_" gives "".
        /// </summary>
        public static string FirstString(string name)
        {
            int space = name.IndexOf("_");
            if (space > 0)
            {
                return name.Substring(0, space);
            }
            return "";
        }
        /// <summary>
        /// Puts the filters back to their first-load state: prompt selected, distributor, class and
        /// zone lists emptied, and grid, error and date cleared. The stored DataSet and criteria
        /// are removed, so the export has nothing to rebuild. fillCombo then rebinds the class and
        /// zone lists, and the distributor list stays empty until ddlState changes again.
        /// </summary>
        protected void btnReset_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            lblErrorMsg.Text = string.Empty;
            // Setting SelectedIndex in code does not raise SelectedIndexChanged, so the
            // distributor list is not reloaded here.
            ddlState.SelectedIndex = 0;
            lstDistributor.Items.Clear();
            // Clearing before fillCombo drops any selected items, so the rebind starts with
            // nothing chosen.
            lstCustomerClass.Items.Clear();
            lstOctroizone.Items.Clear();
            lblTable.Text = string.Empty;
            ViewState["strCriteria"] = null;
            ViewState["dsMarketShare"] = null;
            lnkBtnFavoutrite.Visible = false;
            txtToDate.Text = string.Empty;
            fillCombo();
        }

        /// <summary>
        /// Opens AddFavouriteReport.aspx in a new window with the control id, a title made of the
        /// report name and the current time, and dtTimeStamp as ID, so that page can reach the
        /// Session entries btnGo_Click stored under that suffix.
        /// </summary>
        protected void lnkBtnFavoutrite_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Both values come from Session, so they belong to the last btnGo_Click that returned
            // data in this session.
            dtTimeStamp = (string)Session["dtTimeStamp"];
            string ControlId = (string)Session["ControlId" + dtTimeStamp];
            string RptTitle = string.Empty;

            strHdnMarketShareReportId = hdnMarketShareReportId.Value.ToString();
            if (strHdnMarketShareReportId == "1")
            {
                RptTitle = string.Format("Market Share Performance Report_{0}", DateTime.Now.ToString("yyyyMMMddHHmmss"));
            }
            else if (strHdnMarketShareReportId == "2")
            {
                RptTitle = string.Format("Volume Performance Report_{0}", DateTime.Now.ToString("yyyyMMMddHHmmss"));
            }
            else if (strHdnMarketShareReportId == "3")
            {
                RptTitle = string.Format("Coverage Performance Report_{0}", DateTime.Now.ToString("yyyyMMMddHHmmss"));
            }
            else if (strHdnMarketShareReportId == "4")
            {
                RptTitle = string.Format("Wallbay Initiative Report_{0}", DateTime.Now.ToString("yyyyMMMddHHmmss"));
            }
            else if (strHdnMarketShareReportId == "6")
            {
                RptTitle = string.Format("Large Group Market Initiative Report_{0}", DateTime.Now.ToString("yyyyMMMddHHmmss"));
            }
            else if (strHdnMarketShareReportId == "7")
            {
                RptTitle = string.Format("Consolidated Report_{0}", DateTime.Now.ToString("yyyyMMMddHHmmss"));
            }

            string Url = "AddFavouriteReport.aspx?ControlId=" + ControlId + "&RptTitle=" + RptTitle + " &selection=''&ReportHead=''&ID=" + dtTimeStamp;
            string Script11 = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=565,left=200,top=50\");mywin.location.href=\"" + Url + "\";mywin.focus();</script>";
            // Response.Write emits the script ahead of the page markup in the response, so it runs
            // as the page loads in the browser.
            Response.Write(Script11);
        }

        /// <summary>
        /// Formats table 0 in place from column 2 on: the last row's non-empty cells get "%"
        /// appended, and other non-empty cells are parsed as doubles and stored as truncated ints,
        /// so "45.8" becomes 45. AcceptChanges then marks every row unchanged, and the same DataSet
        /// object is returned.
        /// </summary>
        protected DataSet UpdateNumerics(DataSet dsMarketShare)
        {
            strCellValue = string.Empty;
            int cellValue = 0;
            double strCellValueDouble = 0.0;
            try
            {
                for (int r = 0; r < dsMarketShare.Tables[0].Rows.Count; r++)
                {
                    // Columns 0 and 1 are left as they are.
                    for (int c = 2; c < dsMarketShare.Tables[0].Columns.Count; c++)
                    {
                        strCellValue = dsMarketShare.Tables[0].Rows[r][c].ToString();
                        if (r == dsMarketShare.Tables[0].Rows.Count - 1)
                        {
                            if (!string.IsNullOrEmpty(strCellValue))
                            {
                                dsMarketShare.Tables[0].Rows[r][c] = strCellValue + "%";
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(strCellValue))
                            {
                                strCellValueDouble = Convert.ToDouble(strCellValue);
                                cellValue = (int)strCellValueDouble;
                                dsMarketShare.Tables[0].Rows[r][c] = cellValue;
                            }
                        }
                    }
                }
                // Skipped when a conversion throws, since the catch follows it; cells converted
                // before the failure keep their new values.
                dsMarketShare.AcceptChanges();
            }
            catch (Exception ex)
            {
                export.WriteToLog("MarketSharePerformance.aspx.cs:In UpdateNumerics() Function", (ex.InnerException ?? ex).Message.ToString());
            }
            return dsMarketShare;
        }

        /// <summary>
        /// Builds an Excel workbook through COM interop with five named sheets and fills them from
        /// the DataSet in table order. Tables that are not grids mark the start of the next report:
        /// they set strMaxVoucherDate from their first cell and advance cntDnloadMstCriteria, and
        /// that counter picks the sheet for the next grid. The finally block saves the workbook to
        /// filePath and quits Excel whether or not the fill succeeded.
        /// </summary>
        protected void ExportToExcel(DataSet dsMarketPerformance, string filePath, string fileName)
        {
            strFileName = string.Empty;
            ReportTitle = string.Empty;
            strCellValue = string.Empty;
            strMaxInvoiceDate = string.Empty;
            int j = 0;
            int fltrcount = 0;
            int FinalRowCount = 0;
            strHdnMarketShareReportId = hdnMarketShareReportId.Value.ToString();
            dtMarketSharePerformance = new DataTable();
            dtMarketVolumePerformance = new DataTable();
            dtMarketCoveragePerformance = new DataTable();
            dtWallbayInitiative = new DataTable();
            dtMarketLargeGroupInitiative = new DataTable();
            // Excel is started before the try, so a failure here leaves nothing for the finally
            // block to close and the exception reaches the caller.
            Excel._Application excelApp = new Excel.Application();
            Excel._Workbook excelWorkBook = excelApp.Workbooks.Add(Type.Missing);
            try
            {
                Excel._Worksheet excelWorkSheetMarketSharePerformance = null;
                Excel._Worksheet excelWorkSheetMarketVolumePerformance = null;
                Excel._Worksheet excelWorkSheetMarketCoveragePerformance = null;
                Excel._Worksheet excelWorkSheetWallbayInitiative = null;
                Excel._Worksheet excelWorkSheetMarketLargeGroupInitiative = null;

                // Add a new worksheet.
                if (excelWorkSheetMarketSharePerformance != null)
                {
                    excelWorkSheetMarketSharePerformance = (Excel._Worksheet)excelWorkBook.Worksheets.Add(System.Reflection.Missing.Value, excelWorkSheetMarketSharePerformance, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
                }
                else
                {
                    excelWorkSheetMarketSharePerformance = (Excel._Worksheet)excelWorkBook.ActiveSheet;
                }
                // Rename the worksheet.
                excelWorkSheetMarketSharePerformance.Name = "MarketSharePerformance ";

                // Each Add places its sheet directly after the first sheet, so later sheets sit
                // nearer the first one; among the five named sheets the tab order ends as
                // MarketSharePerformance, MarketLargeGroupInitiative, WallbayInitiative,
                // MarketCoveragePerformance, MarketVolumePerformance.
                excelWorkSheetMarketVolumePerformance = (Excel._Worksheet)excelWorkBook.Worksheets.Add(System.Reflection.Missing.Value, excelWorkSheetMarketSharePerformance, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
                excelWorkSheetMarketVolumePerformance.Name = "MarketVolumePerformance";

                excelWorkSheetMarketCoveragePerformance = (Excel._Worksheet)excelWorkBook.Worksheets.Add(System.Reflection.Missing.Value, excelWorkSheetMarketSharePerformance, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
                excelWorkSheetMarketCoveragePerformance.Name = "MarketCoveragePerformance";

                excelWorkSheetWallbayInitiative = (Excel._Worksheet)excelWorkBook.Worksheets.Add(System.Reflection.Missing.Value, excelWorkSheetMarketSharePerformance, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
                excelWorkSheetWallbayInitiative.Name = "WallbayInitiative";

                excelWorkSheetMarketLargeGroupInitiative = (Excel._Worksheet)excelWorkBook.Worksheets.Add(System.Reflection.Missing.Value, excelWorkSheetMarketSharePerformance, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
                excelWorkSheetMarketLargeGroupInitiative.Name = "MarketLargeGroupInitiative";

                strTableName = string.Empty;

                Excel.Range StartingCell, EndingCell, destRange;
                // Counts the non-grid tables seen so far. With tables arriving as marker, grid,
                // marker, grid and so on, the grids land on sheets 1, 2, 3 and 4 in turn; the
                // report 4 branch also writes the following table and adds one, so the next marker
                // brings the count to 6 for the large group sheet. A grid met while the count
                // matches no branch is not written.
                int cntDnloadMstCriteria = 0;

                for (int i = 1; i < dsMarketPerformance.Tables.Count; i++)
                {
                    strTableName = string.Empty;
                    if (!(dsMarketPerformance.Tables[0].Rows[i - 1][0].ToString()).ToLower().Contains("max invoice date"))
                    {
                        strTableName = dsMarketPerformance.Tables[0].Rows[i - 1][0].ToString();
                    }
                    // Grids need more than one row and more than one column; a table with a single
                    // data row counts as a marker here, unlike in CreateExportString.
                    if (dsMarketPerformance.Tables[i].Rows.Count > 1 && dsMarketPerformance.Tables[i].Columns.Count > 1)
                    {
                        preValue = string.Empty;
                        bool flag = false;
                        List<string> larray;
                        List<string> colalArray = new List<string>();

                        // Flags merged headers when two neighbouring column names share the text
                        // before "_": Region, Sales_Target, Sales_Actual sets the flag, while
                        // Region, Sales_Target, Share_Pct leaves it false and the header row lists
                        // raw names.
                        foreach (DataColumn dc in dsMarketPerformance.Tables[i].Columns)
                        {
                            colalArray.Add(dc.ColumnName.ToString());

                            if (dc.ColumnName.ToString().Contains("_"))
                            {
                                larray = new List<string>(dc.ColumnName.ToString().Split('_'));
                                if (!string.IsNullOrEmpty(preValue))
                                {
                                    if (preValue.Equals(larray[0]))
                                    {
                                        flag = true;
                                    }
                                    else
                                    {
                                        preValue = string.Empty;
                                    }
                                }
                                preValue = larray[0];
                            }
                            else
                            {
                                preValue = string.Empty;
                            }
                        }
                        Dictionary<string, int> lValue;
                        List<string> mainarray;
                        List<int> pos;
                        int paernt;
                        lValue = new Dictionary<string, int>();
                        mainarray = new List<string>();
                        pos = new List<int>();
                        paernt = 0;
                        // j counts grids; sheet 1's rows continue from it, while the other
                        // branches restart j at 1.
                        j = j + 1;
                        // Maps each prefix to its column count and each plain column to 0, and
                        // records each suffix with its 1-based column position. Region,
                        // Sales_Target, Sales_Actual gives lValue Region 0 and Sales 2, mainarray
                        // Target and Actual, and pos 2 and 3. A name like A_B_C contributes prefix
                        // A and suffix B. Adding a plain column whose name is already a key throws
                        // ArgumentException.
                        if (flag)
                        {
                            foreach (string column in colalArray)
                            {
                                paernt = paernt + 1;
                                if (column.Contains("_"))
                                {
                                    larray = new List<string>(column.Split('_'));

                                    string resultvalue3 = string.Empty;
                                    string resultvalue4 = string.Empty;
                                    resultvalue3 = larray[0];
                                    resultvalue4 = larray[1];
                                    if (!lValue.Keys.Contains(resultvalue3))
                                        lValue.Add(resultvalue3, 1);
                                    else
                                        lValue[resultvalue3] = lValue[resultvalue3] + 1;

                                    mainarray.Add(resultvalue4);
                                    pos.Add(paernt);
                                }
                                else
                                {
                                    lValue.Add(column, 0);
                                }
                            }
                        }

                        // Sheet 1 layout from row j: an optional "Data updated till" line, a
                        // "Generated on" line, a blank row, the group row, the suffix row, then
                        // the data.
                        if (cntDnloadMstCriteria == 1)
                        {
                            if (!string.IsNullOrEmpty(strMaxVoucherDate))
                            {
                                j = j + 1;
                                excelWorkSheetMarketSharePerformance.get_Range(excelWorkSheetMarketSharePerformance.Cells[j, 1], excelWorkSheetMarketSharePerformance.Cells[j, colalArray.Count]);
                                excelWorkSheetMarketSharePerformance.Cells[j, 1] = "Data updated till " + strMaxVoucherDate;
                            }
                            j = j + 1;
                            excelWorkSheetMarketSharePerformance.get_Range(excelWorkSheetMarketSharePerformance.Cells[j, 1], excelWorkSheetMarketSharePerformance.Cells[j, colalArray.Count]);
                            excelWorkSheetMarketSharePerformance.Cells[j, 1] = "Generated on " + System.DateTime.Now.ToString();
                            j = j + 2;
                            fltrcount = 0;
                            start = 1;
                            //For Merging 1st Row Values
                            if (flag)
                            {
                                // Each key fills the cells from start to fltrcount: Region covers
                                // column 1, then Sales covers columns 2 to 3 with its name written
                                // in column 3, and that range is merged across.
                                foreach (KeyValuePair<string, int> pair in lValue)
                                {
                                    start = fltrcount + 1;
                                    if (pair.Value.ToString().Equals("0"))
                                    {
                                        fltrcount = fltrcount + 1;
                                    }
                                    else
                                    {
                                        fltrcount = fltrcount + (Convert.ToInt16(pair.Value));
                                    }
                                    excelWorkSheetMarketSharePerformance.Cells[j, fltrcount] = pair.Key.ToString();
                                    excelWorkSheetMarketSharePerformance.get_Range(excelWorkSheetMarketSharePerformance.Cells[j, start], excelWorkSheetMarketSharePerformance.Cells[j, fltrcount]).Merge(true);

                                }
                            }
                            else
                            {
                                for (int f = 0; f < colalArray.Count; f++)
                                {
                                    excelWorkSheetMarketSharePerformance.Cells[j, f + 1] = colalArray[f];
                                }
                            }
                            j = j + 1;
                            start = 0;
                            // Suffixes go in the row below at their original column positions, so
                            // Target lands in column 2 and Actual in column 3.
                            for (int i1 = 0; i1 < mainarray.Count; i1++)
                            {
                                strCellValue = mainarray[i1].ToString();
                                paernt = pos[i1];
                                fltrcount = Convert.ToInt32(paernt.ToString());
                                excelWorkSheetMarketSharePerformance.Cells[j, fltrcount] = strCellValue;
                            }
                            int k = 0;
                            j = j + 1;
                            FinalRowCount = j;
                            // The array has one more row than the table, and the target range runs
                            // from FinalRowCount to FinalRowCount plus the row count, which is the
                            // same number of rows, so the extra row stays empty.
                            object[,] data = new object[dsMarketPerformance.Tables[i].Rows.Count + 1, colalArray.Count];
                            foreach (DataRow dr in dsMarketPerformance.Tables[i].Rows)
                            {
                                int cellPos = 0;
                                foreach (DataColumn dc in dsMarketPerformance.Tables[i].Columns)
                                {
                                    strCellValue = dr[dc].ToString();
                                    if (IsNumber(strCellValue))
                                    {
                                        if (strCellValue.Contains("."))
                                        {
                                            data[k, cellPos] = Convert.ToDecimal(strCellValue);
                                        }
                                        else
                                        {
                                            data[k, cellPos] = Convert.ToDouble(strCellValue);
                                        }
                                    }
                                    else
                                    {
                                        data[k, cellPos] = strCellValue;
                                    }
                                    data[k, cellPos] = strCellValue;
                                    cellPos = cellPos + 1;
                                }
                                k++;
                            }
                            StartingCell = excelWorkSheetMarketSharePerformance.get_Range(excelWorkSheetMarketSharePerformance.Cells[FinalRowCount, 1], excelWorkSheetMarketSharePerformance.Cells[FinalRowCount, 1]);
                            EndingCell = excelWorkSheetMarketSharePerformance.get_Range(excelWorkSheetMarketSharePerformance.Cells[FinalRowCount, 1], excelWorkSheetMarketSharePerformance.Cells[dsMarketPerformance.Tables[i].Rows.Count + FinalRowCount, colalArray.Count]);
                            destRange = excelWorkSheetMarketSharePerformance.get_Range(StartingCell, EndingCell);
                            // One Value2 assignment writes the whole block in a single COM call
                            // instead of one call per cell.
                            destRange.Value2 = data;
                        }
                        else if (cntDnloadMstCriteria == 2)
                        {
                            // Sheets after the first start at row 1, so the optional date line
                            // lands on row 2.
                            j = 1;
                            if (!string.IsNullOrEmpty(strMaxVoucherDate))
                            {
                                j = j + 1;
                                excelWorkSheetMarketVolumePerformance.get_Range(excelWorkSheetMarketVolumePerformance.Cells[j, 1], excelWorkSheetMarketVolumePerformance.Cells[j, colalArray.Count]);
                                excelWorkSheetMarketVolumePerformance.Cells[j, 1] = "Data updated till " + strMaxVoucherDate;
                            }
                            j = j + 1;
                            excelWorkSheetMarketVolumePerformance.get_Range(excelWorkSheetMarketVolumePerformance.Cells[j, 1], excelWorkSheetMarketVolumePerformance.Cells[j, colalArray.Count]);
                            excelWorkSheetMarketVolumePerformance.Cells[j, 1] = "Generated on " + System.DateTime.Now.ToString();
                            j = j + 2;
                            fltrcount = 0;
                            start = 1;
                            //For Merging 1st Row Values
                            if (flag)
                            {
                                foreach (KeyValuePair<string, int> pair in lValue)
                                {
                                    start = fltrcount + 1;
                                    if (pair.Value.ToString().Equals("0"))
                                    {
                                        fltrcount = fltrcount + 1;
                                    }
                                    else
                                    {
                                        fltrcount = fltrcount + (Convert.ToInt16(pair.Value));
                                    }
                                    excelWorkSheetMarketVolumePerformance.Cells[j, fltrcount] = pair.Key.ToString();
                                    excelWorkSheetMarketVolumePerformance.get_Range(excelWorkSheetMarketVolumePerformance.Cells[j, start], excelWorkSheetMarketVolumePerformance.Cells[j, fltrcount]).Merge(true);

                                }
                                // Here the step down to the suffix row happens only with merged
                                // headers; without them mainarray is empty, so the suffix loop
                                // writes nothing.
                                j = j + 1;
                            }
                            else
                            {
                                for (int f = 0; f < colalArray.Count; f++)
                                {
                                    excelWorkSheetMarketVolumePerformance.Cells[j, f + 1] = colalArray[f];
                                }
                            }
                            start = 0;

                            for (int i1 = 0; i1 < mainarray.Count; i1++)
                            {
                                strCellValue = mainarray[i1].ToString();
                                paernt = pos[i1];
                                fltrcount = Convert.ToInt32(paernt.ToString());
                                excelWorkSheetMarketVolumePerformance.Cells[j, fltrcount] = strCellValue;
                            }
                            int k = 0;
                            j = j + 1;
                            FinalRowCount = j;
                            object[,] data = new object[dsMarketPerformance.Tables[i].Rows.Count + 1, colalArray.Count];
                            foreach (DataRow dr in dsMarketPerformance.Tables[i].Rows)
                            {
                                int cellPos = 0;
                                foreach (DataColumn dc in dsMarketPerformance.Tables[i].Columns)
                                {
                                    strCellValue = dr[dc].ToString();
                                    if (IsNumber(strCellValue))
                                    {
                                        if (strCellValue.Contains("."))
                                        {
                                            data[k, cellPos] = Convert.ToDecimal(strCellValue);
                                        }
                                        else
                                        {
                                            data[k, cellPos] = Convert.ToDouble(strCellValue);
                                        }
                                    }
                                    else
                                    {
                                        data[k, cellPos] = strCellValue;
                                    }
                                    data[k, cellPos] = strCellValue;
                                    cellPos = cellPos + 1;
                                }
                                k++;
                            }
                            StartingCell = excelWorkSheetMarketVolumePerformance.get_Range(excelWorkSheetMarketVolumePerformance.Cells[FinalRowCount, 1], excelWorkSheetMarketVolumePerformance.Cells[FinalRowCount, 1]);
                            EndingCell = excelWorkSheetMarketVolumePerformance.get_Range(excelWorkSheetMarketVolumePerformance.Cells[FinalRowCount, 1], excelWorkSheetMarketVolumePerformance.Cells[dsMarketPerformance.Tables[i].Rows.Count + FinalRowCount, colalArray.Count]);
                            destRange = excelWorkSheetMarketVolumePerformance.get_Range(StartingCell, EndingCell);
                            destRange.Value2 = data;
                        }
                        else if (cntDnloadMstCriteria == 3)
                        {
                            j = 1;
                            if (!string.IsNullOrEmpty(strMaxVoucherDate))
                            {
                                j = j + 1;
                                excelWorkSheetMarketCoveragePerformance.get_Range(excelWorkSheetMarketCoveragePerformance.Cells[j, 1], excelWorkSheetMarketCoveragePerformance.Cells[j, colalArray.Count]);
                                excelWorkSheetMarketCoveragePerformance.Cells[j, 1] = "Data updated till " + strMaxVoucherDate;
                            }
                            j = j + 1;
                            excelWorkSheetMarketCoveragePerformance.get_Range(excelWorkSheetMarketCoveragePerformance.Cells[j, 1], excelWorkSheetMarketCoveragePerformance.Cells[j, colalArray.Count]);
                            excelWorkSheetMarketCoveragePerformance.Cells[j, 1] = "Generated on " + System.DateTime.Now.ToString();
                            j = j + 2;
                            fltrcount = 0;
                            start = 1;
                            //For Merging 1st Row Values
                            if (flag)
                            {
                                foreach (KeyValuePair<string, int> pair in lValue)
                                {
                                    start = fltrcount + 1;
                                    if (pair.Value.ToString().Equals("0"))
                                    {
                                        fltrcount = fltrcount + 1;
                                    }
                                    else
                                    {
                                        fltrcount = fltrcount + (Convert.ToInt16(pair.Value));
                                    }
                                    excelWorkSheetMarketCoveragePerformance.Cells[j, fltrcount] = pair.Key.ToString();
                                    excelWorkSheetMarketCoveragePerformance.get_Range(excelWorkSheetMarketCoveragePerformance.Cells[j, start], excelWorkSheetMarketCoveragePerformance.Cells[j, fltrcount]).Merge(true);

                                }
                                j = j + 1;
                            }
                            else
                            {
                                for (int f = 0; f < colalArray.Count; f++)
                                {
                                    excelWorkSheetMarketCoveragePerformance.Cells[j, f + 1] = colalArray[f];
                                }
                            }
                            start = 0;

                            for (int i1 = 0; i1 < mainarray.Count; i1++)
                            {
                                strCellValue = mainarray[i1].ToString();
                                paernt = pos[i1];
                                fltrcount = Convert.ToInt32(paernt.ToString());
                                excelWorkSheetMarketCoveragePerformance.Cells[j, fltrcount] = strCellValue;
                            }
                            int k = 0;
                            j = j + 1;
                            FinalRowCount = j;
                            object[,] data = new object[dsMarketPerformance.Tables[i].Rows.Count + 1, colalArray.Count];
                            foreach (DataRow dr in dsMarketPerformance.Tables[i].Rows)
                            {
                                int cellPos = 0;
                                foreach (DataColumn dc in dsMarketPerformance.Tables[i].Columns)
                                {
                                    strCellValue = dr[dc].ToString();
                                    if (IsNumber(strCellValue))
                                    {
                                        if (strCellValue.Contains("."))
                                        {
                                            data[k, cellPos] = Convert.ToDecimal(strCellValue);
                                        }
                                        else
                                        {
                                            data[k, cellPos] = Convert.ToDouble(strCellValue);
                                        }
                                    }
                                    else
                                    {
                                        data[k, cellPos] = strCellValue;
                                    }
                                    data[k, cellPos] = strCellValue;
                                    cellPos = cellPos + 1;
                                }
                                k++;
                            }
                            StartingCell = excelWorkSheetMarketCoveragePerformance.get_Range(excelWorkSheetMarketCoveragePerformance.Cells[FinalRowCount, 1], excelWorkSheetMarketCoveragePerformance.Cells[FinalRowCount, 1]);
                            EndingCell = excelWorkSheetMarketCoveragePerformance.get_Range(excelWorkSheetMarketCoveragePerformance.Cells[FinalRowCount, 1], excelWorkSheetMarketCoveragePerformance.Cells[dsMarketPerformance.Tables[i].Rows.Count + FinalRowCount, colalArray.Count]);
                            destRange = excelWorkSheetMarketCoveragePerformance.get_Range(StartingCell, EndingCell);
                            destRange.Value2 = data;
                        }
                        else if (cntDnloadMstCriteria == 4)
                        {
                            j = 1;
                            if (!string.IsNullOrEmpty(strMaxVoucherDate))
                            {
                                j = j + 1;
                                excelWorkSheetWallbayInitiative.get_Range(excelWorkSheetWallbayInitiative.Cells[j, 1], excelWorkSheetWallbayInitiative.Cells[j, colalArray.Count]);
                                excelWorkSheetWallbayInitiative.Cells[j, 1] = "Data updated till " + strMaxVoucherDate;
                            }
                            j = j + 1;
                            excelWorkSheetWallbayInitiative.get_Range(excelWorkSheetWallbayInitiative.Cells[j, 1], excelWorkSheetWallbayInitiative.Cells[j, colalArray.Count]);
                            excelWorkSheetWallbayInitiative.Cells[j, 1] = "Generated on " + System.DateTime.Now.ToString();
                            j = j + 2;
                            fltrcount = 0;
                            start = 1;
                            //For Merging 1st Row Values
                            if (flag)
                            {
                                foreach (KeyValuePair<string, int> pair in lValue)
                                {
                                    start = fltrcount + 1;
                                    if (pair.Value.ToString().Equals("0"))
                                    {
                                        fltrcount = fltrcount + 1;
                                    }
                                    else
                                    {
                                        fltrcount = fltrcount + (Convert.ToInt16(pair.Value));
                                    }
                                    excelWorkSheetWallbayInitiative.Cells[j, fltrcount] = pair.Key.ToString();
                                    excelWorkSheetWallbayInitiative.get_Range(excelWorkSheetWallbayInitiative.Cells[j, start], excelWorkSheetWallbayInitiative.Cells[j, fltrcount]).Merge(true);

                                }
                                j = j + 1;
                            }
                            else
                            {
                                for (int f = 0; f < colalArray.Count; f++)
                                {
                                    excelWorkSheetWallbayInitiative.Cells[j, f + 1] = colalArray[f];
                                }
                            }
                            start = 0;

                            for (int i1 = 0; i1 < mainarray.Count; i1++)
                            {
                                strCellValue = mainarray[i1].ToString();
                                paernt = pos[i1];
                                fltrcount = Convert.ToInt32(paernt.ToString());
                                excelWorkSheetWallbayInitiative.Cells[j, fltrcount] = strCellValue;
                            }
                            int k = 0;
                            j = j + 1;
                            FinalRowCount = j;
                            object[,] data = new object[dsMarketPerformance.Tables[i].Rows.Count + 1, colalArray.Count];
                            foreach (DataRow dr in dsMarketPerformance.Tables[i].Rows)
                            {
                                int cellPos = 0;
                                foreach (DataColumn dc in dsMarketPerformance.Tables[i].Columns)
                                {
                                    strCellValue = dr[dc].ToString();
                                    if (IsNumber(strCellValue))
                                    {
                                        if (strCellValue.Contains("."))
                                        {
                                            data[k, cellPos] = Convert.ToDecimal(strCellValue);
                                        }
                                        else
                                        {
                                            data[k, cellPos] = Convert.ToDouble(strCellValue);
                                        }
                                    }
                                    else
                                    {
                                        data[k, cellPos] = strCellValue;
                                    }
                                    data[k, cellPos] = strCellValue;
                                    cellPos = cellPos + 1;
                                }
                                k++;
                                // On the wallbay sheet j also advances per data row, so after the
                                // gap added below the second grid starts beneath the first grid's
                                // block.
                                j = j + 1;
                            }
                            StartingCell = excelWorkSheetWallbayInitiative.get_Range(excelWorkSheetWallbayInitiative.Cells[FinalRowCount, 1], excelWorkSheetWallbayInitiative.Cells[FinalRowCount, 1]);
                            EndingCell = excelWorkSheetWallbayInitiative.get_Range(excelWorkSheetWallbayInitiative.Cells[FinalRowCount, 1], excelWorkSheetWallbayInitiative.Cells[dsMarketPerformance.Tables[i].Rows.Count + FinalRowCount, colalArray.Count]);
                            destRange = excelWorkSheetWallbayInitiative.get_Range(StartingCell, EndingCell);
                            destRange.Value2 = data;

                            //For Wallbay Other Metrics
                            colalArray = new List<string>(); //To Refresh Collection
                            // The table after the current one is written to the same sheet with
                            // the same header steps; flag and preValue start from the values left
                            // by the first grid.
                            foreach (DataColumn dc in dsMarketPerformance.Tables[i + 1].Columns)
                            {
                                colalArray.Add(dc.ColumnName.ToString());

                                if (dc.ColumnName.ToString().Contains("_"))
                                {
                                    larray = new List<string>(dc.ColumnName.ToString().Split('_'));
                                    if (!string.IsNullOrEmpty(preValue))
                                    {
                                        if (preValue.Equals(larray[0]))
                                        {
                                            flag = true;
                                        }
                                        else
                                        {
                                            preValue = string.Empty;
                                        }
                                    }
                                    preValue = larray[0];
                                }
                                else
                                {
                                    preValue = string.Empty;
                                }
                            }

                            lValue = new Dictionary<string, int>();
                            mainarray = new List<string>();
                            pos = new List<int>();
                            paernt = 0;
                            //For Merging 1st Row Values

                            if (flag)
                            {
                                foreach (string column in colalArray)
                                {
                                    paernt = paernt + 1;
                                    if (column.Contains("_"))
                                    {
                                        larray = new List<string>(column.Split('_'));

                                        string resultvalue3 = string.Empty;
                                        string resultvalue4 = string.Empty;
                                        resultvalue3 = larray[0];
                                        resultvalue4 = larray[1];
                                        if (!lValue.Keys.Contains(resultvalue3))
                                            lValue.Add(resultvalue3, 1);
                                        else
                                            lValue[resultvalue3] = lValue[resultvalue3] + 1;

                                        mainarray.Add(resultvalue4);
                                        pos.Add(paernt);
                                    }
                                    else
                                    {
                                        lValue.Add(column, 0);
                                    }
                                }
                            }
                            j = j + 2;
                            fltrcount = 0;
                            start = 1;

                            if (flag)
                            {
                                foreach (KeyValuePair<string, int> pair in lValue)
                                {
                                    start = fltrcount + 1;
                                    if (pair.Value.ToString().Equals("0"))
                                    {
                                        fltrcount = fltrcount + 1;
                                    }
                                    else
                                    {
                                        fltrcount = fltrcount + (Convert.ToInt16(pair.Value));
                                    }
                                    excelWorkSheetWallbayInitiative.Cells[j, fltrcount] = pair.Key.ToString();
                                    excelWorkSheetWallbayInitiative.get_Range(excelWorkSheetWallbayInitiative.Cells[j, start], excelWorkSheetWallbayInitiative.Cells[j, fltrcount]).Merge(true);

                                }
                                j = j + 1;
                            }
                            else
                            {
                                for (int f = 0; f < colalArray.Count; f++)
                                {
                                    excelWorkSheetWallbayInitiative.Cells[j, f + 1] = colalArray[f];
                                }
                            }
                            start = 0;

                            for (int i1 = 0; i1 < mainarray.Count; i1++)
                            {
                                strCellValue = mainarray[i1].ToString();
                                paernt = pos[i1];
                                fltrcount = Convert.ToInt32(paernt.ToString());
                                excelWorkSheetWallbayInitiative.Cells[j, fltrcount] = strCellValue;
                            }
                            k = 0;
                            j = j + 1;
                            FinalRowCount = j;
                            data = new object[dsMarketPerformance.Tables[i+1].Rows.Count + 1, colalArray.Count];
                            foreach (DataRow dr in dsMarketPerformance.Tables[i+1].Rows)
                            {
                                int cellPos = 0;
                                foreach (DataColumn dc in dsMarketPerformance.Tables[i + 1].Columns)
                                {
                                    strCellValue = dr[dc].ToString();
                                    if (IsNumber(strCellValue))
                                    {
                                        if (strCellValue.Contains("."))
                                        {
                                            data[k, cellPos] = Convert.ToDecimal(strCellValue);
                                        }
                                        else
                                        {
                                            data[k, cellPos] = Convert.ToDouble(strCellValue);
                                        }
                                    }
                                    else
                                    {
                                        data[k, cellPos] = strCellValue;
                                    }
                                    data[k, cellPos] = strCellValue;
                                    cellPos = cellPos + 1;
                                }
                                k++;
                            }
                            StartingCell = excelWorkSheetWallbayInitiative.get_Range(excelWorkSheetWallbayInitiative.Cells[FinalRowCount, 1], excelWorkSheetWallbayInitiative.Cells[FinalRowCount, 1]);
                            EndingCell = excelWorkSheetWallbayInitiative.get_Range(excelWorkSheetWallbayInitiative.Cells[FinalRowCount, 1], excelWorkSheetWallbayInitiative.Cells[dsMarketPerformance.Tables[i +1].Rows.Count + FinalRowCount, colalArray.Count]);
                            destRange = excelWorkSheetWallbayInitiative.get_Range(StartingCell, EndingCell);
                            destRange.Value2 = data;

                            // The extra increment makes the next marker table move the count to 6,
                            // the large group branch. The loop still visits table i+1 itself
                            // afterwards, and with the count at 5 no branch writes it again.
                            cntDnloadMstCriteria++;
                        }
                        else if (cntDnloadMstCriteria == 6)
                        {
                            j = 1;
                            if (!string.IsNullOrEmpty(strMaxVoucherDate))
                            {
                                j = j + 1;
                                excelWorkSheetMarketLargeGroupInitiative.get_Range(excelWorkSheetMarketLargeGroupInitiative.Cells[j, 1], excelWorkSheetMarketLargeGroupInitiative.Cells[j, colalArray.Count]);
                                excelWorkSheetMarketLargeGroupInitiative.Cells[j, 1] = "Data updated till " + strMaxVoucherDate;
                            }
                            j = j + 1;
                            excelWorkSheetMarketLargeGroupInitiative.get_Range(excelWorkSheetMarketLargeGroupInitiative.Cells[j, 1], excelWorkSheetMarketLargeGroupInitiative.Cells[j, colalArray.Count]);
                            excelWorkSheetMarketLargeGroupInitiative.Cells[j, 1] = "Generated on " + System.DateTime.Now.ToString();
                            j = j + 2;
                            fltrcount = 0;
                            start = 1;
                            //For Merging 1st Row Values
                            if (flag)
                            {
                                foreach (KeyValuePair<string, int> pair in lValue)
                                {
                                    start = fltrcount + 1;
                                    if (pair.Value.ToString().Equals("0"))
                                    {
                                        fltrcount = fltrcount + 1;
                                    }
                                    else
                                    {
                                        fltrcount = fltrcount + (Convert.ToInt16(pair.Value));
                                    }
                                    excelWorkSheetMarketLargeGroupInitiative.Cells[j, fltrcount] = pair.Key.ToString();
                                    excelWorkSheetMarketLargeGroupInitiative.get_Range(excelWorkSheetMarketLargeGroupInitiative.Cells[j, start], excelWorkSheetMarketLargeGroupInitiative.Cells[j, fltrcount]).Merge(true);

                                }
                                j = j + 1;
                            }
                            else
                            {
                                for (int f = 0; f < colalArray.Count; f++)
                                {
                                    excelWorkSheetMarketLargeGroupInitiative.Cells[j, f + 1] = colalArray[f];
                                }
                            }
                            start = 0;

                            for (int i1 = 0; i1 < mainarray.Count; i1++)
                            {
                                strCellValue = mainarray[i1].ToString();
                                paernt = pos[i1];
                                fltrcount = Convert.ToInt32(paernt.ToString());
                                excelWorkSheetMarketLargeGroupInitiative.Cells[j, fltrcount] = strCellValue;
                            }
                            int k = 0;
                            j = j + 1;
                            FinalRowCount = j;
                            object[,] data = new object[dsMarketPerformance.Tables[i].Rows.Count + 1, colalArray.Count];
                            foreach (DataRow dr in dsMarketPerformance.Tables[i].Rows)
                            {
                                int cellPos = 0;
                                foreach (DataColumn dc in dsMarketPerformance.Tables[i].Columns)
                                {
                                    strCellValue = dr[dc].ToString();
                                    if (IsNumber(strCellValue))
                                    {
                                        if (strCellValue.Contains("."))
                                        {
                                            data[k, cellPos] = Convert.ToDecimal(strCellValue);
                                        }
                                        else
                                        {
                                            data[k, cellPos] = Convert.ToDouble(strCellValue);
                                        }
                                    }
                                    else
                                    {
                                        data[k, cellPos] = strCellValue;
                                    }
                                    data[k, cellPos] = strCellValue;
                                    cellPos = cellPos + 1;
                                }
                                k++;
                            }
                            StartingCell = excelWorkSheetMarketLargeGroupInitiative.get_Range(excelWorkSheetMarketLargeGroupInitiative.Cells[FinalRowCount, 1], excelWorkSheetMarketLargeGroupInitiative.Cells[FinalRowCount, 1]);
                            EndingCell = excelWorkSheetMarketLargeGroupInitiative.get_Range(excelWorkSheetMarketLargeGroupInitiative.Cells[FinalRowCount, 1], excelWorkSheetMarketLargeGroupInitiative.Cells[dsMarketPerformance.Tables[i].Rows.Count + FinalRowCount, colalArray.Count]);
                            destRange = excelWorkSheetMarketLargeGroupInitiative.get_Range(StartingCell, EndingCell);
                            destRange.Value2 = data;
                        }
                    }
                    else
                    {
                        // A zero-row table makes Rows[0] throw; the catch logs it and the finally
                        // block still saves and quits Excel.
                        strMaxVoucherDate = dsMarketPerformance.Tables[i].Rows[0][0].ToString();
                        cntDnloadMstCriteria++;
                    }
                }
                // The window opens fileName, which the caller supplies separately from filePath.
                string script = "<script language=JavaScript>window.open('" + fileName + "','MarketShareReports','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", script);
                }
            }
            catch (Exception ex)
            {
                export.WriteToLog("MarketSharePerformance.aspx.cs:In ExportToExcel() Function", ex.ToString());
            }
            finally
            {
                // Close with true saves the workbook to filePath; Quit ends the Excel process
                // started at the top of the method.
                excelWorkBook.Close(true, filePath, Type.Missing);
                excelApp.Workbooks.Close();
                excelApp.Quit();
            }
        }

        /// <summary>
        /// Doubles single quotes for SQL string literals and turns null into "", so a'b becomes
        /// a''b.
        /// </summary>
        private static string EscapeQuotes(string value)
        {
            return (value ?? string.Empty).Replace("'", "''");
        }

        /// <summary>
        /// Matches an optional minus, digits, and at most one "." or "," followed by digits: "12",
        /// "-3.5" and "4,25" match, while "1,234.5", ".5", "+1" and "" do not.
        /// </summary>
        private static bool IsNumber(string strValue)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(strValue, @"^-?\d+([.,]\d+)?$");
        }

        /// <summary>
        /// Binds the octroi zone list to every zone in PCustomer, then binds the customer class
        /// list, limited to the ids in the settings row 'PerformanceReportCustomerClass' when that
        /// row has text.
        /// </summary>
        protected void fillCombo()
        {
            lstOctroizone.DataSource = genClass.ExecuteSQL(ConfigurationManager.AppSettings["ConnectionString"], "SELECT DISTINCT OCTROIZONE AS NAME, OCTROIZONEID AS ID FROM PCustomer ORDER BY NAME");
            lstOctroizone.DataTextField = "Name";
            lstOctroizone.DataValueField = "id";
            lstOctroizone.DataBind();

            strQuery = "select name from settings where id='PerformanceReportCustomerClass'";
            string strCustClass = genClass.ReturnScaler(connectionString, strQuery);

            using (OdbcCommand cmd = new OdbcCommand())
            {
                // The page's connection, closed at this point; Fill opens and closes it.
                cmd.Connection = conUrl;
                cmd.CommandType = System.Data.CommandType.Text;

                StringBuilder strQuery1 = new StringBuilder();
                List<OdbcParameter> parameters = new List<OdbcParameter>();

                strQuery1.Append("SELECT DISTINCT CustomerClass AS Name, CustomerClassId AS id FROM PCUSTOMER ");

                // With no setting text no WHERE is added, and every customer class in PCUSTOMER is
                // listed.
                if (!string.IsNullOrEmpty(strCustClass))
                {
                    // Quotes are stripped and the text is split on commas, each piece becoming its
                    // own "?" parameter: "'A','B'" gives A and B and the clause "WHERE
                    // CustomerClassId IN (?, ?)". Spaces after commas are kept, so "'A', 'B'"
                    // yields " B".
                    string[] custClassIds = strCustClass.Replace("'", "").Split(',');
                    strQuery1.Append(" WHERE CustomerClassId IN (");

                    for (int i = 0; i < custClassIds.Length; i++)
                    {
                        string paramName = "@CustomerClassId" + i;
                        // The first marker has no leading comma; the parameter names are only
                        // labels, since ODBC binds by position.
                        strQuery1.Append((i > 0 ? ", " : "") + "?");
                        parameters.Add(new OdbcParameter(paramName, OdbcType.VarChar) { Value = custClassIds[i] });
                    }

                    strQuery1.Append(") ");
                }

                strQuery1.Append("ORDER BY Name");

                cmd.CommandText = strQuery1.ToString();
                cmd.Parameters.AddRange(parameters.ToArray());

                using (OdbcDataAdapter oda = new OdbcDataAdapter(cmd))
                {
                    DataTable dsCustomer = new DataTable();
                    oda.Fill(dsCustomer);

                    lstCustomerClass.DataSource = dsCustomer;
                    lstCustomerClass.DataTextField = "Name";
                    lstCustomerClass.DataValueField = "id";
                    lstCustomerClass.DataBind();
                }
            }
        }
    }
}
