/*
 * Runs the stored procedure prDumpReport over ODBC with criteria from the page's dropdowns, dates
 * and checkboxes, or from an uploaded Excel criteria workbook. It shows the rows in a paged
 * DataGrid and writes them out as HTML, XLS/XLSX, CSV or fixed-width text. btSearch_Click runs the
 * procedure and keeps the DataSet in Session["DumpReport"], which the paging handlers and
 * btnExcel_Click read back. btnUploadCriteria_Click turns the workbook into Session filter strings
 * and ViewState display texts, calls btSearch_Click and btnExcel_Click within the same request,
 * and clears that state afterwards. Page_Load fills the dropdowns and can replay a stored recent
 * report.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;
using Smile.net;
using System.IO;
using System.Text;
using System.Collections.Generic;
using Excel = Microsoft.Office.Interop.Excel;
using System.Data.OleDb;
using System.Runtime.InteropServices;

public partial class DumpReports : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    #region "Declaration"
    /// <summary>
    /// Export helper that every catch block here logs through. It also receives the timing line in
    /// WriteToReportLog and builds the object-model Excel file and the HTML-style XLS file during
    /// export.
    /// </summary>
    private Export exp = new Export();
    GenClass genObj = new GenClass();
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// Report instance used only by btnUploadCriteria_Click, through ValidateDate, to check the
    /// dates read from the uploaded workbook.
    /// </summary>
    Report Move = new Report();
    /// <summary>
    /// Shared SQL text buffer. Page_Load, FillCombo and ddlDistributor_SelectedIndexChanged each
    /// overwrite it completely before handing it to genObj.FillCombo, so no text carries over
    /// between them.
    /// </summary>
    string query = string.Empty;
    string AreaId = string.Empty;
    string UserId = string.Empty;
    DataSet ds = new DataSet();
    /// <summary>
    /// Holds the fourteen procedure arguments as quoted SQL literals, in the same order as the ODBC
    /// parameters in btSearch_Click. It is passed to InsertRecentReport and written into the report
    /// log line. The search itself binds the values as parameters and does not run this text.
    /// </summary>
    string execStmt = string.Empty;
    /// <summary>
    /// Readable criteria text built in btSearch_Click. It is then prefixed with the distributor,
    /// division and other-criteria texts, joined by '|', which is the four-part layout Page_Load
    /// splits when it replays a recent report.
    /// </summary>
    string execStmtCriteria = string.Empty;
    string RecentReportParameter = string.Empty;
    /// <summary>
    /// Result of prDumpReport. Both the replay path and a search store it in Session["DumpReport"]
    /// so that later postbacks for paging and export can reuse it without running the procedure
    /// again.
    /// </summary>
    DataSet dsResult = new DataSet();
    /// <summary>
    /// Column count of the first result table. The paging handlers recompute it and copy it into
    /// Session["ColNo"] on every page change.
    /// </summary>
    private int Colno;
    /// <summary>
    /// Holds two different forms of the session item-classification criteria. FillCombo stores "
    /// and &lt;criteria&gt;" with double quotes turned into single quotes for splicing into its
    /// SQL. btSearch_Click stores the raw session text, which it passes as a procedure parameter.
    /// </summary>
    string strItemClassification = string.Empty;

    /// <summary>
    /// Built afresh in Page_Load on every request, postbacks included, because btSearch_Click opens
    /// and closes this same object. A new page instance per request means it never survives between
    /// requests.
    /// </summary>
    OdbcConnection odbcConn;
    /// <summary>
    /// Start and end stamps wrap only the adapter Fill in btSearch_Click. Their difference,
    /// TStimeDiff, goes into the report log as hours:minutes:seconds.
    /// </summary>
    private DateTime dtSpExecutionStartTime = DateTime.Now;
    private DateTime dtSpExecutionEndTime = DateTime.Now;
    TimeSpan TStimeDiff = new TimeSpan();
    #endregion

    #region "Properties"
    //To get profile
    protected new System.Web.Profile.DefaultProfile Profile
    {
        // Casts the context profile to the default profile type. Any code that reads Profile on
        // this page gets the same object as Context.Profile.
        get { return (System.Web.Profile.DefaultProfile)(this.Context.Profile); }
    }

    //To get the application instance
    protected new ASP.global_asax ApplicationInstance
    {
        // Casts the running HttpApplication to the site's global.asax class, so code on this page
        // can reach members declared there.
        get { return (ASP.global_asax)this.Context.ApplicationInstance; }
    }
    #endregion

    #region "Events"
    /// <summary>
    /// Creates the ODBC connection and reads the user from the session on every request. On first
    /// load only, it fills the dropdowns, sets default dates, optionally replays a recent report
    /// named in the query string, and shows or hides the upload controls from the IsExcelCriteria
    /// setting.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // ErrorLocation and ErrorPosition are session breadcrumbs. Each method overwrites them as
        // it reaches known points, so they hold the last point passed before a failure.
        Session["ErrorLocation"] = "Error in DumpReport.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before defining the connectionstring";

        // Only OdbcException is caught here. A FormatException from bool.Parse, or an
        // IndexOutOfRangeException from a short criteria string, leaves this method unhandled.
        try
        {
            //-------Connection--------
            string strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            // The connection is created but not opened here. Opening is left to btSearch_Click,
            // which closes it again after filling the result.
            odbcConn = new OdbcConnection(strConn);

            UserId = (string)Session["UserId"];
            AreaId = (string)Session["UserAreaID"];


            // Control defaults and dropdown contents are set only on first load. On postbacks
            // ViewState keeps the user's selections, and rebinding here would reset them.
            if (!Page.IsPostBack)
            {
                // Export stays disabled until a search or replay has put a DataSet into
                // Session["DumpReport"] for btnExcel_Click to read.
                btnExcel.Enabled = false;

                // Other methods rebuild text from these labels by cutting off their last two
                // characters. For a label "Division :", that cut gives "Division", so a label
                // shorter than two characters would make those Substring calls throw.
                lblDivision.Text = genObj.getLabelName("DIVISION");
                lblDistributor.Text = genObj.getLabelName("DISTRIBUTOR");

                dgCenterNav.Visible = false;

                // Both dates default to today in day-abbreviated-month-four-digit-year form. That
                // is the same format the upload path writes and then checks with ValidateDate.
                txtFromDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
                txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");

                FillCombo();

                // Fills the output unit list from UOMMaster and then appends a "ReportingUnit"
                // entry with value "0", which is selected by default. Its value reaches the
                // procedure as the UOM parameter.
                query = "select ID,UOMDescription as Name from UOMMaster";
                DataSet dsUOM = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "UOMMaster", query);
                // If FillCombo returned a DataSet without tables, the unit list stays empty. Later
                // reads of ddlUOM.SelectedItem.Text in btSearch_Click would then fail.
                if (dsUOM.Tables.Count > 0)
                {
                    ddlUOM.DataSource = dsUOM;
                    ddlUOM.DataTextField = "Name";
                    ddlUOM.DataValueField = "ID";
                    ddlUOM.DataBind();
                    ddlUOM.Items.Add(new ListItem("ReportingUnit", "0"));
                    ddlUOM.SelectedValue = "0";
                }
                Session["ErrorPosition"] = "After binding ddlUOM";

                //--------------------- for navigator----------

                navigatorSetting(false);

                // DisplayRecent names a stored report to replay. Only the part after the last '_'
                // is passed to SearchRecentRecord. For example "prDumpReport_12" yields "12". With
                // no '_' at all, LastIndexOf gives -1, so the whole value is used.
                if (Request.QueryString["DisplayRecent"] != null)
                {
                    OdbcDataAdapter odbcDA1 = new OdbcDataAdapter();
                    OdbcConnection odbcConn1 = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

                    // An empty DisplayRecent value skips the replay. The page then loads with its
                    // default, empty criteria.
                    if ((Request.QueryString["DisplayRecent"].ToString() != ""))
                    {
                        odbcConn1.Open();
                        // The reader comes from genObj on its own connection. odbcConn1 is opened
                        // only for the adapter built inside the loop.
                        OdbcDataReader oDrLoad = genObj.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring((Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1)));

                        // Every row read overwrites the criteria label and the adapter, so when
                        // several rows come back the last one decides what is replayed.
                        while (oDrLoad.Read())
                        {
                            lblRecentCriteria.Text = oDrLoad["criteria"].ToString();

                            // The stored criteria must hold at least four '|'-separated parts, in
                            // the order distributor, division, other criteria and report criteria,
                            // matching how btSearch_Click joins them. With fewer parts the index
                            // access throws.
                            string[] split = (oDrLoad["criteria"].ToString()).Split(new Char[] { '|' });
                            ViewState["distributorCriteriaValue"] = split[0];
                            ViewState["divisionCriteriaValue"] = split[1];
                            ViewState["whereClauseValue"] = split[2];
                            ViewState["ReportCriteria"] = split[3];
                            RecentReportParameter = oDrLoad["parameter"].ToString();

                            // The stored parameter text is appended directly after EXEC. The
                            // replay therefore runs exactly the argument list that was recorded
                            // for that report.
                            odbcDA1 = new OdbcDataAdapter("EXEC prDumpReport " + RecentReportParameter, odbcConn1);
                        }

                        // Resetting to page 0 before binding keeps an earlier page index from
                        // pointing past the end of a shorter result.
                        dgReport.CurrentPageIndex = 0;
                        // If the reader returned no rows, odbcDA1 is still the parameterless
                        // adapter with no SelectCommand, so this line throws. A CommandTimeout of
                        // 0 means the command waits without a time limit.
                        odbcDA1.SelectCommand.CommandTimeout = 0;
                        odbcDA1.Fill(dsResult);
                        dgReport.DataSource = dsResult;
                        dgReport.DataBind();

                        // The pager controls are shown only when the grid actually bound at least
                        // one row.
                        if (dgReport.Items.Count > 0)
                        {
                            navigatorSetting(true);
                        }

                        //To view PDF ,Excel in Recent Report 
                        Session["DumpReport"] = dsResult;
                        btnExcel.Enabled = true;
                        if (odbcConn1.State == ConnectionState.Open)
                        {
                            odbcConn1.Close();
                        }
                    }
                }

                // The IsExcelCriteria setting decides whether the workbook upload controls are
                // shown. An empty value hides them. Text other than true or false, in any letter
                // case, makes bool.Parse throw.
                string IsCriteria = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'IsExcelCriteria'");
                if (IsCriteria == "" || !bool.Parse(IsCriteria.ToLower()))
                {
                    fuBrowseExcel.Visible = false;
                    btnUploadCriteria.Visible = false;
                }
                else if (bool.Parse(IsCriteria.ToLower()))
                {
                    fuBrowseExcel.Visible = true;
                    btnUploadCriteria.Visible = true;
                }
            }
        }
        catch (OdbcException err)
        {
            exp.WriteToLog("DumpReport.aspx.cs:In Page_Load() Function", err.ToString());
        }
    }

    /// <summary>
    /// Rebuilds the distributor and division dropdowns. It runs on first load and when either
    /// include checkbox changes. Distributors are limited to those whose area parent list contains
    /// one of the user's mapped areas. With date validation checked, both lists are further limited
    /// to entries found in DistributorDivisionVerification.
    /// </summary>
    private void FillCombo()
    {
        try
        {
            string UserCode = (string)Session["LoginId"];
            // Session["ItemClassificationCriteria"] holds a ready-made SQL condition. Double
            // quotes in it become single quotes so its string values work as SQL literals when
            // spliced after " and ".
            if (Session["ItemClassificationCriteria"] != null && Session["ItemClassificationCriteria"].ToString() != "")
            {
                strItemClassification = " and " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'");
            }
            else
            {
                strItemClassification = "";
            }

            // The login id is placed inside a quoted literal with single quotes doubled, and null
            // becomes empty. The LIKE test matches a distributor whose AreaParentId contains any
            // of the user's area ids as a substring.
            query = "select distributorid as id,distributor + ' (' + erpcode +')' as contactperson from pdistributor,AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + (UserCode ?? "").Replace("'", "''") + "') as a where AreaParentId like ('%' + a.UserAreaId + '%') and pdistributor.AREAID = AreaParentList.Areaid  ";
            if (chkIncludeDateValidation.Checked)
            {
                // With validation on, only distributors that have a verified division are kept.
                // The classification condition is added to the same subquery, so it filters
                // through pitem.
                query += " and distributorid in(select distinct distributorid from DistributorDivisionVerification,pitem where DistributorDivisionVerification.divisionid = pitem.divisionid " + strItemClassification + ")";
            }
            query = query + " order by distributor";
            // "DistributorMaster" is the table name genObj.FillCombo is asked to use. The next
            // line reads the table back by that name, so the two must match.
            ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "DistributorMaster", query);
            ddlDistributor.DataSource = ds.Tables["DistributorMaster"];
            ddlDistributor.DataTextField = "ContactPerson";
            ddlDistributor.DataValueField = "Id";
            ddlDistributor.DataBind();
            Session["ErrorPosition"] = "After binding ddlDistributor";
            // Index 0 becomes the "All ..." entry, whose value is its own text. btSearch_Click
            // treats SelectedIndex 0 as "no distributor chosen" and never reads this value.
            ddlDistributor.Items.Insert(0, "All " + (lblDistributor.Text.ToString()).Substring(0, (lblDistributor.Text.Length - 2)));
            // DataBind has already copied the rows into the dropdown items, so the DataSet can be
            // disposed before the division query reuses the field.
            ds.Dispose();

            // Divisions come from the item table with empty ids and null names excluded. With
            // validation on, they are limited to divisions that appear in
            // DistributorDivisionVerification.
            query = "select distinct DIVISIONID,division from pitem where DIVISIONID <> '' and division is not null ";
            if (chkIncludeDateValidation.Checked)
            {
                query += " and Divisionid in(select distinct divisionid from DistributorDivisionVerification) ";
            }
            if (Session["ItemClassificationCriteria"] != null && Session["ItemClassificationCriteria"].ToString() != "")
            {
                query += " and " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'");
            }
            query += " order by division";
            ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Division", query);
            ddlDivision.DataSource = ds.Tables["Division"];
            ddlDivision.DataTextField = "division";
            ddlDivision.DataValueField = "DIVISIONID";
            ddlDivision.DataBind();
            Session["ErrorPosition"] = "After binding ddlDivision";
            // As for distributors, index 0 is an "All ..." entry that btSearch_Click reads as "no
            // division chosen".
            ddlDivision.Items.Insert(0, "All " + (lblDivision.Text.ToString()).Substring(0, (lblDivision.Text.Length - 2)));
            ds.Dispose();
        }
        catch (OdbcException err)
        {
            exp.WriteToLog("DumpReport.aspx.cs:In FillCombo() Function", err.ToString());
        }
    }

    /// <summary>
    /// Validates the dates and the invoice rule, then works out the distributor, division and extra
    /// where-clause values. These come from the dropdowns, or from the upload session strings when
    /// called from btnUploadCriteria_Click. It then records a recent report, runs prDumpReport with
    /// fourteen positional parameters, stores the result and writes audit and timing logs.
    /// </summary>
    protected void btSearch_Click(object sender, EventArgs e)
    {
        string strDistributorId = string.Empty;
        string strDivisionId = string.Empty;
        string strWhereClause = string.Empty;
        bool isInvoiceValid = true;
        string distributorValue = string.Empty;
        string divisionValue = string.Empty;
        string whereClauseText = string.Empty;

        lblErrorMsg.Text = "";
        try
        {
            // IsExcelUpload is a page field, so it is true only inside the request in which
            // btnUploadCriteria_Click set it and called this method. An ordinary button click
            // always sees false.
            if (IsExcelUpload)
            {
                if (Session["distributorCriteria"] != null && (string)Session["distributorCriteria"] != "")
                {
                    distributorValue = (string)Session["distributorCriteria"];
                    // The session list already holds quoted ids, so QuoteLiteral quotes them a
                    // second time. A list 'A','B' becomes '''A'',''B''' inside the recorded
                    // statement text.
                    strDistributorId = QuoteLiteral(distributorValue);
                }
                else
                {
                    // "''" is an empty SQL string literal. It stands for "no distributor filter"
                    // in the recorded statement.
                    strDistributorId = "''";
                }
            }
            // An invoice number may only be searched together with a specific distributor. With no
            // invoice number, the check passes at once.
            if (txtInvoiceNo.Text.Trim() == "")
            {
                isInvoiceValid = true;
            }
            else
            {
                if (IsExcelUpload)
                {
                    // The upload branch above always gives strDistributorId a quoted literal,
                    // never "", so in that path this test does not reject. Only the dropdown path
                    // below can.
                    if (txtInvoiceNo.Text.Trim() != "" && strDistributorId == "")
                    {
                        isInvoiceValid = false;
                    }
                }
                else
                {
                    if (txtInvoiceNo.Text.Trim() != "" && ddlDistributor.SelectedIndex == 0)
                    {
                        isInvoiceValid = false;
                    }
                }
            }

            // Both dates are required. Convert.ToDateTime uses the server culture, and text it
            // cannot parse throws into the general catch at the end, which only logs it.
            if (txtFromDate.Text.Trim() != "" && txtToDate.Text.Trim() != "")
            {
                // Equal from and to dates pass, because the comparison is <=.
                if ((Convert.ToDateTime(txtFromDate.Text) <= Convert.ToDateTime(txtToDate.Text.Trim())))
                {
                    if (isInvoiceValid)
                    {

                        // Index 0 is the "All" entry. During an upload the distributor list from
                        // the workbook is used instead; with no workbook list, no distributor
                        // filter is applied.
                        if (ddlDistributor.SelectedIndex == 0)
                        {
                            if (IsExcelUpload)
                            {
                                if (Session["distributorCriteria"] != null && (string)Session["distributorCriteria"] != "")
                                {
                                    distributorValue = (string)Session["distributorCriteria"];
                                    strDistributorId = QuoteLiteral(distributorValue);
                                }
                                else
                                {
                                    distributorValue = string.Empty;
                                    strDistributorId = "''";
                                }
                            }
                            else
                            {
                                distributorValue = string.Empty;
                                strDistributorId = "''";
                                // The display text is the distributor label minus its last two
                                // characters, plus ':' and the selected item text. It is stored in
                                // ViewState so export headers and the recent-report criteria can
                                // show it later.
                                ViewState["distributorCriteriaValue"] = lblDistributor.Text.Substring(0, (lblDistributor.Text.Length - 2)) + ":" + ddlDistributor.SelectedItem.Text;
                            }
                        }
                        else
                        {
                            // A chosen id is wrapped as a single quoted literal with quotes
                            // doubled, for example 7 becomes '7'. This matches the quoted,
                            // comma-separated form the upload path produces, so the procedure
                            // receives both in the same shape.
                            distributorValue = "'" + ((string)ddlDistributor.SelectedValue).Replace("'", "''") + "'";
                            strDistributorId = QuoteLiteral(distributorValue);
                            ViewState["distributorCriteriaValue"] = lblDistributor.Text.Substring(0, (lblDistributor.Text.Length - 2)) + ":" + ddlDistributor.SelectedItem.Text;
                        }

                        // Division follows the same rules as distributor: index 0 means all
                        // divisions, or the workbook's quoted division list when called during an
                        // upload.
                        if (ddlDivision.SelectedIndex == 0)
                        {
                            if (IsExcelUpload)
                            {
                                if (Session["divisionCriteria"] != null && (string)Session["divisionCriteria"] != "")
                                {
                                    divisionValue = (string)Session["divisionCriteria"];
                                    strDivisionId = QuoteLiteral(divisionValue);
                                }
                                else
                                {
                                    divisionValue = string.Empty;
                                    strDivisionId = "''";
                                }
                            }
                            else
                            {
                                divisionValue = string.Empty;
                                strDivisionId = "''";
                                ViewState["divisionCriteriaValue"] = lblDivision.Text.Substring(0, (lblDivision.Text.Length - 2)) + ":" + ddlDivision.SelectedItem.Text;
                            }
                        }
                        else
                        {
                            divisionValue = "'" + ((string)ddlDivision.SelectedValue).Replace("'", "''") + "'";
                            strDivisionId = QuoteLiteral(divisionValue);
                            ViewState["divisionCriteriaValue"] = lblDivision.Text.Substring(0, (lblDivision.Text.Length - 2)) + ":" + ddlDivision.SelectedItem.Text;
                        }

                        // Session["whereClause"] is set only by btnUploadCriteria_Click and
                        // cleared in its finally block. A normal search therefore passes an empty
                        // extra condition.
                        if (Session["whereClause"] != null && (string)Session["whereClause"] != "")
                        {
                            whereClauseText = (string)Session["whereClause"];
                            strWhereClause = QuoteLiteral(whereClauseText);
                        }
                        else
                        {
                            whereClauseText = string.Empty;
                            strWhereClause = "''";
                        }


                        OdbcDataAdapter odbcDA = new OdbcDataAdapter();
                        // The connection built in Page_Load is opened here. It is closed again
                        // after the grid is bound.
                        odbcConn.Open();


                        // Unlike FillCombo, the classification criteria go to the procedure
                        // exactly as stored in the session, with no quote conversion and no
                        // leading " and ".
                        if (Session["ItemClassificationCriteria"] != null && Session["ItemClassificationCriteria"].ToString() != "")
                        {
                            strItemClassification = Session["ItemClassificationCriteria"].ToString();
                        }
                        else
                        {
                            strItemClassification = "";
                        }
                        lblRecentCriteria.Text = "";

                        // The invoice text with single quotes doubled is used only in the recorded
                        // statement. The executed command receives the raw text box value.
                        string strInvoiceNo = txtInvoiceNo.Text.Replace("'", "''");

                        // Fourteen quoted literals, in exactly the order of the '?' markers below.
                        // A change to either list must be mirrored in the other, or replayed
                        // recent reports will pass values in the wrong positions.
                        execStmt = QuoteLiteral((string)Session["UserId"]) + "," + QuoteLiteral(rblDumpReport.SelectedValue) + "," + strDistributorId + "," + strDivisionId + "," + QuoteLiteral(txtFromDate.Text) + "," + QuoteLiteral(txtToDate.Text) + "," + QuoteLiteral(ddlUOM.SelectedValue) + "," + QuoteLiteral(strItemClassification) + "," + QuoteLiteral(chkIncludeDateValidation.Checked.ToString()) + "," + QuoteLiteral(chkIncludePromotion.Checked.ToString()) + "," + QuoteLiteral(chkIncludeTransfer.Checked.ToString()) + "," + strWhereClause + "," + QuoteLiteral(chkAdditionalDetails.Checked.ToString()) + ",'" + strInvoiceNo + "'";

                        // Builds the human-readable criteria. For example: From Date:X To Date:Y,
                        // then the output label and unit text, then one "INCLUDE ... :
                        // True/False," entry per checkbox, and an invoice entry only when one was
                        // typed.
                        execStmtCriteria = "From Date:" + txtFromDate.Text + " To Date:" + txtToDate.Text;
                        execStmtCriteria = execStmtCriteria + " " + lblOutputIn.Text + " " + (string)ddlUOM.SelectedItem.Text;
                        if (chkIncludeDateValidation.Checked)
                        {
                            execStmtCriteria = execStmtCriteria + " INCLUDE VALIDATION : True,";
                        }
                        else
                        {
                            execStmtCriteria = execStmtCriteria + " INCLUDE VALIDATION : False,";
                        }

                        if (chkIncludePromotion.Checked)
                        {
                            execStmtCriteria = execStmtCriteria + " INCLUDE PROMOTION : True,";
                        }
                        else
                        {
                            execStmtCriteria = execStmtCriteria + " INCLUDE PROMOTION : False,";
                        }

                        if (chkIncludeTransfer.Checked)
                        {
                            execStmtCriteria = execStmtCriteria + " INCLUDE TRANSFER : True,";
                        }
                        else
                        {
                            execStmtCriteria = execStmtCriteria + " INCLUDE TRANSFER : False,";
                        }

                        if (chkAdditionalDetails.Checked)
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

                        // The report criteria alone are kept for export headers. btnExcel_Click
                        // reads them as the Criteria line.
                        ViewState["ReportCriteria"] = execStmtCriteria;

                        // Joins the four parts with '|' in the order Page_Load expects when it
                        // splits a replayed report. Missing ViewState entries become empty parts,
                        // so the separators are always present.
                        execStmtCriteria = (string)ViewState["distributorCriteriaValue"] + "|" + (string)ViewState["divisionCriteriaValue"] + "|" + (string)ViewState["whereClauseValue"] + "|" + execStmtCriteria;

                        Session["ProcedureName"] = "prDumpReport";

                        // A missing SubMenu session value throws here, before anything is recorded
                        // or run. The catch below only logs it, so the user sees no result and no
                        // message.
                        string strSubmenu = Session["SubMenu"].ToString();

                        // The recent-report entry is written before the procedure runs. A run that
                        // fails afterwards is still listed and can be replayed.
                        genObj.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], (System.DateTime.Now).ToString(), genObj.getPageHeading(Path.GetFileName(Request.Path), 0), "0", (string)Session["ProcedureName"] + "_" + strSubmenu, execStmt, execStmtCriteria, "");

                        dtSpExecutionStartTime = System.DateTime.Now;

                        dsResult = new DataSet();

                        // The command text turns QUOTED_IDENTIFIER off and then calls the
                        // procedure with fourteen '?' markers. ODBC binds these by position, so
                        // the AddTextParameter calls must stay in this exact order.
                        OdbcCommand dumpCommand = new OdbcCommand("SET QUOTED_IDENTIFIER OFF EXEC prDumpReport ?,?,?,?,?,?,?,?,?,?,?,?,?,?", odbcConn);
                        AddTextParameter(dumpCommand, (string)Session["UserId"]);
                        AddTextParameter(dumpCommand, rblDumpReport.SelectedValue);
                        // distributorValue and divisionValue carry quoted, comma-separated ids, or
                        // empty text when no filter applies. The procedure receives these strings
                        // as given.
                        AddTextParameter(dumpCommand, distributorValue);
                        AddTextParameter(dumpCommand, divisionValue);
                        AddTextParameter(dumpCommand, txtFromDate.Text);
                        AddTextParameter(dumpCommand, txtToDate.Text);
                        AddTextParameter(dumpCommand, ddlUOM.SelectedValue);
                        AddTextParameter(dumpCommand, strItemClassification);
                        AddTextParameter(dumpCommand, chkIncludeDateValidation.Checked.ToString());
                        AddTextParameter(dumpCommand, chkIncludePromotion.Checked.ToString());
                        AddTextParameter(dumpCommand, chkIncludeTransfer.Checked.ToString());
                        AddTextParameter(dumpCommand, whereClauseText);
                        AddTextParameter(dumpCommand, chkAdditionalDetails.Checked.ToString());
                        AddTextParameter(dumpCommand, txtInvoiceNo.Text);
                        // A new adapter replaces the empty one created above, so Fill runs this
                        // parameterised command.
                        odbcDA = new OdbcDataAdapter(dumpCommand);

                        odbcDA.SelectCommand.CommandTimeout = 0;
                        odbcDA.Fill(dsResult);
                        // Session["DumpReport"] is replaced on every search.
                        // btnUploadCriteria_Click relies on that when it runs several searches in
                        // a row and copies each result out before the next one.
                        Session["DumpReport"] = dsResult;

                        dtSpExecutionEndTime = System.DateTime.Now;

                        // The duration covers only the procedure fill. TimeSpan.Hours ignores
                        // whole days, so a run longer than a day would be logged with a lower hour
                        // count.
                        TStimeDiff = dtSpExecutionEndTime - dtSpExecutionStartTime;
                        btnExcel.Enabled = true;

                        //Audit Log Write
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], rblDumpReport.SelectedItem.Text + " Dump Report : " + execStmtCriteria, (System.DateTime.Now).ToString("MM/dd/yyyy hh:mm:ss"));

                        // One CSV log line with these fields: report title, user name, current
                        // time, three empty fields, criteria, start, end and current time of day,
                        // the duration as H:M:S without zero padding (for example 0:3:7), and the
                        // equivalent EXEC text.
                        string CSVString = "\"" + rblDumpReport.SelectedItem.Text + " Dump Report\",\"" + (string)Session["UserName"] + "\",\"" + 
                            DateTime.Now + "\",\"" + string.Empty + "\",\"" + string.Empty + "\",\"" + string.Empty + "\",\"" + execStmtCriteria + "\",\"" + 
                            dtSpExecutionStartTime.ToString("T") + "\",\"" + dtSpExecutionEndTime.ToString("T") + "\",\"" + DateTime.Now.ToString("T")
                            + "\",\"" + TStimeDiff.Hours.ToString() + ":" + TStimeDiff.Minutes.ToString() + ":" + TStimeDiff.Seconds.ToString() + "\",\"SET QUOTED_IDENTIFIER OFF EXEC prDumpReport " + execStmt + "\" ";
                        exp.WriteToReportLog(CSVString);

                        // With a direct export pending, binding the grid is skipped. The caller
                        // goes straight to btnExcel_Click with the session result.
                        if (!IsDirectExport)
                        {
                            // Page 0 is selected before binding, so a new result never opens on a
                            // page index left over from an earlier result.
                            dgReport.CurrentPageIndex = 0;
                            dgReport.DataSource = dsResult;
                            dgReport.DataBind();

                            if (dgReport.Items.Count > 0)
                            {
                                navigatorSetting(true);
                            }
                        }

                        if (odbcConn.State == ConnectionState.Open)
                        {
                            odbcConn.Close();
                        }
                    }
                    else
                    {
                        // The distributor label, minus its last two characters, names the dropdown
                        // the user has to choose from.
                        lblErrorMsg.Text = "Please Select " + (this.lblDistributor.Text.ToString()).Substring(0, lblDistributor.Text.Length - 2) + " when Invoice Number is Selected.";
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
        catch (Exception err)
        {
            // Every failure in the search, including date parsing and a missing session value,
            // ends here. It is logged, but lblErrorMsg is left empty.
            exp.WriteToLog("DumpReport.aspx.cs :btnSearch_Click()", err.ToString());
        }
    }

    /// <summary>
    /// Clears the stored result and returns the report type, dropdowns and dates to their defaults.
    /// btnUploadCriteria_Click also calls it before applying a workbook and after rejecting one.
    /// Checkboxes, the invoice number and the ViewState criteria texts are left as they are.
    /// </summary>
    protected void btReset_Click(object sender, EventArgs e)
    {
        Session["DumpReport"] = null;
        rblDumpReport.SelectedIndex = 0;
        ddlDistributor.SelectedIndex = 0;
        ddlDivision.SelectedIndex = 0;
        ddlUOM.SelectedIndex = 0;
        txtFromDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
        txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
        dgReport.DataSource = null;
        dgReport.DataBind();
        // Ends any direct export for the rest of this request. The upload path calls this reset
        // before it sets the flag, so this line cannot cancel an export it starts later.
        IsDirectExport = false;
    }

    /// <summary>
    /// Writes the result held in Session["DumpReport"] to a file in the chosen format. Format index
    /// 0 is HTML, 1 is XLS or XLSX, 2 is CSV and 3 is fixed-width text. It then registers a startup
    /// script that opens the file in a new browser window. The upload path also calls it directly
    /// with null arguments.
    /// </summary>
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        try
        {
            string Criteria = string.Empty;
            Criteria = (string)ViewState["ReportCriteria"];
            string fileName = string.Empty;
            string temp = string.Empty;
            string extension = string.Empty;
            string FilePath = string.Empty;
            string CSVString = string.Empty;

            // Any other format index leaves the extension empty. The file name then ends in '.',
            // and no writer branch below runs.
            if (cmbFormat.SelectedIndex == 0)
            {
                extension = "html";
            }
            else if (cmbFormat.SelectedIndex == 1)
            {
                extension = "xls";
            }
            else if (cmbFormat.SelectedIndex == 2)
            {
                extension = "csv";
            }
            else if (cmbFormat.SelectedIndex == 3)
            {
                extension = "txt";
            }

            // dumpReportAs "4" marks the combined sales, purchase and adjustment export from an
            // upload. It gets a generic file name and title, because the radio list then shows
            // only the last report type searched.
            if (ViewState["dumpReportAs"] != null && (string)ViewState["dumpReportAs"] == "4")
            {
                // The timestamp uses "hh", the 12-hour hour. Two exports by the same user at the
                // same clock time twelve hours apart on one day get the same name, and the delete
                // below replaces the older file.
                fileName = (string)Session["UserName"] + "_DumpReport_" + (Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"))) + "." + extension;
                CSVString = "Dump Report";
            }
            else
            {
                fileName = (string)Session["UserName"] + "_" + rblDumpReport.SelectedItem.Text + "DumpReport_" + (Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"))) + "." + extension;
                CSVString = rblDumpReport.SelectedItem.Text + " Dump Report";
            }

            temp = string.Empty;
            temp = fileName;
            // MapPath resolves the bare file name against the page's own folder. That is why the
            // script further down can open it with the same relative name.
            FilePath = Server.MapPath(fileName);

            // Removing an existing file first matters because the HTML branch appends, and would
            // otherwise add to an old file of the same name.
            if (File.Exists(FilePath))
            {
                File.Delete(FilePath);
            }

            if (cmbFormat.SelectedIndex == 0)
            {
                StringWriter stringWrite = new StringWriter();
                HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
                // ExportDump builds the whole HTML table in memory from the session DataSet. A
                // null session result throws and ends in this method's catch.
                string Str = ExportDump((string)Session["CompName"], CSVString, "", "", Criteria, (DataSet)Session["DumpReport"], true, true);
                StreamWriter FileWrite = File.AppendText(FilePath);
                FileWrite.WriteLine(Str);
                FileWrite.Close();
            }
            else if (cmbFormat.SelectedIndex == 1)
            {
                string Str = string.Empty;
                string url = string.Empty;

                // Session["IsExcel"] chooses between a real .xlsx file built through Export and
                // HTML saved as .xls. A missing value makes ToString throw, which shows the export
                // error message.
                bool excelformat = Convert.ToBoolean(Session["IsExcel"].ToString());

                if (excelformat)
                {
                    temp = string.Empty;
                    // The object-model branch always uses the .xlsx extension and the
                    // ManualExcelsheet folder. It does not use the name and path chosen above.
                    fileName = (string)Session["UserName"] + "_" + rblDumpReport.SelectedItem.Text + "DumpReport_" + (Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"))) + ".xlsx";

                    string folderpath = Server.MapPath(@"~/ManualExcelsheet");
                    string filenew = fileName;
                    FilePath = Path.Combine(folderpath, filenew); //path of folder where file has to be saved is where its combined with filename
                    if (File.Exists(FilePath))
                    {
                        File.Delete(FilePath);
                    }
                    // The URL is relative to the page and points into the same folder the file was
                    // written to, so the window opened below finds it.
                    url = @"ManualExcelsheet/" + filenew;
                    exp.GenerateExcelUsingExcelObject((DataSet)Session["DumpReport"], FilePath, (string)Session["CompName"], CSVString, "", "", Criteria, true, true);
                }
                else
                {
                    temp = fileName;
                    FilePath = Server.MapPath(temp);

                    if (File.Exists(FilePath))
                    {
                        File.Delete(FilePath);
                    }
                    url = temp;

                    StringWriter stringWrite = new StringWriter();
                    HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
                    // The HTML-as-XLS branch passes Session["rptWC"] as the where-clause argument
                    // to Export_Master_Excel and writes the returned text with the .xls name
                    // chosen above.
                    Str = exp.Export_Master_Excel((string)Session["CompName"], CSVString, "", (string)Session["rptWC"], Criteria, (DataSet)Session["DumpReport"], true, true);
                    StreamWriter FileWrite = File.AppendText(FilePath);
                    FileWrite.WriteLine(Str);
                    FileWrite.Close();
                }

                // Both script blocks in this method use the key "clientScript". This one runs only
                // for format index 1, and the later one skips index 1, so one request never
                // registers two.
                string strOpenClientScript = "<script language=JavaScript>window.open('" + url + "','ManualExcelsheet','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                // Check to see if the startup script is already registered.
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    // If the script is not registered, define the script block.
                    ClientScript.RegisterStartupScript(GetType(), "clientScript", strOpenClientScript);
                }
            }
            else if (cmbFormat.SelectedIndex == 2)
            {
                // The CSV starts with five header lines: the title, then the distributor,
                // division, other-criteria and report-criteria texts from ViewState. A missing
                // entry writes an empty line.
                ds = (DataSet)Session["DumpReport"];
                StreamWriter FileWrite = new StreamWriter(FilePath, false);

                FileWrite.Write(CSVString);
                FileWrite.Write(FileWrite.NewLine);
                CSVString = (string)ViewState["distributorCriteriaValue"];
                FileWrite.Write(CSVString);
                FileWrite.Write(FileWrite.NewLine);
                CSVString = (string)ViewState["divisionCriteriaValue"];
                FileWrite.Write(CSVString);
                FileWrite.Write(FileWrite.NewLine);
                CSVString = (string)ViewState["whereClauseValue"];
                FileWrite.Write(CSVString);
                FileWrite.Write(FileWrite.NewLine);
                CSVString = (string)ViewState["ReportCriteria"];
                FileWrite.Write(CSVString);
                FileWrite.Write(FileWrite.NewLine);

                // For the combined export, the section title depends on the table index. Index 0
                // is "Sales Dump", index 2 is "Adjustment Dump" and any other is "Purchase Dump".
                // This matches the Sales, Purchase, Adjustment order in which
                // btnUploadCriteria_Click adds the tables.
                for (int j = 0; j < ds.Tables.Count; j++)
                {
                    if (ViewState["dumpReportAs"] != null && (string)ViewState["dumpReportAs"] == "4")
                    {
                        if (j == 0)
                        {
                            CSVString = "Sales Dump";
                        }
                        else if (j == 2)
                        {
                            FileWrite.Write(FileWrite.NewLine);
                            CSVString = "Adjustment Dump";
                        }
                        else
                        {
                            FileWrite.Write(FileWrite.NewLine);
                            CSVString = "Purchase Dump";
                        }
                        FileWrite.Write(CSVString);
                        FileWrite.Write(FileWrite.NewLine);
                    }
                    FileWrite.Write(FileWrite.NewLine);

                    CSVString = "";

                    for (int i = 0; i < (ds.Tables[j].Columns.Count); i++)
                    {
                        // The header row is the column names separated by commas, without quotes.
                        // The trailing comma is cut off below, and a table with no columns writes
                        // no header line.
                        CSVString = (CSVString + "") + (ds.Tables[j].Columns[i].ColumnName + "") + ",";
                    }
                    if (CSVString.Length > 0)
                    {
                        CSVString = CSVString.Substring(0, (CSVString.Length - 1));
                        FileWrite.Write(CSVString);
                        FileWrite.Write(FileWrite.NewLine);
                    }

                    foreach (DataRow dataRow in ds.Tables[j].Rows)
                    {
                        CSVString = "";
                        for (int k = 0; k < (ds.Tables[j].Columns.Count); k++)
                        {
                            // Each value is wrapped in double quotes and followed by a comma. A
                            // row with values A and 5 becomes "A","5" once the last comma is
                            // removed.
                            CSVString = (CSVString + "") + ("\"" + dataRow[k].ToString() + "") + "\",";
                        }
                        if (CSVString.Length > 0)
                        {
                            CSVString = CSVString.Substring(0, (CSVString.Length - 1));
                            FileWrite.Write(CSVString);
                            FileWrite.Write(FileWrite.NewLine);
                        }
                    }
                }
                FileWrite.Close();
            }
            else if (cmbFormat.SelectedIndex == 3)
            {
                // The text format writes the same five header lines as CSV, plus one blank line
                // before the first table.
                ds = (DataSet)Session["DumpReport"];
                StreamWriter FileWrite = new StreamWriter(FilePath, false);

                FileWrite.Write(CSVString);
                FileWrite.Write(FileWrite.NewLine);
                CSVString = (string)ViewState["distributorCriteriaValue"];
                FileWrite.Write(CSVString);
                FileWrite.Write(FileWrite.NewLine);
                CSVString = (string)ViewState["divisionCriteriaValue"];
                FileWrite.Write(CSVString);
                FileWrite.Write(FileWrite.NewLine);
                CSVString = (string)ViewState["whereClauseValue"];
                FileWrite.Write(CSVString);
                FileWrite.Write(FileWrite.NewLine);
                CSVString = (string)ViewState["ReportCriteria"];
                FileWrite.Write(CSVString);
                FileWrite.Write(FileWrite.NewLine);
                FileWrite.Write(FileWrite.NewLine);

                for (int j = 0; j < ds.Tables.Count; j++)
                {
                    if (ViewState["dumpReportAs"] != null && (string)ViewState["dumpReportAs"] == "4")
                    {
                        if (j == 0)
                        {
                            CSVString = "Sales Dump";
                        }
                        else if (j == 2)
                        {
                            FileWrite.Write(FileWrite.NewLine);
                            CSVString = "Adjustment Dump";
                        }
                        else
                        {
                            FileWrite.Write(FileWrite.NewLine);
                            CSVString = "Purchase Dump";
                        }
                        FileWrite.Write(CSVString);
                        FileWrite.Write(FileWrite.NewLine);
                    }
                    DataTable dt = ds.Tables[j];
                    //To get the width of each column

                    int[] colwidths = new int[dt.Columns.Count];
                    // Each column's width is the longest of its header and its non-null values as
                    // text. For a column "Qty" with values 5 and 1200 the width is 4, and every
                    // cell is padded to 6 characters so the columns line up.
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        colwidths[i] = dt.Columns[i].ColumnName.Length;

                        foreach (DataRow dr in dt.Rows)
                        {
                            if (!dr.IsNull(i))
                            {
                                int length = dr[i].ToString().Length;
                                if (length > colwidths[i])
                                {
                                    colwidths[i] = length;
                                }
                            }
                        }
                    }
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        // Every field gets two extra spaces of padding, which keeps adjacent
                        // columns apart even at full width.
                        FileWrite.Write(dt.Columns[i].ColumnName.PadRight(colwidths[i] + 2));
                    }
                    FileWrite.WriteLine();
                    foreach (DataRow dr in dt.Rows)
                    {
                        for (int i = 0; i < dt.Columns.Count; i++)
                        {
                            if (!dr.IsNull(i))
                            {
                                FileWrite.Write(dr[i].ToString().PadRight(colwidths[i] + 2));
                            }
                            else
                            {
                                // Nulls are written as blanks of the full column width, so the
                                // fields after them stay aligned.
                                FileWrite.Write(new string(' ', colwidths[i] + 2));
                            }
                        }
                        FileWrite.WriteLine();
                    }
                }
                FileWrite.Close();
            }

            // For every format except XLS the window opens the file by its bare name, which
            // MapPath placed next to the page.
            if (cmbFormat.SelectedIndex != 1)
            {
                string strOpenClientScript = "<script language=JavaScript>window.open('" + fileName + "','DumpReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                // Check to see if the startup script is already registered.
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    // If the script is not registered, define the script block.
                    ClientScript.RegisterStartupScript(GetType(), "clientScript", strOpenClientScript);
                }
            }
        }
        catch (Exception err)
        {
            exp.WriteToLog("DumpReport.aspx.cs:In btnExcel_Click ", err.ToString());
            // Any failure, such as a missing session result or a failure writing the file, is
            // logged and shown to the user with one generic message.
            lblErrorMsg.Text = "Error while Exporting data.";
        }
    }

    /// <summary>
    /// Changing the report type discards the stored result and clears the grid, so an older result
    /// of another type cannot be paged through. Only type "1" enables the transfer checkbox.
    /// </summary>
    protected void rblDumpReport_SelectedIndexChanged(object sender, EventArgs e)
    {
        Session["DumpReport"] = null;
        dgReport.DataSource = null;
        dgReport.DataBind();

        if (rblDumpReport.SelectedValue == "1" )
        {
            chkIncludeTransfer.Enabled = true;
        }
        else
        {
            chkIncludeTransfer.Enabled = false;
        }
    }

    /// <summary>
    /// Shows or hides the three pager controls together. They appear only when the grid holds rows.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    /// <summary>
    /// The page index comes from the command argument, which must be a boxed Int32 or the cast
    /// throws. The grid is then rebound from the session result. If the session result is gone, the
    /// column-count line throws, and nothing here catches it.
    /// </summary>
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        dgReport.CurrentPageIndex = (Int32)e.CommandArgument;
        ds = (DataSet)Session["DumpReport"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReport.DataSource = ds;
        dgReport.DataBind();
    }
    /// <summary>
    /// Same rebinding as the left pager. All three pager controls share this logic and only differ
    /// in which control raises the event.
    /// </summary>
    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        dgReport.CurrentPageIndex = (Int32)e.CommandArgument;
        ds = (DataSet)Session["DumpReport"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReport.DataSource = ds;
        dgReport.DataBind();
    }
    /// <summary>
    /// Same rebinding as the other two pagers. The column count is stored again in Session["ColNo"]
    /// on every page change.
    /// </summary>
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgReport.CurrentPageIndex = (Int32)e.CommandArgument;
        ds = (DataSet)Session["DumpReport"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReport.DataSource = ds;
        dgReport.DataBind();
    }

    /// <summary>
    /// The validation checkbox changes which distributors and divisions FillCombo offers, so both
    /// lists are rebuilt and the grid is cleared. This also resets both dropdowns to their "All"
    /// entries.
    /// </summary>
    protected void chkIncludeDateValidation_CheckedChanged(object sender, EventArgs e)
    {
        FillCombo();
        dgReport.DataSource = null;
        dgReport.DataBind();
    }
    /// <summary>
    /// FillCombo does not read the promotion checkbox. The visible effect of this handler is that
    /// both dropdowns are rebuilt and reset and the grid is cleared.
    /// </summary>
    protected void chkIncludePromotion_CheckedChanged(object sender, EventArgs e)
    {
        FillCombo();
        dgReport.DataSource = null;
        dgReport.DataBind();
    }

    ////--------------------- upload Criteria file-----------------------------
    //variables for UploadCriteria
    bool IsDirectExport = false;
    /// <summary>
    /// IsDirectExport and IsExcelUpload are page fields, recreated false for each request. They
    /// only have meaning while btnUploadCriteria_Click is running and calling btSearch_Click and
    /// btnExcel_Click within that same request.
    /// </summary>
    bool IsExcelUpload = false;
    /// <summary>
    /// Inline style strings for ExportDump. fetchExcelCss fills them from the session, already
    /// wrapped in double quotes for use as attribute values.
    /// </summary>
    private string excelHeader;
    private string excelTitle;
    private string excelTD;
    private string excelTotal;
    private string excelMainHeader;
    private string excelTable;

    /// <summary>
    /// Saves the uploaded workbook, reads its "Controls" and "Criteria" sheets, applies the
    /// settings to the page's controls, and checks each criteria row against REPORTCONTROLMASTER.
    /// If every row is valid, it builds filter strings and then searches, exports, or for type 4
    /// runs three searches and exports them together. The finally block always clears the upload
    /// state.
    /// </summary>
    protected void btnUploadCriteria_Click(object sender, EventArgs e)
    {
        bool isControlValid = true;
        bool isOutputValid = true;
        bool isCSV = false;
        string controlId = string.Empty;
        string controlValue = string.Empty;
        string controlName = string.Empty;
        string distributorId = string.Empty;
        string distributorCriteriaValue = string.Empty;
        string divisionCriteriaValue = string.Empty;
        string divisionCriteriaText = string.Empty;
        string dealerDistributorIds = string.Empty;
        string dealerCriteriaValue = string.Empty;
        string dealerDistributorId = string.Empty;
        string whereClauseValue = string.Empty;
        string sql = string.Empty;
        string controlReference = string.Empty;
        string controlNames = string.Empty;
        StringBuilder isControlValid_Invalid = new StringBuilder();
        string areaCondition = string.Empty;
        Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();
        Dictionary<string, string> keyValuePairNames = new Dictionary<string, string>();
        string otherCriteriaString = string.Empty;
        DataSet ReadExcel = new DataSet();
        lblErrorMsg.Text = string.Empty;
        string upCom = string.Empty;
        DataSet dsExp = new DataSet();
        DataSet dsResultExp = new DataSet();
        string DumpreportAs = string.Empty;
        try
        {
            if (fuBrowseExcel.PostedFile.FileName != "")
            {
                IsExcelUpload = true;
                // The file is stored under a fresh GUID name. It keeps the .xlsx extension only
                // when the upload had it, and every other upload is saved as .xls, so concurrent
                // uploads cannot overwrite each other.
                string fileName = Guid.NewGuid().ToString("N") + (Path.GetExtension(fuBrowseExcel.PostedFile.FileName).ToLower() == ".xlsx" ? ".xlsx" : ".xls");
                string path = Server.MapPath("ManualExcelSheet") + "\\" + fileName;
                Path.ChangeExtension(path, ".xls");
                fuBrowseExcel.PostedFile.SaveAs(path);
                // ReadExcelToTable first re-saves the file through Excel and then reads every
                // sheet into a table named after the sheet.
                ReadExcel = ReadExcelToTable(path);

                // A workbook with no readable sheets ends the method silently, without an error
                // message.
                if (ReadExcel.Tables.Count > 0)
                {
                    // The page is reset before the workbook's values are applied, so nothing from
                    // an earlier search leaks into the uploaded criteria.
                    btReset_Click(null, null);
                    //for initial search
                    txtFromDate.Enabled = true;
                    txtToDate.Enabled = true;

                    isControlValid_Invalid = isControlValid_Invalid.Append("Incorrect Input File : ");
                    // Both sheets are read without a header row, so row 0 is the header text and
                    // the loops start at row 1. Rows are recognised by the label text in column 0.
                    for (int i = 1; i < ReadExcel.Tables["Controls"].Rows.Count; i++)
                    {
                        if (ReadExcel.Tables["Controls"].Rows[i][0].ToString().Trim() == "Dump Report Of")
                        {
                            // Column 9 of the "Dump Report Of" row gives the type: "1", "2" or "3"
                            // select that report, and "4" asks for the combined export. Type 4
                            // sets the radio list to "1" and records "4" in ViewState for the
                            // export code.
                            DumpreportAs = ReadExcel.Tables["Controls"].Rows[i][9].ToString().Trim();
                            if (DumpreportAs == "1" || DumpreportAs== "4")
                            {
                                chkIncludeTransfer.Enabled = true;
                            }
                            else
                            {
                                chkIncludeTransfer.Enabled = false;
                            }

                            if (DumpreportAs == "4")
                            {
                                rblDumpReport.SelectedValue = "1";
                                ViewState["dumpReportAs"] = "4";
                            }
                            else
                            {
                                // A value that is not in the radio list makes SelectedValue throw,
                                // which ends in the catch with the import error message.
                                rblDumpReport.SelectedValue = ReadExcel.Tables["Controls"].Rows[i][9].ToString().Trim();
                                ViewState["dumpReportAs"] = ReadExcel.Tables["Controls"].Rows[i][9].ToString().Trim();
                            }
                        }
                        if (ReadExcel.Tables["Controls"].Rows[i][0].ToString().Trim() == "From Date")
                        {
                            // Dates are parsed with the server culture and written back in
                            // day-abbreviated-month-four-digit-year form. Text that cannot be
                            // parsed as a date throws.
                            txtFromDate.Text = Convert.ToDateTime(ReadExcel.Tables["Controls"].Rows[i][1].ToString().Trim()).ToString("dd-MMM-yyyy");
                        }
                        if (ReadExcel.Tables["Controls"].Rows[i][0].ToString().Trim() == "To Date")
                        {
                            txtToDate.Text = Convert.ToDateTime(ReadExcel.Tables["Controls"].Rows[i][1].ToString().Trim()).ToString("dd-MMM-yyyy");
                        }
                        // The "Output In" row gives the unit value in column 10. The next four
                        // rows hold the validation, promotion, transfer and additional-detail
                        // flags in column 9, and the fifth row holds the invoice number in column
                        // 1. Adding 5 to i skips those rows.
                        if (ReadExcel.Tables["Controls"].Rows[i][0].ToString().Trim() == "Output In")
                        {
                            ddlUOM.SelectedValue = ReadExcel.Tables["Controls"].Rows[i][10].ToString().Trim();
                            // Convert.ToBoolean accepts only "true" or "false" here, so any other
                            // text in a flag cell throws and aborts the import.
                            chkIncludeDateValidation.Checked = Convert.ToBoolean(ReadExcel.Tables["Controls"].Rows[i + 1][9].ToString().Trim().ToLower());
                            chkIncludePromotion.Checked = Convert.ToBoolean(ReadExcel.Tables["Controls"].Rows[i + 2][9].ToString().Trim().ToLower());
                            chkIncludeTransfer.Checked = Convert.ToBoolean(ReadExcel.Tables["Controls"].Rows[i + 3][9].ToString().Trim().ToLower());
                            chkAdditionalDetails.Checked = Convert.ToBoolean(ReadExcel.Tables["Controls"].Rows[i + 4][9].ToString().Trim().ToLower());
                            txtInvoiceNo.Text = ReadExcel.Tables["Controls"].Rows[i + 5][1].ToString().Trim();
                            i = i + 5;
                        }
                        if (ReadExcel.Tables["Controls"].Rows[i][0].ToString().Trim() == "Output As")
                        {

                            // The row after "Output As" holds the output flag. Only the text
                            // FALSE, in any letter case, turns output off; anything else, even a
                            // blank cell, leaves it on.
                            if (ReadExcel.Tables["Controls"].Rows[i + 1][9].ToString().ToUpper() == "FALSE")
                            {
                                isOutputValid = false;
                            }
                            else
                            {
                                isOutputValid = true;
                            }

                            // The second row after "Output As" holds the CSV flag and follows the
                            // same rule, so a blank cell counts as true and asks for a direct
                            // export.
                            if (ReadExcel.Tables["Controls"].Rows[i + 2][9].ToString().ToUpper() == "FALSE")
                            {
                                isCSV = false;
                            }
                            else
                            {
                                isCSV = true;
                            }
                            // The third row after "Output As" may name a format value for
                            // cmbFormat. A blank cell keeps the format that was already selected.
                            if (ReadExcel.Tables["Controls"].Rows[i + 3][9].ToString() != "")
                            {
                                cmbFormat.SelectedValue = ReadExcel.Tables["Controls"].Rows[i + 3][9].ToString();
                            }
                        }
                    }

                    bool isValidFromDate = true;
                    bool isValidToDate = true;
                    // An 11-character text is checked against the two-digit-day pattern and
                    // anything shorter against the one-digit-day pattern. Both dates were written
                    // above in the two-digit form, or come from the reset.
                    if (txtFromDate.Text.Length == 11)
                    {
                        isValidFromDate = Move.ValidateDate(txtFromDate.Text, "dd-MMM-yyyy");
                    }
                    else
                    {
                        isValidFromDate = Move.ValidateDate(txtFromDate.Text, "d-MMM-yyyy");
                    }
                    if (txtToDate.Text.Length == 11)
                    {
                        isValidToDate = Move.ValidateDate(txtToDate.Text, "dd-MMM-yyyy");
                    }
                    else
                    {
                        isValidToDate = Move.ValidateDate(txtToDate.Text, "d-MMM-yyyy");
                    }
                    if (!isValidFromDate || !isValidToDate)
                    {
                        isControlValid_Invalid = isControlValid_Invalid.Append("Invalid Date, Enter date in 'dd-MMM-yyyy' format");
                        isControlValid = false;
                    }

                    // These columns give each criteria row its own status. Valid, ControlId, Name
                    // and RejectReason are filled below.
                    ReadExcel.Tables["Criteria"].Columns.Add("Valid", typeof(string));
                    ReadExcel.Tables["Criteria"].Columns.Add("ControlId", typeof(string));
                    ReadExcel.Tables["Criteria"].Columns.Add("ReferenceColumn", typeof(string));
                    ReadExcel.Tables["Criteria"].Columns.Add("Name", typeof(string));
                    ReadExcel.Tables["Criteria"].Columns.Add("RejectReason", typeof(string));

                    for (int i = 1; i < ReadExcel.Tables["Criteria"].Rows.Count; i++)
                    {
                        // Control names are matched in upper case. Values are only trimmed, and
                        // FindNameById pads or quotes them as each control requires.
                        controlName = ReadExcel.Tables["Criteria"].Rows[i][0].ToString().Trim().ToUpper();
                        controlValue = ReadExcel.Tables["Criteria"].Rows[i][1].ToString().Trim();

                        // The allowed control names depend on the report type. Types 1 and 3
                        // accept the ITEM, CUSTOMER and GEOGRAPHY groups; types 2 and 4 accept
                        // only ITEM and GEOGRAPHY, and also exclude BRANCH. UOM is excluded for
                        // every type. For any other type, upCom keeps its previous text.
                        if (DumpreportAs == "1" || DumpreportAs == "3")
                        {
                            upCom = "SELECT CONTROLID FROM REPORTCONTROLMASTER WHERE CONTROLNAME='" + controlName.Replace("'", "''") + "' and controlid in(select GroupId from GROUPAPPLICABILITY where Applicable in('ITEM','CUSTOMER','GEOGRAPHY')) and controlid not in('UOM') ";
                        }
                        else if (DumpreportAs == "2" || DumpreportAs == "4")
                        {
                            upCom = "SELECT CONTROLID FROM REPORTCONTROLMASTER WHERE CONTROLNAME='" + controlName.Replace("'", "''") + "' and controlid in(select GroupId from GROUPAPPLICABILITY where Applicable in('ITEM','GEOGRAPHY')) and controlid not in('BRANCH','UOM') ";
                        }
                        controlId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], upCom);
                        // An empty id means the name is not allowed for this report type. The row
                        // is marked invalid, the reason is added to the message, and the whole
                        // import is rejected later.
                        if (controlId == "")
                        {
                            ReadExcel.Tables["Criteria"].Rows[i]["Valid"] = "FALSE";
                            ReadExcel.Tables["Criteria"].Rows[i]["RejectReason"] = "Invalid Control Name";
                            isControlValid_Invalid = isControlValid_Invalid.Append("Invalid Control Name " + controlName + " in Criteria Sheet.");
                            isControlValid = false;
                        }
                        else
                        {
                            // FindNameById returns "id:name", or empty text when the value is
                            // unknown. Splitting on ':' means a name that itself contains ':'
                            // keeps only its first part.
                            controlNames = FindNameById(controlId, controlValue);
                            if (controlNames != "")
                            {
                                string[] split = controlNames.Split(':');
                                controlValue = split[0].ToString();//control value
                                controlNames = split[1].ToString();//control Name
                                ReadExcel.Tables["Criteria"].Rows[i]["Valid"] = "TRUE";
                                ReadExcel.Tables["Criteria"].Rows[i]["ControlId"] = controlId;
                                ReadExcel.Tables["Criteria"].Rows[i]["Name"] = controlNames;
                                // Distributor rows build a quoted id list and a display text. For
                                // ids 7 and 9 this gives '000000000000007','000000000000009', and
                                // "DISTRIBUTOR:name1,name2,", each with a trailing comma that is
                                // trimmed once all rows are read.
                                if (controlId == "DISTRIBUTOR")
                                {
                                    distributorId = distributorId + "'" + controlValue + "',";
                                    if (distributorCriteriaValue == string.Empty)
                                    {
                                        distributorCriteriaValue = controlName + ":";
                                    }
                                    distributorCriteriaValue = distributorCriteriaValue + controlNames + ",";
                                }
                                else if (controlId == "DEALERCODE")
                                {
                                    // A dealer code is turned into a distributor id through
                                    // pdistributor.erpcode. These ids are later added after the
                                    // directly listed distributors.
                                    dealerDistributorId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select DistributorId from pdistributor where erpcode='" + controlValue + "'");
                                    dealerDistributorIds = dealerDistributorIds + "'" + dealerDistributorId + "',";
                                    if (dealerCriteriaValue == string.Empty)
                                    {
                                        dealerCriteriaValue = controlName + ":";
                                    }
                                    dealerCriteriaValue = dealerCriteriaValue + controlNames + ",";
                                }
                                else if (controlId == "DIVISION")
                                {
                                    // Division rows build a quoted id list and display text in the
                                    // same way as distributor rows.
                                    divisionCriteriaValue = divisionCriteriaValue + "'" + controlValue + "',";
                                    if (divisionCriteriaText == string.Empty)
                                    {
                                        divisionCriteriaText = controlName + ":";
                                    }
                                    divisionCriteriaText = divisionCriteriaText + controlNames + ",";
                                }
                                else
                                {
                                    // All other controls are grouped per control id, with values
                                    // joined as 'a','b'. Their display names are grouped per
                                    // control name, so repeated rows for one control add to a
                                    // single entry.
                                    if (keyValuePairs.ContainsKey(controlId))
                                    {
                                        keyValuePairs[controlId] = keyValuePairs[controlId] + ",'" + controlValue + "'";
                                        keyValuePairNames[controlName] = keyValuePairNames[controlName] + "," + controlNames;
                                    }
                                    else
                                    {
                                        keyValuePairs.Add(controlId, "'" + controlValue + "'");
                                        keyValuePairNames.Add(controlName, controlNames);
                                    }
                                }
                            }
                            else
                            {
                                // The name was known but the value was not found. The row is
                                // marked invalid and the import is rejected later.
                                ReadExcel.Tables["Criteria"].Rows[i]["Valid"] = "FALSE";
                                ReadExcel.Tables["Criteria"].Rows[i]["RejectReason"] = "Invalid Control Value " + controlName;
                                isControlValid_Invalid = isControlValid_Invalid.Append("Invalid " + controlName + ":" + controlValue + " in Criteria Sheet.");
                                isControlValid = false;
                            }
                        }
                    }

                    // One invalid row anywhere rejects the whole workbook, and the collected
                    // message is shown instead.
                    if (isControlValid)
                    {
                        IsExcelUpload = true;

                        // Both lists end in a comma, so joining them and then cutting one trailing
                        // character gives a valid comma-separated list. Every id added above also
                        // added display text, so the display string is never empty when the id
                        // list is not.
                        distributorId = distributorId + dealerDistributorIds;
                        distributorCriteriaValue = distributorCriteriaValue + dealerCriteriaValue;
                        if (distributorId != "")
                        {
                            distributorId = distributorId.Substring(0, distributorId.Length - 1);
                            distributorCriteriaValue = distributorCriteriaValue.Substring(0, distributorCriteriaValue.Length - 1);
                        }
                        if (divisionCriteriaValue != "")
                        {
                            divisionCriteriaValue = divisionCriteriaValue.Substring(0, divisionCriteriaValue.Length - 1);
                            divisionCriteriaText = divisionCriteriaText.Substring(0, divisionCriteriaText.Length - 1);
                        }

                        //...............for area criteria............

                        foreach (KeyValuePair<string, string> entry in keyValuePairs)
                        {
                            // The control's ReferenceColumn decides how its values become a
                            // where-clause condition.
                            sql = "select ReferenceColumn from REPORTCONTROLMASTER where controlid='" + entry.Key + "'";
                            controlReference = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], sql);
                            if (controlReference != "")
                            {
                                // Area-level controls become a union of AreaParentList lookups,
                                // one LIKE test per value with its quotes removed. The result is
                                // wrapped as pcustomer.areaid in(...). areaCondition keeps the
                                // text of the last such control, which the type 4 branch below
                                // checks.
                                if (controlReference.ToUpper().Contains("AREALEVELMASTER"))
                                {
                                    string[] values = (entry.Value).Split(',');
                                    areaCondition = string.Empty;
                                    for (int j = 0; j < values.Length; j++)
                                    {
                                        if (areaCondition == string.Empty)
                                        {
                                            areaCondition = " select Areaid from AreaParentList where AreaParentId like '%" + values[j].ToString().Replace("'", "") + "%' ";
                                        }
                                        else
                                        {
                                            areaCondition = areaCondition + " union select Areaid from AreaParentList where AreaParentId like '%" + values[j].ToString().Replace("'", "") + "%' ";
                                        }
                                    }
                                    if (areaCondition != string.Empty)
                                    {
                                        if (whereClauseValue == string.Empty)
                                        {
                                            whereClauseValue = " pcustomer.areaid in(" + areaCondition + ")";
                                        }
                                        else
                                        {
                                            whereClauseValue = whereClauseValue + " and pcustomer.areaid in(" + areaCondition + ")";
                                        }
                                    }
                                }
                                else
                                {
                                    // A reference containing ALIAS is used as the column itself
                                    // once SEQUENCE is removed. A reference containing SEQUENCE
                                    // has it removed and "ID" added. Any other reference gets "ID"
                                    // appended: a hypothetical BRAND reference gives " BRANDID
                                    // in('x')". Each condition is joined to the previous ones with
                                    // " and ".
                                    if (controlReference.ToUpper().Contains("ALIAS"))
                                    {
                                        if (whereClauseValue == string.Empty)
                                        {
                                            whereClauseValue = " " + controlReference.Replace("SEQUENCE", "") + " in(" + entry.Value + ")";
                                        }
                                        else
                                        {
                                            whereClauseValue = whereClauseValue + " and " + controlReference.Replace("SEQUENCE", "") + " in(" + entry.Value + ")";
                                        }
                                    }
                                   else if (controlReference.ToUpper().Contains("SEQUENCE"))
                                    {
                                        if (whereClauseValue == string.Empty)
                                        {
                                            whereClauseValue = " " + controlReference.Replace("SEQUENCE", "") + "ID in(" + entry.Value + ")";
                                        }
                                        else
                                        {
                                            whereClauseValue = whereClauseValue + " and " + controlReference.Replace("SEQUENCE", "") + "ID in(" + entry.Value + ")";
                                        }
                                    }
                                    else if (whereClauseValue == string.Empty)
                                    {
                                        whereClauseValue = " " + controlReference + "ID in(" + entry.Value + ")";
                                    }
                                    else
                                    {
                                        whereClauseValue = whereClauseValue + " and " + controlReference + "ID in(" + entry.Value + ")";
                                    }
                                }
                            }
                        }

                        // Builds the readable text for the other criteria, for example "BRAND :
                        // a,b . ITEM : c". It ends up in ViewState and so in export headers.
                        foreach (KeyValuePair<string, string> entry in keyValuePairNames)
                        {
                            if (otherCriteriaString == string.Empty)
                            {
                                otherCriteriaString = entry.Key + " : " + entry.Value;
                            }
                            else
                            {
                                otherCriteriaString = otherCriteriaString + " . " + entry.Key + " : " + entry.Value;
                            }
                        }

                        // The purchase report filters by the distributor's area, so customer area
                        // conditions are rewritten to use pdistributor.
                        if (DumpreportAs == "2")
                        {
                            if (whereClauseValue != "")
                            {
                                whereClauseValue = whereClauseValue.Replace("pcustomer.areaid in(", "pdistributor.areaid in(");
                            }
                        }

                        // These session strings are what btSearch_Click reads while IsExcelUpload
                        // is true. The finally block removes them once this request's searches are
                        // done.
                        Session["distributorCriteria"] = distributorId;
                        Session["divisionCriteria"] = divisionCriteriaValue;
                        Session["whereClause"] = whereClauseValue;

                        ViewState["distributorCriteriaValue"] = distributorCriteriaValue;
                        ViewState["divisionCriteriaValue"] = divisionCriteriaText;
                        ViewState["whereClauseValue"] = otherCriteriaString;

                        // Putting both dropdowns on their "All" entry makes btSearch_Click take
                        // the workbook lists instead of a dropdown choice.
                        ddlDistributor.SelectedIndex = 0;
                        ddlDivision.SelectedIndex = 0;

                        // The combined export runs the sales, adjustment and purchase searches one
                        // after another. Each search replaces Session["DumpReport"], so each first
                        // table is copied out straight away; a DataTable cannot be added to a
                        // second DataSet, which is why Copy is used.
                        if (DumpreportAs == "4")
                        {
                            IsDirectExport = true;
                            //for sales dump report
                            rblDumpReport.SelectedValue = "1";
                            btSearch_Click(null, null);

                            dsResultExp = (DataSet)Session["DumpReport"];
                            DataTable salesDT = dsResultExp.Tables[0].Copy();
                            salesDT.TableName = "SalesDump";
                            dsExp.Tables.Add(salesDT);
                            //adjustment dump report
                            rblDumpReport.SelectedValue = "3";
                            btSearch_Click(null, null);
                            dsResultExp = (DataSet)Session["DumpReport"];
                            DataTable adjustmentDT = dsResultExp.Tables[0].Copy();
                            adjustmentDT.TableName = "AdjustmentDump";
                            //purchase dump report
                            rblDumpReport.SelectedValue = "2";
                            // Before the purchase search, customer area conditions are switched to
                            // distributor area, as for a type 2 upload, but only when an area
                            // control was present.
                            if (areaCondition != "")
                            {
                                if (whereClauseValue != "")
                                {
                                    whereClauseValue = whereClauseValue.Replace("pcustomer.areaid in(", "pdistributor.areaid in(");
                                }
                                Session["whereClause"] = whereClauseValue;
                            }

                            btSearch_Click(null, null);
                            dsResultExp = (DataSet)Session["DumpReport"];
                            DataTable purchaseDT = dsResultExp.Tables[0].Copy();
                            purchaseDT.TableName = "PurchaseDump";
                            //Add to table
                            dsExp.Tables.Add(purchaseDT);
                            dsExp.Tables.Add(adjustmentDT);
                            Session["DumpReport"] = dsExp;
                            // The export reads the combined set from the session. Because
                            // ViewState["dumpReportAs"] is "4", it writes section titles and the
                            // generic file name.
                            btnExcel_Click(null, null);
                        }
                        else
                        {
                            // For a single report, output on without CSV only searches and shows
                            // the grid, output on with CSV searches and exports directly, and
                            // output off does nothing after validation.
                            if (isControlValid && isOutputValid && !isCSV)
                            {
                                btSearch_Click(null, null);
                            }
                            else if (isControlValid && isOutputValid)
                            {
                                if (isCSV)
                                {
                                    IsDirectExport = true;
                                    btSearch_Click(null, null);
                                    btnExcel_Click(null, null);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Shows every collected problem in one message and resets the page, so
                        // none of the partly applied workbook values stay.
                        lblErrorMsg.Text = isControlValid_Invalid.ToString();
                        btReset_Click(null, null);
                    }

                }

            }
            else
            {
                lblErrorMsg.Text = "Please select criteria file.";
            }
        }
        catch (Exception err)
        {
            // Only the exception message is logged. The user sees a fixed import error text.
            exp.WriteToLog("DumpReports page, btnUploadCriteria_Click ", err.Message);
            lblErrorMsg.Text = "Error While importing Criteria file";
        }
        finally
        {
            // Runs after success and after failure alike. It clears the session filters so later
            // ordinary searches are not affected, and it clears the ViewState display texts, so a
            // later Export click in another request writes empty criteria lines.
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
    /// Re-saves the workbook through Excel, then opens it with the ACE OLEDB provider. HDR=NO keeps
    /// header rows as data, and IMEX=1 reads mixed columns as text so values such as flags and ids
    /// keep their form. Every sheet found in the schema becomes a table named after the sheet,
    /// without the '$'.
    /// </summary>
    private DataSet ReadExcelToTable(string path)
    {
        string query = string.Empty;
        DataSet excelds = null;
        DataSet Exceldataset = new DataSet();
        // The re-save runs outside the try, so its failures skip this method's log entry and go
        // straight to the caller's catch.
        SaveAsExcel(path);
        try
        {
            string connectionString = string.Empty;

            //for getting output format in string format as excel was reading all columns as numeric 
            connectionString = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + path + ";Extended Properties='Excel 12.0 Xml;HDR=NO;IMEX=1'";

            using (OleDbConnection connection = new OleDbConnection(connectionString))
            {
                if (connection.State == ConnectionState.Open) connection.Close();
                connection.Open();
                // The schema lookup is restricted to entries of type "Table". Column 2 of each row
                // holds the sheet name, which is used in the SELECT.
                DataTable dt = connection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables,
                new object[] { null, null, null, "Table" });

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string tableName = dt.Rows[i][2].ToString();
                    query = string.Format("SELECT * FROM [{0}]", tableName);
                    // The adapter gets the connection string rather than the open connection, so
                    // it opens its own connection for each sheet.
                    OleDbDataAdapter cmd = new OleDbDataAdapter(query, connectionString);
                    cmd.Fill(Exceldataset);
                    // Each Fill adds a new table with the default name. Renaming it straight away
                    // means the next Fill cannot reuse it and adds another, so table i always
                    // belongs to sheet i.
                    Exceldataset.Tables[i].TableName = tableName.Replace("$", "");
                }
                excelds = Exceldataset;
            }

        }
        catch (Exception err)
        {
            exp.WriteToLog("DumpReports page, ReadExcelToTable function", err.Message);
            throw;
        }
        return excelds;
    }
    /// <summary>
    /// Opens the workbook through the Excel object model, makes the "Data" sheet visible, saves it
    /// to the same path in the classic workbook format with alerts off, and closes it. The finally
    /// block releases the COM objects and quits Excel even when the workbook has no "Data" sheet
    /// and indexing it throws.
    /// </summary>
    public void SaveAsExcel(string strFilePath)
    {
        Excel.Application xla = new Excel.ApplicationClass();
        Excel.Workbook workbook = null;
        Excel.Worksheet xlWorkSheet = null;
        object missValue = System.Reflection.Missing.Value;
        try
        {
            xla.SheetsInNewWorkbook = 1;
            // Every optional argument of Workbooks.Open is passed as Missing, so Excel's defaults
            // apply. Only the path is given.
            workbook = xla.Workbooks.Open(strFilePath, missValue, missValue, missValue, missValue, missValue, missValue, missValue, missValue, missValue, missValue, missValue, missValue, missValue, missValue);

            xla.DisplayAlerts = false;


            xlWorkSheet = (Excel.Worksheet)workbook.Sheets["Data"];

            xlWorkSheet.Visible = Excel.XlSheetVisibility.xlSheetVisible;

            //Save the Workbook and quit Excel.
            workbook.SaveAs(strFilePath, Excel.XlFileFormat.xlWorkbookNormal, missValue, missValue, false, false, Excel.XlSaveAsAccessMode.xlNoChange, Excel.XlSaveConflictResolution.xlLocalSessionChanges, missValue, missValue, missValue, missValue);
            xla.DisplayAlerts = true;
            // The workbook is saved again to the same path as it closes, so the file that
            // ReadExcelToTable reads next is the one Excel has just written.
            workbook.Close(true, strFilePath, missValue);
            xla.Workbooks.Close();
        }
        finally
        {
            if (xlWorkSheet != null) Marshal.ReleaseComObject(xlWorkSheet);
            if (workbook != null) Marshal.ReleaseComObject(workbook);
            xla.DisplayAlerts = false;
            xla.Quit();
            Marshal.ReleaseComObject(xla);
        }
    }

    /// <summary>
    /// Looks up the display name for a control id and value and returns "value:name", or empty text
    /// when no name is found. The value has its quotes doubled first. Most ids are then left-padded
    /// with zeros to 15 characters, so "42" becomes "000000000000042". ERP codes, aliases, UOM,
    /// surgeon, route, year and month are used as typed.
    /// </summary>
    private string FindNameById(string ControlName, string ControlValue)
    {
        string name = string.Empty;
        string id = string.Empty;
        string sql = string.Empty;
        try
        {
            ControlValue = (ControlValue ?? "").Replace("'", "''");
            // Padding happens after quote doubling, so any doubled quotes count toward the 15
            // characters.
            string paddedValue = ControlValue.PadLeft(15, '0');

            switch (ControlName)
            {
                case "AREA":
                    sql = "select name from subgroupmaster where Id ='" + paddedValue + "' and GroupId='AREA'";
                    id = paddedValue;
                    break;
                case "DISTAREA":
                    sql = "select distinct Area from pdistributor where AreaId ='" + paddedValue + "'";
                    id = paddedValue;
                    break;
                case "CUSTAREA":
                    sql = "select distinct Area from pcustomer where AreaId ='" + paddedValue + "'";
                    id = paddedValue;
                    break;
                case "CUSTBRANCH":
                    sql = "select distinct Branch from pcustomer where BranchId ='" + paddedValue + "'";
                    id = paddedValue;
                    break;
                case "FIRMNAME":
                    sql = "select distinct FIRMNAME from pcustomer where GroupFirmId ='" + paddedValue + "'";
                    id = paddedValue;
                    break;
                case "PARTY":
                    sql = "select distinct PARTY from pcustomer where CustomerId ='" + paddedValue + "'";
                    id = paddedValue;
                    break;
                case "DISTBRANCH":
                    sql = "select distinct Branch from pdistributor where BranchId ='" + paddedValue + "'";
                    id = paddedValue;
                    break;
                case "DISTRIBUTOR":
                    sql = "select distributor from pdistributor where DistributorId ='" + paddedValue + "'";
                    id = paddedValue;
                    break;
                case "DEALERCODE":
                    sql = "select ERPCode from pdistributor where ERPCode ='" + ControlValue + "'";
                    id = ControlValue;
                    break;
                case "DISTRIBUTORGROUP":
                    sql = "select distinct DistributorGroup from pdistributor where DistributorId ='" + paddedValue + "'";
                    id = paddedValue;
                    break;
                case "ITEM":
                    sql = "select item from pitem where ItemId ='" + paddedValue + "'";
                    id = paddedValue;
                    break;
                case "ITEMERPCODE":
                    sql = "select ERPCode from pitem where ERPCode ='" + ControlValue + "'";
                    id = ControlValue;
                    break;
                case "ITEMALIAS":
                    sql = "select ItemAlias from pitem where ItemAlias ='" + ControlValue + "'";
                    id = ControlValue;
                    break;
                case "UOM":
                    sql = "select UOMDescription from UOMMaster where Id ='" + ControlValue + "'";
                    id = ControlValue;
                    break;
                case "MANAGER":
                    // Matches the 15 characters starting at position 17 of PARENTIDLIST against
                    // the padded value and returns the user name for that id.
                    sql = "select Name from usermaster where id in(select distinct SUBSTRING(CUSTOMERDIVISIONSALESMAN.PARENTIDLIST,17,15) from CUSTOMERDIVISIONSALESMAN where SUBSTRING(CUSTOMERDIVISIONSALESMAN.PARENTIDLIST,17,15)='" + paddedValue + "')";
                    id = paddedValue;
                    break;
                case "SALESMAN":
                    sql = "select distinct CUSTOMERDIVISIONSALESMAN.SALESMAN from CUSTOMERDIVISIONSALESMAN where userid ='" + paddedValue + "'";
                    id = paddedValue;
                    break;
                case "SURGEON":
                    sql = "select distinct SurgeonName from SURGEONMASTER where Id ='" + ControlValue + "'";
                    id = ControlValue;
                    break;
                case "ROUTE":
                    sql = "select distinct RouteName from pcustomer where RouteId ='" + ControlValue + "'";
                    id = ControlValue;
                    break;
                case "YEAR":
                    sql = "select distinct [year] from pdate where year ='" + ControlValue + "'";
                    id = ControlValue;
                    break;
                case "MONTH":
                    sql = "select distinct [MonthName] from pdate where  [month] ='" + ControlValue + "'";
                    id = ControlValue;
                    break;
                case "DAY":
                    // Day values are padded to two digits, so "7" is looked up and returned as
                    // "07".
                    sql = "select distinct [day] from pdate where [day] ='" + ControlValue.PadLeft(2, '0') + "'";
                    id = ControlValue.PadLeft(2, '0');
                    break;
                // Names that are not in the fixed cases are checked in this order: the item list,
                // the customer list, the product levels, then the area levels. A later match
                // overwrites the query from an earlier one. A name matching nothing leaves sql
                // empty, and the method returns "".
                default:
                    string[] itemControls = { "FLAVOUR", "ITEMGROUP", "BRAND", "ITEMTYPE", "ITEMCLASS", "ITEMSIZE", "DIVISION" };
                    string[] customerControls = { "CUSTOMERCLASS", "CUSTOMERCLASS2", "CUSTOMERGROUP", "LICENCETYPE", "OCTROIZONE", "BRANCH", "CUSTOMERSUBSEGMENT", "CUSTOMERSEGMENT" };

                    if (Array.IndexOf(itemControls, ControlName) >= 0)
                    {
                        sql = "select distinct " + ControlName + " from Pitem where " + ControlName + "Id ='" + paddedValue + "'";
                        id = paddedValue;
                    }
                    if (Array.IndexOf(customerControls, ControlName) >= 0)
                    {
                        sql = "select distinct " + ControlName + " from PCustomer where " + ControlName + "Id ='" + paddedValue + "'";
                        id = paddedValue;
                    }

                    //product levels
                    string productLevels = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select SUBSTRING((SELECT LevelName + ',' FROM ProductLevelSequence where levelname <> 'ITEM' FOR XML PATH('')),0,4000)");
                    if (productLevels != "")
                    {
                        productLevels = productLevels.Substring(0, productLevels.Length - 1).ToUpper();
                        if (Array.IndexOf(productLevels.Split(','), ControlName) >= 0)
                        {
                            sql = "select distinct " + ControlName + " from Pitem where " + ControlName + "Id ='" + paddedValue + "'";
                            id = paddedValue;
                        }
                    }

                    //area levels
                    string areaLevels = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select SUBSTRING((SELECT LevelName + ',' FROM arealevelsequence where levelname <> 'AREA' FOR XML PATH('')),0,4000)");
                    if (areaLevels != "")
                    {
                        areaLevels = areaLevels.Substring(0, areaLevels.Length - 1).ToUpper();
                        if (Array.IndexOf(areaLevels.Split(','), ControlName) >= 0)
                        {
                            sql = "select distinct " + ControlName + " from arealevelmaster where " + ControlName + "Id ='" + paddedValue + "'";
                            id = paddedValue;
                        }
                    }
                    break;
            }

            if (sql.Trim() != "")
            {
                name = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], sql.Trim());
            }
        }
        catch (Exception err)
        {
            exp.WriteToLog("DumpReports page, FindNameById function", err.Message);
            throw;
        }

        // Only a found name gets the id prefix. An empty result tells the caller that the value is
        // invalid.
        if (name != "")
        {
            name = id + ":" + name;
        }
        return name;
    }

    /// <summary>
    /// Builds the HTML export as one string. First come title rows spanning the first table's
    /// column count: report title, the three ViewState criteria texts and the criteria. Then, for
    /// each table, an optional section title, a header row and one row per data row, styled with
    /// the session CSS read by fetchExcelCss. The CName argument is overwritten and not used.
    /// </summary>
    public string ExportDump(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        fetchExcelCss();
        StringBuilder sb = null;//from excel
        CName = "";
        Session["ErrorLocation"] = "Export Class, Export To Text Function";
        Session["ErrorPosition"] = "Export Master Excel Function, Begin";


        try
        {
            StringWriter stringWrite = new StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

            sb = new StringBuilder();

            Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
            sb.Append("<table style=" + excelTable.ToString() + "><table><tr>");
            // Column spans come from the first table, so a DataSet with no tables throws here into
            // the caller's catch, which only catches OdbcException here and so passes it on.
            sb.Append("<TD colspan=" + (oDS.Tables[0].Columns.Count) + " style=" + excelMainHeader.ToString() + ">" + ReportTitle + "");
            sb.Append("</TD></tr>");
            sb.Append("<tr><TD colspan=" + (oDS.Tables[0].Columns.Count) + " style=" + excelTitle.ToString() + ">" + (string)ViewState["distributorCriteriaValue"] + "");
            sb.Append("</TD></tr>");
            sb.Append("<tr><TD colspan=" + (oDS.Tables[0].Columns.Count) + " style=" + excelTitle.ToString() + ">" + (string)ViewState["divisionCriteriaValue"] + "");
            sb.Append("</TD></tr>");
            sb.Append("<tr><TD colspan=" + (oDS.Tables[0].Columns.Count) + " style=" + excelTitle.ToString() + ">" + (string)ViewState["whereClauseValue"] + "");
            sb.Append("</TD></tr>");
            // The criteria row is left open on purpose. The combined-report branch or the close at
            // the start of the table section ends it.
            sb.Append("<tr><TD colspan=" + (oDS.Tables[0].Columns.Count) + " style=" + excelTitle.ToString() + ">" + Criteria + "");

            for (int k = 0; k < oDS.Tables.Count; k++)
            {
                int colcount = oDS.Tables[k].Columns.Count;
                if (isColumnHeader == true)
                {
                    // For the combined export, each table gets a section title: index 0 "Sales
                    // Dump", index 2 "Adjustment Dump", any other "Purchase Dump". Adjustment and
                    // purchase titles follow two blank rows.
                    if (ViewState["dumpReportAs"] != null && (string)ViewState["dumpReportAs"] == "4")
                    {
                        sb.Append("</TD></tr>");
                        if (k == 0)
                        {
                            sb.Append("<tr><TD colspan=" + colcount + " style=" + excelMainHeader.ToString() + ">" + "Sales Dump");
                        }
                        else if (k == 2)
                        {
                            sb.Append("<tr><TD colspan=" + colcount + " " + "");
                            sb.Append("</TD></tr>");
                            sb.Append("<tr><TD colspan=" + colcount + " " + "");
                            sb.Append("</TD></tr>");
                            sb.Append("<tr><TD colspan=" + colcount + " style=" + excelMainHeader.ToString() + ">" + "Adjustment Dump");
                        }
                        else
                        {
                            sb.Append("<tr><TD colspan=" + colcount + " " + "");
                            sb.Append("</TD></tr>");
                            sb.Append("<tr><TD colspan=" + colcount + " " + "");
                            sb.Append("</TD></tr>");
                            sb.Append("<tr><TD colspan=" + colcount + " style=" + excelMainHeader.ToString() + ">" + "Purchase Dump");
                        }
                    }

                    sb.Append("</TD></tr></table>");
                    sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");

                    sb.Append("<tr style=" + excelHeader.ToString() + ">");
                    for (int i = 0; i <= (oDS.Tables[k].Columns.Count - 1); i++)
                    {
                        new CLImport.TestMailImport();

                        if (isSrno == true)
                        {
                            if (isColumnHeader == true)
                            {
                                string columnName = oDS.Tables[k].Columns[i].ColumnName.ToString();
                                String newstr = "";
                                String temp2 = "";
                                Int32 start = 0;
                                Int32 input = 0;
                                // Column names with ":{...}" segments have each segment replaced
                                // by '-', a leading '-' dropped and remaining ':' removed.
                                // "Qty:{Case}" becomes "Qty-", and ":{X}Sales" becomes "Sales".
                                // This assumes the first '}' comes after the first ":{".
                                if (columnName.IndexOf(":{") >= 0)
                                {
                                    while (columnName.IndexOf(":{") >= 0)
                                    {
                                        input = columnName.IndexOf("}");
                                        start = columnName.IndexOf(":{");
                                        newstr = columnName.Substring(start, (input + 1) - start);
                                        columnName = columnName.Replace(newstr, "-");
                                        if (columnName.IndexOf("-") == 0)
                                        {
                                            input = columnName.IndexOf("-");
                                            newstr = columnName.Substring(input + 1);
                                            columnName = newstr; ;
                                        }
                                    }
                                    while (columnName.IndexOf(":") >= 0)
                                    {
                                        newstr = columnName.Substring(columnName.IndexOf(":"), 1);
                                        newstr = columnName.Replace(newstr, "");
                                        columnName = newstr; ;
                                    }
                                    sb.Append("<td> " + columnName + " </td>");
                                }
                                else if (columnName.ToString().Contains("}"))
                                {
                                    temp2 = columnName.Substring(columnName.IndexOf('}'), (columnName.Length - columnName.IndexOf('}')));

                                    sb.Append("<td> " + temp2.ToString().Replace("}", "").Replace("{", "") + " </td>");
                                }
                                else
                                {
                                    sb.Append("<td> " + columnName.ToString() + " </td>");
                                }
                            }
                        }

                        // The only call in this page passes true for both flags, so headers go
                        // through the branch above. This branch would drop a column named "SL".
                        if (isSrno == false)
                        {
                            if (isColumnHeader == true)
                            {
                                if (oDS.Tables[k].Columns[i].ColumnName != "SL")
                                {
                                    sb.Append("<td> " + oDS.Tables[k].Columns[i].ColumnName.ToString() + " </td>");
                                }
                            }
                        }
                    }
                    sb.Append("</tr>");
                }

                for (int j = 0; j <= (oDS.Tables[k].Rows.Count - 1); j++)
                {
                    // isGrandTotalDone is reset for each row. In the branches where it is set, it
                    // stops writing that row's remaining cells after a GRANDTOTAL or AVAILABILITY
                    // value.
                    bool isGrandTotalDone = false;

                    sb.Append("<tr style = " + excelTD.ToString() + ">");
                    for (int i = 0; i <= (oDS.Tables[k].Columns.Count - 1); i++)
                    {
                        if (isGrandTotalDone == false)
                        {
                            bool IsNumericVal = (IsNumeric(oDS.Tables[k].Rows[j][i].ToString()));
                            string SubTotalTest = "";
                            if (ReportTitle.Contains("SALES SUMMARY"))
                            {
                                string SalesSubTotal = (string)HttpContext.Current.Session["SalesSubTotal"];
                                if (SalesSubTotal == null || SalesSubTotal == "")
                                {
                                    SubTotalTest = "";
                                }
                                else
                                {
                                    // Sales summary titles can name a subtotal marker column in
                                    // Session["SalesSubTotal"]. Its value in this row is tested
                                    // below together with column 1.
                                    SubTotalTest = oDS.Tables[k].Rows[j][SalesSubTotal].ToString();
                                }
                            }
                            // Column 1 carries the SUBTOTAL or GRANDTOTAL marker, so each table
                            // needs at least two columns or this index throws.
                            string gridtest = oDS.Tables[k].Rows[j][1].ToString();
                            if (isSrno == true)
                            {
                                if (isColumnHeader == true)
                                {
                                    if (SubTotalTest == "SUBTOTAL" || gridtest == "SUBTOTAL" || gridtest == "GRANDTOTAL")
                                    {
                                        if (IsNumericVal == true)
                                        {
                                            if (oDS.Tables[k].Rows[j][i].ToString().Contains("."))
                                            {
                                                // Marker rows use the total style. Whole numbers
                                                // have the two-decimal number format removed, and
                                                // text cells have right alignment changed to left.
                                                sb.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[k].Rows[j][i].ToString() + "</td>");
                                            }
                                            else
                                            {
                                                sb.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "").ToString() + ">" + oDS.Tables[k].Rows[j][i].ToString() + "</td>");
                                            }
                                        }
                                        else
                                        {
                                            sb.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">" + oDS.Tables[k].Rows[j][i].ToString() + "</td>");
                                        }
                                    }
                                    else
                                    {
                                        if (IsNumericVal == true)
                                        {
                                            if (oDS.Tables[k].Rows[j][i].ToString().Contains("."))
                                            {
                                                sb.Append("<td >" + oDS.Tables[k].Rows[j][i].ToString() + "</td>");
                                            }
                                            else
                                            {
                                                sb.Append("<td >" + oDS.Tables[k].Rows[j][i].ToString() + "</td>");
                                            }
                                        }
                                        else
                                        {
                                            sb.Append("<td align=left>" + oDS.Tables[k].Rows[j][i].ToString().ToString() + "</td>");
                                        }
                                    }
                                }
                            }
                            if (isSrno == true && isColumnHeader == false)
                            {
                                if (oDS.Tables[k].Columns[i].ColumnName != "GRANDTOTAL")
                                {
                                    string test = oDS.Tables[k].Rows[j][i].ToString();
                                    if (test == "GRANDTOTAL" || test == "AVAILABILITY")
                                    {
                                        isGrandTotalDone = true;
                                    }
                                    else
                                    {
                                        sb.Append("<td >" + oDS.Tables[k].Rows[j][i].ToString() + "</td>");
                                    }
                                }
                            }

                            if (isSrno == false)
                            {
                                if (isColumnHeader == true)
                                {
                                    if (oDS.Tables[k].Columns[i].ColumnName != "SL")
                                    {
                                        sb.Append("<td >" + oDS.Tables[k].Rows[j][i].ToString() + "</td>");
                                    }
                                }
                            }

                            if (isSrno == false && isColumnHeader == false)
                            {
                                if (oDS.Tables[k].Columns[i].ColumnName != "SL")
                                {
                                    if (oDS.Tables[k].Columns[i].ColumnName != "GRANDTOTAL")
                                    {
                                        string test = oDS.Tables[k].Rows[j][i].ToString();
                                        if (test == "GRANDTOTAL" || test == "AVAILABILITY")
                                        {
                                            isGrandTotalDone = true;
                                        }
                                        else
                                        {
                                            sb.Append("<td >" + oDS.Tables[k].Rows[j][i].ToString() + "</td>");
                                        }
                                    }
                                }
                            }
                        }
                    }
                    sb.Append("</tr>");
                }

            }
            sb.Append("</table>");
            Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
        }
        catch (OdbcException err)
        {
            exp.WriteToLog("DumpReport.aspx.cs:ExportDump Function", err.ToString());
        }

        return sb.ToString();
    }

    /// <summary>
    /// Wraps a value in single quotes, doubles any quotes inside it, and turns null into ''. O'Neil
    /// becomes 'O''Neil'.
    /// </summary>
    private static string QuoteLiteral(string value)
    {
        return "'" + (value ?? string.Empty).Replace("'", "''") + "'";
    }

    /// <summary>
    /// Adds an unnamed VarChar parameter, so only its position ties it to a '?' marker. Null is
    /// sent as empty text rather than as a database null.
    /// </summary>
    private static void AddTextParameter(OdbcCommand command, string value)
    {
        OdbcParameter parameter = new OdbcParameter();
        parameter.OdbcType = OdbcType.VarChar;
        parameter.Value = value ?? string.Empty;
        command.Parameters.Add(parameter);
    }

    /// <summary>
    /// A value counts as numeric if it parses as an int, or failing that as a double under the
    /// current culture. "12" and "1.5" are numeric, and empty text is not.
    /// </summary>
    private bool IsNumeric(string NDays)
    {
        bool retValue = false;
        int intData;
        retValue = int.TryParse(NDays, out intData);
        if (!retValue)
        {
            double doubleData;
            retValue = double.TryParse(NDays, out doubleData);
        }

        return retValue;
    }

    /// <summary>
    /// Each style string comes from the session and is wrapped in double quotes for use as an
    /// attribute value. A missing session entry gives "" and so an empty style.
    /// </summary>
    void fetchExcelCss()
    {
        excelHeader = "\"" + (string)Session["excelHeader"] + "\"";
        excelTitle = "\"" + (string)Session["excelTitle"] + "\"";
        excelTD = "\"" + (string)Session["excelTD"] + "\"";
        excelTotal = "\"" + (string)Session["excelTotal"] + "\"";
        excelMainHeader = "\"" + (string)Session["excelMainHeader"] + "\"";
        excelTable = "\"" + (string)Session["excelTable"] + "\"";
    }

    #endregion


    /// <summary>
    /// Rebuilds the division list for the chosen distributor. With validation on, only divisions
    /// verified for that distributor appear, or divisions verified for any distributor when "All"
    /// is selected. The classification condition and the "All" entry are applied as in FillCombo.
    /// </summary>
    protected void ddlDistributor_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            query = "select distinct DIVISIONID,division from pitem where DIVISIONID <> '' and division is not null ";
            if (chkIncludeDateValidation.Checked)
            {
                // The subquery's bracket stays open so that the optional distributor condition can
                // be added inside it. It is closed just after.
                query += " and Divisionid in(select distinct divisionid from DistributorDivisionVerification ";
                if (ddlDistributor.SelectedIndex > 0)
                {
                    query = query + " where DistributorId ='" + (ddlDistributor.SelectedValue ?? "").Replace("'", "''") + "'";
                }
                query += ")";
            }

            if (Session["ItemClassificationCriteria"] != null && Session["ItemClassificationCriteria"].ToString() != "")
            {
                query += " and " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'");
            }
            query += " order by division";
            ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Division", query);
            ddlDivision.DataSource = ds.Tables["Division"];
            ddlDivision.DataTextField = "division";
            ddlDivision.DataValueField = "DIVISIONID";
            ddlDivision.DataBind();
            Session["ErrorPosition"] = "After binding ddlDivision";
            ddlDivision.Items.Insert(0, "All " + (lblDivision.Text.ToString()).Substring(0, (lblDivision.Text.Length - 2)));
            ds.Dispose();
        }
        catch (OdbcException err)
        {
            exp.WriteToLog("DumpReport.aspx.cs:ddlDistributor_SelectedIndexChanged Function", err.ToString());
        }
    }
}
