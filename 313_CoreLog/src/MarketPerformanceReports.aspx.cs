/*
 * Serves a report page. The user picks one of several market reports and narrows it by state or
 * branch and by distributors; two reports also filter by customer classes and octroizones. The
 * page then runs a stored procedure and shows the returned DataSet as an HTML table. A report
 * button stores its id in a hidden field and clears the filters, and choosing a state fills the
 * distributor list. Go validates, builds the procedure call, renders the result with
 * CreateExportString and keeps the DataSet and criteria in view state. Export rebuilds the same
 * markup into a server file and opens it in a popup, and the favourite link reads session keys
 * that Go suffixed with a user-and-time stamp.
 */
using System;
using System.IO;
using System.Data;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Collections;
using System.Text.RegularExpressions;
using System.Data.Odbc;
using System.Configuration;

using Excel = Microsoft.Office.Interop.Excel;


public partial class MarketPerformanceReports : System.Web.UI.Page
{
    #region Declarations
    /// <summary>
    /// Shared data helper. In this page it supplies scalar lookups, combo data sets, raw query
    /// results and the SaveAsExcel step of the export.
    /// </summary>
    GenClass genClass = new GenClass();
    /// <summary>
    /// Used here only for WriteToLog. Each catch block logs the inner exception's message when
    /// there is one, otherwise the exception's own message.
    /// </summary>
    Export export = new Export();

    /// <summary>
    /// Scratch query text reused by Page_Load, ddlState_SelectedIndexChanged, btnGo_Click and
    /// fillCombo. A page object lives for one request, so this field starts empty on every postback
    /// and btnGo_Click only sends what its report branches put in it.
    /// </summary>
    string strQuery = string.Empty;
    /// <summary>
    /// Filled from Session on every request in Page_Load. The handlers embed it, with quotes
    /// doubled, into the user-area filter and as the first argument of the report procedures.
    /// </summary>
    string strLoginId = string.Empty;
    /// <summary>
    /// Human-readable filter summary built by btnGo_Click and carried to the export through
    /// ViewState["strCriteria"].
    /// </summary>
    string strCriteria = string.Empty;
    /// <summary>
    /// Session user id followed by a time stamp. btnGo_Click uses it as the suffix of the session
    /// keys that the favourite link later reads back.
    /// </summary>
    string dtTimeStamp = string.Empty;
    string strMinVoucherDate = string.Empty;
    /// <summary>
    /// Set in ExportToExcel from the first cell of each non-data table and printed as the "Data
    /// updated till" line on the sheets written after it.
    /// </summary>
    string strMaxVoucherDate = string.Empty;
    string strVoucherDateLabel = string.Empty;
    string strHdnMarketShareReportId = string.Empty;
    /// <summary>
    /// Extra where text handed to the procedures. Queries only run when a state or branch is
    /// selected, and that selection always fills this field first, so every procedure call receives
    /// a non-empty clause.
    /// </summary>
    string strWhereClause = string.Empty;
    /// <summary>
    /// Level name read back from ViewState["ControlName"] in btnGo_Click. It names the PDistributor
    /// column in the where clause (State gives StateId, Branch gives BranchId) and completes the
    /// "Please select" prompt.
    /// </summary>
    string strControlName = string.Empty;

    /// <summary>
    /// Per-request switch that only btnExportToExcel_Click turns on. The exported markup therefore
    /// gains a "Generated on" line and a criteria row, while the on-screen table from btnGo_Click
    /// has neither.
    /// </summary>
    bool IsHeader = false;

