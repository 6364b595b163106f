/*
 * Runs sales, purchase and adjustment dump reports through the stored procedure prDumpReport, then
 * shows the result in a paged grid or exports it as HTML, Excel, CSV or fixed-width text. Criteria
 * come either from the page's own controls or from an uploaded workbook whose Controls and
 * Criteria sheets are checked row by row and turned into id lists and a where clause, which reach
 * the search through Session and ViewState. Each search stores its DataSet in
 * Session["DumpReport"]; paging and every export read it back from there, and ViewState carries
 * the readable criteria lines that exports print above the data. Page_Load checks page access
 * first and sets isAccessDenied, which each event handler tests before acting. On first load it
 * fills the lists, applies defaults from the SETTINGS table and can replay a saved recent report.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Text;
using System.Data.Common;
using System.Data.Odbc;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Microsoft.Office.Interop.Excel;
using System.Web.SessionState;
using System.Globalization;
using System.Collections.Generic;
using System.Data.OleDb;

namespace pridaTia
{
    /// <summary>
    /// Implementing IRequiresSessionState gives the handlers read-write Session, which the page
    /// needs for the cached report, the upload criteria and the export style strings.
    /// </summary>
    public class DumpReports : System.Web.UI.Page, IRequiresSessionState
    {
        protected UserControl_RedirectToLogin ucId;
        protected System.Web.UI.ScriptManager Scriptmanager2;
        protected System.Web.UI.WebControls.Label lblReport;
        protected System.Web.UI.WebControls.RadioButtonList rblDumpReport;
        protected System.Web.UI.WebControls.CheckBox chkIncludeDateValidation;
        protected System.Web.UI.WebControls.CheckBox chkIncludeTransfer;
        protected System.Web.UI.WebControls.CheckBox chkIncludePromotion;
        protected System.Web.UI.WebControls.Label lblDistributor;
        protected System.Web.UI.WebControls.DropDownList ddlDistributor;
        protected System.Web.UI.WebControls.Label lblDivision;
        protected System.Web.UI.WebControls.DropDownList ddlDivision;
        protected System.Web.UI.WebControls.Label lblDate;
        protected System.Web.UI.WebControls.TextBox txtFromDate;
        protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
        protected System.Web.UI.WebControls.Label lblToDate;
        protected System.Web.UI.WebControls.TextBox txtToDate;
        protected AjaxControlToolkit.CalendarExtender CalendarExtender2;
        protected System.Web.UI.WebControls.Label lblOutputIn;
        protected System.Web.UI.WebControls.DropDownList ddlUOM;
        protected System.Web.UI.WebControls.CheckBox chkAdditionalDetails;
        protected System.Web.UI.WebControls.Label lblInvoiceNo;
        protected System.Web.UI.WebControls.TextBox txtInvoiceNo;
        protected System.Web.UI.WebControls.CheckBox chkIncludeExceptionEntries;
        protected System.Web.UI.WebControls.FileUpload fuBrowseExcel;
        protected System.Web.UI.WebControls.Button btnUploadCriteria;
        protected System.Web.UI.WebControls.Button btSearch;
        protected System.Web.UI.WebControls.Button btReset;
        protected System.Web.UI.WebControls.DropDownList cmbFormat;
        protected System.Web.UI.WebControls.Button btnExcel;
        protected System.Web.UI.WebControls.Label lblRecentCriteria;
        protected System.Web.UI.WebControls.Label lblErrorMsg;
        protected System.Web.UI.WebControls.DataGrid dgReport;
        protected Smile.net.DataGridNavigator dgLeftNav;
        protected Smile.net.DataGridNavigator dgCenterNav;
        protected Smile.net.DataGridNavigator dgRightNav;
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        /// <summary>
        /// Runs during the user control's Init, which comes before Page_Load, so the control's
        /// Redirect call happens ahead of the page's own access-rights check.
        /// </summary>
        protected void ucId_Init(Object sender, EventArgs e)
        {
            ucId.Redirect();
        }
        #region Veriables
        /// <summary>
        /// Logging and export helper: its WriteToLog, WriteToReportLog and Export_Master_Excel
        /// calls record errors, page events and each search's timing line, and render the
        /// non-interop Excel output.
        /// </summary>
        private Export exp = new Export();
        /// <summary>
        /// Shared helper for combo fills, single-value lookups, label text and the recent-report
        /// table; throughout the page an empty string from ReturnScaler is treated as "no value
        /// found".
        /// </summary>
        private GenClass genObj = new GenClass();
        /// <summary>
        /// Used only to write the audit entry after a successful search.
        /// </summary>
        private AreaTree areaObj = new AreaTree();
        /// <summary>
        /// Used only for ValidateDate on the From and To dates read from an uploaded workbook.
        /// </summary>
        private Report Move = new Report();
        /// <summary>
        /// Scratch SQL text shared by several methods. FindNameById also overwrites it, so code
        /// that calls FindNameById must not rely on the text it held before the call.
        /// </summary>
        private String query = string.Empty;
        /// <summary>
        /// Working DataSet that FillCombo, the paging handlers and the CSV and text exports each
        /// reassign; it holds whatever was assigned last and is not a lasting cache.
        /// </summary>
        private DataSet ds = new DataSet();
        private int Colno;
        /// <summary>
        /// Text copy of the procedure arguments, saved with the recent-report entry and written
        /// into the report log. The live query binds parameters and does not run this text.
        /// </summary>
        private String execStmt;
        private string DumpReportsDefaultValue = string.Empty;
        /// <summary>
        /// Readable criteria text. btSearch_Click later prefixes it with the distributor, division
        /// and where-clause descriptions joined by '|', and Page_Load splits a saved copy on the
        /// same character.
        /// </summary>
        private string execStmtCriteria = string.Empty;
        private string strQuery;
        /// <summary>
        /// Raw argument list of a saved recent report, split into command parameters when that
        /// report is replayed.
        /// </summary>
        private string RecentReportParameter = string.Empty;
        private DataSet dsResult = new DataSet();
        private string strItemClassification = string.Empty;
        /// <summary>
        /// Created fresh on every request in Page_Load; btSearch_Click opens and closes it around
        /// the search.
        /// </summary>
        private OdbcConnection odbcConn;
        /// <summary>
        /// Start and end of the procedure call, subtracted to get the duration written to the
        /// report log.
        /// </summary>
        private DateTime dtSpExecutionStartTime = DateTime.Now;
        private DateTime dtSpExecutionEndTime = DateTime.Now;
        private DataSet dsDumpReport = new DataSet();
        /// <summary>
        /// True only while an upload runs a search that feeds straight into an export or into the
        /// combined dump; btSearch_Click then skips binding the grid. The upload handler's finally
        /// block clears it.
        /// </summary>
        private bool IsDirectExport = false;
        /// <summary>
        /// Set only inside btnUploadCriteria_Click. It tells btSearch_Click to take the distributor
        /// and division lists from Session instead of the dropdowns. Page fields start fresh on
        /// each request, so the flag never carries over to a later postback.
        /// </summary>
        private bool IsExcelUpload = false;
        /// <summary>
        /// Style attribute values, already wrapped in double quotes by fetchExcelCss, that
        /// ExportDump inserts into its HTML.
        /// </summary>
        private string excelHeader, excelTitle, excelTD, excelTotal, excelMainHeader, excelTable;
        /// <summary>
        /// Tables read from the uploaded workbook, one per sheet, named after the sheet without its
        /// trailing '$'.
        /// </summary>
        private DataSet dsSheetData = new DataSet();
        #endregion

        /// <summary>
        /// Holds the access-rights query that Page_Load builds on each request.
        /// </summary>
        OdbcCommand cm = new OdbcCommand();
        /// <summary>
        /// Read from application settings when the page object is constructed. Convert.ToBoolean
        /// turns a missing key into false and throws on text other than true or false; the value
        /// picks which login page Page_Load redirects to after a failed access check.
        /// </summary>
        Boolean IsOktaLogin = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["IsOktaLogin"]);
        /// <summary>
        /// Typed view of the request's profile object, obtained by a cast.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile
        {
            get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; }
        }
        /// <summary>
        /// Typed view of the request's application instance, obtained by a cast.
        /// </summary>
        protected ASP.global_asax ApplicationInstance
        {
            get
            {
                return (ASP.global_asax)this.Context.ApplicationInstance;
            }
        }
        /// <summary>
        /// Set only when Page_Load has redirected a user without rights. Every event handler
        /// returns at once when it is true, because the page lifecycle still runs after that
        /// redirect.
        /// </summary>
        private bool isAccessDenied;
        /// <summary>
        /// Runs on every request: first the access check, then, on the first load only, list
        /// filling, optional replay of a recent report, upload-control visibility and the
        /// configured defaults.
        /// </summary>
        protected void Page_Load(Object sender, EventArgs e)
        {
            try
            {
                // A separate connection used only for the access check and closed on both the
                // allowed and the denied path.
                OdbcConnection Conn = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);
                OdbcCommand cmd = null;
                string Url = HttpContext.Current.Request.FilePath;

                if (Conn.State == System.Data.ConnectionState.Closed)
                    Conn.Open();
                // Returns a row only if the logged-in user has a CONTROLACCESSRIGHTS entry for the
                // CONTROLMASTER row whose Url matches this page.
                query = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new System.Data.Odbc.OdbcCommand(query, Conn);
                cm.Parameters.Add(new System.Data.Odbc.OdbcParameter("UserId", System.Data.Odbc.OdbcType.VarChar)).Value = (String)Session["LoginId"];
                // Every '/' is removed from the request path before the match: "/DumpReports.aspx"
                // becomes "DumpReports.aspx", and "/app/DumpReports.aspx" becomes
                // "appDumpReports.aspx".
                cm.Parameters.Add(new System.Data.Odbc.OdbcParameter("Url", System.Data.Odbc.OdbcType.VarChar)).Value = Url.Replace("/", "");

                // Looks up only whether the page is registered in CONTROLMASTER at all, whatever
                // the user.
                cmd = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", Conn);
                cmd.Parameters.Add(new System.Data.Odbc.OdbcParameter("Url", System.Data.Odbc.OdbcType.VarChar)).Value = Url.Replace("/", "");
                // Access is refused only when the user has no right and the page is registered; a
                // page missing from CONTROLMASTER stays open to every logged-in user.
                if (cm.ExecuteScalar() == null)
                {
                    if (cmd.ExecuteScalar() != null)
                    {
                        // Redirecting with endResponse false and then calling CompleteRequest
                        // stops the later pipeline stages without throwing, but this page's
                        // lifecycle events still fire, so isAccessDenied is set for the handlers
                        // to check.
                        Response.Redirect("Menu.aspx", false);
                        this.Context.ApplicationInstance.CompleteRequest();
                        isAccessDenied = true;
                        Conn.Close();
                        return;
                    }
                }
                Conn.Close();
                exp.WriteToLog("DumpReports.aspx.cs :Page Load ", "");

            }
            catch (Exception ex)
            {
                // Any exception in the access check sends the browser to one of two login pages,
                // chosen by the login-mode flag read when the page was constructed.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");

                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("DumpReports.aspx.cs :Page Load ", ex.ToString());
            }


            // Session breadcrumbs that record how far loading got; the code updates ErrorPosition
            // after each binding step.
            Session["ErrorLocation"] = "Error in DumpReport.aspx.cs:In Page_Load()";
            Session["ErrorPosition"] = "Before defining the connectionstring";
            try
            {
                String ConnectionString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
                odbcConn = new OdbcConnection(ConnectionString);
                // Everything below runs only on the first GET, because on postbacks the controls
                // restore their values from view state.
                if (!Page.IsPostBack)
                {
                    // Export stays disabled until a search or a replayed report has put a DataSet
                    // in Session["DumpReport"].
                    btnExcel.Enabled = false;
                    lblDivision.Text = genObj.getLabelName("DIVISION");
                    lblDistributor.Text = genObj.getLabelName("DISTRIBUTOR");
                    dgCenterNav.Visible = false;
                    // Both dates default to today in dd-MMM-yyyy, the same format the upload path
                    // writes and validates.
                    txtFromDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
                    txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
                    // Must follow the label assignments above, because FillCombo trims the label
                    // text to build the "All ..." entries.
                    FillCombo();
                    query = "select ID,UOMDescription as Name from UOMMaster";
                    DataSet ds1 = genObj.FillCombo(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "UOMMaster", query);
                    if (ds1.Tables.Count > 0)
                    {
                        ddlUOM.DataSource = ds1;
                        ddlUOM.DataTextField = "Name";
                        ddlUOM.DataValueField = "ID";
                        ddlUOM.DataBind();
                        // Appends a "ReportingUnit" entry with value "0" after the UOMMaster rows
                        // and selects it; Settings may later select another entry by its text.
                        ddlUOM.Items.Add(new ListItem("ReportingUnit", "0"));
                        ddlUOM.SelectedValue = "0";
                    }
                    Session["ErrorPosition"] = "After binding ddlUOM";

                    // Navigators stay hidden until a search or replay returns at least one grid
                    // item.
                    navigatorSetting(false);
                    // DisplayRecent replays a saved report: its saved criteria and argument list
                    // are read back and the procedure runs again without the user pressing Search.
                    if (Request.QueryString["DisplayRecent"] != null)
                    {
                        OdbcDataAdapter odbcDataAdapter = new OdbcDataAdapter();
                        OdbcConnection odbcCon = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                        if (Request.QueryString["DisplayRecent"].ToString() != "")
                        {
                            odbcCon.Open();
                            // Only the text after the last '_' is passed as the record key; for
                            // "abc_12" that is "12". A value without '_' is passed whole, because
                            // LastIndexOf gives -1 and Substring(0) keeps everything.
                            OdbcDataReader odbcReader = genObj.SearchRecentRecord(ConfigurationManager.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                            while (odbcReader.Read())
                            {
                                lblRecentCriteria.Text = (odbcReader["criteria"].ToString());
                                // The criteria string has the
                                // distributor|division|where-clause|criteria layout that
                                // btSearch_Click saves; fewer than four parts makes the indexing
                                // below throw.
                                string[] stRecentCriteria = odbcReader["criteria"].ToString().Split('|');
                                ViewState["distributorCriteriaValue"] = stRecentCriteria[0].ToString();
                                ViewState["divisionCriteriaValue"] = stRecentCriteria[1].ToString();
                                ViewState["whereClauseValue"] = stRecentCriteria[2].ToString();
                                ViewState["ReportCriteria"] = stRecentCriteria[3].ToString();
                                RecentReportParameter = odbcReader["parameter"].ToString();
                                // Binds 15 placeholders, one per argument of the saved list, in
                                // the order btSearch_Click wrote them into execStmt; unlike a live
                                // search it passes no @PortalColumn.
                                OdbcCommand odbcCmd = new OdbcCommand("SET QUOTED_IDENTIFIER OFF EXEC prDumpReport @UserId=?, @SalePurchaseFlag=?, @DistributorID=?, @DivisionId=?, @FromDate=?, @ToDate=?, @OutputIn=?, @ItemClassification=?, @IncludeValidation=?, @IncludePromotion=?, @IncludeTransfer=?, @WhereClause=?, @AdditionalDetails=?, @InvoiceNo=?, @IncludeExceptionEntries=?", odbcCon);
                                // Each match becomes one positional parameter: a single-quoted
                                // item with doubled quotes unescaped, a double-quoted item as is,
                                // or a bare run up to the next comma, trimmed. For 'abc','it''s',x
                                // the values are abc, it's and x.
                                foreach (System.Text.RegularExpressions.Match value in System.Text.RegularExpressions.Regex.Matches(RecentReportParameter, "'((?:[^']|'')*)'|\"([^\"]*)\"|[^,]+"))
                                {
                                    odbcCmd.Parameters.AddWithValue("?", value.Groups[1].Success ? value.Groups[1].Value.Replace("''", "'") : value.Groups[2].Success ? value.Groups[2].Value : value.Value.Trim());
                                }
                                // A new adapter is built for each row read, so when several rows
                                // come back the last one decides the query that runs.
                                odbcDataAdapter = new OdbcDataAdapter(odbcCmd);
                            }
                            // Back to the first page, since the replayed DataSet replaces whatever
                            // the grid showed before.
                            dgReport.CurrentPageIndex = 0;
                            // A CommandTimeout of 0 makes the procedure call wait with no time
                            // limit.
                            odbcDataAdapter.SelectCommand.CommandTimeout = 0;
                            odbcDataAdapter.Fill(dsResult);
                            dgReport.DataSource = dsResult;
                            dgReport.DataBind();
                            if (dgReport.Items.Count > 0)
                            {
                                navigatorSetting(true);
                            }
                            // Cached for paging and exports exactly as a live search would cache
                            // it, and Export is enabled to match.
                            Session["DumpReport"] = dsResult;
                            btnExcel.Enabled = true;
                            if (odbcCon.State == System.Data.ConnectionState.Open)
                            {
                                odbcCon.Close();
                            }

                        }

                    }
                    // The SETTINGS row IsExcelCriteria decides whether the workbook upload
                    // controls are shown.
                    string IsExcelCriteria = genObj.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'IsExcelCriteria'");
                    // An empty value or "false" hides the upload controls and "true" shows them,
                    // in any letter case; other text makes Convert.ToBoolean throw.
                    if (IsExcelCriteria == "" || Convert.ToBoolean(IsExcelCriteria.ToLower()) == false)
                    {
                        fuBrowseExcel.Visible = false;
                        btnUploadCriteria.Visible = false;
                    }
                    else if (Convert.ToBoolean(IsExcelCriteria.ToLower()) == true)
                    {
                        fuBrowseExcel.Visible = true;
                        btnUploadCriteria.Visible = true;
                    }
                    // Runs last so configured defaults override the hard-coded ones above, and
                    // after FillCombo so the dropdown items that Settings looks up by text already
                    // exist.
                    Settings();
                }
            }
            catch (OdbcException odbcE)
            {
                // Only ODBC errors are caught and logged here; other exception types leave
                // Page_Load.
                exp.WriteToLog("DumpReport.aspx.cs:In Page_Load() Function", odbcE.ToString());
            }
        }

        /// <summary>
        /// Rebuilds both dropdowns. Distributors are limited to the user's mapped areas, and with
        /// date validation checked both lists are limited to verified distributor/division pairs;
        /// index 0 is always an "All" entry.
        /// </summary>
        private void FillCombo()
        {
            query = "";
            OdbcConnection odbcOConnection = new OdbcConnection();
            odbcOConnection.ConnectionString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
            try
            {
                String UserId = (String)Session["LoginId"];
                // The session item-classification condition is stored with double quotes, which
                // are turned into single quotes and prefixed with " and " so it can be appended to
                // a WHERE clause.
                if (Session["ItemClassificationCriteria"] != null && Session["ItemClassificationCriteria"].ToString() != "")
                {
                    strItemClassification = " and " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'");
                }
                else
                {
                    strItemClassification = "";
                }
                // Keeps distributors whose area's AreaParentId contains any area id mapped to the
                // user, shown as "name (ERP code)". Single quotes in the user id are doubled
                // before it is placed in the SQL text.
                query = "select distributorid as id,distributor + ' (' + erpcode +')' as contactperson from pdistributor,AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + (UserId ?? "").Replace("'", "''") + "') as a where AreaParentId like ('%' + a.UserAreaId + '%') and pdistributor.AREAID = AreaParentList.Areaid  ";
                // With validation checked, only distributors that have a
                // DistributorDivisionVerification row for a division of an item passing the
                // classification filter are kept.
                if (chkIncludeDateValidation.Checked == true)
                {
                    query = query + " and distributorid in(select distinct distributorid from DistributorDivisionVerification,pitem where DistributorDivisionVerification.divisionid = pitem.divisionid " + strItemClassification + ")";
                }
                query = query + " order by distributor";
                ds = genObj.FillCombo(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "DistributorMaster", query);
                ddlDistributor.DataSource = ds.Tables["DistributorMaster"];
                ddlDistributor.DataTextField = "ContactPerson";
                ddlDistributor.DataValueField = "Id";
                ddlDistributor.DataBind();
                Session["ErrorPosition"] = "After binding ddlDistributor";
                // The label text minus its last two characters names the "All" entry: the label
                // "Distributor :" (13 characters) gives "All Distributor". A label shorter than
                // two characters makes Substring throw.
                ddlDistributor.Items.Insert(0, "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
                ds.Dispose();

                // Distinct divisions from the item table, skipping an empty id or a null name,
                // limited like the distributor list when validation is checked.
                query = "select distinct DIVISIONID,division from pitem where DIVISIONID <> '' and division is not null ";
                if (chkIncludeDateValidation.Checked == true)
                {
                    query = query + " and Divisionid in(select distinct divisionid from DistributorDivisionVerification) ";
                }
                if (Session["ItemClassificationCriteria"] != null && Session["ItemClassificationCriteria"].ToString() != "")
                {
                    query = query + " and " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'");
                }
                query = query + " order by division";
                ds = genObj.FillCombo(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "Division", query);
                ddlDivision.DataSource = ds.Tables["Division"];
                ddlDivision.DataTextField = "division";
                ddlDivision.DataValueField = "DIVISIONID";
                ddlDivision.DataBind();
                Session["ErrorPosition"] = "After binding ddlDivision";
                // Same "All" entry rule as the distributor list; handlers treat SelectedIndex 0 as
                // "all divisions".
                ddlDivision.Items.Insert(0, "All " + lblDivision.Text.Substring(0, lblDivision.Text.Length - 2));
                ds.Dispose();
            }
            catch (OdbcException odbcE)
            {
                exp.WriteToLog("DumpReport.aspx.cs:In FillCombo() Function", odbcE.ToString());
            }
        }


        /// <summary>
        /// Validates dates and the invoice/distributor rule, runs prDumpReport with bound
        /// parameters, caches the result, writes the recent-report, audit and report-log entries
        /// and binds the grid unless a direct export is in progress.
        /// </summary>
        protected void btSearch_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            OdbcConnection odbcOConnection = new OdbcConnection();
            odbcOConnection.ConnectionString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
            string strDistributor = string.Empty;
            string strDivision = string.Empty;
            string strWhereClauseCriteria = string.Empty;
            bool IsValid = true;
            lblErrorMsg.Text = "";
            try
            {
                if (IsExcelUpload == true)
                {
                    if (Session["distributorCriteria"] != null && (String)Session["distributorCriteria"] != "")
                    {
                        strDistributor = (String)Session["distributorCriteria"];
                    }
                    else
                    {
                        strDistributor = "''";
                    }

                }
                // An invoice number needs a specific distributor: from the dropdown in normal use,
                // or from a non-empty upload list during an upload.
                if (txtInvoiceNo.Text.Trim() == "")
                {
                    IsValid = true;
                }
                else if (IsExcelUpload == true)
                {
                    if (txtInvoiceNo.Text.Trim() != "" && strDistributor == "")
                    {
                        IsValid = false;
                    }
                }
                else if (txtInvoiceNo.Text.Trim() != "" && ddlDistributor.SelectedIndex == 0)
                {
                    IsValid = false;
                }
                // Both dates are required. Convert.ToDateTime parses with the server's culture and
                // throws on unreadable text, which ends in the outer catch.
                if (txtFromDate.Text.Trim() != "" && txtToDate.Text.Trim() != "")
                {
                    // Equal dates pass, so a single-day report is allowed.
                    if (Convert.ToDateTime(txtFromDate.Text) <= Convert.ToDateTime(txtToDate.Text.Trim()))
                    {
                        if (IsValid)
                        {
                            // Index 0 is the "All" entry added by FillCombo.
                            if (ddlDistributor.SelectedIndex == 0)
                            {
                                if (IsExcelUpload == true)
                                {
                                    if (Session["distributorCriteria"] != null && (String)Session["distributorCriteria"] != "")
                                    {
                                        strDistributor = (String)Session["distributorCriteria"];
                                    }
                                    else
                                    {
                                        strDistributor = "''";
                                    }
                                }
                                else
                                {
                                    strDistributor = "''";
                                    // For the label "Distributor :" with the "All" entry selected
                                    // this stores "Distributor:All Distributor", the line that
                                    // exports print above the data.
                                    ViewState["distributorCriteriaValue"] = lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2) + ":" + ddlDistributor.SelectedItem.Text;
                                }
                            }
                            else
                            {
                                strDistributor = ddlDistributor.SelectedValue;
                                ViewState["distributorCriteriaValue"] = lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2) + ":" + ddlDistributor.SelectedItem.Text;
                            }
                            if (ddlDivision.SelectedIndex == 0)
                            {
                                if (IsExcelUpload == true)
                                {
                                    if (Session["divisionCriteria"] != null && (String)Session["divisionCriteria"] != "")
                                    {
                                        strDivision = (String)Session["divisionCriteria"];
                                    }
                                    else
                                    {
                                        strDivision = "''";
                                    }
                                }
                                else
                                {
                                    strDivision = "''";
                                    ViewState["divisionCriteriaValue"] = "" + lblDivision.Text.Substring(0, lblDivision.Text.Length - 2) + ":" + ddlDivision.SelectedItem.Text;
                                }
                            }
                            else
                            {
                                strDivision = ddlDivision.SelectedValue;
                                ViewState["divisionCriteriaValue"] = "" + lblDivision.Text.Substring(0, lblDivision.Text.Length - 2) + ":" + ddlDivision.SelectedItem.Text;
                            }
                            // A non-empty upload where clause is wrapped in double quotes; those
                            // quotes stay in the text recorded in execStmt and in the value bound
                            // to @WhereClause.
                            if (Session["whereClause"] != null && (String)Session["whereClause"] != "")
                            {
                                strWhereClauseCriteria = "\"" + Session["whereClause"] + "\"";
                            }
                            else
                            {
                                strWhereClauseCriteria = "''";
                            }
                            odbcConn.Open();
                            // The classification condition is used here exactly as stored, without
                            // the quote replacement FillCombo applies.
                            if (Session["ItemClassificationCriteria"] != null && Session["ItemClassificationCriteria"].ToString() != "")
                            {
                                strItemClassification = Session["ItemClassificationCriteria"].ToString();
                            }
                            else
                            {
                                strItemClassification = "";
                            }
                            lblRecentCriteria.Text = "";

                            // Division is left unquoted in this text because during an upload it
                            // is already a quoted list such as 'D1','D2'; every other value is
                            // wrapped in single quotes.
                            execStmt = "'" + (String)Session["UserId"] + "','" + rblDumpReport.SelectedValue + "','" + strDistributor + "'," + strDivision + ",'" + txtFromDate.Text + "','" + txtToDate.Text + "','" + ddlUOM.SelectedValue + "','" + strItemClassification + "','" + chkIncludeDateValidation.Checked + "','" + chkIncludePromotion.Checked + "','" + chkIncludeTransfer.Checked + "'," + strWhereClauseCriteria + ",'" + chkAdditionalDetails.Checked + "','" + txtInvoiceNo.Text + "','" + chkIncludeExceptionEntries.Checked + "'";
                            // Readable criteria built in a fixed order: dates, output unit, four
                            // flags, additional details and, when given, the invoice number, each
                            // flag ending with a comma.
                            execStmtCriteria = "From Date:" + txtFromDate.Text + " To Date:" + txtToDate.Text;
                            execStmtCriteria = execStmtCriteria + " " + lblOutputIn.Text + " " + ddlUOM.SelectedItem.Text;
                            if (chkIncludeDateValidation.Checked == true)
                            {
                                execStmtCriteria = execStmtCriteria + " INCLUDE VALIDATION : True,";
                            }
                            else
                            {
                                execStmtCriteria = execStmtCriteria + " INCLUDE VALIDATION : False,";
                            }

                            if (chkIncludePromotion.Checked == true)
                            {
                                execStmtCriteria = execStmtCriteria + " INCLUDE PROMOTION : True,";
                            }
                            else
                            {
                                execStmtCriteria = execStmtCriteria + " INCLUDE PROMOTION : False,";
                            }
                            if (chkIncludeTransfer.Checked == true)
                            {
                                execStmtCriteria = execStmtCriteria + " INCLUDE TRANSFER : True,";
                            }
                            else
                            {
                                execStmtCriteria = execStmtCriteria + " INCLUDE TRANSFER : False,";
                            }
                            if (chkIncludeExceptionEntries.Checked == true)
                            {
                                execStmtCriteria = execStmtCriteria + " INCLUDE EXCEPTION ENTRIES : True,";
                            }
                            else
                            {
                                execStmtCriteria = execStmtCriteria + " INCLUDE EXCEPTION ENTRIES : False,";
                            }
                            if (chkAdditionalDetails.Checked == true)
                            {
                                execStmtCriteria = execStmtCriteria + " SALES ADDITIONAL DETAILS : True,";
                            }
                            else
                            {
                                execStmtCriteria = execStmtCriteria + " SALES ADDITIONAL DETAILS : False,";
                            }
                            if (txtInvoiceNo.Text.Trim() != "")
                            {
                                execStmtCriteria = execStmtCriteria + " INVOICE NUMBER : " + txtInvoiceNo.Text.Trim() + ",";
                            }
                            // Stored before the prefix below is added, so exports print the plain
                            // criteria line here and the distributor and division lines
                            // separately.
                            ViewState["ReportCriteria"] = execStmtCriteria;
                            // Produces the four-part '|' layout that the DisplayRecent path in
                            // Page_Load splits back apart. ToString on the two ViewState entries
                            // requires each to have been set by a branch above or by the upload
                            // handler.
                            execStmtCriteria = ViewState["distributorCriteriaValue"].ToString() + "|" + ViewState["divisionCriteriaValue"].ToString() + "|" + (string)ViewState["whereClauseValue"] + "|" + execStmtCriteria;
                            Session["ProcedureName"] = "prDumpReport";
                            string strLoginfo = Session["SubMenu"].ToString();
                            // The recent-report row is written before the procedure runs, so it
                            // exists even if the search fails later. Session["SubMenu"] must be
                            // set, or ToString throws.
                            genObj.InsertRecentReport(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], (String)Session["UserId"], DateTime.Now.ToString(), genObj.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0", (String)Session["ProcedureName"] + "_" + strLoginfo, execStmt, execStmtCriteria, "");
                            dtSpExecutionStartTime = DateTime.Now;
                            dsResult = new DataSet();
                            // 16 positional placeholders; the Add calls below must follow exactly
                            // this order, because ODBC matches '?' markers by position and ignores
                            // the parameter names.
                            String query = "SET QUOTED_IDENTIFIER OFF EXEC prDumpReport @UserId=?, @SalePurchaseFlag=?, @DistributorID=?, @DivisionId=?, @FromDate=?, @ToDate=?, @OutputIn=?, @ItemClassification=?, @IncludeValidation=?, @IncludePromotion=?, @IncludeTransfer=?, @WhereClause=?, @AdditionalDetails=?, @InvoiceNo=?, @IncludeExceptionEntries=?, @PortalColumn=?";
                            OdbcCommand cmd = new OdbcCommand(query, odbcOConnection);

                            cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (String)Session["UserId"];
                            cmd.Parameters.Add(new OdbcParameter("SalePurchaseFlag", OdbcType.VarChar)).Value = rblDumpReport.SelectedValue;
                            if (strDistributor == "''")
                                strDistributor = "";
                            cmd.Parameters.Add(new OdbcParameter("DistributorID", OdbcType.NVarChar)).Value = strDistributor;
                            if (strDivision == "''")
                                strDivision = "";
                            cmd.Parameters.Add(new OdbcParameter("DivisionId", OdbcType.NVarChar)).Value = strDivision;
                            cmd.Parameters.Add(new OdbcParameter("FromDate", OdbcType.VarChar)).Value = txtFromDate.Text;
                            cmd.Parameters.Add(new OdbcParameter("ToDate", OdbcType.VarChar)).Value = txtToDate.Text;
                            cmd.Parameters.Add(new OdbcParameter("OutputIn", OdbcType.VarChar)).Value = ddlUOM.SelectedValue;
                            cmd.Parameters.Add(new OdbcParameter("ItemClassification", OdbcType.VarChar)).Value = strItemClassification;
                            cmd.Parameters.Add(new OdbcParameter("IncludeValidation", OdbcType.Bit)).Value = chkIncludeDateValidation.Checked;
                            cmd.Parameters.Add(new OdbcParameter("IncludePromotion", OdbcType.Bit)).Value = chkIncludePromotion.Checked;
                            cmd.Parameters.Add(new OdbcParameter("IncludeTransfer", OdbcType.VarChar)).Value = chkIncludeTransfer.Checked;
                            if (strWhereClauseCriteria == "''")
                                strWhereClauseCriteria = "";
                            cmd.Parameters.Add(new OdbcParameter("WhereClause", OdbcType.NVarChar)).Value = strWhereClauseCriteria;
                            cmd.Parameters.Add(new OdbcParameter("AdditionalDetails", OdbcType.Bit)).Value = chkAdditionalDetails.Checked;
                            cmd.Parameters.Add(new OdbcParameter("InvoiceNo", OdbcType.VarChar)).Value = txtInvoiceNo.Text;
                            cmd.Parameters.Add(new OdbcParameter("IncludeExceptionEntries", OdbcType.Bit)).Value = chkIncludeExceptionEntries.Checked;
                            // @PortalColumn is always bound as an empty string on this page.
                            cmd.Parameters.Add(new OdbcParameter("PortalColumn", OdbcType.VarChar)).Value = string.Empty;

                            // DataAdapter.Fill opens odbcOConnection itself and closes it again
                            // after filling.
                            OdbcDataAdapter odbcDataAdapter = new OdbcDataAdapter(cmd);
                            odbcDataAdapter.SelectCommand.CommandTimeout = 0;
                            odbcDataAdapter.Fill(dsResult);
                            // Replaces any earlier cached result; paging, exports and the upload
                            // batch read the DataSet back from here.
                            Session["DumpReport"] = dsResult;
                            dtSpExecutionEndTime = DateTime.Now;
                            // Duration from just before the procedure call to just after Fill.
                            TimeSpan ts = dtSpExecutionEndTime - dtSpExecutionStartTime;
                            btnExcel.Enabled = true;
                            areaObj.AddToAuditLog(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (String)Session["UserId"], rblDumpReport.SelectedItem.Text + " Dump Report : " + execStmtCriteria, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                            // One quoted, comma-separated log record: title, user, time, three
                            // blank fields, criteria, start and end times, current time, duration
                            // and the EXEC text. The duration is not zero-padded: 125 seconds is
                            // written as "0:2:5".
                            string strQuery = "\"" + rblDumpReport.SelectedItem.Text + " Dump Report\",\"" + (String)Session["UserName"] + "\",\"" + System.DateTime.Now + "\",\"" + string.Empty + "\",\"" + string.Empty + "\",\"" + string.Empty + "\",\"" + execStmtCriteria + "\",\"" + dtSpExecutionStartTime.ToString("T") + "\",\"" + dtSpExecutionEndTime.ToString("T") + "\",\"" + DateTime.Now.ToString("T") + "\",\"" + ts.Hours + ":" + ts.Minutes + ":" + ts.Seconds + "\",\"SET QUOTED_IDENTIFIER OFF EXEC prDumpReport " + execStmt + "\" ";
                            exp.WriteToReportLog(strQuery);

                            // A direct export from an upload only needs the cached DataSet, so the
                            // grid is left unbound.
                            if (!IsDirectExport)
                            {
                                dgReport.CurrentPageIndex = 0;
                                dgReport.DataSource = dsResult;
                                dgReport.DataBind();
                                if (dgReport.Items.Count > 0)
                                {
                                    navigatorSetting(true);
                                }
                            }

                            if (odbcConn.State == System.Data.ConnectionState.Open)
                                odbcConn.Close();
                        }
                        else
                        {
                            // Reached when an invoice number was given without a specific
                            // distributor.
                            lblErrorMsg.Text = "Please Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2) + " when Invoice Number is Selected.";
                        }
                    }
                    else
                    {
                        lblErrorMsg.Text = "From Date Must be less than To Date.";
                    }
                }
                else
                {
                    lblErrorMsg.Text = "Please select From and To Date.";
                }
            }
            catch (Exception E)
            {
                exp.WriteToLog("DumpReport.aspx.cs :btnSearch_Click()", E.ToString());
            }
        }

        /// <summary>
        /// Clears the cached result and grid and resets the selections and dates, then reapplies
        /// the SETTINGS defaults; checkboxes keep their state unless Settings sets them.
        /// </summary>
        protected void btReset_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            Session["DumpReport"] = null;
            rblDumpReport.SelectedIndex = 0;
            ddlDistributor.SelectedIndex = 0;
            ddlDivision.SelectedIndex = 0;
            ddlUOM.SelectedIndex = 0;
            txtFromDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
            txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
            dgReport.DataSource = null;
            dgReport.DataBind();
            IsDirectExport = false;
            Settings();
        }

        /// <summary>
        /// Writes the cached report to a file in the chosen format and opens it with a startup
        /// script in a new browser window; the dump-all case from an upload gets a generic name and
        /// per-section headings.
        /// </summary>
        protected void btnExcel_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                string reportCriteria = string.Empty;
                // Null when no search has stored criteria in this page's view state; the exports
                // then print an empty criteria line.
                reportCriteria = (string)ViewState["ReportCriteria"];
                String strFile = string.Empty;
                String strFilePath = string.Empty;
                string strFormat = string.Empty;
                string strDivision = string.Empty;
                string strNewDivision = string.Empty;
                string strSno = string.Empty;
                // Dropdown position maps to the extension: 0 html, 1 xls, 2 csv, 3 txt. Any other
                // index leaves the extension empty and writes no file body.
                if (cmbFormat.SelectedIndex == 0)
                {
                    strFormat = "html";
                }
                else if (cmbFormat.SelectedIndex == 1)
                {
                    strFormat = "xls";
                }
                else if (cmbFormat.SelectedIndex == 2)
                {
                    strFormat = "csv";
                }
                else if (cmbFormat.SelectedIndex == 3)
                {
                    strFormat = "txt";
                }

                // dumpReportAs "4" is set only during an upload that combined all three dumps;
                // such files are named and titled simply "Dump Report".
                if (ViewState["dumpReportAs"] != null && (string)ViewState["dumpReportAs"] == "4")
                {
                    // The name joins user name, report type and a "yyyyMMMddhhmmss" timestamp; hh
                    // is the 12-hour clock.
                    strFile = Session["UserName"] + "_DumpReport_" + Convert.ToString(System.DateTime.Now.ToString("yyyyMMMddhhmmss")) + "." + strFormat;
                    strDivision = "Dump Report";
                }
                else
                {
                    strFile = Session["UserName"] + "_" + rblDumpReport.SelectedItem.Text +"DumpReport_" + Convert.ToString(System.DateTime.Now.ToString("yyyyMMMddhhmmss")) + "." + strFormat;
                    strDivision = rblDumpReport.SelectedItem.Text+" Dump Report";
                }


                // The file sits beside the page, so the relative name used in window.open below
                // points at it.
                strFilePath = Server.MapPath(strFile);
                // Any file with the same name is deleted first, so the appending writers below
                // start from an empty file.
                if (File.Exists(strFilePath))
                {
                    File.Delete(strFilePath);
                }
                if (cmbFormat.SelectedIndex == 0)
                {
                    // Builds the whole HTML table in memory with ExportDump and writes it in one
                    // call.
                    String mystring = ExportDump((string)Session["CompName"], strDivision, "", "", reportCriteria, (DataSet)Session["DumpReport"], true, true);
                    StreamWriter sw = File.AppendText(strFilePath);

                    sw.WriteLine(mystring);
                    sw.Close();
                }
                else if (cmbFormat.SelectedIndex == 1)
                {
                    string mystring = string.Empty;
                    string fileName = string.Empty;
                    // Session["IsExcel"] must be set: true writes a real .xlsx through Excel
                    // interop, false writes the markup from Export_Master_Excel.
                    Boolean IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                    if (IsExcel)
                    {
                        // The interop file goes into ManualExcelsheet with an .xlsx name, so the
                        // window opens "ManualExcelsheet/" plus that name instead of the
                        // page-relative file.
                        strFile = Session["UserName"] + "_" + rblDumpReport.SelectedItem.Text + "DumpReport_" + Convert.ToString(System.DateTime.Now.ToString("yyyyMMMddhhmmss")) + ".xlsx";
                        string RootPath = Server.MapPath("~/ManualExcelsheet");
                        strFilePath = System.IO.Path.Combine(RootPath, strFile);
                        if (File.Exists(strFilePath))
                        {
                            File.Delete(strFilePath);
                        }

                        fileName = "ManualExcelsheet/" + strFile;
                        // The interop writer reads only the first table of the DataSet; in the
                        // combined upload case that is the sales table.
                        GenerateExcelUsingExcelObject((DataSet)Session["DumpReport"], strFilePath, (string)Session["CompName"], strDivision, "", "", reportCriteria, true, true, string.Empty);
                    }
                    else
                    {
                        strFilePath = Server.MapPath(strFile);
                        if (File.Exists(strFilePath))
                        {
                            File.Delete(strFilePath);
                        }

                        fileName = strFile;
                        mystring = exp.Export_Master_Excel((string)Session["CompName"], strDivision, "", (string)Session["rptWC"], reportCriteria, (DataSet)Session["DumpReport"], true, true);
                        StreamWriter sw = File.AppendText(strFilePath);
                        sw.WriteLine(mystring);
                        sw.Close();
                    }
                    // The xls branch registers its own popup because its file path and window name
                    // differ from the other formats.
                    String strClientScriptParam = "<script language=JavaScript>window.open('" + fileName + "','ManualExcelsheet','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                    if (!Page.ClientScript.IsStartupScriptRegistered("clientScript"))
                    {
                        Page.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strClientScriptParam);
                    }
                }
                else if (cmbFormat.SelectedIndex == 2) //CSV File
                {
                    // CSV layout: five unquoted heading lines (title, distributor, division, where
                    // clause, criteria), then per table an optional section label, a blank line,
                    // the header row and one quoted row per data row.
                    ds = (DataSet)Session["DumpReport"];
                    StreamWriter sw = new StreamWriter(strFilePath, false);
                    strNewDivision = strDivision;
                    sw.Write(strNewDivision);
                    sw.Write(sw.NewLine);
                    strNewDivision = (string)ViewState["distributorCriteriaValue"];
                    sw.Write(strNewDivision);
                    sw.Write(sw.NewLine);
                    strNewDivision = (string)ViewState["divisionCriteriaValue"];
                    sw.Write(strNewDivision);
                    sw.Write(sw.NewLine);
                    strNewDivision = (string)ViewState["whereClauseValue"];
                    sw.Write(strNewDivision);
                    sw.Write(sw.NewLine);
                    strNewDivision = (string)ViewState["ReportCriteria"];
                    sw.Write(strNewDivision);
                    sw.Write(sw.NewLine);

                    for (int u = 0; u < ds.Tables.Count; u++)
                    {
                        // In the combined dump the tables were added as sales, purchase,
                        // adjustment, so index 0 is labelled Sales, 2 Adjustment and any other
                        // index Purchase.
                        if (ViewState["dumpReportAs"] != null && (string)ViewState["dumpReportAs"] == "4")
                        {
                            if (u == 0)
                            {
                                strNewDivision = "Sales Dump";
                            }
                            else if (u == 2)
                            {
                                sw.Write(sw.NewLine);
                                strNewDivision = "Adjustment Dump";
                            }
                            else
                            {
                                sw.Write(sw.NewLine);
                                strNewDivision = "Purchase Dump";
                            }
                            sw.Write(strNewDivision);
                            sw.Write(sw.NewLine);
                        }
                        sw.Write(sw.NewLine);
                        strNewDivision = "";
                        for (int i = 0; i < ds.Tables[u].Columns.Count; i++)
                        {

                            // Column names are joined with commas and not quoted; the trailing
                            // comma is cut off below.
                            strNewDivision += ds.Tables[u].Columns[i].ColumnName + ",";

                        }
                        if (strNewDivision.Length > 0)
                        {
                            strNewDivision = strNewDivision.Substring(0, strNewDivision.Length - 1);
                            sw.Write(strNewDivision);
                            sw.Write(sw.NewLine);
                        }

                        foreach (DataRow dr in ds.Tables[u].Rows)
                        {
                            strNewDivision = "";

                            for (int i = 0; i < ds.Tables[u].Columns.Count; i++)
                            {

                                // Each value is wrapped in double quotes so commas inside values
                                // stay in one field; quotes inside a value are written unchanged.
                                strNewDivision += "\"" + dr[i].ToString() + "\"" + ",";

                            }
                            if (strNewDivision.Length > 0)
                            {
                                strNewDivision = strNewDivision.Substring(0, strNewDivision.Length - 1);
                                sw.Write(strNewDivision);
                                sw.Write(sw.NewLine);
                            }
                        }
                    }
                    sw.Close();
                }
                else if (cmbFormat.SelectedIndex == 3) //Text File
                {
                    // Text layout uses the same five heading lines and section labels as CSV, but
                    // lays each table out in fixed-width columns.
                    ds = ((DataSet)Session["DumpReport"]);

                    StreamWriter sw = new StreamWriter(strFilePath, false);
                    strSno = strDivision;
                    sw.Write(strSno);
                    sw.Write(sw.NewLine);
                    strSno = (string)ViewState["distributorCriteriaValue"];
                    sw.Write(strSno);
                    sw.Write(sw.NewLine);
                    strSno = (string)ViewState["divisionCriteriaValue"];
                    sw.Write(strSno);
                    sw.Write(sw.NewLine);
                    strSno = (string)ViewState["whereClauseValue"];
                    sw.Write(strSno);
                    sw.Write(sw.NewLine);
                    strSno = (string)ViewState["ReportCriteria"];
                    sw.Write(strSno);
                    sw.Write(sw.NewLine);
                    sw.Write(sw.NewLine);
                    System.Data.DataTable dt;
                    for (int u = 0; u < ds.Tables.Count; u++)
                    {
                        if (ViewState["dumpReportAs"] != null && (string)ViewState["dumpReportAs"] == "4")
                        {
                            if (u == 0)
                            {
                                strSno = "Sales Dump";
                            }
                            else if (u == 2)
                            {
                                sw.Write(sw.NewLine);
                                strSno = "Adjustment Dump";
                            }
                            else
                            {
                                sw.Write(sw.NewLine);
                                strSno = "Purchase Dump";
                            }
                            sw.Write(strSno);
                            sw.Write(sw.NewLine);
                        }

                        dt = ds.Tables[u];
                        int with = 0;
                        // Each column's width is the longest of its name and its non-null values:
                        // a column "QTY" holding "5" and "1200" gets 4.
                        int[] maxLength = new int[dt.Columns.Count];
                        for (int j = 0; j < dt.Columns.Count; j++)
                        {
                            maxLength[j] = dt.Columns[j].ColumnName.Length;

                            foreach (DataRow row in dt.Rows)
                            {
                                if (!row.IsNull(j))
                                {
                                    with = row[j].ToString().Length;
                                    if (with > maxLength[j])
                                    {
                                        maxLength[j] = with;
                                    }
                                }
                            }
                        }

                        //Print columns headers
                        for (int j = 0; j < dt.Columns.Count; j++)
                        {
                            // Two spaces of padding beyond the widest entry keep neighbouring
                            // columns apart; with width 4, "QTY" is written as "QTY" plus three
                            // spaces.
                            sw.Write(dt.Columns[j].ColumnName.PadRight(maxLength[j] + 2));
                        }
                        sw.WriteLine();

                        //Data Rows
                        foreach (DataRow row in dt.Rows)
                        {
                            for (int j = 0; j < dt.Columns.Count; j++)
                            {
                                if (!row.IsNull(j))
                                {
                                    sw.Write((row[j].ToString()).PadRight(maxLength[j] + 2));
                                }
                                else
                                {
                                    // A null cell is written as spaces of the full column width so
                                    // later columns stay aligned.
                                    sw.Write(new string(' ', maxLength[j] + 2));
                                }
                            }
                            sw.WriteLine();
                        }
                    }
                    sw.Close();
                }

                // The xls branch already registered its popup; every other format opens the
                // page-relative file here.
                if (cmbFormat.SelectedIndex != 1)
                {
                    String strClientScriptParam = "<script language=JavaScript>window.open('" + strFile + "','DumpReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                    if (!Page.ClientScript.IsStartupScriptRegistered("clientScript"))
                    {
                        // The same "clientScript" key used by the xls branch ensures only one
                        // popup script is sent per response.
                        Page.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strClientScriptParam);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a missing cached DataSet or session value, is logged and
                // shown to the user as a generic export error.
                exp.WriteToLog("DumpReport.aspx.cs:In btnExcel_Click ", ex.ToString());
                lblErrorMsg.Text = "Error while Exporting data.";
            }
        }

        /// <summary>
        /// Changing the report type drops the cached result and the grid, so an export cannot pick
        /// up data of the previous type; the transfer option is enabled only for value "1".
        /// </summary>
        protected void rblDumpReport_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            Session["DumpReport"] = null;
            dgReport.DataSource = null;
            dgReport.DataBind();
            if (rblDumpReport.SelectedValue == "1")
            {
                chkIncludeTransfer.Enabled = true;
            }
            else
            {
                chkIncludeTransfer.Enabled = false;
            }
        }
        /// <summary>
        /// Shows or hides all three navigators together.
        /// </summary>
        private void navigatorSetting(bool bVal)
        {
            dgCenterNav.Visible = bVal;
            dgLeftNav.Visible = bVal;
            dgRightNav.Visible = bVal;
        }

        /// <summary>
        /// Each navigator passes the target page index as its CommandArgument. The grid is rebound
        /// from the cached DataSet, which must still be in Session, and Session["ColNo"] gets the
        /// first table's column count.
        /// </summary>
        protected void dgLeftNav_Command(object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgReport.CurrentPageIndex = (int)e.CommandArgument;
            ds = (DataSet)Session["DumpReport"];
            Colno = ds.Tables[0].Columns.Count;
            Session["ColNo"] = Colno;
            dgReport.DataSource = ds;
            dgReport.DataBind();
        }

        /// <summary>
        /// Same paging steps as the left navigator, plus a log entry.
        /// </summary>
        protected void dgCenterNav_Command(object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgReport.CurrentPageIndex = (int)e.CommandArgument;
            ds = (DataSet)Session["DumpReport"];
            Colno = ds.Tables[0].Columns.Count;
            Session["ColNo"] = Colno;
            dgReport.DataSource = ds;
            dgReport.DataBind();
            exp.WriteToLog("DumpReport.aspx.cs:In dgCenterNav_Command ", "");
        }

        /// <summary>
        /// Same paging steps as the left navigator, plus a log entry.
        /// </summary>
        protected void dgRightNav_Command(object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgReport.CurrentPageIndex = (int)e.CommandArgument;
            ds = (DataSet)Session["DumpReport"];
            Colno = ds.Tables[0].Columns.Count;
            Session["ColNo"] = Colno;
            dgReport.DataSource = ds;
            dgReport.DataBind();
            exp.WriteToLog("DumpReport.aspx.cs:In dgRightNav_Command ", "");
        }
        /// <summary>
        /// The validation flag changes which distributors and divisions FillCombo lists, so both
        /// lists are rebuilt and the grid cleared to avoid showing results from the old criteria.
        /// </summary>
        protected void chkIncludeDateValidation_CheckedChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            FillCombo();
            dgReport.DataSource = null;
            dgReport.DataBind();
        }
        /// <summary>
        /// Rebuilds the lists and clears the grid; FillCombo itself reads the validation box and
        /// item classification, not the promotion box.
        /// </summary>
        protected void chkIncludePromotion_CheckedChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            FillCombo();
            dgReport.DataSource = null;
            dgReport.DataBind();
            exp.WriteToLog("DumpReport.aspx.cs:In chkIncludePromotion_CheckedChanged ", "");
        }

        /// <summary>
        /// Imports criteria from a workbook: saves the upload, reads its Controls and Criteria
        /// sheets, sets the page controls, resolves every criteria row to ids and names, then runs
        /// a search, a search plus export, or the combined three-dump export. The finally block
        /// wipes all upload state so nothing carries into the next postback.
        /// </summary>
        protected void btnUploadCriteria_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            bool IsValid = true;
            bool IsExcel = true;
            bool IsOutputAs = false;
            string controlId = string.Empty;
            string tableName = string.Empty;
            string split = string.Empty;
            string value = string.Empty;
            string KeyName = string.Empty;
            string strDistributor = string.Empty;
            string strDistributorId = string.Empty;
            string strDistributorBranch = string.Empty;
            string strDistributorBranchId = string.Empty;
            string dealerDistributorId = string.Empty;
            string strDivision = string.Empty;
            string strDivisionId = string.Empty;
            string whereClauseValue = string.Empty;
            string whereClauseName = string.Empty;
            string whereClauseDescription = string.Empty;
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            Dictionary<string, string> dictionaryValue = new Dictionary<string, string>();
            query = string.Empty;
            StringBuilder validateRow = new StringBuilder();
            int i = 0;
            string strFileNameWithPath = string.Empty;
            string newFileName = string.Empty;
            lblErrorMsg.Text = string.Empty;
            string isDumpReportAs = string.Empty;
            DataSet dsDump = new DataSet();

            try
            {
                if (fuBrowseExcel.PostedFile.FileName != "")
                {
                    IsExcelUpload = true;
                    // A GUID file name avoids clashes between uploads; ".xlsx" is kept when the
                    // upload has it, and every other extension becomes ".xls".
                    newFileName = Guid.NewGuid().ToString("N") + (System.IO.Path.GetExtension(fuBrowseExcel.PostedFile.FileName).ToLower() == ".xlsx" ? ".xlsx" : ".xls");
                    strFileNameWithPath = Server.MapPath("ManualExcelSheet") + "\\" + newFileName;
                    fuBrowseExcel.PostedFile.SaveAs(strFileNameWithPath);

                    // ReadExcelToTable first re-saves the workbook through Excel, then reads every
                    // sheet into its own table.
                    dsSheetData = ReadExcelToTable(strFileNameWithPath);

                    if (dsSheetData.Tables.Count > 0)
                    {
                        // Resetting first clears the cached report and restores defaults before
                        // the sheet values are applied on top.
                        btReset_Click(null, null);
                        txtFromDate.Enabled = true;
                        txtToDate.Enabled = true;

                        validateRow = validateRow.Append("Incorrect Input File : ");
                        // With HDR=NO the sheet's first row is read as data, so both sheet loops
                        // start at index 1 to skip it. Column 0 holds the row label; the values
                        // sit in fixed column positions.
                        for (i = 1; i < dsSheetData.Tables["Controls"].Rows.Count; i++)
                        {
                            if (dsSheetData.Tables["Controls"].Rows[i][0].ToString().Trim() == "Dump Report Of")
                            {
                                // Column 9 holds the report type: "1" sales, "2" purchase, "3"
                                // adjustment, and "4" for all three combined, as the combined
                                // branch below shows.
                                isDumpReportAs = dsSheetData.Tables["Controls"].Rows[i][9].ToString().Trim();
                                if (isDumpReportAs == "1" || isDumpReportAs == "4")
                                {
                                    chkIncludeTransfer.Enabled = true;
                                }
                                else
                                {
                                    chkIncludeTransfer.Enabled = false;
                                }
                                // For "4" the radio list starts on sales ("1") and ViewState keeps
                                // "4" so exports add section headings and the combined naming.
                                if (isDumpReportAs == "4")
                                {
                                    rblDumpReport.SelectedValue = "1";
                                    ViewState["dumpReportAs"] = "4";
                                }
                                else
                                {
                                    rblDumpReport.SelectedValue = dsSheetData.Tables["Controls"].Rows[i][9].ToString().Trim();
                                    ViewState["dumpReportAs"] = dsSheetData.Tables["Controls"].Rows[i][9].ToString().Trim();
                                }
                            }
                            if (dsSheetData.Tables["Controls"].Rows[i][0].ToString().Trim() == "From Date")
                            {
                                // The cell text is parsed with the server culture and rewritten as
                                // dd-MMM-yyyy; unreadable text throws and ends in the generic
                                // import error.
                                txtFromDate.Text = Convert.ToDateTime(dsSheetData.Tables["Controls"].Rows[i][1].ToString().Trim()).ToString("dd-MMM-yyyy");
                            }
                            if (dsSheetData.Tables["Controls"].Rows[i][0].ToString().Trim() == "To Date")
                            {
                                txtToDate.Text = Convert.ToDateTime(dsSheetData.Tables["Controls"].Rows[i][1].ToString().Trim()).ToString("dd-MMM-yyyy");
                            }
                            // The Output In row carries the unit id in column 10 and is followed
                            // by five fixed rows: four flags in column 9 and the invoice number in
                            // column 1. The sheet must have those rows, or the indexing throws.
                            if (dsSheetData.Tables["Controls"].Rows[i][0].ToString().Trim() == "Output In")
                            {
                                ddlUOM.SelectedValue = dsSheetData.Tables["Controls"].Rows[i][10].ToString().Trim();
                                // Each flag is lower-cased before Convert.ToBoolean, so TRUE and
                                // True both work; a blank or other text throws.
                                chkIncludeDateValidation.Checked = Convert.ToBoolean(dsSheetData.Tables["Controls"].Rows[i + 1][9].ToString().Trim().ToLower());
                                chkIncludePromotion.Checked = Convert.ToBoolean(dsSheetData.Tables["Controls"].Rows[i + 2][9].ToString().Trim().ToLower());
                                chkIncludeTransfer.Checked = Convert.ToBoolean(dsSheetData.Tables["Controls"].Rows[i + 3][9].ToString().Trim().ToLower());
                                chkAdditionalDetails.Checked = Convert.ToBoolean(dsSheetData.Tables["Controls"].Rows[i + 4][9].ToString().Trim().ToLower());
                                txtInvoiceNo.Text = dsSheetData.Tables["Controls"].Rows[i + 5][1].ToString().Trim();
                                // Skips the five rows just read; the loop's own increment then
                                // moves to the row after the invoice row.
                                i = i + 5;
                            }
                            // The three rows after Output As give, in column 9, the Excel flag,
                            // the export-directly flag and the format value for cmbFormat.
                            if (dsSheetData.Tables["Controls"].Rows[i][0].ToString().Trim() == "Output As")
                            {
                                if (dsSheetData.Tables["Controls"].Rows[i + 1][9].ToString().ToUpper() == "FALSE")
                                {
                                    IsExcel = false;
                                }
                                else
                                {
                                    IsExcel = true;
                                }
                                if (dsSheetData.Tables["Controls"].Rows[i + 2][9].ToString().ToUpper() == "FALSE")
                                {
                                    IsOutputAs = false;
                                }
                                else
                                {
                                    IsOutputAs = true;
                                }
                                if (dsSheetData.Tables["Controls"].Rows[i + 3][9].ToString() != "")
                                {
                                    cmbFormat.SelectedValue = dsSheetData.Tables["Controls"].Rows[i + 3][9].ToString();
                                }
                            }
                        }

                        bool FromDateVld = true;
                        bool ToDateVld = true;

                        // An 11-character date such as the dd-MMM-yyyy text written above is
                        // checked as dd-MMM-yyyy; a one-digit day gives 10 characters and is
                        // checked as d-MMM-yyyy.
                        if (txtFromDate.Text.Length == 11)
                        {
                            FromDateVld = Move.ValidateDate(txtFromDate.Text, "dd-MMM-yyyy");
                        }
                        else
                        {
                            FromDateVld = Move.ValidateDate(txtFromDate.Text, "d-MMM-yyyy");
                        }

                        if (txtToDate.Text.Length == 11)
                        {
                            ToDateVld = Move.ValidateDate(txtToDate.Text, "dd-MMM-yyyy");
                        }
                        else
                        {
                            ToDateVld = Move.ValidateDate(txtToDate.Text, "d-MMM-yyyy");
                        }
                        if (FromDateVld == false || ToDateVld == false)
                        {
                            validateRow = validateRow.Append("Invalid Date, Enter date in 'dd-MMM-yyyy' format");
                            IsValid = false;
                        }

                        // Working columns that record, per criteria row, whether it resolved and
                        // why it was rejected.
                        dsSheetData.Tables["Criteria"].Columns.Add("Valid", typeof(string));
                        dsSheetData.Tables["Criteria"].Columns.Add("ControlId", typeof(string));
                        dsSheetData.Tables["Criteria"].Columns.Add("ReferenceColumn", typeof(string));
                        dsSheetData.Tables["Criteria"].Columns.Add("Name", typeof(string));
                        dsSheetData.Tables["Criteria"].Columns.Add("RejectReason", typeof(string));

                        //Check Valid ControlName,ControlValue 
                        for (i = 1; i < dsSheetData.Tables["Criteria"].Rows.Count; i++)
                        {
                            // Column 0 is the control name, upper-cased before lookup; column 1 is
                            // the raw id.
                            tableName = dsSheetData.Tables["Criteria"].Rows[i][0].ToString().Trim().ToUpper();
                            value = dsSheetData.Tables["Criteria"].Rows[i][1].ToString().Trim();
                            // Sales and adjustment accept item, customer and geography controls
                            // except UOM; purchase and the combined dump accept item and geography
                            // controls except BRANCH and UOM.
                            if (isDumpReportAs == "1" || isDumpReportAs == "3")
                            {
                                query = "SELECT CONTROLID FROM REPORTCONTROLMASTER WHERE CONTROLNAME='" + tableName.Replace("'", "''") + "' and controlid in(select GroupId from GROUPAPPLICABILITY where Applicable in('ITEM','CUSTOMER','GEOGRAPHY')) and controlid not in('UOM') ";
                            }
                            else if (isDumpReportAs == "2" || isDumpReportAs == "4")
                            {
                                query = "SELECT CONTROLID FROM REPORTCONTROLMASTER WHERE CONTROLNAME='" + tableName.Replace("'", "''") + "' and controlid in(select GroupId from GROUPAPPLICABILITY where Applicable in('ITEM','GEOGRAPHY')) and controlid not in('BRANCH','UOM') ";
                            }
                            controlId = genObj.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], query);
                            // An unknown control name, or one not allowed for this report type,
                            // rejects the row; the loop keeps going so every problem is collected
                            // into one message.
                            if (controlId == "")
                            {
                                dsSheetData.Tables["Criteria"].Rows[i]["Valid"] = "FALSE";
                                dsSheetData.Tables["Criteria"].Rows[i]["RejectReason"] = "Invalid Control Name";
                                validateRow = validateRow.Append("Invalid Control Name " + tableName + " in Criteria Sheet.");
                                IsValid = false;
                            }
                            else
                            {
                                // FindNameById returns "normalisedId:name", or an empty string
                                // when no name is found, which rejects the row.
                                split = FindNameById(controlId, value);
                                if (split != "")
                                {
                                    // The id becomes the value used in SQL (for most controls
                                    // padded to 15 digits) and the name feeds the readable
                                    // description.
                                    string[] result = split.Split(':');
                                    value = result[0].ToString();
                                    split = result[1].ToString();
                                    dsSheetData.Tables["Criteria"].Rows[i]["Valid"] = "TRUE";
                                    dsSheetData.Tables["Criteria"].Rows[i]["ControlId"] = controlId;
                                    dsSheetData.Tables["Criteria"].Rows[i]["Name"] = split;
                                    // Distributor ids build a quoted list and a description: ids
                                    // 12 and 34 give "'000000000000012','000000000000034'," and
                                    // "DISTRIBUTOR:name1,name2,", with trailing commas cut later.
                                    if (controlId == "DISTRIBUTOR")
                                    {
                                        strDistributor = strDistributor + "'" + value.Replace("'", "''") + "',";
                                        if (strDistributorId == string.Empty)
                                            strDistributorId = tableName + ":";
                                        strDistributorId = strDistributorId + split + ",";
                                    }
                                    else if (controlId == "DEALERCODE")
                                    {
                                        // FindNameById has already confirmed the ERP code exists;
                                        // its distributor id joins a separate list that is
                                        // appended to the distributor list later.
                                        dealerDistributorId = genObj.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select DistributorId from pdistributor where erpcode='" + value.Replace("'", "''") + "'");
                                        strDistributorBranch = strDistributorBranch + "'" + dealerDistributorId.Replace("'", "''") + "',";
                                        if (strDistributorBranchId == string.Empty)
                                            strDistributorBranchId = tableName + ":";
                                        strDistributorBranchId = strDistributorBranchId + split + ",";
                                    }
                                    else if (controlId == "DIVISION")
                                    {
                                        // Divisions are collected the same way as distributors
                                        // into their own list and description.
                                        strDivision = strDivision + "'" + value.Replace("'", "''") + "',";
                                        if (strDivisionId == string.Empty)
                                            strDivisionId = tableName + ":";
                                        strDivisionId = strDivisionId + split + ",";
                                    }
                                    else if (dictionary.ContainsKey(controlId))
                                    {
                                        // Every other control is grouped by control id into one
                                        // quoted list, such as "'A','B'". dictionaryValue is
                                        // indexed by the control name without a key check, so each
                                        // control id is expected to come from a single control
                                        // name.
                                        dictionary[controlId] = dictionary[controlId] + ",'" + value.Replace("'", "''") + "'";
                                        dictionaryValue[tableName] = dictionaryValue[tableName] + "," + split;
                                    }
                                    else
                                    {
                                        dictionary.Add(controlId, "'" + value.Replace("'", "''") + "'");
                                        dictionaryValue.Add(tableName, split);
                                    }
                                }
                                else
                                {
                                    dsSheetData.Tables["Criteria"].Rows[i]["Valid"] = "FALSE";
                                    dsSheetData.Tables["Criteria"].Rows[i]["RejectReason"] = "Invalid Control Value " + tableName;
                                    validateRow = validateRow.Append("Invalid " + tableName + ":" + value + " in Criteria Sheet.");
                                    IsValid = false;
                                }
                            }
                        }

                        // Nothing is applied unless every row resolved.
                        if (IsValid)
                        {
                            IsExcelUpload = true;
                            // Both lists end in a comma, so joining them stays well formed:
                            // "'D1'," plus "'D2'," gives "'D1','D2',"; one trailing comma is then
                            // removed from each list and each description.
                            strDistributor = strDistributor + strDistributorBranch;
                            strDistributorId = strDistributorId + strDistributorBranchId;
                            if (strDistributor != "")
                            {
                                strDistributor = strDistributor.Substring(0, strDistributor.Length - 1);
                                strDistributorId = strDistributorId.Substring(0, strDistributorId.Length - 1);
                            }
                            if (strDivision != "")
                            {
                                strDivision = strDivision.Substring(0, strDivision.Length - 1);
                                strDivisionId = strDivisionId.Substring(0, strDivisionId.Length - 1);
                            }
                            // Each grouped control becomes one condition, chosen by its
                            // ReferenceColumn in REPORTCONTROLMASTER; conditions are joined with "
                            // and ". A control without a ReferenceColumn is left out.
                            foreach (KeyValuePair<string, string> item in dictionary)
                            {
                                query = "select ReferenceColumn from REPORTCONTROLMASTER where controlid='" + item.Key + "'";
                                KeyName = genObj.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], query);
                                if (KeyName != "")
                                {
                                    // Area-level controls match customers whose area has any
                                    // chosen area id in its AreaParentId; each id becomes one
                                    // select branch and the branches are joined by union.
                                    if (KeyName.ToUpper().Contains("AREALEVELMASTER"))
                                    {
                                        // Splitting "'A1','A2'" on commas gives "'A1'" and "'A2'";
                                        // their quotes are removed before each id goes inside the
                                        // LIKE pattern.
                                        string[] areaList = item.Value.Split(',');
                                        whereClauseValue = string.Empty;
                                        for (int a = 0; a < areaList.Length; a++)
                                        {
                                            if (whereClauseValue == string.Empty)
                                            {
                                                whereClauseValue = " select Areaid from AreaParentList where AreaParentId like '%" + areaList[a].ToString().Replace("'", "") + "%' ";
                                            }
                                            else
                                            {
                                                whereClauseValue = whereClauseValue + " union select Areaid from AreaParentList where AreaParentId like '%" + areaList[a].ToString().Replace("'", "") + "%' ";
                                            }
                                        }

                                        if (whereClauseValue != string.Empty)
                                        {
                                            if (whereClauseName == string.Empty)
                                            {
                                                whereClauseName = " pcustomer.areaid in(" + whereClauseValue + ")";
                                            }
                                            else
                                            {
                                                whereClauseName = whereClauseName + " and pcustomer.areaid in(" + whereClauseValue + ")";
                                            }
                                        }

                                    }
                                    else if (KeyName.ToUpper().Contains("ALIAS"))
                                    {
                                        // Checked before SEQUENCE, so a ReferenceColumn containing
                                        // both ALIAS and SEQUENCE is used without the ID suffix:
                                        // "ITEMALIASSEQUENCE" gives " ITEMALIAS in(...)".
                                        if (whereClauseName == string.Empty)
                                        {
                                            whereClauseName = " " + KeyName.Replace("SEQUENCE", "") + " in(" + item.Value + ")";
                                        }
                                        else
                                        {
                                            whereClauseName = whereClauseName + " and " + KeyName.Replace("SEQUENCE", "") + " in(" + item.Value + ")";
                                        }
                                    }
                                    else if (KeyName.ToUpper().Contains("SEQUENCE"))
                                    {
                                        if (whereClauseName == string.Empty)
                                        {
                                            // SEQUENCE is removed and ID appended: "BRANDSEQUENCE"
                                            // with values 'A','B' gives " BRANDID in('A','B')".
                                            whereClauseName = " " + KeyName.Replace("SEQUENCE", "") + "ID in(" + item.Value + ")";
                                        }
                                        else
                                        {
                                            whereClauseName = whereClauseName + " and " + KeyName.Replace("SEQUENCE", "") + "ID in(" + item.Value + ")";
                                        }
                                    }
                                    else
                                    {
                                        if (whereClauseName == string.Empty)
                                        {
                                            // Any other ReferenceColumn simply gets ID appended.
                                            whereClauseName = " " + KeyName + "ID in(" + item.Value + ")";
                                        }
                                        else
                                        {
                                            whereClauseName = whereClauseName + " and " + KeyName + "ID in(" + item.Value + ")";
                                        }
                                    }
                                }
                            }
                            // Readable form of the where clause: "NAME : n1,n2 . NAME2 : n3",
                            // stored in ViewState for the export headings.
                            foreach (KeyValuePair<string, string> item in dictionaryValue)
                            {
                                if (whereClauseDescription == string.Empty)
                                {
                                    whereClauseDescription = item.Key + " : " + item.Value;
                                }
                                else
                                {
                                    whereClauseDescription = whereClauseDescription + " . " + item.Key + " : " + item.Value;
                                }

                            }
                            // Purchase reports filter on the distributor's area, so the
                            // customer-area condition is switched to pdistributor.areaid.
                            if (isDumpReportAs == "2" && whereClauseName != "")
                            {
                                whereClauseName = whereClauseName.Replace("pcustomer.areaid in(", "pdistributor.areaid in(");
                            }
                            // The lists are handed to btSearch_Click through Session, which it
                            // reads because IsExcelUpload is true and both dropdowns are set to
                            // "All".
                            Session["distributorCriteria"] = strDistributor;
                            Session["divisionCriteria"] = strDivision;
                            Session["whereClause"] = whereClauseName;
                            ViewState["distributorCriteriaValue"] = strDistributorId;
                            ViewState["divisionCriteriaValue"] = strDivisionId;
                            ViewState["whereClauseValue"] = whereClauseDescription;

                            ddlDistributor.SelectedIndex = 0;
                            ddlDivision.SelectedIndex = 0;

                            // Combined dump: three searches run in turn with grid binding skipped,
                            // each result is copied out of the cache, and one DataSet is exported.
                            if (isDumpReportAs == "4")
                            {
                                //Sales Dump
                                IsDirectExport = true;
                                rblDumpReport.SelectedValue = "1";
                                btSearch_Click(null, null);
                                dsDumpReport = ((DataSet)Session["DumpReport"]);
                                // Copy is required because a DataTable already owned by one
                                // DataSet cannot be added to another, and the next search replaces
                                // the cached DataSet.
                                System.Data.DataTable dumpSales = dsDumpReport.Tables[0].Copy();
                                dumpSales.TableName = "SalesDump";
                                dsDump.Tables.Add(dumpSales);
                                //Adjustment Dump
                                rblDumpReport.SelectedValue = "3";
                                btSearch_Click(null, null);
                                dsDumpReport = ((DataSet)Session["DumpReport"]);
                                System.Data.DataTable dumpAdjustment = dsDumpReport.Tables[0].Copy();
                                dumpAdjustment.TableName = "AdjustmentDump";

                                // whereClauseValue holds area union text only if an area criterion
                                // was processed; only then is the customer-area condition switched
                                // to distributor areas before the purchase search.
                                rblDumpReport.SelectedValue = "2";
                                if (whereClauseValue != "")
                                {
                                    if (whereClauseName != "")
                                    {
                                        whereClauseName = whereClauseName.Replace("pcustomer.areaid in(", "pdistributor.areaid in(");
                                    }
                                    Session["whereClause"] = whereClauseName;
                                }
                                btSearch_Click(null, null);
                                dsDumpReport = ((DataSet)Session["DumpReport"]);
                                System.Data.DataTable dumpPurchase = dsDumpReport.Tables[0].Copy();
                                dumpPurchase.TableName = "PurchaseDump";
                                dsDump.Tables.Add(dumpPurchase);

                                // Added after purchase so the order is sales, purchase,
                                // adjustment, which the section labels in the exports depend on.
                                dsDump.Tables.Add(dumpAdjustment);

                                Session["DumpReport"] = dsDump;
                                // Exports in the format chosen on the page or set from the Output
                                // As rows; ViewState still holds "4" here because the finally
                                // block runs afterwards.
                                btnExcel_Click(null, null);
                            }
                            else if (IsExcel == true && IsOutputAs == false)
                            {
                                // Shows the result in the grid without exporting.
                                btSearch_Click(null, null);
                            }
                            else if (IsExcel == true && IsOutputAs == true)
                            {
                                //Export With Columns
                                IsDirectExport = true;
                                // Searches without binding the grid, then exports the cached
                                // result at once.
                                btSearch_Click(null, null);
                                btnExcel_Click(null, null);
                            }

                        }
                        else
                        {
                            // Shows every collected rejection and resets the page so no partial
                            // criteria stay selected.
                            lblErrorMsg.Text = validateRow.ToString();
                            btReset_Click(null, null);
                        }
                    }
                }
                else
                {
                    lblErrorMsg.Text = "Please select criteria file.";
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("DumpReports page, btnUploadCriteria_Click ", ex.Message);
                lblErrorMsg.Text = "Error While importing Criteria file";
            }
            finally
            {
                // Clears the upload flags, the Session lists and the ViewState descriptions
                // whatever happened, so a later manual search uses only the dropdowns.
                IsExcelUpload = false;
                IsDirectExport = false;
                Session["distributorCriteria"] = null;
                Session["divisionCriteria"] = null;
                Session["whereClause"] = null;
                ViewState["dumpReportAs"] = null;
                ViewState["distributorCriteriaValue"] = null;
                ViewState["divisionCriteriaValue"] = null;
                ViewState["whereClauseValue"] = null;
            }
        }

        /// <summary>
        /// Re-saves the uploaded workbook through Excel, then reads each sheet into its own table
        /// through the ACE OLE DB provider; errors are logged and re-thrown to the upload handler.
        /// </summary>
        private DataSet ReadExcelToTable(string path)
        {
            DataSet dsResult = null;
            dsSheetData = new DataSet();
            // Runs before the OLE DB connection opens, so Excel has finished writing the file when
            // it is read.
            SaveAsExcel(path);
            try
            {
                string tableName;
                string strQuery;
                OleDbDataAdapter adapter;
                string strConnection = string.Empty;
                // HDR=NO makes the provider read the first row as data and name the columns F1, F2
                // and so on; IMEX=1 reads columns of mixed type as text.
                strConnection = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + path + ";Extended Properties='Excel 12.0 Xml;HDR=NO;IMEX=1'";

                using (OleDbConnection cn = new OleDbConnection(strConnection))
                {
                    if (cn.State == System.Data.ConnectionState.Open)
                    {
                        cn.Close();
                    }
                    cn.Open();
                    // The schema rows list the workbook's tables; the third column of each row is
                    // the table (sheet) name.
                    System.Data.DataTable dt = cn.GetOleDbSchemaTable
                                 (OleDbSchemaGuid.Tables, new object[] { null, null, null, "Table" });

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        tableName = dt.Rows[i][2].ToString();
                        strQuery = string.Format("SELECT * FROM [{0}]", tableName);
                        adapter = new OleDbDataAdapter(strQuery, strConnection);
                        adapter.Fill(dsSheetData);
                        // Fill(DataSet) with no table name always fills a table named "Table".
                        // Renaming that table straight after each fill makes the next fill create
                        // a new table instead of appending to this one.
                        dsSheetData.Tables[i].TableName = tableName.Replace("$","");
                    }
                    dsResult = dsSheetData;
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("DumpReports page, ReadExcelToTable function", ex.Message);
                // Re-thrown so the upload handler shows its import error and its finally block
                // clears state.
                throw;
            }
            return dsResult;
        }

        /// <summary>
        /// saving the excel file
        /// </summary>
        /// <param name="strFilePath"></param>
        public static void SaveAsExcel(string strFilePath)
        {
            // Opens the file in Excel, makes the sheet named Data visible and saves the workbook
            // over the same path in the xlWorkbookNormal format. A workbook without a Data sheet
            // makes the lookup throw, which passes to the caller after cleanup.
            Microsoft.Office.Interop.Excel.Application app = new ApplicationClass();
            Workbook workbook = null;
            Worksheet wss = null;
            try
            {
                app.SheetsInNewWorkbook = 1;
                workbook = app.Workbooks.Open(strFilePath);
                // Alerts are turned off so the overwrite prompt for the existing path does not
                // block the unattended save.
                app.DisplayAlerts = false;
                wss = (Worksheet)workbook.Sheets["Data"];
                wss.Visible = XlSheetVisibility.xlSheetVisible;
                workbook.SaveAs(strFilePath, XlFileFormat.xlWorkbookNormal, System.Type.Missing, System.Type.Missing, false, false, XlSaveAsAccessMode.xlNoChange, XlSaveConflictResolution.xlLocalSessionChanges, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing);
                app.DisplayAlerts = true;
                workbook.Close(true, strFilePath);
                app.Workbooks.Close();
            }
            finally
            {
                // Quits Excel and releases the sheet, workbook and application COM references,
                // including after a failure, so no Excel process is left holding the file.
                app.DisplayAlerts = false;
                app.Quit();
                foreach (object comObject in new object[] { wss, workbook, app })
                {
                    if (comObject != null && System.Runtime.InteropServices.Marshal.IsComObject(comObject))
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(comObject);
                    }
                }
            }
        }


        /// <summary>
        /// In Order to get the name for InputValue
        /// </summary>
        /// <param name="ControlName"></param>
        /// <param name="ControlValue"></param>
        /// <returns></returns>
        private string FindNameById(string ControlName, string ControlValue)
        {
            // Returns "normalisedId:name" for a known control and value, or an empty string when
            // the control is unknown or no name is found.
            string result = string.Empty;
            string cVal = string.Empty;
            // Quotes are doubled for use inside SQL literals, while cVal keeps the raw value for
            // the returned id.
            string sqlValue = ControlValue.Replace("'", "''");
            query = string.Empty;

            try
            {
                // Most controls store ids as 15-character zero-padded text, so the value is padded
                // before lookup: "42" becomes "000000000000042".
                if (ControlName == "AREA")
                {
                    query = "select name from subgroupmaster where Id ='" + sqlValue.PadLeft(15, '0') + "' and GroupId='AREA'";
                    cVal = ControlValue.PadLeft(15, '0');
                }
                else if (ControlName == "DISTAREA")
                {
                    query = "select distinct Area from pdistributor where AreaId ='" + sqlValue.PadLeft(15, '0') + "'";
                    cVal = ControlValue.PadLeft(15, '0');
                }
                else if (ControlName == "CUSTAREA")
                {
                    query = "select distinct Area from pcustomer where AreaId ='" + sqlValue.PadLeft(15, '0') + "'";
                    cVal = ControlValue.PadLeft(15, '0');
                }
                else if (ControlName == "CUSTBRANCH")
                {
                    query = "select distinct Branch from pcustomer where BranchId ='" + sqlValue.PadLeft(15, '0') + "'";
                    cVal = ControlValue.PadLeft(15, '0');
                }
                else if (ControlName == "FIRMNAME")
                {
                    query = "select distinct FIRMNAME from pcustomer where GroupFirmId ='" + sqlValue.PadLeft(15, '0') + "'";
                    cVal = ControlValue.PadLeft(15, '0');
                }
                else if (ControlName == "PARTY")
                {
                    query = "select distinct PARTY from pcustomer where CustomerId ='" + sqlValue.PadLeft(15, '0') + "'";
                    cVal = ControlValue.PadLeft(15, '0');
                }
                else if (ControlName == "DISTBRANCH")
                {
                    query = "select distinct Branch from pdistributor where BranchId ='" + sqlValue.PadLeft(15, '0') + "'";
                    cVal = ControlValue.PadLeft(15, '0');
                }
                else if (ControlName == "DISTRIBUTOR")
                {
                    query = "select distributor from pdistributor where DistributorId ='" + sqlValue.PadLeft(15, '0') + "'";
                    cVal = ControlValue.PadLeft(15, '0');
                }
                else if (ControlName == "DEALERCODE")
                {
                    // Dealer codes, item ERP codes and aliases, UOM, surgeon, route, year and
                    // month are looked up without padding.
                    query = "select ERPCode from pdistributor where ERPCode ='" + sqlValue + "'";
                    cVal = ControlValue;
                }
                else if (ControlName == "DISTRIBUTORGROUP")
                {
                    query = "select distinct DistributorGroup from pdistributor where DistributorId ='" + sqlValue.PadLeft(15, '0') + "'";
                    cVal = ControlValue.PadLeft(15, '0');
                }
                else if (ControlName == "ITEM")
                {
                    query = "select item from pitem where ItemId ='" + sqlValue.PadLeft(15, '0') + "'";
                    cVal = ControlValue.PadLeft(15, '0');
                }
                else if (ControlName == "ITEMERPCODE")
                {
                    query = "select ERPCode from pitem where ERPCode ='" + sqlValue + "'";
                    cVal = ControlValue;
                }
                else if (ControlName == "ITEMALIAS")
                {
                    query = "select ItemAlias from pitem where ItemAlias ='" + sqlValue + "'";
                    cVal = ControlValue;
                }
                else if (ControlName == "UOM")
                {
                    query = "select UOMDescription from UOMMaster where Id ='" + sqlValue + "'";
                    cVal = ControlValue;
                }
                else if (ControlName == "MANAGER")
                {
                    // Takes the 15 characters starting at position 17 of PARENTIDLIST and compares
                    // them with the padded value, then returns the matching user name.
                    query = "select Name from usermaster where id in(select distinct SUBSTRING(CUSTOMERDIVISIONSALESMAN.PARENTIDLIST,17,15) from CUSTOMERDIVISIONSALESMAN where SUBSTRING(CUSTOMERDIVISIONSALESMAN.PARENTIDLIST,17,15)='" + sqlValue.PadLeft(15, '0') + "')";
                    cVal = ControlValue.PadLeft(15, '0');
                }
                else if (ControlName == "SALESMAN")
                {
                    query = "select distinct CUSTOMERDIVISIONSALESMAN.SALESMAN from CUSTOMERDIVISIONSALESMAN where userid ='" + sqlValue.PadLeft(15, '0') + "'";
                    cVal = ControlValue.PadLeft(15, '0');
                }
                else if (ControlName == "SURGEON")
                {
                    query = "select distinct SurgeonName from SURGEONMASTER where Id ='" + sqlValue + "'";
                    cVal = ControlValue;
                }
                else if (ControlName == "ROUTE")
                {
                    query = "select distinct RouteName from pcustomer where RouteId ='" + sqlValue + "'";
                    cVal = ControlValue;
                }
                else if (ControlName == "YEAR")
                {
                    query = "select distinct [year] from pdate where year ='" + sqlValue + "'";
                    cVal = ControlValue;
                }
                else if (ControlName == "MONTH")
                {
                    query = "select distinct [MonthName] from pdate where  [month] ='" + sqlValue + "'";
                    cVal = ControlValue;
                }
                else if (ControlName == "DAY")
                {
                    // Days are padded to two digits: "7" becomes "07".
                    query = "select distinct [day] from pdate where [day] ='" + sqlValue.PadLeft(2, '0') + "'";
                    cVal = ControlValue.PadLeft(2, '0');
                }
                    
                else
                {
                    // Item and customer attribute controls share one query pattern in which the
                    // column is the control name and the id column is the control name plus "Id".
                    switch (ControlName)
                    {
                        case "FLAVOUR":
                        case "ITEMGROUP":
                        case "BRAND":
                        case "ITEMTYPE":
                        case "ITEMCLASS":
                        case "ITEMSIZE":
                        case "DIVISION":
                            query = "select distinct " + ControlName + " from Pitem where " + ControlName + "Id ='" + sqlValue.PadLeft(15, '0') + "'";
                            cVal = ControlValue.PadLeft(15, '0');
                            break;
                        case "CUSTOMERCLASS":
                        case "CUSTOMERCLASS2":
                        case "CUSTOMERGROUP":
                        case "LICENCETYPE":
                        case "OCTROIZONE":
                        case "BRANCH":
                        case "CUSTOMERSUBSEGMENT":
                        case "CUSTOMERSEGMENT":
                            query = "select distinct " + ControlName + " from PCustomer where " + ControlName + "Id ='" + sqlValue.PadLeft(15, '0') + "'";
                            cVal = ControlValue.PadLeft(15, '0');
                            break;
                        default:
                            break;

                    }
                    // The product level names other than ITEM come back as one comma-terminated
                    // string through FOR XML PATH; a control matching one of them is looked up in
                    // Pitem.
                    string KeyName = genObj.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select SUBSTRING((SELECT LevelName + ',' FROM ProductLevelSequence where levelname <> 'ITEM' FOR XML PATH('')),0,4000)");
                    if (KeyName != "")
                    {
                        // Removes the trailing comma and upper-cases: "Brand,Flavour," becomes
                        // "BRAND,FLAVOUR" before splitting.
                        KeyName = KeyName.Substring(0, (KeyName.Length - 1)).ToUpper();
                        string[] ItemLevels = KeyName.Split(',');
                        if (Array.IndexOf(ItemLevels, ControlName) >= 0)
                        {
                            query = "select distinct " + ControlName + " from Pitem where " + ControlName + "Id ='" + sqlValue.PadLeft(15, '0') + "'";
                            cVal = ControlValue.PadLeft(15, '0');
                        }
                    }
                    // Area level names other than AREA are checked the same way; a match is looked
                    // up in arealevelmaster and, running last, overrides any query set above.
                    KeyName = genObj.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select SUBSTRING((SELECT LevelName + ',' FROM arealevelsequence where levelname <> 'AREA' FOR XML PATH('')),0,4000)");
                    if (KeyName != "")
                    {
                        KeyName = KeyName.Substring(0, (KeyName.Length - 1)).ToUpper();
                        string[] AreaLevels = KeyName.Split(',');
                        if (Array.IndexOf(AreaLevels, ControlName) >= 0)
                        {
                            query = "select distinct " + ControlName + " from arealevelmaster where " + ControlName + "Id ='" + sqlValue.PadLeft(15, '0') + "'";
                            cVal = ControlValue.PadLeft(15, '0');
                        }
                    }

                }

                // A control that matched nothing leaves the query empty, so no lookup runs and an
                // empty string is returned.
                if (query.Trim() != "")
                {
                    result = genObj.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], query.Trim());
                }

            }
            catch (Exception ex)
            {
                exp.WriteToLog("DumpReports page, FindNameById function", ex.Message);
                throw;
            }
            if (result != "")
            {
                result = cVal + ":" + result;
            }
            return result;
        }


        /// <summary>
        /// Builds the HTML export as one string: a title table with the report name, distributor,
        /// division, where-clause and criteria rows, then one bordered table per DataTable; the
        /// optional section headings and the header cleanup depend on dumpReportAs and the two
        /// flags.
        /// </summary>
        public string ExportDump(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
        {
            // Must run first, because every style value inserted below comes from the fields it
            // fills.
            fetchExcelCss();
            StringBuilder sb = null;
            HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";

            try
            {

                sb = new StringBuilder();
                HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                // Title rows span as many cells as the first table has columns.
                sb.Append("<table style=" + excelTable.ToString() + "><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);
                sb.Append("</TD></tr>");
                sb.Append("<tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelTitle.ToString() + ">" + (string)ViewState["distributorCriteriaValue"]);
                sb.Append("</TD></tr>");
                sb.Append("<tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelTitle.ToString() + ">" + (string)ViewState["divisionCriteriaValue"]);
                sb.Append("</TD></tr>");
                sb.Append("<tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelTitle.ToString() + ">" + (string)ViewState["whereClauseValue"]);
                sb.Append("</TD></tr>");

                // This criteria cell is left open; the closing tags appended inside the loop close
                // it.
                sb.Append("<tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelTitle.ToString() + ">" + Criteria);
                for (int u = 0; u < oDS.Tables.Count; u++)
                {
                    //Get Column count
                    int ColumnsCount = oDS.Tables[u].Columns.Count;

                    if (isColumnHeader == true)
                    {
                        // In the combined dump each table gets a heading: index 0 Sales, 2
                        // Adjustment, otherwise Purchase, matching the order in which the upload
                        // handler added them.
                        if (ViewState["dumpReportAs"] != null && (string)ViewState["dumpReportAs"] == "4")
                        {
                            sb.Append("</TD></tr>");
                            if (u == 0)
                            {
                                sb.Append("<tr><TD colspan=" + ColumnsCount + " style=" + excelMainHeader.ToString() + ">" + "Sales Dump");
                            }
                            else if (u == 2)
                            {
                                sb.Append("<tr><TD colspan=" + ColumnsCount + " ");
                                sb.Append("</TD></tr>");
                                sb.Append("<tr><TD colspan=" + ColumnsCount + " ");
                                sb.Append("</TD></tr>");
                                sb.Append("<tr><TD colspan=" + ColumnsCount + " style=" + excelMainHeader.ToString() + ">" + "Adjustment Dump");
                            }
                            else
                            {
                                sb.Append("<tr><TD colspan=" + ColumnsCount + " ");
                                sb.Append("</TD></tr>");
                                sb.Append("<tr><TD colspan=" + ColumnsCount + " ");
                                sb.Append("</TD></tr>");
                                sb.Append("<tr><TD colspan=" + ColumnsCount + " style=" + excelMainHeader.ToString() + ">" + "Purchase Dump");
                            }
                        }
                        // Closes the heading table and starts the bordered data table with its
                        // header row.
                        sb.Append("</TD></tr></table>");
                        sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                        sb.Append("<tr style=" + excelHeader.ToString() + ">");
                        for (int j = 0; j <= oDS.Tables[u].Columns.Count - 1; j++)
                        {
                            int i = 0;
                            if (isSrno == true)
                            {
                                if (isColumnHeader == true)
                                {
                                    string strColumnName = oDS.Tables[u].Columns[j].ColumnName.ToString();
                                    int st = 0;
                                    // Each ":{...}" segment is replaced by "-", a leading "-" is
                                    // removed and any remaining ':' dropped: "QTY:{SUM}" becomes
                                    // "QTY-" and ":{A}X" becomes "X".
                                    if (strColumnName.IndexOf(":{") >= 0)
                                    {
                                        string strEquation = "";
                                        while (strColumnName.IndexOf(":{") >= 0)
                                        {
                                            i = strColumnName.IndexOf("}");
                                            st = strColumnName.IndexOf(":{");
                                            strEquation = strColumnName.Substring(st, i + 1 - st);
                                            strColumnName = strColumnName.Replace(strEquation, "-");
                                            if (strColumnName.IndexOf("-") == 0)
                                            {
                                                i = strColumnName.IndexOf("-");
                                                strEquation = strColumnName.Substring(i + 1);
                                                strColumnName = strEquation;
                                            }
                                        }
                                        while (strColumnName.IndexOf(":") >= 0)
                                        {
                                            strEquation = strColumnName.Substring(strColumnName.IndexOf(":"), 1);
                                            strEquation = strColumnName.Replace(strEquation, "");
                                            strColumnName = strEquation;
                                        }
                                        sb.Append("<td> " + strColumnName + " </td>");
                                    }
                                    else if (strColumnName.ToString().Contains("}"))
                                    {
                                        // A name with '}' but no ":{" keeps the text from the
                                        // first '}' on, without braces: "A}B" gives "B".
                                        string total = strColumnName.Substring(strColumnName.IndexOf('}'), strColumnName.Length - strColumnName.IndexOf('}'));
                                        sb.Append("<td> " + total.ToString().Replace("}", "").Replace("{", "") + " </td>");
                                    }
                                    else
                                    {
                                        sb.Append("<td> " + strColumnName.ToString() + " </td>");

                                    }
                                }
                            }
                            // Without serial numbers the "SL" column is left out of the header
                            // row.
                            if (isSrno == false)
                            {
                                if (isColumnHeader == true && oDS.Tables[u].Columns[j].ColumnName != "SL")
                                {
                                    sb.Append("<td> " + oDS.Tables[u].Columns[j].ColumnName.ToString() + " </td>");
                                }
                            }
                        }

                        sb.Append("</tr>");
                    }

                    for (int i = 0; i <= oDS.Tables[u].Rows.Count - 1; i++)
                    {
                        Boolean isCompTotal = false;
                        sb.Append("<tr style = " + excelTD.ToString() + ">");
                        for (int j = 0; j <= oDS.Tables[u].Columns.Count - 1; j++)
                        {
                            if (isCompTotal == false)
                            {
                                // Numeric cells are written without alignment, while text cells
                                // get align=left.
                                Boolean result = IsNumeric(oDS.Tables[u].Rows[i][j].ToString());
                                string subTotal = "";

                                // Only for titles containing "SALES SUMMARY", the column named in
                                // Session["SalesSubTotal"] can mark a row as a subtotal.
                                if (ReportTitle.Contains("SALES SUMMARY"))
                                {
                                    string salesSubTotal = (string)Session["SalesSubTotal"];
                                    if (salesSubTotal == null || salesSubTotal == "")
                                    {
                                        subTotal = "";
                                    }
                                    else
                                    {
                                        subTotal = oDS.Tables[u].Rows[i][salesSubTotal].ToString();
                                    }
                                }
                                // Column index 1 is checked for SUBTOTAL or GRANDTOTAL markers, so
                                // every table needs at least two columns.
                                string strSrNo = oDS.Tables[u].Rows[i][1].ToString();
                                if (isSrno == true)
                                {
                                    if (isColumnHeader == true)
                                    {
                                        if (subTotal == "SUBTOTAL" || strSrNo == "SUBTOTAL" || strSrNo == "GRANDTOTAL")
                                        {
                                            if (result == true)
                                            {
                                                // Whole numbers get the total style without the
                                                // "mso-number-format:0\.00;" part, so they are not
                                                // shown with two decimals; decimals keep it.
                                                if (oDS.Tables[u].Rows[i][j].ToString().Contains("."))
                                                    sb.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[u].Rows[i][j].ToString() + "</td>");
                                                else
                                                    sb.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "").ToString() + ">" + oDS.Tables[u].Rows[i][j].ToString() + "</td>");
                                            }
                                            else
                                            {
                                                // Text in total rows is left-aligned by swapping
                                                // "right" for "left" in the total style.
                                                sb.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">" + oDS.Tables[u].Rows[i][j].ToString() + "</td>");
                                            }
                                        }
                                        else
                                        {
                                            if (result == true)
                                            {
                                                sb.Append("<td >" + oDS.Tables[u].Rows[i][j].ToString() + "</td>");
                                            }
                                            else
                                            {
                                                sb.Append("<td align=left>" + oDS.Tables[u].Rows[i][j].ToString() + "</td>");
                                            }
                                        }
                                    }
                                }
                                // Without column headers, a cell whose value is GRANDTOTAL or
                                // AVAILABILITY stops the rest of that row from being written, and
                                // a column named GRANDTOTAL is always skipped.
                                if (isSrno == true && isColumnHeader == false)
                                {
                                    string strColumns = oDS.Tables[u].Rows[i][j].ToString();
                                    if (oDS.Tables[u].Columns[j].ColumnName != "GRANDTOTAL")
                                    {
                                        if (strColumns == "GRANDTOTAL" || strColumns == "AVAILABILITY")
                                        {
                                            isCompTotal = true;
                                        }
                                        else
                                        {
                                            sb.Append("<td >" + oDS.Tables[u].Rows[i][j].ToString() + "</td>");
                                        }
                                    }
                                }
                                if (isSrno == false)
                                {
                                    if (isColumnHeader == true && oDS.Tables[u].Columns[j].ColumnName != "SL")
                                    {
                                        sb.Append("<td >" + oDS.Tables[u].Rows[i][j].ToString() + "</td>");
                                    }
                                }
                                if (isSrno == false && isColumnHeader == false && oDS.Tables[u].Columns[j].ColumnName != "SL" && oDS.Tables[u].Columns[j].ColumnName != "GRANDTOTAL")
                                {
                                    string strColumns = oDS.Tables[u].Rows[i][j].ToString();
                                    if (strColumns == "GRANDTOTAL" || strColumns == "AVAILABILITY")
                                    {
                                        isCompTotal = true;
                                    }
                                    else
                                    {
                                        sb.Append("<td >" + oDS.Tables[u].Rows[i][j].ToString() + "</td>");
                                    }
                                }
                            }

                        }
                        sb.Append("</tr>");
                    }
                }

                sb.Append("</table>");
                HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";

            }
            catch (OdbcException odbcE)
            {
                exp.WriteToLog("DumpReport.aspx.cs:ExportDump Function", odbcE.ToString());
            }
            // Only ODBC errors are caught here; any other exception passes up to btnExcel_Click's
            // handler.
            return sb.ToString();
        }


        /// <summary>
        /// Int32 is tried first, then double, both with the current culture: "12" passes as an
        /// integer, "12.5" as a double, "abc" fails both.
        /// </summary>
        private static bool IsNumeric(string NDays)
        {
            bool bRes = false;

            //TryParse will return false rather than throw an exception
            bRes = Int32.TryParse(NDays, out int iVal);

            //check for doubles too - this will happen if Ndays contains a fractional number
            if (!bRes)
            {
                bRes = double.TryParse(NDays, out double dVal);
            }

            return bRes;
        }

        /// <summary>
        /// Wraps each Session style string in double quotes for use as an attribute value; a
        /// missing entry gives an empty quoted attribute.
        /// </summary>
        private void fetchExcelCss()
        {
            excelHeader = "\"" + (string)Session["excelHeader"] + "\"";
            excelTitle = "\"" + (string)Session["excelTitle"] + "\"";
            excelTD = "\"" + (string)Session["excelTD"] + "\"";
            excelTotal = "\"" + (string)Session["excelTotal"] + "\"";
            excelMainHeader = "\"" + (string)Session["excelMainHeader"] + "\"";
            excelTable = "\"" + (string)Session["excelTable"] + "\"";
        }
        /// <summary>
        /// Rebuilds the division list for the chosen distributor: with validation checked only
        /// divisions verified for that distributor are kept, or divisions verified for any
        /// distributor when "All" is selected.
        /// </summary>
        protected void ddlDistributor_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                query = "select distinct DIVISIONID,division from pitem where DIVISIONID <> '' and division is not null ";
                if (chkIncludeDateValidation.Checked == true)
                {
                    query = query + " and Divisionid in(select distinct divisionid from DistributorDivisionVerification ";
                    if (ddlDistributor.SelectedIndex > 0)
                    {
                        // Single quotes in the selected id are doubled before it goes into the SQL
                        // text.
                        query = query + " where DistributorId ='" + ddlDistributor.SelectedValue.Replace("'", "''") + "'";
                    }
                    query = query + ")";
                }
                if (Session["ItemClassificationCriteria"] != null && Session["ItemClassificationCriteria"].ToString() != "")
                {
                    query = query + " and " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'");
                }
                query = query + " order by division";
                ds = genObj.FillCombo(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "Division", query);
                ddlDivision.DataSource = ds.Tables["Division"];
                ddlDivision.DataTextField = "division";
                ddlDivision.DataValueField = "DIVISIONID";
                ddlDivision.DataBind();
                Session["ErrorPosition"] = "After binding ddlDivision";
                ddlDivision.Items.Insert(0, "All " + lblDivision.Text.Substring(0, lblDivision.Text.Length - 2));
                ds.Dispose();
            }
            catch (OdbcException odbcE)
            {
                exp.WriteToLog("DumpReport.aspx.cs:ddlDistributor_SelectedIndexChanged Function", odbcE.ToString());
            }
        }
        /// <summary>
        /// Writes the first DataTable to a new workbook: six merged heading rows, column names in
        /// row 7 and data from row 8, with numeric text converted to numbers. The workbook is saved
        /// to strFilePath in finally, and the COM objects are released there.
        /// </summary>
        public void GenerateExcelUsingExcelObject(DataSet ds, string strFilePath, string CName, string ReportTitle, string Control, string WC, string Criteria, bool isColumnHeader, bool isSrno, string strDateFormatType)
        {
            double result;
            int col = 0;
            int row = 0;
            int rowIndex = 0;
            int columnIndex = 0;
            bool IsNumeric = false;
            string strLogColValue = string.Empty;
            // Only the first table is exported; any other tables in the DataSet are ignored.
            System.Data.DataTable dt = ds.Tables[0];
            Microsoft.Office.Interop.Excel.Application app = null;
            Microsoft.Office.Interop.Excel.Workbook wb = null;
            Microsoft.Office.Interop.Excel.Worksheet ws = null;

            object misValue = System.Reflection.Missing.Value;

            // A new Excel process is started for every export and quit in the finally block.
            app = new Microsoft.Office.Interop.Excel.ApplicationClass();
            app.SheetsInNewWorkbook = 1;

            wb = app.Workbooks.Add(misValue);

            ws = (Worksheet)wb.Worksheets.get_Item(1);

            try
            {
                // Six heading lines: company, title, generation time, control, where clause and
                // criteria. The caller passes empty Control and WC values, so rows 4 and 5 stay
                // blank.
                string[] headersdesc = { CName, ReportTitle, "Generated on " + DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss"), Control, WC, Criteria };

                string[,] headers = new string[headersdesc.Length + 1, 1];
                object[,] records = new object[dt.Rows.Count + 1, dt.Columns.Count];
                string[,] strHeader = new string[1, dt.Columns.Count];
                int headerrowCount = 0;
                int headercolCount = 0;

                for (int i = 0; i < headersdesc.Length; i++)
                {
                    string strheader = headersdesc[i];
                    headers[headerrowCount, headercolCount] = strheader;
                    headerrowCount += 1;
                    // Each heading line n is merged across columns 1 to the table's column count
                    // in row n before its text is written.
                    ws.get_Range("A" + headerrowCount, ws.get_Range(ws.Cells[headerrowCount, 1], ws.Cells[headerrowCount, dt.Columns.Count])).Merge(true);
                    ws.get_Range("A" + headerrowCount, ws.get_Range(ws.Cells[headerrowCount, 1], ws.Cells[headerrowCount, dt.Columns.Count])).Value2 = strheader;
                }

                // Colours the six heading rows.
                ws.get_Range("A1", ws.get_Range(ws.Cells[1, 1], ws.Cells[headerrowCount, dt.Columns.Count])).Font.Color = ColorTranslator.ToOle(Color.Chocolate);

                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        col = 0;
                        row = 0;
                        columnIndex++;
                        foreach (System.Data.DataColumn column in dt.Columns)
                        {
                            // columnIndex counts data rows from 1, so column names are collected
                            // only while the first row is processed; with no data rows the header
                            // array stays empty.
                            if (columnIndex == 1)
                            {
                                strHeader[0, col] = dt.Columns[col].ColumnName;
                                col++;
                            }
                            if (!string.IsNullOrEmpty(dr[column].ToString()))
                            {
                                strLogColValue = dr[column].ToString();
                            }
                            else
                            {
                                strLogColValue = string.Empty;
                            }
                            // Text that parses as a double is stored as a number; date conversion
                            // is tried only when a date format was given, and this page always
                            // passes an empty one.
                            if (!string.IsNullOrEmpty(strLogColValue) && double.TryParse(strLogColValue, out result) == true)
                            {
                                IsNumeric = strLogColValue.ToCharArray().All(ch => Char.IsDigit(ch) || ch == '.');
                                if (IsNumeric == true && strLogColValue.Contains("."))
                                {
                                    // Decimal text is rounded to three places with Math.Round's
                                    // default to-even rule: "2.0015" gives 2.002 and "2.0005"
                                    // gives 2.000.
                                    records[rowIndex, row] = Math.Round(Convert.ToDecimal(strLogColValue), 3);
                                }
                                else
                                {
                                    // Integers and signed or exponent values become doubles:
                                    // "1200" gives 1200 and "-5.5" gives -5.5.
                                    records[rowIndex, row] = Convert.ToDouble(strLogColValue);
                                }
                            }
                            else if (!string.IsNullOrEmpty(strLogColValue) && DateTime.TryParse(strLogColValue, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dateValue) && !string.IsNullOrEmpty(strDateFormatType))
                            {
                                string strnewDate = dateValue.ToString(strDateFormatType);
                                records[rowIndex, row] = strnewDate.ToString();
                                records[rowIndex, row] = records[rowIndex, row].ToString().Trim();
                            }
                            else if (!string.IsNullOrEmpty(strLogColValue))
                            {
                                records[rowIndex, row] = strLogColValue.ToString().Trim();
                            }
                            else
                            {
                                records[rowIndex, row] = "";
                            }
                            // These identifier columns keep their raw text, replacing any
                            // conversion above, so a value such as "000123" keeps its leading
                            // zeros.
                            if (column.ColumnName == "VOUCHER_NUMBER" || column.ColumnName == "BATCHNUMBER" || column.ColumnName == "INVOICENUMBER")
                            {
                                records[rowIndex, row] = dr[column].ToString() ?? "";
                            }
                            row++;
                        }
                        rowIndex++;

                    }
                }
                if (isColumnHeader == true)
                {
                    // Column names go into row 7, bold on a light cyan fill, directly above the
                    // data.
                    ws.get_Range(ws.Cells[7, 1], ws.Cells[7, dt.Columns.Count]).Value2 = strHeader;
                    ws.get_Range(ws.Cells[7, 1], ws.Cells[7, dt.Columns.Count]).Font.Bold = true;
                    ws.get_Range(ws.Cells[7, 1], ws.Cells[7, dt.Columns.Count]).Interior.Color = ColorTranslator.ToOle(Color.LightCyan);
                }
                // The whole block from row 1 to the last data row is formatted as text before the
                // values are written.
                ws.get_Range(ws.Cells[1, 1], ws.Cells[dt.Rows.Count + 8, dt.Columns.Count]).NumberFormat = "@";
                // Rows 8 to Rows.Count+8 make Rows.Count+1 rows, matching the records array: 3
                // data rows fill rows 8 to 10 and row 11 stays empty.
                ws.get_Range(ws.Cells[8, 1], ws.Cells[dt.Rows.Count + 8, dt.Columns.Count]).Value2 = records;
                // Column widths are fitted to the written content.
                ws.get_Range(ws.Cells[8, 1], ws.Cells[dt.Rows.Count + 8, dt.Columns.Count]).EntireColumn.AutoFit();

                exp.WriteToLog("DumpReport.aspx.cs", "Info-Excel downloaded successfully");
            }
            catch (Exception ex)
            {
                exp.WriteToLog("DumpReport.aspx.cs:Excel downloaded failed", ex.ToString());
                // rowIndex is the data row and row the column position being converted when the
                // failure happened, with the value being converted.
                exp.WriteToLog("DumpReport.aspx.cs:GenerateExcelUsingExcelObject()", "Error at row number=" + rowIndex + " and column Number=" + row + " and value =" + strLogColValue);
            }
            finally
            {
                // The workbook is saved here in finally, so the file is written whether or not the
                // fill above completed.
                wb.Close(true, strFilePath);
                app.Workbooks.Close();
                app.Quit();

                releaseObject(app);
                releaseObject(wb);

                releaseObject(ws);
            }

        }
        /// <summary>
        /// Releases one COM reference and logs a failure instead of throwing, so the remaining
        /// cleanup calls still run.
        /// </summary>
        private void releaseObject(object exbook)
        {
            try
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(exbook);
            }
            catch (Exception ex)
            {
                exp.WriteToLog("DumpReport.aspx.cs:Excel object not released", ex.ToString());
            }
            finally
            {
                // Forces a garbage collection after each release so runtime wrappers still holding
                // Excel objects are finalised.
                GC.Collect();
            }
        }

        /// <summary>
        /// Reads the DumpReportsDefaultValue setting, a comma-separated list of KEY:value pairs,
        /// and applies each recognised key to the matching control; unknown keys are ignored.
        /// </summary>
        public void Settings()
        {
            strQuery = "Select name from settings where Id='DumpReportsDefaultValue'";
            DumpReportsDefaultValue = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
            if (DumpReportsDefaultValue != "")
            {
                // "DUMPREPORTOF:Sales,DATE:true" gives two entries. A part without exactly one ':'
                // is dropped, and a repeated key makes ToDictionary throw.
                string[] settingVal = DumpReportsDefaultValue.Split(',');

                // Create a dictionary by splitting each pair at ':'
                Dictionary<string, string> settingsDict = settingVal
            .Select(part => part.Split(':'))
            .Where(kv => kv.Length == 2)
            .ToDictionary(kv => kv[0].Trim(), kv => kv[1].Trim());


                // The report type is matched by the radio item's display text, and the transfer
                // option follows the same value "1" rule as the radio change handler.
                if (settingsDict.ContainsKey("DUMPREPORTOF"))
                {
                    ListItem listItem = rblDumpReport.Items.FindByText(settingsDict["DUMPREPORTOF"].Trim());
                    if (listItem != null)
                    {
                        listItem.Selected = true;
                        if (listItem.Value == "1")
                        {
                            chkIncludeTransfer.Enabled = true;
                        }
                        else
                        {
                            chkIncludeTransfer.Enabled = false;
                        }
                    }
                }

                // When the default turns validation off, the checked-changed handler is called
                // directly so the dropdown lists are rebuilt without the verification filter.
                if (settingsDict.ContainsKey("INCLUDEVALIDATION".ToUpper()))
                {
                    chkIncludeDateValidation.Checked = Convert.ToBoolean(settingsDict["INCLUDEVALIDATION"].Trim());
                    if (chkIncludeDateValidation.Checked == false)
                    {
                        chkIncludeDateValidation_CheckedChanged(null, null);
                    }
                }
                if (settingsDict.ContainsKey("INCLUDETRANSFER".ToUpper()))
                {
                    chkIncludeTransfer.Checked = Convert.ToBoolean(settingsDict["INCLUDETRANSFER"].Trim());
                }
                // The key is the distributor label upper-cased with ':' turned into a space and
                // trimmed: "Distributor :" gives "DISTRIBUTOR". The value is matched against the
                // item text.
                if (settingsDict.ContainsKey(lblDistributor.Text.ToUpper().Replace(":", " ").Trim()))
                {
                    ddlDistributor.ClearSelection();
                    ListItem listItem = ddlDistributor.Items.FindByText(settingsDict[lblDistributor.Text.ToUpper().Replace(":", " ").Trim()].Trim());
                    if (listItem != null)
                    {
                        listItem.Selected = true;
                    }
                }
                if (settingsDict.ContainsKey(lblDivision.Text.ToUpper().Replace(":", " ").Trim()))
                {
                    ddlDivision.ClearSelection();
                    ListItem listItem = ddlDivision.Items.FindByText(settingsDict[lblDivision.Text.ToUpper().Replace(":", " ").Trim()].Trim());
                    if (listItem != null)
                    {
                        listItem.Selected = true;
                    }
                }

                // A true DATE default sets the range from the first day of the current month to
                // today; false leaves the dates as they were.
                if (settingsDict.ContainsKey("DATE".ToUpper()))
                {
                    string bDateN = settingsDict["DATE"].Trim();
                    if (Convert.ToBoolean(bDateN) == true)
                    {
                        DateTime date = DateTime.Today;
                        DateTime firstDayOfMonth = new DateTime(date.Year, DateTime.Today.Month, 1);
                        DateTime lastDayOfMonth = DateTime.Today;

                        txtFromDate.Text = firstDayOfMonth.ToString("dd-MMM-yyyy");
                        txtToDate.Text = lastDayOfMonth.ToString("dd-MMM-yyyy");
                    }
                }
                // The output unit is matched by item text, so the value must equal a
                // UOMDescription or "ReportingUnit".
                if (settingsDict.ContainsKey("OUTPUTIN".ToUpper()))
                {
                    ddlUOM.ClearSelection();
                    ListItem listItem = ddlUOM.Items.FindByText(settingsDict["OUTPUTIN"].Trim());
                    if (listItem != null)
                    {
                        listItem.Selected = true;
                    }
                }
                if (settingsDict.ContainsKey("SALESADDITIONALDETAILS".ToUpper()))
                {
                    chkAdditionalDetails.Checked = Convert.ToBoolean(settingsDict["SALESADDITIONALDETAILS"].Trim());
                }
                if (settingsDict.ContainsKey("INCLUDEEXCEPTIONENTRIES".ToUpper()))
                {
                    chkIncludeExceptionEntries.Checked = Convert.ToBoolean(settingsDict["INCLUDEEXCEPTIONENTRIES"].Trim());
                }


            }

        }
    }
}