    /// <summary>
    /// Read from appSettings each time a page object is built; several handlers read the same
    /// setting again directly.
    /// </summary>
    string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];

    #endregion

    #region Events
    /// <summary>
    /// Runs on every request but fills the lists only on the first request. On postbacks the list
    /// contents come back through view state, so the click handlers still see the user's
    /// selections.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Read before the IsPostBack test so every handler of every request has the login. A null
        // session value passes through EscapeSql unchanged and concatenates as empty text.
        strLoginId = (string)Session["LoginId"];
        if (IsPostBack == false)
        {
            #region Distributor State and Report combo fill
            // Two-step lookup: the settings row 'pdistributorstate' holds a sequence number, and
            // AreaLevelSequence maps that number to the level name whose columns drive the first
            // filter.
            strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
            string strControlName = genClass.ReturnScaler(connectionString, strQuery);

            // An empty level name leaves ddlState with no items. btnGo_Click needs an index above
            // 0, so no report can then be run.
            if (strControlName != "")
            {
                strQuery = "select Name from settings where id='LinkFilter'";
                string LinkFilter = genClass.ReturnScaler(connectionString, strQuery);
                // LinkFilter empty or "STATE" filters by the configured area level; any other
                // value switches the first filter to distributor branches.
                if (LinkFilter == "" || LinkFilter == "STATE")
                {
                    DataSet dsControl;

                    // Column names are built from the level name. For State the query selects
                    // StateID as ID and State as NAME from AreaLevelMaster, skipping rows whose
                    // StateID is null.
                    strQuery = "select distinct " + strControlName + "ID as ID," +
                        strControlName +
                        " as NAME from AreaLevelMaster where " + strControlName + "ID is not null order by " + strControlName + "";

                    dsControl = genClass.FillCombo(connectionString,"State", strQuery);
                    ddlState.DataSource = dsControl;
                    ddlState.DataTextField = "NAME";
                    ddlState.DataValueField = "ID";
                    ddlState.DataBind();
                    // The prompt is inserted at index 0 after binding, and every handler treats
                    // SelectedIndex 0 as no selection.
                    ddlState.Items.Insert(0, new ListItem("Select " + strControlName));
                    // Stored so later postbacks, where this branch does not run, still know which
                    // PDistributor column and label to use.
                    ViewState["ControlName"] = strControlName;
                }
                else
                {
                    // Branch mode lists the distinct branches from pdistributor. The stored name
                    // "Branch" then makes btnGo_Click build a PDistributor.BranchId clause.
                    strQuery = "select distinct branchid as Id,branch as Name from pdistributor order by Branch";
                    DataSet dsBranch = genClass.FillCombo(connectionString,"Branch", strQuery);
                    ddlState.DataSource = dsBranch;
                    ddlState.DataTextField = "NAME";
                    ddlState.DataValueField = "ID";
                    ddlState.DataBind();
                    ddlState.Items.Insert(0, new ListItem("Select Branch"));
                    ViewState["ControlName"] = "Branch";
                }
            }
            #endregion Distributor State and Report combo fill
            // The customer-class and octroizone lists are filled on the first request whether or
            // not a level name was found.
            fillCombo();
        }
    }

    /// <summary>
    /// The report buttons share one sequence: store the report id in the hidden field, which
    /// survives postbacks and selects the procedure in btnGo_Click; show the filter panel; hide the
    /// favourite link until a new result exists; set the extra filters' visibility; then reset.
    /// </summary>
    protected void btnMarketSharePerformance_Click(object sender, EventArgs e)
    {
        hdnMarketShareReportId.Value = "1";
        divControlFilter.Style.Add("display", "block");
        lnkBtnFavoutrite.Visible = false;
        // This button and the next four hide the octroizone and customer-class panels. Only ids 6
        // and 7 show them, and btnGo_Click requires selections in both for those ids.
        divOctroizone.Style.Add("display", "none");
        divCustomerClass.Style.Add("display", "none");
        lstCustomerClass.Visible = false;

        // Called with null arguments because btnReset_Click reads neither. It clears the previous
        // result, the view-state copy used by export, and all filter selections.
        btnReset_Click(null, null);

    }
    /// <summary>
    /// Id 2 selects prMarketVolumePerformance in btnGo_Click and the VolumePerformanceReport file
    /// name on export.
    /// </summary>
    protected void btnVolumePerformance_Click(object sender, EventArgs e)
    {
        hdnMarketShareReportId.Value = "2";
        divControlFilter.Style.Add("display", "block");
        lnkBtnFavoutrite.Visible = false;
        divOctroizone.Style.Add("display", "none");
        divCustomerClass.Style.Add("display", "none");
        lstCustomerClass.Visible = false;

        btnReset_Click(null, null);
    }

    /// <summary>
    /// Id 3 selects prMarketCoveragePerformance in btnGo_Click and the
    /// CoverageSharePerformanceReport file name on export.
    /// </summary>
    protected void btnCoveragePerformance_Click(object sender, EventArgs e)
    {
        hdnMarketShareReportId.Value = "3";
        divControlFilter.Style.Add("display", "block");
        lnkBtnFavoutrite.Visible = false;
        divOctroizone.Style.Add("display", "none");
        divCustomerClass.Style.Add("display", "none");
        lstCustomerClass.Visible = false;
        btnReset_Click(null, null);

    }

    /// <summary>
    /// Id 4 selects prWallBayInitiative, the only procedure call in btnGo_Click without a to-date
    /// argument.
    /// </summary>
    protected void btnWallbayMarketShare_Click(object sender, EventArgs e)
    {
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
        hdnMarketShareReportId.Value = "5";
        divControlFilter.Style.Add("display", "block");
        lnkBtnFavoutrite.Visible = false;
        divOctroizone.Style.Add("display", "none");
        divCustomerClass.Style.Add("display", "none");
        lstCustomerClass.Visible = false;
        btnReset_Click(null, null);

    }

    /// <summary>
    /// Ids 6 and 7 use display "initial" to bring back the two extra filter panels and make the
    /// customer-class list visible. btnGo_Click then demands at least one customer class and one
    /// octroizone.
    /// </summary>
    protected void btnLargeGroupMarketInitiative_Click(object sender, EventArgs e)
    {
        hdnMarketShareReportId.Value = "6";
        divControlFilter.Style.Add("display", "block");
        divOctroizone.Style.Add("display", "initial");
        divCustomerClass.Style.Add("display", "initial");
        lstCustomerClass.Visible = true;
        lnkBtnFavoutrite.Visible = false;
        btnReset_Click(null, null);
    }

    /// <summary>
    /// Id 7 calls prConsolidatedReport, whose final argument is 1 where the other calls pass 0.
    /// </summary>
    protected void btnConsolidatedReport_Click(object sender, EventArgs e)
    {
        hdnMarketShareReportId.Value = "7";
        divControlFilter.Style.Add("display", "block");
        divOctroizone.Style.Add("display", "initial");
        divCustomerClass.Style.Add("display", "initial");
        lstCustomerClass.Visible = true;
        lnkBtnFavoutrite.Visible = false;
        btnReset_Click(null, null);
    }

    /// <summary>
    /// Refills the distributor list when the state or branch changes. The list is limited to
    /// distributors in areas mapped to the logged-in user and, when a state or branch is chosen, to
    /// that one as well.
    /// </summary>
    protected void ddlState_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {

            string strDistributorQuery = string.Empty;
            // Inactive distributors stay in the list with a " (Closed)" suffix, so a distributor
            // ABC with isactive 0 is listed as "ABC (Closed)".
            strDistributorQuery = "select distributorid,case when isactive=1 then distributor else distributor + ' (Closed)' end as distributor from pdistributor ";
            // Index 0 is the inserted prompt, so only a real choice adds the state or branch
            // filter.
            if (ddlState.SelectedIndex > 0)
            {
                strQuery = "select Name from settings where id='LinkFilter'";
                string LinkFilter = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                // LinkFilter is read again here because Page_Load reads it only on the first
                // request. The value decides which pdistributor column the selected id is compared
                // with.
                if (LinkFilter == "" || LinkFilter == "STATE")
                {
                    strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                    string strControlName = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    // With an empty level name no where clause is added, so the list then holds
                    // every distributor ordered by name.
                    if (strControlName != "")
                    {
                        // The area filter keeps distributors whose areaid appears in
                        // AreaParentList for a parent id containing one of the user's mapped area
                        // ids. LIKE with % on both sides makes this a substring test on
                        // AreaParentId.
                        strDistributorQuery += " where pdistributor." + strControlName + "ID = '" + EscapeSql(ddlState.SelectedValue) + "' " +
                            " and pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + EscapeSql(strLoginId) + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%'))";
                    }
                }
                else
                {
                    // Branch mode compares pdistributor.BranchID with the selected value and
                    // applies the same user-area restriction.
                    strDistributorQuery += " where pdistributor.BranchID = '" + EscapeSql(ddlState.SelectedValue) + "' and pdistributor.areaid in (SELECT AreaId FROM AreaParentList," +
                                       "(select UserAreaId from UserAreaMapping where UserId = '" + EscapeSql(strLoginId) + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%'))";
                }
            }
            else
            {
                // With no state chosen, only the user-area restriction applies, so the list shows
                // every distributor in the user's mapped areas.
                strDistributorQuery += " where pdistributor.areaid in (SELECT AreaId FROM AreaParentList," +
                                       "(select UserAreaId from UserAreaMapping where UserId = '" + EscapeSql(strLoginId) + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%')) ";
            }
            // The order-by is appended last, after whichever where clause the branches chose.
            strDistributorQuery += " order by distributor";

            // DataBind replaces the previous items, so earlier distributor selections are dropped
            // whenever the state changes.
            DataSet dsDistributor = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],"Distributor", strDistributorQuery);
            lstDistributor.DataSource = dsDistributor;
            lstDistributor.DataTextField = "distributor";
            lstDistributor.DataValueField = "distributorId";
            lstDistributor.DataBind();
        }
        catch (Exception ex)
        {
            // Failures only reach the log. The list keeps whatever it held before the exception,
            // and the user sees no message.
            export.WriteToLog("MarketSharePerformance.aspx.cs:In ddlState_SelectedIndexChanged() Function", (ex.InnerException ?? ex).Message.ToString());
        }
    }

    /// <summary>
    /// Validates the filters, builds a procedure call for the report id in the hidden field, fills
    /// a DataSet over ODBC and renders it into lblTable. On success it also stores the DataSet and
    /// criteria in view state for export and writes the session entries the favourite link reads.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        // Read from the hidden field rather than a field of this class, since only the hidden
        // field's value survives between postbacks.
        strHdnMarketShareReportId = hdnMarketShareReportId.Value.ToString();
        lblTable.Text = string.Empty;
        lblErrorMsg.Text = string.Empty;
        string DistritubotorIds = string.Empty;
        string strDistritubotor = string.Empty;
        string toDate = string.Empty;
        string customerClassIds = string.Empty;
        string strCustomerClass = string.Empty;
        string octroizoneIds = string.Empty;
        string strOctroizone = string.Empty;
        string filterSelect = string.Empty;
        string str = string.Empty;
        bool boolReturn = true;

        // Created here but never opened explicitly. OdbcDataAdapter.Fill opens a closed connection
        // itself and closes it again afterwards.
        OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        try
        {
            // Null when Page_Load found no level name. strControlName then stays empty and the
            // validation prompt reads just "Please select ".
            if (ViewState["ControlName"] != null)
            {
                strControlName = ViewState["ControlName"].ToString();
            }
            // The to-date is taken as typed and is not parsed here; it reaches the procedures as a
            // quoted string.
            toDate = txtToDate.Text;

            // One pass builds three lists from the selected items: raw ids for the favourite
            // filter, quoted and escaped ids for the procedure, and display names for the criteria
            // text.
            foreach (ListItem li in lstDistributor.Items)
            {
                if (li.Selected)
                {
                    str = str + li.Value + ",";
                    DistritubotorIds = DistritubotorIds + "'" + EscapeSql(li.Value) + "',";
                    strDistritubotor = strDistritubotor + li.Text + ",";
                }
            }
            // Trailing commas are cut off. Selecting D1 and D2 gives str "D1,D2,", the id list
            // "'D1','D2'" and filterSelect "DISTRIBUTORID:D1,D2". With nothing selected the id
            // list stays empty and the criteria say All.
            if (DistritubotorIds.Length > 0)
            {
                DistritubotorIds = DistritubotorIds.Substring(0, DistritubotorIds.Length - 1);
                strDistritubotor = strDistritubotor.Substring(0, strDistritubotor.Length - 1);
                filterSelect = "DISTRIBUTORID:" + str.Substring(0, str.Length - 1);
                strCriteria = "Distributor : " + strDistritubotor + ",";
            }
            else
            {
                filterSelect = "DISTRIBUTORID:";
                strCriteria = "Distributor : All";
            }

            // Only ids 6 and 7 collect customer classes and octroizones. For the other ids those
            // lists stay empty and no procedure call includes them.
            if (strHdnMarketShareReportId == "6" || strHdnMarketShareReportId == "7")
            {
                // str is reused as the raw-id buffer, so it is cleared before each list; otherwise
                // the distributor ids would carry into the customer-class tag.
                str = string.Empty;
                foreach (ListItem li in lstCustomerClass.Items)
                {
                    if (li.Selected)
                    {
                        str = str + li.Value + ",";
                        customerClassIds = customerClassIds + "'" + EscapeSql(li.Value) + "',";
                        strCustomerClass = strCustomerClass + li.Text + ",";
                    }
                }
                // Trimmed like the distributor list and appended as a tag, for example "
                // CUSTOMERCLASSID:C1,C2".
                if (customerClassIds.Length > 0)
                {
                    customerClassIds = customerClassIds.Substring(0, customerClassIds.Length - 1);
                    strCustomerClass = strCustomerClass.Substring(0, strCustomerClass.Length - 1);
                    filterSelect = filterSelect + " CUSTOMERCLASSID:" + str.Substring(0, str.Length - 1);
                    strCriteria = strCriteria + "CustomerClass : " + strCustomerClass + ",";

                }
                else
                {
                    // An empty selection still appends the tag with no ids, so the tag is present
                    // either way. The validation below then stops the run.
                    filterSelect += " CUSTOMERCLASSID:";
                    strCriteria = "CustomerClass : All";
                }

                // Cleared again before the octroizone pass so the customer-class ids do not carry
                // into the octroizone tag.
                str = string.Empty;
                foreach (ListItem li in lstOctroizone.Items)
                {
                    if (li.Selected)
                    {
                        str = str + li.Value + ",";
                        octroizoneIds = octroizoneIds + "'" + EscapeSql(li.Value) + "',";
                        strOctroizone = strOctroizone + li.Text + ",";
                    }
                }
                // Trimmed the same way and appended under the OCTROIZONEID tag.
                if (octroizoneIds.Length > 0)
                {
                    octroizoneIds = octroizoneIds.Substring(0, octroizoneIds.Length - 1);
                    strOctroizone = strOctroizone.Substring(0, strOctroizone.Length - 1);
                    filterSelect = filterSelect + " OCTROIZONEID:" + str.Substring(0, str.Length - 1);
                    strCriteria = strCriteria + "Octroizone : " + strOctroizone + ",";
                }
                else
                {
                    filterSelect += " OCTROIZONEID:";
                    strCriteria = "Octroizone : All";
                }
            }

            // Builds two forms of the same state or branch filter: one passed to the procedure as
            // a string argument, and one kept in the favourite filter text inside WHERE:{...}.
            if (ddlState.SelectedIndex > 0)
            {
                // The value is escaped twice because it sits in a literal inside a literal. Id
                // ab'c becomes ab''''c. The outer procedure argument turns that into ab''c, so the
                // procedure receives "and PDistributor.StateId in('ab''c')", whose literal reads
                // ab'c. The doubled quotes around the value collapse to single quotes the same
                // way.
                strWhereClause = " and PDistributor." + strControlName + "Id in(''" + EscapeSql(EscapeSql(ddlState.SelectedValue.ToString())) + "'')";
                // The favourite form wraps the raw value in double quotes, for example WHERE:{and
                // PDistributor.StateId in("S1")}.
                filterSelect = filterSelect + " WHERE:{and PDistributor." + strControlName + "Id in(\"" + ddlState.SelectedValue.ToString() + "\")}";
                strCriteria = strCriteria + strControlName + "Id : " + ddlState.SelectedItem.ToString();
            }

            // The to-date tag is always appended last, even when the text box is empty.
            filterSelect = filterSelect + " ToDate:" + toDate;
            // The checks form one else-if chain, so only the first missing filter is reported:
            // state first, then customer class, then octroizone.
            if (ddlState.SelectedIndex <= 0)
            {
                boolReturn = false;
                lblErrorMsg.Text = "Please select " + strControlName;
            }
            else if (strHdnMarketShareReportId == "6" || strHdnMarketShareReportId == "7")
            {
                if (string.IsNullOrEmpty(customerClassIds))
                {
                    boolReturn = false;
                    lblErrorMsg.Text = "Please select Customer Class";
                }
                else if (string.IsNullOrEmpty(octroizoneIds))
                {
                    boolReturn = false;
                    lblErrorMsg.Text = "Please select Octroizone";
                }
            }

            // Nothing is queried when validation fails; the user sees the cleared table and the
            // message.
            if (boolReturn)
            {
                // Each id list is passed as a double-quoted literal, which T-SQL reads as a string
                // because the batch starts with set quoted_identifier off. Embedded double quotes
                // are doubled, so 'D1','D2' is sent as "'D1','D2'".
                DistritubotorIds = "\"" + DistritubotorIds.Replace("\"", "\"\"") + "\"";
                customerClassIds = "\"" + customerClassIds.Replace("\"", "\"\"") + "\"";
                octroizoneIds = "\"" + octroizoneIds.Replace("\"", "\"\"") + "\"";
                // Arguments are positional. Each procedure receives the login, the distributor
                // list and the where clause, plus the to-date, the two extra lists for ids 6 and
                // 7, and a final 0 or 1 flag.
                if (strHdnMarketShareReportId == "1")
                {
                    strQuery = "set quoted_identifier off exec prMarketSharePerformance '" + EscapeSql(strLoginId) + "'," + DistritubotorIds + ",'" + strWhereClause + "','" + EscapeSql(toDate) + "',0";
                }
                else if (strHdnMarketShareReportId == "2")
                {
                    strQuery = "set quoted_identifier off exec prMarketVolumePerformance '" + EscapeSql(strLoginId) + "'," + DistritubotorIds + ",'" + strWhereClause + "','" + EscapeSql(toDate) + "',0";
                }
                else if (strHdnMarketShareReportId == "3")
                {
                    strQuery = "set quoted_identifier off exec prMarketCoveragePerformance '" + EscapeSql(strLoginId) + "'," + DistritubotorIds + ",'" + strWhereClause + "','" + EscapeSql(toDate) + "',0";
                }
                else if (strHdnMarketShareReportId == "4")
                {
                    // Id 4 passes no to-date, so the date typed for it only reaches the favourite
                    // filter text.
                    strQuery = "set quoted_identifier off exec prWallBayInitiative '" + EscapeSql(strLoginId) + "'," + DistritubotorIds + ",'" + strWhereClause + "',0";
                }
                else if (strHdnMarketShareReportId == "6")
                {
                    strQuery = "set quoted_identifier off exec prMarketLargeGroupInitiative '" + EscapeSql(strLoginId) + "'," + DistritubotorIds + "," + customerClassIds + "," + octroizoneIds + ",'" + strWhereClause + "','" + EscapeSql(toDate) + "',0";
                }
                else if (strHdnMarketShareReportId == "7")
                {
                    // The only call whose last argument is 1; every other branch ends with 0.
                    strQuery = "set quoted_identifier off exec prConsolidatedReport '" + EscapeSql(strLoginId) + "'," + DistritubotorIds + "," + customerClassIds + "," + octroizoneIds + ",'" + strWhereClause + "','" + EscapeSql(toDate) + "',1";
                }
                
                // One DataTable per result set. CreateExportString treats table 0 as labels for
                // the tables that follow.
                DataSet dsMarketShare = new DataSet();
                OdbcDataAdapter da = new OdbcDataAdapter(strQuery, con);
                // A CommandTimeout of 0 lets the ODBC command wait with no time limit.
                da.SelectCommand.CommandTimeout = 0;
                da.Fill(dsMarketShare);
                string TblFindWallBayGrid = string.Empty;

                // No tables at all shows "Data not found". A table 0 with no rows shows nothing
                // and leaves the favourite link hidden.
                if (dsMarketShare.Tables.Count > 0)
                {
                    #region Grid Table creation
                    if (dsMarketShare.Tables[0].Rows.Count > 0)
                    {
                        // IsHeader is still false here, so the screen version has no "Generated
                        // on" line and no criteria row.
                        TblFindWallBayGrid = CreateExportString("Wall Bay Report", "", "", dsMarketShare, true, true);
                        lblTable.Text = TblFindWallBayGrid;
                        // The whole DataSet is kept in view state so export can rebuild the markup
                        // without running the procedure again; btnReset_Click clears it.
                        ViewState["dsMarketShare"] = dsMarketShare;

                        ViewState["strCriteria"] = strCriteria;
                        // The stamp is a four-digit year, abbreviated month name, day, 12-hour
                        // hour, minutes and seconds. It is appended to the session user id to form
                        // the key suffix.
                        string strdtTimeStamp = Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
                        dtTimeStamp = (string)Session["UserId"] + strdtTimeStamp;
                        Session["dtTimeStamp"] = dtTimeStamp;
                        // The value stored for each report id is later sent by
                        // lnkBtnFavoutrite_Click as the ControlId query value. Ids without a
                        // branch here store nothing under this key.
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
                        // The favourite link appears only after a result was rendered, so its
                        // handler reads the stamp and keys written by this run.
                        lnkBtnFavoutrite.Visible = true;

                        // To Save in Favourites
                        Session["fvrowGrp" + dtTimeStamp] = "";
                        // The raw selections are kept in tagged form, for example
                        // DISTRIBUTORID:D1,D2 WHERE:{...} ToDate:..., under the same stamped key.
                        Session["selection" + dtTimeStamp] = filterSelect;
                    }
                    #endregion Grid Table creation
                }
                else
                {
                    // Reached only when the procedure returned no result sets at all.
                    lblErrorMsg.Text = "Data not found";
                }
            }
        }
        catch (Exception ex)
        {
            // Query and rendering errors are only logged. The labels stay empty unless they were
            // set before the failure.
            export.WriteToLog("MarketSharePerformance.aspx.cs:In btnGo_Click() Function", (ex.InnerException ?? ex).Message.ToString());
        }
    }

    /// <summary>
    /// Rebuilds the on-screen markup from the DataSet in view state and writes it to a per-user
    /// file under ManualExcelsheet on the server. It then passes the file to SaveAsExcel when the
    /// session asks for it, and registers a script that opens the file in a popup.
    /// </summary>
    protected void btnExportToExcel_Click(object sender, ImageClickEventArgs e)
    {
        try
        {
            string strFileName = string.Empty;
            string strSheetName = string.Empty;
            string FileExtention = string.Empty;
            string path = string.Empty;
            string order = string.Empty;
            string TblFindWallBayGrid = string.Empty;
            DataSet dsMarketShare = null;
            // The file gets an xls extension but holds the HTML markup produced by
            // CreateExportString.
            FileExtention = "xls";
            strHdnMarketShareReportId = hdnMarketShareReportId.Value.ToString();
            // Null after btnReset_Click or before any successful Go. CreateExportString then fails
            // at its table loop and returns only the "Generated on" line, which is still written
            // to the file.
            dsMarketShare = (DataSet)ViewState["dsMarketShare"];
            strCriteria = (string)ViewState["strCriteria"];


            // The name joins the session user name, a report label, the same stamp format as
            // btnGo_Click and ".xls". Id 2 gives the user name, "_VolumePerformanceReport_", the
            // stamp and ".xls".
            if (strHdnMarketShareReportId == "1")
            {
                strFileName = Session["UserName"] + "_" + "MarketSharePerformanceReport" + "_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + FileExtention;
            }
            else if (strHdnMarketShareReportId == "2")
            {
                strFileName = Session["UserName"] + "_" + "VolumePerformanceReport" + "_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + FileExtention;
            }
            else if (strHdnMarketShareReportId == "3")
            {
                strFileName = Session["UserName"] + "_" + "CoverageSharePerformanceReport" + "_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + FileExtention;
            }
            else if (strHdnMarketShareReportId == "4")
            {
                strFileName = Session["UserName"] + "_" + "WallbayMarketShareReport" + "_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + FileExtention;
            }
            else if (strHdnMarketShareReportId == "5")
            {
                strFileName = Session["UserName"] + "_" + "WallbayOtherMetricsReport" + "_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + FileExtention;
            }
            else if (strHdnMarketShareReportId == "6")
            {
                strFileName = Session["UserName"] + "_" + "LargeGroupMarketInitiativeReport" + "_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + FileExtention;
            }
            else if (strHdnMarketShareReportId == "7")
            {
                strFileName = Session["UserName"] + "_" + "ConsolidatedReport" + "_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + FileExtention;
            }
            // Server.MapPath resolves the folder relative to the current page, so the physical
            // path here and the relative URL opened later name the same file.
            path = Server.MapPath("ManualExcelsheet\\" + strFileName);

            // The old file must be deleted first because AppendText below would otherwise add to a
            // file of the same name.
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);

            }

            // From here on strFileName is the relative URL for the popup, while path remains the
            // physical file.
            strFileName = "ManualExcelsheet/" + strFileName;
            StringWriter tw = new StringWriter();

            HtmlTextWriter hw = new HtmlTextWriter(tw);
            // Set just before rendering so only the exported markup carries the generation line
            // and the criteria row.
            IsHeader = true;
            TblFindWallBayGrid = CreateExportString("Wall Bay Report", "", "", dsMarketShare, true, true);

            // AppendText creates the file when it does not exist; after the delete above it always
            // starts a fresh file.
            StreamWriter sw = System.IO.File.AppendText(path);
            sw.WriteLine(TblFindWallBayGrid);
            sw.Close();
            // Session["IsExcel"] must be set. A null value throws here, after the file is written,
            // and the catch then skips the popup script.
            bool isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
            if (isExcel)
            {
                genClass.SaveAsExcel(path);
            }

            // The popup opens the relative URL in a window named MarketShareReports, so repeated
            // exports load into that same browser window.
            string Script = "<script language=JavaScript>" +
                      "window.open('" + strFileName + "','MarketShareReports','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');" +
                      "</script>";
            // The key check prevents a second registration in the same request from adding the
            // script twice.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", Script);
        }
        catch (Exception ex)
        {
            // Errors are only logged; the user sees no message and no popup.
            export.WriteToLog("MarketSharePerformance.aspx.cs:In btnExportToExcel_Click() Function", (ex.InnerException ?? ex).Message.ToString());
        }
    }

    /// <summary>
    /// Renders every table after table 0 of oDS as HTML. Each gets an optional label from the
    /// matching row of table 0, a two-row header that groups columns sharing the text before their
    /// first underscore, and a body that merges repeated cells with rowspan. A table with rows but
    /// a single column prints a "Data updated till" line instead.
    /// </summary>
    public string CreateExportString(string ReportTitle, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        ArrayList headerCategory = new ArrayList();
        ArrayList headerIndividual = new ArrayList();
        System.Text.StringBuilder strb = null;

        string colValueSub = "";

        HttpContext.Current.Session["ErrorLocation"] = "MarketSharePerformance , Export_Master_WallBayReport Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export_Master_WallBayReport, Begin";
        string colValue = "";
        string colValue1 = string.Empty;
        string prVal = string.Empty;
        int row = 0;
        int flag = 0;
        // Srno is how many rows a cell after the first column will span, and Srno1 is the
        // look-ahead distance. Both persist across rows and columns and return to 1 only after a
        // spanned cell is written.
        int Srno = 1;
        int Srno1 = 1;
        DataTable dtbl = new DataTable();

        try
        {
            StringWriter tw = new StringWriter();
            HtmlTextWriter hw = new HtmlTextWriter(tw);
            strb = new System.Text.StringBuilder();

            // Only export sets IsHeader, so only the exported file starts with the generation
            // time.
            if (IsHeader == true)
            {
                strb.Append("Generated on " + System.DateTime.Now.ToString());
            }
            // The loop starts at 1 because table 0 holds the labels: data table n takes its label
            // from row n-1 of table 0. Table 0 therefore needs a row per data table, or the lookup
            // throws and rendering stops at the catch.
            for (int tblCount = 1; tblCount < oDS.Tables.Count; tblCount++)
            {
                if(strb.Length>0)
                {
                    strb.Append("<br/>");
                }
                dtbl = oDS.Tables[tblCount];

                colValue1 = string.Empty;
                // Labels containing "max invoice date" in any letter case are not printed; any
                // other label appears above its table.
                if (!oDS.Tables[0].Rows[tblCount - 1][0].ToString().ToLower().Contains("max invoice date"))
                {
                    colValue1 = oDS.Tables[0].Rows[tblCount - 1][0].ToString();
                }

                if(!string.IsNullOrEmpty(colValue1))
                {
                    strb.Append("<label>"+colValue1+"</label><br/>");
                }
                // Only tables with rows and at least two columns get a grid. A table with rows but
                // one column becomes a date line, and an empty table prints nothing beyond its
                // label.
                if (dtbl.Rows.Count > 0 && dtbl.Columns.Count > 1)
                {
                    for (int k = 0; k < dtbl.Columns.Count; k++)
                    {
                        string strColName = dtbl.Columns[k].ColumnName.ToString();
                        if (strColName.Contains("_"))
                        {
                            bool result = true;
                            bool blCount = true;
                            string strBeforeSpl = FirstString(strColName);
                            string strAfterSpl = strColName;
                            if (headerCategory.Count > 0)
                            {
                                for (int m = 0; m < headerCategory.Count; m++)
                                {
                                    string categroey = (string)headerCategory[m];
                                    if (categroey == strBeforeSpl)
                                    {
                                        result = false;
                                    }
                                    else
                                    {
                                        result = true;
                                    }
                                }
                                if (result == true)
                                {
                                    headerCategory.Add(strBeforeSpl);
                                }
                            }
                            else if (headerCategory.Count == 0)
                            {
                                headerCategory.Add(strBeforeSpl);
                            }

                            if (headerIndividual.Count > 0)
                            {
                                for (int m = 0; m < headerIndividual.Count; m++)
                                {
                                    string categroey = (string)headerIndividual[m];
                                    if (categroey == strAfterSpl)
                                    {
                                        blCount = false;
                                    }
                                    else
                                    {
                                        blCount = true;
                                    }
                                }
                                if (blCount == true)
                                {
                                    headerIndividual.Add(strAfterSpl);
                                }
                            }
                            else if (headerIndividual.Count == 0)
                            {
                                headerIndividual.Add(strAfterSpl);
                            }
                        }
                    }
                    if (oDS.Tables.Count > 0)
                    {
                        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                        // Both calls in this page pass an empty Criteria, so the export row
                        // spanning all columns carries no text.
                        if (IsHeader == true)
                        {
                            strb.Append("<table class='table'><table>");
                            strb.Append("<tr><td colspan=" + dtbl.Columns.Count + " style='color: #003ce7;'> " + Criteria + "</td></tr>");
                        }

                        int colCount = dtbl.Columns.Count;
                        if(isColumnHeader)
                        {
                            // The header takes two rows. Plain columns get rowspan 2 in the first
                            // row. Prefixed columns get a shared group cell in the first row and
                            // their own suffix cell in the second.
                            strb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");

                            strb.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");
                            // Group cells are written when a run of same-prefix columns ends. For
                            // Region, Q1_Sales, Q1_Units, Q2_Sales: Region spans both rows. At
                            // Q1_Sales, prVal becomes Q1 and flag 1. At Q1_Units the next prefix
                            // Q2 differs, so Q1 is written with colspan 2. At Q2_Sales the end of
                            // the columns closes Q2 with colspan 1.
                            for (int k = 0; k < dtbl.Columns.Count; k++)
                            {
                                colValueSub = dtbl.Columns[k].ColumnName.ToString().Trim();
                                if (colValueSub.IndexOf("_") == -1)
                                {
                                    strb.Append("<td style='padding:5px' rowspan = 2>" + colValueSub + "</td>  ");
                                }
                                else
                                {
                                    if (k < dtbl.Columns.Count - 1)
                                    {
                                        colValue = dtbl.Columns[k + 1].ColumnName.ToString().Trim();
                                    }
                                    else
                                    {
                                        // The last column has no next column, so the next name is
                                        // set to "_". Its empty prefix cannot equal a non-empty
                                        // prVal, which closes the open group.
                                        colValue = "_";
                                    }
                                    // prVal is set only when a group starts (flag 0) and the name
                                    // has text before its underscore.
                                    if (flag == 0 && colValueSub.IndexOf("_") > 0)
                                    {
                                        prVal = colValueSub.Substring(0, colValueSub.IndexOf("_"));

                                    }

                                    // A run ends when the next column has no underscore or a
                                    // different prefix. flag counts the columns in the run and
                                    // becomes the colspan.
                                    if (colValue.IndexOf("_") == -1 || colValue.Substring(0, colValue.IndexOf("_")) != prVal)
                                    {
                                        row = 1;
                                        flag++;
                                    }
                                    else
                                    {
                                        flag++;
                                    }

                                    if (row == 1)
                                    {
                                        strb.Append("<td  style='padding:5px' align=\"center\" colspan = " + flag + "> " + prVal + "</td>  ");
                                        // Both counters reset so the next prefixed column opens a
                                        // new group.
                                        flag = 0;
                                        row = 0;
                                    }

                                }

                            }
                            strb.Append("</tr>");
                            strb.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");
                            for (int k = 0; k < dtbl.Columns.Count; k++)
                            {
                                colValueSub = dtbl.Columns[k].ColumnName.ToString().Trim();


                                // In the second header row, only columns with text before the
                                // underscore get a cell, showing everything after the first
                                // underscore; Q1_Net_Sales shows Net_Sales.
                                if (colValueSub.IndexOf("_") > 0)
                                {
                                    strb.Append("<td  style='padding:5px'> " + colValueSub.Substring(colValueSub.IndexOf("_") + 1) + "</td>  ");
                                }

                            }
                            strb.Append("</tr>");
                        }
                        // These counters drive the first column's rowspan. count is the row index
                        // where the next block of equal first-column values starts, rowSpan is
                        // that block's size, and flag1 marks that the block's cell is still
                        // unwritten.
                        string previousOrderId = string.Empty;
                        string currentOrderId = string.Empty;
                        int count = 0;
                        int rowsCount = 0;
                        int rowSpan = 0;
                        bool flag1 = false;

                        for (int i = 0; i <= dtbl.Rows.Count - 1; i++)
                        {
                            bool blRow = false;
                            strb.Append("<tr class='TableCell'>");
                            for (int j = 0; j <= dtbl.Columns.Count - 1; j++)
                            {
                                currentOrderId = dtbl.Columns[j].ColumnName;
                                previousOrderId = dtbl.Rows[i][j].ToString();
                                // A new first-column block begins when the row index reaches
                                // count. The Select counts every row with that value, so the span
                                // matches the block only when rows with equal first-column values
                                // are adjacent.
                                if (j == 0 && count == i)
                                {
                                    // Single quotes in the value are doubled because
                                    // DataTable.Select takes a filter expression in which strings
                                    // are single-quoted literals.
                                    DataRow[] dr = dtbl.Select(currentOrderId + "='" + previousOrderId.Replace("'", "''") + "'");
                                    // rowsCount only has to tell single rows from blocks, so it
                                    // grows for blocks and resets to 1 for a single row. For
                                    // first-column values A, A, B: row 0 finds 2 matches, writes A
                                    // with rowspan 2 and sets count to 2. Row 1 is not a block
                                    // start and, with flag1 cleared, writes no first cell. Row 2
                                    // finds 1 match and writes B plainly.
                                    if (dr.Length > 1)
                                    {
                                        rowsCount = rowsCount + dr.Length;
                                    }
                                    else
                                    {
                                        rowsCount = dr.Length;
                                    }
                                    rowSpan = dr.Length;
                                    count = count + dr.Length;
                                    flag1 = true;

                                }
                                if (!blRow)
                                {
                                    string strcolValue = dtbl.Rows[i][j].ToString();
                                    // Cells are written only when both isSrno and isColumnHeader
                                    // are true; with either false the rows come out empty. Both
                                    // calls in this page pass true.
                                    if (isSrno)
                                    {
                                        if (isColumnHeader)
                                        {
                                            // Values containing a colon are written without
                                            // merging. The only ones altered contain ":{" with the
                                            // first colon not at position 14 or 15; they keep only
                                            // the text after that colon, so key:{x} becomes {x}.
                                            if (strcolValue.IndexOf(":") >= 0)
                                            {
                                                if (strcolValue.IndexOf(":") != 14 && strcolValue.IndexOf(":") != 15)  //For filter with : eg:08:00 AM
                                                {
                                                    if (!strcolValue.Contains(":{"))
                                                    {
                                                        strb.Append("<td  style='padding:5px' align=left>" + HttpUtility.HtmlEncode(strcolValue) + "</td>");
                                                    }
                                                    else
                                                    {
                                                        strb.Append("<td  style='padding:5px' align=left>" + HttpUtility.HtmlEncode(strcolValue.Substring(strcolValue.IndexOf(":") + 1)) + "</td>");
                                                    }
                                                }
                                                else
                                                {
                                                    strb.Append("<td  style='padding:5px' align=left>" + HttpUtility.HtmlEncode(strcolValue) + "</td>");
                                                }
                                            }
                                            else if (strcolValue.IndexOf("}") >= 0)
                                            {
                                                // Values with a closing brace but no colon keep only
                                                // the text after the first brace, so {grp}Total
                                                // becomes Total.
                                                strb.Append("<td align=left  style='padding:5px'>" + HttpUtility.HtmlEncode(strcolValue.Substring(strcolValue.IndexOf("}") + 1)) + "</td>");
                                            }
                                            else
                                            {
                                                // Look-ahead for columns after the first. While the
                                                // row Srno1 below has the same column-1 value and
                                                // the same value in this column, Srno1 moves on, and
                                                // Srno grows when this row starts a column-1 group.
                                                // For rows (X,5), (X,5), (Y,5) in columns 1 and 2,
                                                // row 0 ends with Srno 2 in both columns, so both
                                                // are written with rowspan 2.
                                                while (i < dtbl.Rows.Count - 1 && (dtbl.Rows.Count > i + Srno1) && j > 0 && dtbl.Rows[i][1].ToString() == dtbl.Rows[i + Srno1][1].ToString() && dtbl.Rows[i][j].ToString() == dtbl.Rows[i + Srno1][j].ToString())
                                                {
                                                    if (i == 0)
                                                    {
                                                        Srno++;
                                                    }
                                                    else if (i > 0 && dtbl.Rows[i][1].ToString() != dtbl.Rows[i - 1][1].ToString())
                                                    {
                                                        Srno++;
                                                    }
                                                    Srno1++;
                                                }
                                                // A cell equal to the one above, under the same
                                                // column-1 value, is skipped because the spanning
                                                // cell above already covers it. In the example, row
                                                // 1 writes neither cell, while row 2 starts the Y
                                                // group and writes both cells plainly.
                                                if (!(i > 0 && j > 0 && dtbl.Rows[i][1].ToString() == dtbl.Rows[i - 1][1].ToString() && strcolValue == dtbl.Rows[i - 1][j].ToString()))
                                                {
                                                    // After a spanned cell, both counters return to 1 so
                                                    // the next look-ahead starts fresh.
                                                    if (j > 0 && Srno > 1)
                                                    {
                                                        strb.Append("<td style='padding:5px' align=left rowspan= \"" + Srno + "\" >" + HttpUtility.HtmlEncode(strcolValue) + "</td>");
                                                        Srno = 1;
                                                        Srno1 = 1;
                                                    }

                                                    else if (j == 0 && (flag1 != false) && rowsCount > 1)
                                                    {
                                                        // First-column cell of a multi-row block, written
                                                        // once with the block size. flag1 is cleared so the
                                                        // block's later rows skip this column.
                                                        strb.Append("<td style='padding:5px' align=left rowspan=" + rowSpan + ">" + HttpUtility.HtmlEncode(strcolValue) + "</td>");
                                                        flag1 = false;
                                                    }
                                                    else if (j == 0 && rowsCount == 1)
                                                    {
                                                        // A single-row block gets a plain first cell.
                                                        strb.Append("<td style='padding:5px' align=left>" + HttpUtility.HtmlEncode(strcolValue) + "</td>");
                                                    }
                                                    else if (j != 0)
                                                    {
                                                        strb.Append("<td style='padding:5px' align=left>" + HttpUtility.HtmlEncode(strcolValue) + "</td>");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            strb.Append("</tr>");
                        }

                        strb.Append("</table>");
                        HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
                    }
                }
                else if (dtbl.Rows.Count != 0)
                {
                    // A single-column table with rows prints its first cell as a date line instead
                    // of a grid.
                    strb.Append(" <label>Data updated till "+dtbl.Rows[0][0].ToString()+"</label>");
                }
            }
               
        }
        catch (Exception ex)
        {
            // On any error the markup built so far is still returned, so the caller shows or saves
            // a partial table.
            export.WriteToLog("MarketSharePerformance.aspx.cs:In Export_Master_Report() Function", (ex.InnerException ?? ex).Message.ToString());
        }
        return strb.ToString();
    }

    /// <summary>
    /// A second renderer built like CreateExportString. The header comes from table 1 for every
    /// table, and tables 1 through the second-to-last are rendered. Values after the second column
    /// become whole numbers, or percentages on a table's last row.
    /// </summary>
    public string CreateExportStringOtherMetrics(string ReportTitle, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        ArrayList headerCategory = new ArrayList();
        ArrayList headerIndividual = new ArrayList();
        System.Text.StringBuilder strb = null;

        string colValueSub = "";

        HttpContext.Current.Session["ErrorLocation"] = "MarketSharePerformance , Export_Master_WallBayReport Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export_Master_WallBayReport, Begin";
        string colValue = "";
        string prVal = string.Empty;
        int row = 0;
        int flag = 0;
        int Srno = 1;
        int Srno1 = 1;
        try
        {
            for (int j = 0; j <= oDS.Tables[1].Columns.Count - 1; j++)
            {
                string strColName = oDS.Tables[1].Columns[j].ColumnName.ToString();
                if (strColName.Contains("_"))
                {
                    bool result = true;
                    bool blCount = true;
                    string strBeforeSpl = FirstString(strColName);
                    string strAfterSpl = strColName;
                    if (headerCategory.Count > 0)
                    {
                        for (int i = 0; i < headerCategory.Count; i++)
                        {
                            string categroey = (string)headerCategory[i];
                            if (categroey == strBeforeSpl)
                            {
                                result = false;
                            }
                        }
                        if (result == true)
                        {
                            headerCategory.Add(strBeforeSpl);
                        }
                    }
                    else if (headerCategory.Count == 0)
                    {
                        headerCategory.Add(strBeforeSpl);
                    }

                    if (headerIndividual.Count > 0)
                    {
                        for (int i = 0; i < headerIndividual.Count; i++)
                        {
                            string categroey = (string)headerIndividual[i];
                            if (categroey == strAfterSpl)
                            {
                                blCount = false;
                            }
                        }
                        if (blCount == true)
                        {
                            headerIndividual.Add(strAfterSpl);
                        }
                    }
                    else if (headerIndividual.Count == 0)
                    {
                        headerIndividual.Add(strAfterSpl);
                    }
                }
            }

            StringWriter tw = new StringWriter();
            HtmlTextWriter hw = new HtmlTextWriter(tw);
            strb = new System.Text.StringBuilder();

            if (oDS.Tables.Count > 0)
            {
                HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                // Every rendered table repeats the same two-row header, built from table 1's
                // columns whatever the table's own columns are.
                for (int tblCnt = 1; tblCnt < oDS.Tables.Count - 1; tblCnt++)
                {
                    int colCount = oDS.Tables[tblCnt].Columns.Count;

                    if (isColumnHeader)
                    {
                        if (IsHeader == true)
                        {
                            // In export mode, a row holding the WC text and spanning the table's
                            // columns goes before each table.
                            strb.Append("<tr><TD colspan=" + colCount + ">" + WC + "</tr>");
                        }
                        strb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");

                        strb.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");
                        for (int k = 0; k < oDS.Tables[1].Columns.Count; k++)
                        {
                            colValueSub = oDS.Tables[1].Columns[k].ColumnName.ToString().Trim();
                            if (colValueSub.IndexOf("_") == -1)
                            {
                                strb.Append("<td style='padding:5px' rowspan = 2>" + colValueSub + "</td>  ");
                            }
                            else
                            {
                                if (k < oDS.Tables[1].Columns.Count - 1)
                                {
                                    colValue = oDS.Tables[1].Columns[k + 1].ColumnName.ToString().Trim();
                                }
                                else
                                {
                                    colValue = "_";
                                }
                                // Unlike CreateExportString, the first column of a run opens the
                                // group without looking ahead, and the closing cell is written on
                                // a later column. For Region, Q1_Sales, Q1_Units, Q2_Sales,
                                // Q2_Units: Q1_Sales opens Q1; Q1_Units sees Q2 next and writes Q1
                                // with colspan 2; Q2_Sales opens Q2; Q2_Units, the last column,
                                // writes Q2 with colspan 2.
                                if (flag == 0)
                                {
                                    if (colValueSub.IndexOf("_") > 0)
                                    {
                                        prVal = colValueSub.Substring(0, colValueSub.IndexOf("_"));

                                    }
                                    flag++;
                                }

                                else if (colValue.IndexOf("_") == -1 || colValue.Substring(0, colValue.IndexOf("_")) != prVal)
                                {
                                    row = 1;
                                    flag++;
                                }
                                else
                                {
                                    flag++;
                                }

                                if (row == 1)
                                {
                                    strb.Append("<td  style='padding:5px' align=\"center\" colspan = " + flag + "> " + prVal + "</td>  ");
                                    flag = 0;
                                    row = 0;
                                }

                            }

                        }
                        strb.Append("</tr>");
                        strb.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");
                        for (int k = 0; k < oDS.Tables[1].Columns.Count; k++)
                        {
                            colValueSub = oDS.Tables[1].Columns[k].ColumnName.ToString().Trim();
                            if (colValueSub.IndexOf("_") > 0)
                            {
                                strb.Append("<td  style='padding:5px'> " + colValueSub.Substring(colValueSub.IndexOf("_") + 1) + "</td>  ");
                            }

                        }
                        strb.Append("</tr>");
                    }


                    string previousOrderId = string.Empty;
                    string currentOrderId = string.Empty;
                    int count = 0;
                    int rowsCount = 0;
                    int rowSpan = 0;
                    bool flag1 = false;
                    for (int i = 0; i <= oDS.Tables[tblCnt].Rows.Count - 1; i++)
                    {
                        bool blRow = false;
                        strb.Append("<tr class='TableCell'>");

                        for (int j = 0; j <= oDS.Tables[tblCnt].Columns.Count - 1; j++)
                        {
                            currentOrderId = oDS.Tables[tblCnt].Columns[j].ColumnName;
                            previousOrderId = oDS.Tables[tblCnt].Rows[i][j].ToString();
                            if (j == 0 && count == i)
                            {
                                DataRow[] dr = oDS.Tables[tblCnt].Select(currentOrderId + "='" + previousOrderId.Replace("'", "''") + "'");
                                if (dr.Length > 1)
                                {
                                    rowsCount = rowsCount + dr.Length;
                                }
                                else
                                {
                                    rowsCount = dr.Length;
                                }
                                rowSpan = dr.Length;
                                count = count + dr.Length;
                                flag1 = true;

                            }
                            if (!blRow)
                            {
                                string strcolValue = oDS.Tables[tblCnt].Rows[i][j].ToString();
                                int strIntValue = 0;
                                double d = 0.0d;
                                // Columns after the first two are treated as numbers. On a table's
                                // last row a percent sign is added, so 45.5 becomes 45.5%. Other
                                // rows are truncated toward zero, so 12.7 becomes 12 and -3.9
                                // becomes -3.
                                if (j > 1)
                                {
                                    if (i == oDS.Tables[tblCnt].Rows.Count - 1)
                                    {
                                        if(!string.IsNullOrEmpty(strcolValue))
                                        {
                                            strcolValue = strcolValue + "%";
                                        }
                                    }
                                    else
                                    {
                                        d = Convert.ToDouble(strcolValue);
                                        if (!string.IsNullOrEmpty(strcolValue))
                                        {
                                            strIntValue = (int)d;
                                            strcolValue = strIntValue.ToString();
                                        }
                                    }
                                }
                                // From here the cell logic matches CreateExportString, including
                                // the colon and brace trimming and the rowspan merging, but the
                                // text is appended without HTML encoding.
                                if (isSrno)
                                {
                                    if (isColumnHeader)
                                    {
                                        if (strcolValue.IndexOf(":") >= 0)
                                        {
                                            if (strcolValue.IndexOf(":") != 14 && strcolValue.IndexOf(":") != 15)  //For filter with : eg:08:00 AM
                                            {
                                                if (!strcolValue.Contains(":{"))
                                                {
                                                    strb.Append("<td  style='padding:5px' align=left>" + strcolValue + "</td>");
                                                }
                                                else
                                                {
                                                    strb.Append("<td  style='padding:5px' align=left>" + strcolValue.Substring(strcolValue.IndexOf(":") + 1) + "</td>");
                                                }
                                            }
                                            else
                                            {
                                                strb.Append("<td  style='padding:5px' align=left>" + strcolValue + "</td>");
                                            }
                                        }
                                        else if (strcolValue.IndexOf("}") >= 0)
                                        {
                                            strb.Append("<td align=left  style='padding:5px'>" + strcolValue.Substring(strcolValue.IndexOf("}") + 1) + "</td>");
                                        }
                                        else
                                        {
                                            while (i < oDS.Tables[tblCnt].Rows.Count - 1 && (oDS.Tables[tblCnt].Rows.Count > i + Srno1) && j > 0 && oDS.Tables[tblCnt].Rows[i][1].ToString() == oDS.Tables[tblCnt].Rows[i + Srno1][1].ToString() && oDS.Tables[tblCnt].Rows[i][j].ToString() == oDS.Tables[tblCnt].Rows[i + Srno1][j].ToString())
                                            {
                                                if (i == 0)
                                                {
                                                    Srno++;
                                                }
                                                else if (i > 0 && oDS.Tables[tblCnt].Rows[i][1].ToString() != oDS.Tables[tblCnt].Rows[i - 1][1].ToString())
                                                {
                                                    Srno++;
                                                }
                                                Srno1++;
                                            }
                                            if (!(i > 0 && j > 0 && oDS.Tables[tblCnt].Rows[i][1].ToString() == oDS.Tables[tblCnt].Rows[i - 1][1].ToString() && strcolValue == oDS.Tables[tblCnt].Rows[i - 1][j].ToString()))
                                            {
                                                if (j > 0 && Srno > 1)
                                                {
                                                    strb.Append("<td style='padding:5px' align=left rowspan= \"" + Srno + "\" >" + strcolValue + "</td>");
                                                    Srno = 1;
                                                    Srno1 = 1;
                                                }
                                                else if (j == 0 && (flag1 != false) && rowsCount > 1)
                                                {
                                                    strb.Append("<td style='padding:5px' align=left rowspan=" + rowSpan + ">" + strcolValue + "</td>");
                                                    flag1 = false;
                                                }
                                                else if (j == 0 && rowsCount == 1)
                                                {
                                                    strb.Append("<td style='padding:5px' align=left>" + strcolValue + "</td>");
                                                }
                                                else if (j != 0)
                                                {
                                                    strb.Append("<td style='padding:5px' align=left>" + strcolValue + "</td>");
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        strb.Append("</tr>");

                    }
                }
                strb.Append("</table>");
                HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";

            }
        }

        catch (Exception ex)
        {
            export.WriteToLog("MarketSharePerformance.aspx.cs:In Export_Master_Report() Function", (ex.InnerException ?? ex).Message.ToString());
        }
        // As in CreateExportString, partial markup is returned after an error.
        return strb.ToString();

    }

    /// <summary>
    /// Returns the text before the first underscore, or an empty string when there is no underscore
    /// or the name starts with one. Q1_Sales gives Q1; _x and Sales both give an empty string.
    /// </summary>
    public static string FirstString(string name)
    {
        int nameLength = name.Length;
        int firstIndex = name.IndexOf("_");
        if (firstIndex > 0)
        {
            return name.Substring(0, firstIndex);
        }
        else
        {
            return "";
        }
    }
 
    /// <summary>
    /// Returns the page to an empty state for the current report. The state prompt is reselected
    /// and the distributors are cleared; they come back only through ddlState_SelectedIndexChanged.
    /// fillCombo rebuilds the customer-class and octroizone lists.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        lblErrorMsg.Text = string.Empty;
        ddlState.SelectedIndex = 0;
        lstDistributor.Items.Clear();
        lstCustomerClass.Items.Clear();
        lstOctroizone.Items.Clear();

        lblTable.Text = string.Empty;
        // After clearing these, export has no DataSet until Go succeeds again.
        ViewState["strCriteria"] = null;
        ViewState["dsMarketShare"] = null;
        lnkBtnFavoutrite.Visible = false;
        txtToDate.Text = string.Empty;
        fillCombo();
    }

    protected void lnkBtnFavoutrite_Click(object sender, EventArgs e)
    {
        // The stamp written by the last successful btnGo_Click ties this request to that run's
        // session entries, so only the newest result is reachable.
        dtTimeStamp = (string)Session["dtTimeStamp"];
        string strControlId = (string)Session["ControlId" + dtTimeStamp];
        string rptTitle = string.Empty;
        strHdnMarketShareReportId = hdnMarketShareReportId.Value.ToString();
        // The title joins a report label and a fresh stamp in the same format as btnGo_Click; an
        // id without a branch leaves the title empty.
        if (strHdnMarketShareReportId == "1")
        {
            rptTitle = "Market Share Performance Report" + "_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        }
        else if (strHdnMarketShareReportId == "2")
        {
            rptTitle = "Volume Performance Report" + "_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        }
        else if (strHdnMarketShareReportId == "3")
        {
            rptTitle = "Coverage Performance Report" + "_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        }

        else if (strHdnMarketShareReportId == "4")
        {
            rptTitle = "Wallbay Initiative Report" + "_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        }

        else if (strHdnMarketShareReportId == "6")
        {
            rptTitle = "Large Group Market Initiative Report" + "_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        }

        else if (strHdnMarketShareReportId == "7")
        {
            rptTitle = "Consolidated Report" + "_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        }

        // The query string carries the control id, the title, and the stamp as ID, the same suffix
        // btnGo_Click used for its session keys. selection and ReportHead are each sent as two
        // quote characters.
        string nav = "AddFavouriteReport.aspx?ControlId=" + strControlId + "&RptTitle=" + rptTitle + " &selection=''&ReportHead=''&ID=" + dtTimeStamp + "";
        // The script is written straight into the response; it opens a blank window and then
        // points it at the favourite page.
        string strScript = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=565,left=200,top=50\");mywin.location.href=\"" + nav + "\";mywin.focus();</script>";
        Response.Write(strScript);
    }

    /// <summary>
    /// Reformats table 0 in place from the third column on. The last row gets a percent sign and
    /// other rows are replaced by their value truncated to an integer, so 7.9 becomes 7 and 45.5 on
    /// the last row becomes 45.5%. The same DataSet is returned.
    /// </summary>
    protected DataSet UpdateNumerics(DataSet dsMarketShare)
    {
        string strMarketShareColValue = string.Empty;
        int intMarketShareColValue = 0;
        double dbMarketShareColValue = 0.0d;
        try
        {
            for (int i = 0; i < dsMarketShare.Tables[0].Rows.Count; i++)
            {
                for (int j = 2; j < dsMarketShare.Tables[0].Columns.Count; j++)
                {
                    strMarketShareColValue = dsMarketShare.Tables[0].Rows[i][j].ToString();
                    if (i == dsMarketShare.Tables[0].Rows.Count - 1)
                    {
                        if(!string.IsNullOrEmpty(strMarketShareColValue))
                        {
                            dsMarketShare.Tables[0].Rows[i][j] = strMarketShareColValue + "%";
                        }
                        
                    }
                    else
                    {
                        // The conversion runs before the emptiness check, so an empty cell outside
                        // the last row throws. The error is logged, later cells and AcceptChanges
                        // are skipped, and the DataSet is still returned.
                        dbMarketShareColValue = Convert.ToDouble(strMarketShareColValue);
                        if (!string.IsNullOrEmpty(strMarketShareColValue))
                        {
                            intMarketShareColValue = (int)dbMarketShareColValue;
                            dsMarketShare.Tables[0].Rows[i][j] = intMarketShareColValue;
                        }
                    }
                }
            }
            // AcceptChanges marks the edited rows unchanged, so the DataSet carries no pending
            // modifications afterwards.
            dsMarketShare.AcceptChanges();
        }
        catch (Exception ex)
        {
            export.WriteToLog("MarketSharePerformance.aspx.cs:In UpdateNumerics() Function", (ex.InnerException ?? ex).Message.ToString());
        }
        return dsMarketShare;
    }

    /// <summary>
    /// Writes the report DataSet into a workbook through Excel interop, one sheet per report
    /// section, and saves it to filePath in the finally block. Tables are walked in order. A table
    /// with one row or one column supplies the data date and advances the section counter i; the
    /// next larger table goes to the sheet that i selects.
    /// </summary>
    protected void ExportToExcel(DataSet dsMarketPerformance, string filePath, string fileName)
    {
        string marketShareRowName = string.Empty;
        string marketShareRowValue = string.Empty;
        string strValue = string.Empty;
        string source = string.Empty;
        int excelRow = 0;
        int excelColumn = 0;
        int k = 0;

        strHdnMarketShareReportId = hdnMarketShareReportId.Value.ToString();

        DataTable dtCopy = new DataTable();
        DataTable dtCopyConcatCategory = new DataTable();
        DataTable dtMinVoucherDate = new DataTable();
        DataTable dtMaxVoucherDate = new DataTable();
        DataTable dtVoucherDateLabel = new DataTable();

        // start Excel and get Application object.
        Excel.Application oXL = new Excel.Application();
        // Workbooks.Add with Missing.Value creates a workbook with the default sheets, and its
        // active sheet becomes the first report sheet.
        Excel.Workbook oWB = oXL.Workbooks.Add(Missing.Value);
        Excel.Worksheet oSheetMarketSharePerformance = null;
        Excel.Worksheet oSheetMarketVolumePerformance = null;
        Excel.Worksheet oSheetMarketCoveragePerformance = null;
        Excel.Worksheet oSheetWallbayInitiative = null;
        Excel.Worksheet oSheetLargeGroupMarketInitiative = null;

        try
        {
                #region Sheet creaion
                if (oSheetMarketSharePerformance != null)
                {
                    oSheetMarketSharePerformance = (Excel.Worksheet)oWB.Worksheets.Add(Missing.Value, oSheetMarketSharePerformance, Missing.Value, Missing.Value);
                }
                else
                {
                    oSheetMarketSharePerformance = (Excel.Worksheet)oWB.ActiveSheet;
                }
                oSheetMarketSharePerformance.Name = "MarketSharePerformance ";

                // Each Add places the new sheet directly after the first sheet. The tab order ends
                // as MarketSharePerformance, MarketLargeGroupInitiative, WallbayInitiative,
                // MarketCoveragePerformance, MarketVolumePerformance.
                oSheetMarketVolumePerformance = (Excel.Worksheet)oWB.Worksheets.Add(Missing.Value, oSheetMarketSharePerformance, Missing.Value, Missing.Value);
                oSheetMarketVolumePerformance.Name = "MarketVolumePerformance";

                oSheetMarketCoveragePerformance = (Excel.Worksheet)oWB.Worksheets.Add(Missing.Value, oSheetMarketSharePerformance, Missing.Value, Missing.Value);
                oSheetMarketCoveragePerformance.Name = "MarketCoveragePerformance";

                oSheetWallbayInitiative = (Excel.Worksheet)oWB.Worksheets.Add(Missing.Value, oSheetMarketSharePerformance, Missing.Value, Missing.Value);
                oSheetWallbayInitiative.Name = "WallbayInitiative";

                oSheetLargeGroupMarketInitiative = (Excel.Worksheet)oWB.Worksheets.Add(Missing.Value, oSheetMarketSharePerformance, Missing.Value, Missing.Value);
                oSheetLargeGroupMarketInitiative.Name = "MarketLargeGroupInitiative";
                #endregion Sheet creaion

                string criteriaFilter = string.Empty;
                // Section counter: values 1 to 4 and 6 pick a sheet. It advances on each non-data
                // table and once more inside section 4.
                int i = 0;
                for (int tblCount = 1; tblCount < dsMarketPerformance.Tables.Count; tblCount++)
                {

                    criteriaFilter = string.Empty;
                    if (!dsMarketPerformance.Tables[0].Rows[tblCount - 1][0].ToString().ToLower().Contains("max invoice date"))
                    {
                       criteriaFilter = dsMarketPerformance.Tables[0].Rows[tblCount - 1][0].ToString();
                    }
                    // Only tables with at least two rows and two columns are data sections; every
                    // other table is read as a date table.
                    if (dsMarketPerformance.Tables[tblCount].Rows.Count > 1 && dsMarketPerformance.Tables[tblCount].Columns.Count > 1)
                    {
                        string marketShareCategory = string.Empty;

                        bool blMarketShareCategory = false;

                        // Collects the column names and sets blMarketShareCategory when two
                        // adjacent columns share the prefix before their first underscore. Region,
                        // Q1_Sales, Q1_Units sets it at Q1_Units; Region, Q1_Sales, Q2_Sales
                        // leaves it false.
                        List<string> listDaySales1 = new List<string>();
                        foreach (DataColumn column in dsMarketPerformance.Tables[tblCount].Columns)
                        {
                            listDaySales1.Add(column.ColumnName.ToString());
                            if (column.ColumnName.ToString().Contains("_"))
                            {
                                List<string> MarketShare = new List<string>(column.ColumnName.ToString().Split('_'));
                                if (!string.IsNullOrEmpty(marketShareCategory))
                                {
                                    if (marketShareCategory.Equals(MarketShare[0]))
                                    {
                                        blMarketShareCategory = true;
                                    }
                                    else
                                    {
                                        marketShareCategory = string.Empty;
                                    }
                                }
                                marketShareCategory = MarketShare[0];
                            }
                            else
                            {
                                marketShareCategory = string.Empty;
                            }
                        }

                        // categoryDataDay maps each prefix to its column count and each plain
                        // column to 0. columnNamesDay holds the second part of each prefixed name,
                        // and columnPosition holds its 1-based column.
                        Dictionary<string, int> categoryDataDay = new Dictionary<string, int>();
                        List<string> columnNamesDay = new List<string>();
                        List<int> columnPosition = new List<int>();
                        int columnPositionTemp1 = 0;
                        excelRow = excelRow + 1;
                        #region Column Span
                        // For Region, Q1_Sales, Q1_Units, Q2_Sales this yields Region 0, Q1 2 and
                        // Q2 1, with sub-names Sales, Units, Sales at positions 2, 3, 4. Split
                        // keeps only the second part, so Q1_Net_Sales gives Net.
                        if (blMarketShareCategory)
                        {
                            foreach (string header in listDaySales1)
                            {
                                columnPositionTemp1++;
                                if (header.Contains("_"))
                                {
                                    List<string> headers = new List<string>(header.Split('_'));
                                    string category = string.Empty;
                                    string columnName = string.Empty;
                                    category = headers[0];
                                    columnName = headers[1];
                                    if (!categoryDataDay.Keys.Contains(category))
                                    {
                                        categoryDataDay.Add(category, 1);
                                    }
                                    else
                                    {
                                        categoryDataDay[category] = categoryDataDay[category] + 1;
                                    }

                                    columnNamesDay.Add(columnName);
                                    columnPosition.Add(columnPositionTemp1);

                                }
                                else
                                {
                                    categoryDataDay.Add(header, 0);
                                }
                            }
                        }
                        #endregion

                        #region Data
                        // Section 1 continues below whatever rows earlier tables used on its
                        // sheet. The other sections restart at row 1 of their own sheet.
                        if (i == 1)
                        {
                            // The date line appears only after a date table has been read.
                            if (!string.IsNullOrEmpty(strMaxVoucherDate))
                            {
                                excelRow = excelRow + 1;
                                oSheetMarketSharePerformance.get_Range(oSheetMarketSharePerformance.Cells[excelRow, 1], oSheetMarketSharePerformance.Cells[excelRow, listDaySales1.Count]);
                                oSheetMarketSharePerformance.Cells[excelRow, 1] = "Data updated till " + strMaxVoucherDate;
                            }
                            excelRow = excelRow + 1;
                            oSheetMarketSharePerformance.get_Range(oSheetMarketSharePerformance.Cells[excelRow, 1], oSheetMarketSharePerformance.Cells[excelRow, listDaySales1.Count]);
                            oSheetMarketSharePerformance.Cells[excelRow, 1] = "Generated on "+DateTime.Now.ToString();
                            excelRow = excelRow + 2;
                            
                            excelColumn = 0;
                            int columnTemp = 1;
                            // In the group row each key covers its count of columns, or one column
                            // for a plain name, and the cells from columnTemp to excelColumn are
                            // merged across.
                            if (blMarketShareCategory)
                            {
                                foreach (KeyValuePair<string, int> categoryKey in categoryDataDay)
                                {
                                    // For counts Region 0, Q1 2 and Q2 1, the merged spans are
                                    // columns 1..1, 2..3 and 4..4.
                                    columnTemp = excelColumn + 1;
                                    if (categoryKey.Value.ToString().Equals("0"))
                                    {
                                        excelColumn = excelColumn + 1;
                                    }
                                    else
                                    {
                                        excelColumn = excelColumn + Convert.ToInt16(categoryKey.Value);
                                    }
                                    oSheetMarketSharePerformance.Cells[excelRow, excelColumn] = categoryKey.Key.ToString();
                                    oSheetMarketSharePerformance.get_Range(oSheetMarketSharePerformance.Cells[excelRow, columnTemp], oSheetMarketSharePerformance.Cells[excelRow, excelColumn]).Merge(true);
                                }
                            }
                            else
                            {
                                // Without prefix groups, this row holds every column name in
                                // order.
                                for (int daySales1 = 0; daySales1 < listDaySales1.Count; daySales1++)
                                {
                                    oSheetMarketSharePerformance.Cells[excelRow, daySales1 + 1] = listDaySales1[daySales1];
                                }
                            }

                            excelRow = excelRow + 1;
                            columnTemp = 0;

                            // Sub-names go in the next row, under their groups, at the 1-based
                            // positions recorded earlier.
                            for (int columnCom = 0; columnCom < columnNamesDay.Count; columnCom++)
                            {
                                strValue = columnNamesDay[columnCom].ToString();
                                marketShareRowName = columnPosition[columnCom].ToString();
                                excelColumn = Convert.ToInt32(marketShareRowName.ToString());
                                oSheetMarketSharePerformance.Cells[excelRow, excelColumn] = strValue;
                            }

                            k = 0;
                            excelRow = excelRow + 1;
                            source = excelRow.ToString();
                            // Values are gathered into one 2-D array and written with a single
                            // Value2 assignment. The array has one more row than the table, and
                            // that last row stays empty.
                            object[,] marketPerformance = new object[dsMarketPerformance.Tables[tblCount].Rows.Count + 1, listDaySales1.Count];
                            foreach (DataRow reportData in dsMarketPerformance.Tables[tblCount].Rows)
                            {
                                excelColumn = 0;
                                foreach (DataColumn column in dsMarketPerformance.Tables[tblCount].Columns)
                                {
                                    strValue = reportData[column].ToString();
                                    // IsNumber decides the cell type. Text with a dot becomes
                                    // decimal, other numeric text becomes double, and anything
                                    // else stays text; 12.5 and 1200 become numbers, 12% stays
                                    // text.
                                    if (IsNumber(strValue))
                                    {
                                        if (strValue.Contains("."))
                                        {
                                            marketPerformance[k, excelColumn] = Convert.ToDecimal(strValue);
                                        }
                                        else
                                        {
                                            marketPerformance[k, excelColumn] = Convert.ToDouble(strValue);
                                        }
                                    }
                                    else
                                    {
                                        marketPerformance[k, excelColumn] = strValue;
                                    }
                                    excelColumn = excelColumn + 1;
                                }
                                k = k + 1;
                            }

                            // The target range starts at the first data row in column 1 and
                            // matches the array's size: table rows plus one, by the column count.
                            Excel.Range marketPerformanceSource = oSheetMarketSharePerformance.get_Range(oSheetMarketSharePerformance.Cells[Convert.ToInt32(source), 1], oSheetMarketSharePerformance.Cells[Convert.ToInt32(source), 1]);
                            Excel.Range marketPerformanceDestination = oSheetMarketSharePerformance.get_Range(oSheetMarketSharePerformance.Cells[Convert.ToInt32(source), 1], oSheetMarketSharePerformance.Cells[(dsMarketPerformance.Tables[tblCount].Rows.Count + Convert.ToInt32(source)), listDaySales1.Count]);
                            Excel.Range marketPerformanceExcelData = oSheetMarketSharePerformance.get_Range(marketPerformanceSource, marketPerformanceDestination);
                            marketPerformanceExcelData.Value2 = marketPerformance;
                            #endregion

                        }
                        else if (i == 2)
                        {
                            // Sections 2, 3, 4 and 6 repeat the section 1 layout on their own
                            // sheets, starting from row 1.
                            excelRow = 1;
                            if (!string.IsNullOrEmpty(strMaxVoucherDate))
                            {
                                excelRow = excelRow + 1;
                                oSheetMarketVolumePerformance.get_Range(oSheetMarketVolumePerformance.Cells[excelRow, 1], oSheetMarketVolumePerformance.Cells[excelRow, listDaySales1.Count]);
                                oSheetMarketVolumePerformance.Cells[excelRow, 1] = "Data updated till " + strMaxVoucherDate;
                            }
                            excelRow = excelRow + 1;
                            oSheetMarketVolumePerformance.get_Range(oSheetMarketVolumePerformance.Cells[excelRow, 1], oSheetMarketVolumePerformance.Cells[excelRow, listDaySales1.Count]);
                            oSheetMarketVolumePerformance.Cells[excelRow, 1] = "Generated on " + DateTime.Now.ToString();
                            excelRow = excelRow + 2;

                            excelColumn = 0;
                            int columnTemp = 1;
                            if (blMarketShareCategory)
                            {
                                foreach (KeyValuePair<string, int> categoryKey in categoryDataDay)
                                {
                                    columnTemp = excelColumn + 1;
                                    if (categoryKey.Value.ToString().Equals("0"))
                                    {
                                        excelColumn = excelColumn + 1;
                                    }
                                    else
                                    {
                                        excelColumn = excelColumn + Convert.ToInt16(categoryKey.Value);
                                    }
                                    oSheetMarketVolumePerformance.Cells[excelRow, excelColumn] = categoryKey.Key.ToString();
                                    oSheetMarketVolumePerformance.get_Range(oSheetMarketVolumePerformance.Cells[excelRow, columnTemp], oSheetMarketVolumePerformance.Cells[excelRow, excelColumn]).Merge(true);
                                }
                                excelRow = excelRow + 1;
                            }
                            else
                            {
                                for (int daySales1 = 0; daySales1 < listDaySales1.Count; daySales1++)
                                {
                                    oSheetMarketVolumePerformance.Cells[excelRow, daySales1 + 1] = listDaySales1[daySales1];
                                }
                            }

                            columnTemp = 0;

                            for (int columnCom = 0; columnCom < columnNamesDay.Count; columnCom++)
                            {
                                strValue = columnNamesDay[columnCom].ToString();
                                marketShareRowName = columnPosition[columnCom].ToString();
                                excelColumn = Convert.ToInt32(marketShareRowName.ToString());
                                oSheetMarketVolumePerformance.Cells[excelRow, excelColumn] = strValue;
                            }

                            columnTemp = 0;
                            excelRow = excelRow + 1;
                            source = excelRow.ToString();
                            // Same array-and-range write as section 1, with columnTemp as the
                            // array row index.
                            object[,] marketVolumePerformance = new object[dsMarketPerformance.Tables[tblCount].Rows.Count + 1, listDaySales1.Count];
                            foreach (DataRow reportData in dsMarketPerformance.Tables[tblCount].Rows)
                            {
                                excelColumn = 0;
                                foreach (DataColumn column in dsMarketPerformance.Tables[tblCount].Columns)
                                {
                                    strValue = reportData[column].ToString();
                                    if (IsNumber(strValue))
                                    {
                                        if (strValue.Contains("."))
                                        {
                                            marketVolumePerformance[columnTemp, excelColumn] = Convert.ToDecimal(strValue);
                                        }
                                        else
                                        {
                                            marketVolumePerformance[columnTemp, excelColumn] = Convert.ToDouble(strValue);
                                        }
                                    }
                                    else
                                    {
                                        marketVolumePerformance[columnTemp, excelColumn] = strValue;
                                    }
                                    excelColumn = excelColumn + 1;
                                }
                                columnTemp = columnTemp + 1;
                            }

                            Excel.Range marketPerformanceSource = oSheetMarketVolumePerformance.get_Range(oSheetMarketVolumePerformance.Cells[Convert.ToInt32(source), 1], oSheetMarketVolumePerformance.Cells[Convert.ToInt32(source), 1]);
                            Excel.Range marketPerformanceDestination = oSheetMarketVolumePerformance.get_Range(oSheetMarketVolumePerformance.Cells[Convert.ToInt32(source), 1], oSheetMarketVolumePerformance.Cells[(dsMarketPerformance.Tables[tblCount].Rows.Count + Convert.ToInt32(source)), listDaySales1.Count]);
                            Excel.Range marketPerformanceExcelData = oSheetMarketVolumePerformance.get_Range(marketPerformanceSource, marketPerformanceDestination);
                            marketPerformanceExcelData.Value2 = marketVolumePerformance;

                        }
                        else if (i == 3)
                        {
                            excelRow = 1;
                            if (!string.IsNullOrEmpty(strMaxVoucherDate))
                            {
                                excelRow = excelRow + 1;
                                oSheetMarketCoveragePerformance.get_Range(oSheetMarketCoveragePerformance.Cells[excelRow, 1], oSheetMarketCoveragePerformance.Cells[excelRow, listDaySales1.Count]);
                                oSheetMarketCoveragePerformance.Cells[excelRow, 1] = "Data updated till " + strMaxVoucherDate;
                            }
                            excelRow = excelRow + 1;
                            oSheetMarketCoveragePerformance.get_Range(oSheetMarketCoveragePerformance.Cells[excelRow, 1], oSheetMarketCoveragePerformance.Cells[excelRow, listDaySales1.Count]);
                            oSheetMarketCoveragePerformance.Cells[excelRow, 1] = "Generated on " + DateTime.Now.ToString();
                            excelRow = excelRow + 2;
                            excelColumn = 0;

                            excelColumn = 0;
                            int columnTemp = 1;
                            if (blMarketShareCategory)
                            {
                                foreach (KeyValuePair<string, int> categoryKey in categoryDataDay)
                                {
                                    columnTemp = excelColumn + 1;
                                    if (categoryKey.Value.ToString().Equals("0"))
                                    {
                                        excelColumn = excelColumn + 1;
                                    }
                                    else
                                    {
                                        excelColumn = excelColumn + Convert.ToInt16(categoryKey.Value);
                                    }
                                    oSheetMarketCoveragePerformance.Cells[excelRow, excelColumn] = categoryKey.Key.ToString();
                                    oSheetMarketCoveragePerformance.get_Range(oSheetMarketCoveragePerformance.Cells[excelRow, columnTemp], oSheetMarketCoveragePerformance.Cells[excelRow, excelColumn]).Merge(true);
                                }
                                excelRow = excelRow + 1;
                            }
                            else
                            {
                                for (int daySales1 = 0; daySales1 < listDaySales1.Count; daySales1++)
                                {
                                    oSheetMarketCoveragePerformance.Cells[excelRow, daySales1 + 1] = listDaySales1[daySales1];
                                }
                            }

                            columnTemp = 0;
                            for (int columnCom = 0; columnCom < columnNamesDay.Count; columnCom++)
                            {
                                strValue = columnNamesDay[columnCom].ToString();
                                marketShareRowName = columnPosition[columnCom].ToString();
                                excelColumn = Convert.ToInt32(marketShareRowName.ToString());
                                oSheetMarketCoveragePerformance.Cells[excelRow, excelColumn] = strValue;
                            }

                            columnTemp = 0;
                            excelRow = excelRow + 1;
                            source = excelRow.ToString();
                            object[,] marketCoveragePerformance = new object[dsMarketPerformance.Tables[tblCount].Rows.Count + 1, listDaySales1.Count];
                            foreach (DataRow reportData in dsMarketPerformance.Tables[tblCount].Rows)
                            {
                                excelColumn = 0;
                                foreach (DataColumn column in dsMarketPerformance.Tables[tblCount].Columns)
                                {
                                    strValue = reportData[column].ToString();
                                    if (IsNumber(strValue))
                                    {
                                        if (strValue.Contains("."))
                                        {
                                            marketCoveragePerformance[columnTemp, excelColumn] = Convert.ToDecimal(strValue);
                                        }
                                        else
                                        {
                                            marketCoveragePerformance[columnTemp, excelColumn] = Convert.ToDouble(strValue);
                                        }
                                    }
                                    else
                                    {
                                        marketCoveragePerformance[columnTemp, excelColumn] = strValue;
                                    }
                                    excelColumn = excelColumn + 1;
                                }
                                columnTemp = columnTemp + 1;
                            }
                            Excel.Range marketPerformanceSource = oSheetMarketCoveragePerformance.get_Range(oSheetMarketCoveragePerformance.Cells[Convert.ToInt32(source), 1], oSheetMarketCoveragePerformance.Cells[Convert.ToInt32(source), 1]);
                            Excel.Range marketPerformanceDestination = oSheetMarketCoveragePerformance.get_Range(oSheetMarketCoveragePerformance.Cells[Convert.ToInt32(source), 1], oSheetMarketCoveragePerformance.Cells[(dsMarketPerformance.Tables[tblCount].Rows.Count + Convert.ToInt32(source)), listDaySales1.Count]);
                            Excel.Range marketPerformanceExcelData = oSheetMarketCoveragePerformance.get_Range(marketPerformanceSource, marketPerformanceDestination);
                            marketPerformanceExcelData.Value2 = marketCoveragePerformance;
                        }
                        else if (i == 4)
                        {
                            // Section 4 holds two tables on one sheet: this table, and the table
                            // right after it written further down.
                            excelRow = 1;
                            if (!string.IsNullOrEmpty(strMaxVoucherDate))
                            {
                                excelRow = excelRow + 1;
                                oSheetWallbayInitiative.get_Range(oSheetWallbayInitiative.Cells[excelRow, 1], oSheetWallbayInitiative.Cells[excelRow, listDaySales1.Count]);
                                oSheetWallbayInitiative.Cells[excelRow, 1] = "Data updated till " + strMaxVoucherDate;
                            }
                            excelRow = excelRow + 1;
                            oSheetWallbayInitiative.get_Range(oSheetWallbayInitiative.Cells[excelRow, 1], oSheetWallbayInitiative.Cells[excelRow, listDaySales1.Count]);
                            oSheetWallbayInitiative.Cells[excelRow, 1] = "Generated on " + DateTime.Now.ToString();
                            excelRow = excelRow + 2;
                            excelColumn = 0;
                            int columnTemp = 1;
                            if (blMarketShareCategory)
                            {
                                foreach (KeyValuePair<string, int> categoryKey in categoryDataDay)
                                {
                                    columnTemp = excelColumn + 1;
                                    if (categoryKey.Value.ToString().Equals("0"))
                                    {
                                        excelColumn = excelColumn + 1;
                                    }
                                    else
                                    {
                                        excelColumn = excelColumn + Convert.ToInt16(categoryKey.Value);
                                    }
                                    oSheetWallbayInitiative.Cells[excelRow, excelColumn] = categoryKey.Key.ToString();
                                    oSheetWallbayInitiative.get_Range(oSheetWallbayInitiative.Cells[excelRow, columnTemp], oSheetWallbayInitiative.Cells[excelRow, excelColumn]).Merge(true);
                                }
                                excelRow = excelRow + 1;
                            }
                            else
                            {
                                for (int daySales1 = 0; daySales1 < listDaySales1.Count; daySales1++)
                                {
                                    oSheetWallbayInitiative.Cells[excelRow, daySales1 + 1] = listDaySales1[daySales1];
                                }
                            }

                            columnTemp = 0;
                            for (int columnCom = 0; columnCom < columnNamesDay.Count; columnCom++)
                            {
                                strValue = columnNamesDay[columnCom].ToString();
                                marketShareRowName = columnPosition[columnCom].ToString();
                                excelColumn = Convert.ToInt32(marketShareRowName.ToString());
                                oSheetWallbayInitiative.Cells[excelRow, excelColumn] = strValue;
                            }

                            columnTemp = 0;
                            excelRow = excelRow + 1;
                            source = excelRow.ToString();
                            object[,] wallbarMarketPerformance = new object[dsMarketPerformance.Tables[tblCount].Rows.Count + 1, listDaySales1.Count];
                            foreach (DataRow reportData in dsMarketPerformance.Tables[tblCount].Rows)
                            {
                                excelColumn = 0;
                                foreach (DataColumn column in dsMarketPerformance.Tables[tblCount].Columns)
                                {
                                    strValue = reportData[column].ToString();
                                    if (IsNumber(strValue))
                                    {
                                        if (strValue.Contains("."))
                                        {
                                            wallbarMarketPerformance[columnTemp, excelColumn] = Convert.ToDecimal(strValue);
                                        }
                                        else
                                        {
                                            wallbarMarketPerformance[columnTemp, excelColumn] = Convert.ToDouble(strValue);
                                        }
                                    }
                                    else
                                    {
                                        wallbarMarketPerformance[columnTemp, excelColumn] = strValue;
                                    }
                                    excelColumn = excelColumn + 1;
                                }
                                columnTemp = columnTemp + 1;
                                excelRow = excelRow + 1;
                            }
                            Excel.Range marketPerformanceSource = oSheetWallbayInitiative.get_Range(oSheetWallbayInitiative.Cells[Convert.ToInt32(source), 1], oSheetWallbayInitiative.Cells[Convert.ToInt32(source), 1]);
                            Excel.Range marketPerformanceDestination = oSheetWallbayInitiative.get_Range(oSheetWallbayInitiative.Cells[Convert.ToInt32(source), 1], oSheetWallbayInitiative.Cells[(dsMarketPerformance.Tables[tblCount].Rows.Count + Convert.ToInt32(source)), listDaySales1.Count]);
                            Excel.Range marketPerformanceExcelData = oSheetWallbayInitiative.get_Range(marketPerformanceSource, marketPerformanceDestination);
                            marketPerformanceExcelData.Value2 = wallbarMarketPerformance;

                            // The column analysis is repeated for the following table so its
                            // header groups come from its own columns.
                            listDaySales1 = new List<string>();
                            foreach (DataColumn column in dsMarketPerformance.Tables[tblCount + 1].Columns)
                            {
                                listDaySales1.Add(column.ColumnName.ToString());
                                if (column.ColumnName.ToString().Contains("_"))
                                {
                                    List<string> MarketShare = new List<string>(column.ColumnName.ToString().Split('_'));
                                    if (!string.IsNullOrEmpty(marketShareCategory))
                                    {
                                        if (marketShareCategory.Equals(MarketShare[0]))
                                        {
                                            blMarketShareCategory = true;
                                        }
                                        else
                                        {
                                            marketShareCategory = string.Empty;
                                        }
                                    }
                                    marketShareCategory = MarketShare[0];
                                }
                                else
                                {
                                    marketShareCategory = string.Empty;
                                }
                            }
                            categoryDataDay = new Dictionary<string, int>();
                            columnNamesDay = new List<string>();
                            columnPosition = new List<int>();
                            columnPositionTemp1 = 0;
                            if (blMarketShareCategory)
                            {
                                foreach (string header in listDaySales1)
                                {
                                    columnPositionTemp1++;
                                    if (header.Contains("_"))
                                    {
                                        List<string> headers = new List<string>(header.Split('_'));
                                        string category = string.Empty;
                                        string columnName = string.Empty;
                                        category = headers[0];
                                        columnName = headers[1];
                                        if (!categoryDataDay.Keys.Contains(category))
                                        {
                                            categoryDataDay.Add(category, 1);
                                        }
                                        else
                                        {
                                            categoryDataDay[category] = categoryDataDay[category] + 1;
                                        }

                                        columnNamesDay.Add(columnName);
                                        columnPosition.Add(columnPositionTemp1);
                                    }
                                    else
                                    {
                                        categoryDataDay.Add(header, 0);
                                    }
                                }
                            }

                            // Two rows of space separate the second table from the first on the
                            // Wallbay sheet.
                            excelRow = excelRow + 2;
                            excelColumn = 0;
                            columnTemp = 1;
                            if (blMarketShareCategory)
                            {
                                foreach (KeyValuePair<string, int> categoryKey in categoryDataDay)
                                {
                                    columnTemp = excelColumn + 1;
                                    if (categoryKey.Value.ToString().Equals("0"))
                                    {
                                        excelColumn = excelColumn + 1;
                                    }
                                    else
                                    {
                                        excelColumn = excelColumn + Convert.ToInt16(categoryKey.Value);
                                    }
                                    oSheetWallbayInitiative.Cells[excelRow, excelColumn] = categoryKey.Key.ToString();
                                    oSheetWallbayInitiative.get_Range(oSheetWallbayInitiative.Cells[excelRow, columnTemp], oSheetWallbayInitiative.Cells[excelRow, excelColumn]).Merge(true);
                                }
                                excelRow = excelRow + 1;
                            }
                            else
                            {
                                for (int daySales1 = 0; daySales1 < listDaySales1.Count; daySales1++)
                                {
                                    oSheetWallbayInitiative.Cells[excelRow, daySales1 + 1] = listDaySales1[daySales1];
                                }
                            }

                            columnTemp = 0;
                            for (int columnCom = 0; columnCom < columnNamesDay.Count; columnCom++)
                            {
                                strValue = columnNamesDay[columnCom].ToString();
                                marketShareRowName = columnPosition[columnCom].ToString();
                                excelColumn = Convert.ToInt32(marketShareRowName.ToString());
                                oSheetWallbayInitiative.Cells[excelRow, excelColumn] = strValue;
                            }

                            columnTemp = 0;
                            excelRow = excelRow + 1;
                            source = excelRow.ToString();
                            wallbarMarketPerformance = new object[dsMarketPerformance.Tables[tblCount + 1].Rows.Count + 1, listDaySales1.Count];
                            foreach (DataRow reportData in dsMarketPerformance.Tables[tblCount + 1].Rows)
                            {
                                excelColumn = 0;
                                foreach (DataColumn column in dsMarketPerformance.Tables[tblCount + 1].Columns)
                                {
                                    strValue = reportData[column].ToString();
                                    if (IsNumber(strValue))
                                    {
                                        if (strValue.Contains("."))
                                        {
                                            wallbarMarketPerformance[columnTemp, excelColumn] = Convert.ToDecimal(strValue);
                                        }
                                        else
                                        {
                                            wallbarMarketPerformance[columnTemp, excelColumn] = Convert.ToDouble(strValue);
                                        }
                                    }
                                    else
                                    {
                                        wallbarMarketPerformance[columnTemp, excelColumn] = strValue;
                                    }
                                    excelColumn = excelColumn + 1;
                                }
                                columnTemp = columnTemp + 1;
                            }
                            marketPerformanceSource = oSheetWallbayInitiative.get_Range(oSheetWallbayInitiative.Cells[Convert.ToInt32(source), 1], oSheetWallbayInitiative.Cells[Convert.ToInt32(source), 1]);
                            marketPerformanceDestination = oSheetWallbayInitiative.get_Range(oSheetWallbayInitiative.Cells[Convert.ToInt32(source), 1], oSheetWallbayInitiative.Cells[(dsMarketPerformance.Tables[tblCount + 1].Rows.Count + Convert.ToInt32(source)), listDaySales1.Count]);
                            marketPerformanceExcelData = oSheetWallbayInitiative.get_Range(marketPerformanceSource, marketPerformanceDestination);
                            marketPerformanceExcelData.Value2 = wallbarMarketPerformance;

                            // The extra increment records that the following table was already
                            // written. The loop still visits that table, but no section matches i
                            // 5, so it is not written again.
                            i = i + 1;
                        }
                        else if (i == 6)
                        {
                            // Section 6 goes to the MarketLargeGroupInitiative sheet; no sheet is
                            // written for i 5.
                            excelRow = 1;
                            if (!string.IsNullOrEmpty(strMaxVoucherDate))
                            {
                                excelRow = excelRow + 1;
                                oSheetLargeGroupMarketInitiative.get_Range(oSheetLargeGroupMarketInitiative.Cells[excelRow, 1], oSheetLargeGroupMarketInitiative.Cells[excelRow, listDaySales1.Count]);
                                oSheetLargeGroupMarketInitiative.Cells[excelRow, 1] = "Data updated till " + strMaxVoucherDate;
                            }
                            excelRow = excelRow + 1;
                            oSheetLargeGroupMarketInitiative.get_Range(oSheetLargeGroupMarketInitiative.Cells[excelRow, 1], oSheetLargeGroupMarketInitiative.Cells[excelRow, listDaySales1.Count]);
                            oSheetLargeGroupMarketInitiative.Cells[excelRow, 1] = "Generated on " + DateTime.Now.ToString();
                            excelRow = excelRow + 2;
                            excelColumn = 0;
                            int columnTemp = 1;
                            if (blMarketShareCategory)
                            {
                                foreach (KeyValuePair<string, int> categoryKey in categoryDataDay)
                                {
                                    columnTemp = excelColumn + 1;
                                    if (categoryKey.Value.ToString().Equals("0"))
                                    {
                                        excelColumn = excelColumn + 1;
                                    }
                                    else
                                    {
                                        excelColumn = excelColumn + Convert.ToInt16(categoryKey.Value);
                                    }
                                    oSheetLargeGroupMarketInitiative.Cells[excelRow, excelColumn] = categoryKey.Key.ToString();
                                    oSheetLargeGroupMarketInitiative.get_Range(oSheetLargeGroupMarketInitiative.Cells[excelRow, columnTemp], oSheetLargeGroupMarketInitiative.Cells[excelRow, excelColumn]).Merge(true);
                                }
                                excelRow = excelRow + 1;
                            }
                            else
                            {
                                for (int daySales1 = 0; daySales1 < listDaySales1.Count; daySales1++)
                                {
                                    oSheetLargeGroupMarketInitiative.Cells[excelRow, daySales1 + 1] = listDaySales1[daySales1];
                                }
                            }

                            columnTemp = 0;
                            for (int columnCom = 0; columnCom < columnNamesDay.Count; columnCom++)
                            {
                                strValue = columnNamesDay[columnCom].ToString();
                                marketShareRowName = columnPosition[columnCom].ToString();
                                excelColumn = Convert.ToInt32(marketShareRowName.ToString());
                                oSheetLargeGroupMarketInitiative.Cells[excelRow, excelColumn] = strValue;
                            }

                            columnTemp = 0;
                            excelRow = excelRow + 1;
                            source = excelRow.ToString();
                            object[,] largeGroupMarketInitiative = new object[dsMarketPerformance.Tables[tblCount].Rows.Count + 1, listDaySales1.Count];
                            foreach (DataRow reportData in dsMarketPerformance.Tables[tblCount].Rows)
                            {
                                excelColumn = 0;
                                foreach (DataColumn column in dsMarketPerformance.Tables[tblCount].Columns)
                                {
                                    strValue = reportData[column].ToString();
                                    if (IsNumber(strValue))
                                    {
                                        if (strValue.Contains("."))
                                        {
                                            largeGroupMarketInitiative[columnTemp, excelColumn] = Convert.ToDecimal(strValue);
                                        }
                                        else
                                        {
                                            largeGroupMarketInitiative[columnTemp, excelColumn] = Convert.ToDouble(strValue);
                                        }
                                    }
                                    else
                                    {
                                        largeGroupMarketInitiative[columnTemp, excelColumn] = strValue;
                                    }
                                    excelColumn = excelColumn + 1;
                                }
                                columnTemp = columnTemp + 1;
                                excelRow = excelRow + 1;
                            }
                            Excel.Range marketPerformanceSource = oSheetLargeGroupMarketInitiative.get_Range(oSheetLargeGroupMarketInitiative.Cells[Convert.ToInt32(source), 1], oSheetLargeGroupMarketInitiative.Cells[Convert.ToInt32(source), 1]);
                            Excel.Range marketPerformanceDestination = oSheetLargeGroupMarketInitiative.get_Range(oSheetLargeGroupMarketInitiative.Cells[Convert.ToInt32(source), 1], oSheetLargeGroupMarketInitiative.Cells[(dsMarketPerformance.Tables[tblCount].Rows.Count + Convert.ToInt32(source)), listDaySales1.Count]);
                            Excel.Range marketPerformanceExcelData = oSheetLargeGroupMarketInitiative.get_Range(marketPerformanceSource, marketPerformanceDestination);
                            marketPerformanceExcelData.Value2 = largeGroupMarketInitiative;
                        }

                    }
                    else
                    {
                        // A non-data table's first cell becomes the date shown on later sheets. An
                        // empty table throws here, and the remaining sections are not written.
                        strMaxVoucherDate = dsMarketPerformance.Tables[tblCount].Rows[0][0].ToString(); 
                        i = i + 1;
                    }
                }

                // The popup opens fileName as given, once every table has been processed.
                string Script = "<script language=JavaScript>" +
                   "window.open('" + fileName + "','MarketShareReports','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');" +
                   "</script>";
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", Script);
            }
            
        catch (Exception)
        {
 
        }
        finally
        {
            // The finally block saves the workbook to filePath and quits the application even
            // after an error, so the sections already written are kept.
            oWB.Close(true, filePath, Missing.Value);
            oXL.Workbooks.Close();
            oXL.Quit();
        }
    }

    /// <summary>
    /// Accepts any number of leading minus signs followed by at least one digit, comma or dot.
    /// -12.5, 1,200 and 3 match; 12%, 1e5 and an empty string do not.
    /// </summary>
    public bool IsNumber(string strValue)
    {
        if (System.Text.RegularExpressions.Regex.Match(strValue, "^-*[0-9,\\.]+$").Success)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Doubles single quotes so a value stays inside a single-quoted SQL literal: it's becomes
    /// it''s. Null comes back as null, which string concatenation treats as empty.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? value : value.Replace("'", "''");
    }
    #endregion
    /// <summary>
    /// Rebinds the octroizone and customer-class lists. It is called on the first request and on
    /// every reset, and each DataBind replaces the previous items and selections.
    /// </summary>
    protected void fillCombo()
    {
        // Octroizones are the distinct values on PCustomer, with the name as text and the id as
        // value.
        lstOctroizone.DataSource = genClass.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT DISTINCT OCTROIZONE AS NAME, OCTROIZONEID AS ID FROM PCustomer ORDER BY NAME");
        lstOctroizone.DataTextField = "Name";
        lstOctroizone.DataValueField = "id";
        lstOctroizone.DataBind();

        // The PerformanceReportCustomerClass setting, when present, limits the customer classes.
        // It is pasted into IN(...), so it must already be a valid SQL list such as 1,2,3 or
        // quoted ids.
        strQuery = "select name from settings where id='PerformanceReportCustomerClass'";
        string customerClasses = genClass.ReturnScaler(connectionString, strQuery);
        strQuery = "select distinct CustomerClass as Name,CustomerClassId as id from PCUSTOMER ";
        if (!string.IsNullOrEmpty(customerClasses))
        {
            strQuery = strQuery + " where CustomerClassId in(" + customerClasses + ")";
        }
        // No space is needed before ORDER BY. Without the filter the base query ends in a space,
        // and with it the closing parenthesis ends the token.
        strQuery = strQuery +"ORDER BY NAME";
        lstCustomerClass.DataSource = genClass.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
        lstCustomerClass.DataTextField = "Name";
        lstCustomerClass.DataValueField = "id";
        lstCustomerClass.DataBind();
    }
}
