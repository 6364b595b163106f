/*
 * Builds market performance reports in a web page. On first load it fills a right-side dropdown
 * with either area-level entries or branches, depending on a settings row, and fills the
 * customer-class and octroizone list boxes. Each report button stores a report number from 1 to 7
 * in a hidden field, shows or hides filter panels and resets earlier results. Choosing a dropdown
 * entry reloads the distributor list, limited to the areas mapped to the logged-in user.
 * btnGo_Click validates the selections, runs the matching stored procedure over ODBC and renders
 * the returned tables as HTML through CreateExportString. It also caches the DataSet and criteria
 * in ViewState and keeps a timestamped selection in Session, so btnGo_Click must run before the
 * export and favourites handlers, which read that saved state back.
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
using System.Reflection;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Data.OleDb;
using System.Data.Odbc;
using outlookGrid;

public partial class MarketPerformanceReports : System.Web.UI.Page
{
    /// <summary>
    /// Shared helper: scalar lookups, combo and list data, raw SQL execution and the final Excel
    /// conversion of an exported file all go through this instance.
    /// </summary>
    GenClass genClass = new GenClass();
    /// <summary>
    /// In the code shown, this is called only to write caught exception messages to the log, tagged
    /// with the name of the method that failed.
    /// </summary>
    Export export = new Export();

    /// <summary>
    /// These string fields belong to one page instance, and ASP.NET creates a new instance for each
    /// request, so every postback starts them empty again. Anything that must survive between
    /// requests goes to ViewState or Session instead.
    /// </summary>
    string strQuery = string.Empty;
    string strLoginId = string.Empty;
    string strCriteria = string.Empty;
    /// <summary>
    /// Holds the user id plus a formatted timestamp. btnGo_Click builds it, and it then serves as
    /// the suffix of the Session keys the favourites link reads back.
    /// </summary>
    string dtTimeStamp = string.Empty;
    string strMinVoucherDate = string.Empty;
    /// <summary>
    /// Scratch value shared by CreateExportString and ExportToExcel. It holds the per-table label
    /// taken from the first result table, and both methods reset it before handling each table.
    /// </summary>
    string strMaxVoucherDate = string.Empty;
    string strVoucherDateLabel = string.Empty;
    /// <summary>
    /// Local copy of the hidden field value, which is the report number ("1" to "7") picked by the
    /// last report button.
    /// </summary>
    string strHdnMarketShareReportId = string.Empty;
    /// <summary>
    /// Extra SQL condition passed to the stored procedure. btnGo_Click sets it only when a real
    /// dropdown entry is chosen, so otherwise the procedure receives an empty string.
    /// </summary>
    string strWhereClause = string.Empty;
    /// <summary>
    /// Name of the column prefix that filters distributors, either an area level name or "Branch".
    /// It is restored from ViewState on each Go click.
    /// </summary>
    string strControlName = string.Empty;
    /// <summary>
    /// Defaults to false on every request. Only the export handler sets it to true, which makes
    /// CreateExportString add the "Generated on" line and the criteria row that the on-screen
    /// rendering leaves out.
    /// </summary>
    bool IsHeader;

    /// <summary>
    /// Every query and ODBC connection in this page uses this appSettings entry.
    /// </summary>
    string connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

    protected void Page_Load(object sender, EventArgs e)
    {
        // Read on every request, not just the first, because the distributor queries and the
        // stored procedure arguments need the login id on postbacks too.
        strLoginId = (string)Session["LoginId"];
        // Lists are filled only on the first request. On postbacks the controls keep their items
        // through ViewState, so refilling them here would throw away the user's selections.
        if (!Page.IsPostBack)
        {
            // Looks up the name of the area level whose sequence number is stored in settings.
            // That name is then used as a column name and as a prefix of an ID column name in
            // AreaLevelMaster and pdistributor.
            strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";

            string controlName = genClass.ReturnScaler(connectionString, strQuery);

            // An empty lookup result leaves ddlState unfilled and stores no ControlName in
            // ViewState. btnGo_Click then builds its error message and where clause with an empty
            // control name.
            if (controlName != "")
            {
                // The LinkFilter setting decides whether the right-side dropdown lists area-level
                // entries or branches.
                strQuery = "select Name from settings where id='LinkFilter'";
                //Right Side State Control
                string strLinkFilter = genClass.ReturnScaler(connectionString, strQuery);

                // An empty setting counts the same as "STATE", so area-level filtering is the
                // default.
                if (strLinkFilter == "" || strLinkFilter == "STATE")
                {
                    // Column names are made by appending "ID" to the level name. For example, a
                    // level name X produces "select distinct XID as ID, X as NAME ... where XID is
                    // not null order by X".
                    strQuery = "select distinct " + controlName + "ID" + " as ID," + controlName + " as NAME from AreaLevelMaster where " + controlName + "ID" + " is not null order by " + controlName;
                    DataSet stateDataset = genClass.FillCombo(connectionString, "State", strQuery);

                    ddlState.DataSource = stateDataset;
                    ddlState.DataTextField = "NAME";
                    ddlState.DataValueField = "ID";
                    ddlState.DataBind();
                    // The placeholder is inserted at index 0 after binding, so SelectedIndex 0
                    // always means "nothing chosen". Both the distributor reload and the Go
                    // validation test SelectedIndex > 0 for that reason.
                    ddlState.Items.Insert(0, new ListItem("Select " + controlName));

                    // Saved so btnGo_Click can build "PDistributor.<name>Id" in the where clause
                    // and the "Please select <name>" message on later postbacks.
                    ViewState["ControlName"] = controlName;
                }
                //Right Side Branch Control
                else
                {
                    // Branch mode reads the distinct branches straight from the distributor table
                    // instead of the area master.
                    strQuery = "select distinct branchid as Id,branch as Name from pdistributor order by Branch";
                    DataSet branchDataset = genClass.FillCombo(connectionString, "Branch", strQuery);

                    ddlState.DataSource = branchDataset;
                    ddlState.DataTextField = "NAME";
                    ddlState.DataValueField = "ID";
                    ddlState.DataBind();
                    // The same index-0 placeholder rule applies in branch mode, so the later
                    // SelectedIndex checks hold here as well.
                    ddlState.Items.Insert(0, new ListItem("Select Branch"));

                    // With "Branch" stored, btnGo_Click builds the filter column
                    // PDistributor.BranchId.
                    ViewState["ControlName"] = "Branch";
                }
            }
            // Called whether or not the level name lookup returned anything, so the octroizone and
            // customer-class lists are always filled on first load.
            fillCombo();
        }
    }
    protected void btnMarketSharePerformance_Click(object sender, EventArgs e)
    {
        // The hidden field carries the report number across postbacks. btnGo_Click, the Excel
        // export and the favourites link all branch on this value.
        hdnMarketShareReportId.Value = "1";
        // The filter area is shown as soon as any report button is clicked.
        divControlFilter.Style.Add("display", "block");
        lnkBtnFavoutrite.Visible = false;
        // Reports 1 to 5 hide the octroizone and customer-class panels because their procedures
        // take no such arguments.
        divOctroizone.Style.Add("display", "none");
        divCustomerClass.Style.Add("display", "none");
        // Setting Visible to false on the server keeps the customer-class list box out of the
        // rendered markup altogether, which is more than hiding its panel through CSS.
        lstCustomerClass.Visible = false;
        // Called with null arguments as an ordinary method. It clears earlier selections, cached
        // results and the favourites link, so a result from the previous report can't be exported
        // under the new report number.
        btnReset_Click(null, null);
    }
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
    protected void btnWallbayMarketShare_Click(object sender, EventArgs e)
    {
        // Report number "4" selects the wall bay procedure, which takes three arguments and no
        // date.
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
        // btnGo_Click has no procedure branch for report number "5", so its query and arguments
        // are left unset on a Go click. The export and favourites handlers do have naming branches
        // for it.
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
        // Reports 6 and 7 are the only ones that need customer class and octroizone selections.
        // btnGo_Click checks for both before it runs their procedures.
        hdnMarketShareReportId.Value = "6";
        divControlFilter.Style.Add("display", "block");
        // Setting "initial" as the CSS display value reverses the "none" that the other report
        // buttons set on these panels.
        divOctroizone.Style.Add("display", "initial");
        divCustomerClass.Style.Add("display", "initial");
        // The list must be server-visible, otherwise its selections are never rendered and can't
        // be posted back for btnGo_Click to read.
        lstCustomerClass.Visible = true;
        lnkBtnFavoutrite.Visible = false;
        btnReset_Click(null, null);
    }
    protected void btnConsolidatedReport_Click(object sender, EventArgs e)
    {
        // Report number "7" uses the same six-argument shape as report 6, but its procedure call
        // ends with the literal 1 instead of 0.
        hdnMarketShareReportId.Value = "7";
        divControlFilter.Style.Add("display", "block");
        divOctroizone.Style.Add("display", "initial");
        divCustomerClass.Style.Add("display", "initial");
        lstCustomerClass.Visible = true;
        lnkBtnFavoutrite.Visible = false;
        btnReset_Click(null, null);
    }

    /// <summary>
    /// Rebuilds the distributor list box each time the right-side dropdown changes. Any error is
    /// logged, and the list then keeps whatever it held before.
    /// </summary>
    protected void ddlState_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            string strQryDistributor = string.Empty;
            // Base query. Inactive distributors keep their id, but the text " (Closed)" is
            // appended to their displayed name.
            strQryDistributor = "select distributorid,case when isactive=1 then distributor else distributor + ' (Closed)' end as distributor from pdistributor ";

            // Index 0 is the placeholder, so only a real entry adds the state or branch condition.
            if (ddlState.SelectedIndex > 0)
            {
                // The LinkFilter setting is read again here rather than taken from ViewState, so a
                // settings change between requests switches the filter column.
                strQuery = "select Name from settings where id='LinkFilter'";
                //Right Side State Control
                string strLinkFilter = genClass.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                if (strLinkFilter == "" || strLinkFilter == "STATE")
                {
                    strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                    string controlName = genClass.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    if (controlName != "")
                    {
                        // Limits the list to the chosen level value, with single quotes doubled to
                        // keep it inside the literal. It also keeps only areas whose AreaParentId
                        // contains one of the user's mapped area ids, found with a LIKE substring
                        // match ('%' + id + '%').
                        strQryDistributor = strQryDistributor + " where pdistributor." + controlName + "ID" + " = " + "'" + ddlState.SelectedValue.Replace("'", "''") + "'" + "  and pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + strLoginId + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%'))";
                    }
                }
                //Right Side Branch Control
                else
                {
                    // Branch mode applies the same user-area restriction, but filters on
                    // pdistributor.BranchID instead of a level column.
                    strQryDistributor = strQryDistributor + " where pdistributor.BranchID = " + "'" + ddlState.SelectedValue.Replace("'", "''") + "'" + " and pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + strLoginId + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%'))";
                }
            }
            else
            {
                // With the placeholder selected, only the user-area restriction applies, so every
                // distributor in the user's mapped areas is listed.
                strQryDistributor = strQryDistributor + " where pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + strLoginId + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%')) ";
            }
            // The ORDER BY is added last because each of the branches above appends a different
            // WHERE clause before it.
            strQryDistributor = strQryDistributor + " order by distributor";

            // The proc-free list query goes through FillCombo under the table name "Distributor".
            // The text and value fields bound below match the aliases in the query.
            DataSet dsDistributor = genClass.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "Distributor", strQryDistributor);
            lstDistributor.DataSource = dsDistributor;
            lstDistributor.DataTextField = "distributor";
            lstDistributor.DataValueField = "distributorId";
            lstDistributor.DataBind();
        }
        catch (Exception ex)
        {
            // Logs the inner exception's message when there is one, because that message is
            // usually the more specific one, and the outer message otherwise.
            export.WriteToLog("MarketSharePerformance.aspx.cs:In ddlState_SelectedIndexChanged() Function", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
        }
    }
    /// <summary>
    /// Validates the filters, runs one stored procedure for the current report number and shows its
    /// result. On success it also caches the data and criteria for export and records a timestamped
    /// selection for the favourites link.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        // The report number comes from the hidden field, so it survives postbacks even though the
        // field copy is reset on each request.
        strHdnMarketShareReportId = hdnMarketShareReportId.Value.ToString();
        // Clears the previous table and message first, so a failed or empty run leaves the page
        // blank instead of showing stale output.
        lblTable.Text = string.Empty;
        lblErrorMsg.Text = string.Empty;
        string strDistributor = string.Empty;
        string strDistributorName = string.Empty;
        string strToDate = string.Empty;
        string strCustomerClass = string.Empty;
        string strCustomerClassName = string.Empty;
        string strOctroizone = string.Empty;
        string strOctroizoneName = string.Empty;
        string strAllMasterName = string.Empty;
        string strSelectedValues = string.Empty;
        bool isValidate = true;

        // The connection is never opened explicitly. DbDataAdapter.Fill opens a closed connection
        // itself and closes it again when it finishes.
        OdbcConnection conMarketSharePerformance = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
        try
        {
            // ControlName is null when the level name lookup on first load came back empty. In
            // that case strControlName stays empty.
            if (ViewState["ControlName"] != null)
            {
                strControlName = (string)ViewState["ControlName"];
            }
            strToDate = txtToDate.Text;
            // Each selected distributor feeds three strings: raw ids for the saved selection, a
            // quoted SQL list for the procedure, and display names for the criteria text. For
            // example, selecting A and O'B gives "A,O'B,", "'A','O''B'," and "A,O'B,".
            foreach (ListItem item in lstDistributor.Items)
            {
                if (item.Selected)
                {
                    strSelectedValues = strSelectedValues + item.Value + ",";
                    strDistributor = strDistributor + "'" + item.Value.Replace("'", "''") + "',";
                    strDistributorName = strDistributorName + item.Text + ",";
                }
            }
            // Each of the three strings ends with a comma. Checking the length first keeps
            // Substring from receiving -1 when nothing is selected.
            if (strDistributor.Length > 0)
            {
                strDistributor = strDistributor.Substring(0, strDistributor.Length - 1);
                strDistributorName = strDistributorName.Substring(0, strDistributorName.Length - 1);

                // Saved selection format: "DISTRIBUTORID:" followed by comma-separated raw ids,
                // for example "DISTRIBUTORID:A,B". The class, zone, where and date parts are
                // appended later, separated by spaces.
                strAllMasterName = "DISTRIBUTORID:" + strSelectedValues.Substring(0, strSelectedValues.Length - 1);
                strCriteria = "Distributor : " + strDistributorName + ",";
                
            }
            else
            {
                // No distributor selected means all distributors. The procedure then receives an
                // empty distributor list.
                strAllMasterName = "DISTRIBUTORID:";
                strCriteria = "Distributor : All";
            }

            // Only reports 6 and 7 read the customer-class and octroizone lists. The other reports
            // never pass those values.
            if (strHdnMarketShareReportId == "6" || strHdnMarketShareReportId == "7")
            {
                // The raw-id buffer is shared between lists, so it is emptied before each list is
                // collected.
                strSelectedValues = string.Empty;
                foreach (ListItem item in lstCustomerClass.Items)
                {
                    if (item.Selected)
                    {
                        strSelectedValues = strSelectedValues + item.Value + ",";
                        // Quotes are doubled in the same way as for distributors, and the result
                        // feeds the procedure's customer-class argument.
                        strCustomerClass = strCustomerClass + "'" + item.Value.Replace("'", "''") + "',";
                        strCustomerClassName = strCustomerClassName + item.Text + ",";
                    }
                }

                if (strCustomerClass.Length > 0)
                {
                    strCustomerClass = strCustomerClass.Substring(0, strCustomerClass.Length - 1);
                    strCustomerClassName = strCustomerClassName.Substring(0, strCustomerClassName.Length - 1);

                    // Appends, for example, " CUSTOMERCLASSID:C1,C2" to the saved selection
                    // string.
                    strAllMasterName = strAllMasterName + " CUSTOMERCLASSID:" + strSelectedValues.Substring(0, strSelectedValues.Length - 1);
                    strCriteria = strCriteria + "CustomerClass : " + strCustomerClassName + ",";
                }
                else
                {
                    strAllMasterName = strAllMasterName + " CUSTOMERCLASSID:";
                    // With no class selected, the validation below stops reports 6 and 7 before
                    // anything is cached. So this criteria text never reaches ViewState.
                    strCriteria = "CustomerClass : All";
                }

                strSelectedValues = string.Empty;
                // The octroizone selections are collected with the same three-string pattern as
                // the customer-class list.
                foreach (ListItem item in lstOctroizone.Items)
                {
                    if (item.Selected)
                    {
                        strSelectedValues = strSelectedValues + item.Value + ",";
                        strOctroizone = strOctroizone + "'" + item.Value.Replace("'", "''") + "',";
                        strOctroizoneName = strOctroizoneName + item.Text + ",";
                    }
                }
                if (strOctroizone.Length > 0)
                {
                    strOctroizone = strOctroizone.Substring(0, strOctroizone.Length - 1);
                    strOctroizoneName = strOctroizoneName.Substring(0, strOctroizoneName.Length - 1);

                    // Appends, for example, " OCTROIZONEID:Z1" to the saved selection string.
                    strAllMasterName = strAllMasterName + " OCTROIZONEID:" + strSelectedValues.Substring(0, strSelectedValues.Length - 1);
                    strCriteria = strCriteria + "Octroizone : " + strOctroizoneName + ",";
                }
                else
                {
                    strAllMasterName = strAllMasterName + " OCTROIZONEID:";
                    strCriteria = "Octroizone : All";
                }
            }
            // The where clause is only built when a real dropdown entry is chosen. Validation
            // below rejects the placeholder anyway.
            if (ddlState.SelectedIndex > 0)
            {
                // Builds the SQL condition handed to the procedure. For example, ControlName
                // "Branch" and value B1 give " and PDistributor.BranchId in('B1')".
                strWhereClause = " and PDistributor." + strControlName + "Id in('" + ddlState.SelectedValue.ToString().Replace("'", "''") + "')";
                // The saved selection records the same condition inside "WHERE:{...}", using
                // double quotes around the raw, unescaped value instead of single quotes.
                strAllMasterName = strAllMasterName + " WHERE:{and PDistributor." + strControlName + "Id in(\"" + ddlState.SelectedValue.ToString() + "\")}";
                // Criteria text such as "BranchId : <selected text>". It is appended directly
                // after the previous part, with no separator added.
                strCriteria = strCriteria + strControlName + "Id : " + ddlState.SelectedItem.ToString();
            }

            // The date is appended even when it is empty, so the saved selection always ends with
            // " ToDate:" followed by whatever the text box held.
            strAllMasterName = strAllMasterName + " ToDate:" + strToDate;

            // The dropdown check comes first, so only one error message shows even when the class
            // and zone lists are also empty.
            if (ddlState.SelectedIndex <= 0)
            {
                isValidate = false;
                lblErrorMsg.Text = "Please select " + strControlName;
            }
            else if (strHdnMarketShareReportId == "6" || strHdnMarketShareReportId == "7")
            {
                // Customer class is checked before octroizone, so with both missing the message
                // asks for Customer Class first.
                if (string.IsNullOrEmpty(strCustomerClass))
                {
                    isValidate = false;
                    lblErrorMsg.Text = "Please select Customer Class";
                }
                else if (string.IsNullOrEmpty(strOctroizone))
                {
                    isValidate = false;
                    lblErrorMsg.Text = "Please select Octroizone";
                }
            }
            if (isValidate)
            {
                // procArgs stays null when no branch below matches the report number, such as "5"
                // or an empty hidden field. In that case no parameters are bound.
                string[] procArgs = null;

                if (strHdnMarketShareReportId == "1")
                {
                    // The batch turns QUOTED_IDENTIFIER off for the session, so double-quoted text
                    // is read as a string literal. The four ? marks are positional ODBC parameters
                    // filled from procArgs in order, and the trailing 0 is a fixed last argument.
                    strQuery = "set quoted_identifier off exec prMarketSharePerformance ?,?,?,?,0";
                    // The order must match the ? placeholders exactly: login id, quoted
                    // distributor list, where clause, to-date.
                    procArgs = new string[] { strLoginId, strDistributor, strWhereClause, strToDate };
                }
                else if (strHdnMarketShareReportId == "2")
                {
                    strQuery = "set quoted_identifier off exec prMarketVolumePerformance ?,?,?,?,0";
                    procArgs = new string[] { strLoginId, strDistributor, strWhereClause, strToDate };
                }
                else if (strHdnMarketShareReportId == "3")
                {
                    strQuery = "set quoted_identifier off exec prMarketCoveragePerformance ?,?,?,?,0";
                    procArgs = new string[] { strLoginId, strDistributor, strWhereClause, strToDate };
                }
                else if (strHdnMarketShareReportId == "4")
                {
                    // The wall bay procedure takes only three bound arguments. The date text is
                    // not passed, even though it is recorded in the saved selection.
                    strQuery = "set quoted_identifier off exec prWallBayInitiative ?,?,?,0";
                    procArgs = new string[] { strLoginId, strDistributor, strWhereClause };
                }
                else if (strHdnMarketShareReportId == "6")
                {
                    strQuery = "set quoted_identifier off exec prMarketLargeGroupInitiative ?,?,?,?,?,?,0";
                    // Six bound arguments, in this order: login, distributors, customer classes,
                    // octroizones, where clause, date.
                    procArgs = new string[] { strLoginId, strDistributor, strCustomerClass, strOctroizone, strWhereClause, strToDate };
                }
                else if (strHdnMarketShareReportId == "7")
                {
                    strQuery = "set quoted_identifier off exec prConsolidatedReport ?,?,?,?,?,?,1";
                    procArgs = new string[] { strLoginId, strDistributor, strCustomerClass, strOctroizone, strWhereClause, strToDate };
                }

                DataSet dsMarketShare = new DataSet();
                // The adapter's SelectCommand is built from the text chosen above. If no branch
                // matched, strQuery is still empty at this point on a postback.
                OdbcDataAdapter odaMarketSharePerformance = new OdbcDataAdapter(strQuery, conMarketSharePerformance);
                if (procArgs != null)
                {
                    foreach (string procArg in procArgs)
                    {
                        // ODBC binds parameters by position, not by name, so every parameter can
                        // share the name "?". A null argument is sent as an empty string.
                        odaMarketSharePerformance.SelectCommand.Parameters.AddWithValue("?", procArg ?? string.Empty);
                    }
                }
                // A CommandTimeout of 0 means no limit, so a slow report procedure waits until it
                // finishes instead of failing after the default timeout.
                odaMarketSharePerformance.SelectCommand.CommandTimeout = 0;
                odaMarketSharePerformance.Fill(dsMarketShare);

                string sOutput = string.Empty;

                // "Data not found" appears only when no table comes back at all. If tables come
                // back but the first one has no rows, the page stays blank and shows no message.
                if (dsMarketShare.Tables.Count > 0)
                {
                    // The first table supplies one label row for each of the following tables, so
                    // CreateExportString needs it to have rows.
                    if (dsMarketShare.Tables[0].Rows.Count > 0)
                    {
                        // IsHeader is false on this request, so the output has no "Generated on"
                        // line and no criteria row. The title, where-clause and criteria arguments
                        // do not change the rendered HTML.
                        sOutput = CreateExportString("Wall Bay Report", "", "", dsMarketShare, true, true);

                        lblTable.Text = sOutput;
                        // The whole DataSet is kept in ViewState so the export handler can render
                        // it again without calling the procedure a second time. This makes the
                        // page's ViewState as large as the result.
                        ViewState["dsMarketShare"] = dsMarketShare;
                        ViewState["strCriteria"] = strCriteria;

                        // DateTime.Now is formatted as a string, parsed back and formatted again
                        // with "yyyyMMMddhhmmss". That gives a four-digit year, an abbreviated
                        // month name, the day, a 12-hour hour, minutes and seconds.
                        string datetime = Convert.ToString((DateTime.Parse(System.DateTime.Now.ToString())).ToString("yyyyMMMddhhmmss"));
                        // The key prefix is the Session UserId followed by the timestamp. It makes
                        // the favourites Session entries unique per run.
                        dtTimeStamp = (string)Session["UserId"] + datetime;
                        // The favourites handler reads this back to find the ControlId and
                        // selection entries written just below.
                        Session["dtTimeStamp"] = dtTimeStamp;
                        // Stores a fixed control id for each report number under the timestamped
                        // key. The favourites handler passes it on unchanged as the ControlId
                        // query value.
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
                        // The favourites link appears only after a run that returned rows, which
                        // is also when the Session keys it needs exist.
                        lnkBtnFavoutrite.Visible = true;
                        Session["fvrowGrp" + dtTimeStamp] = "";
                        // Stores the selection string built above. For example: "DISTRIBUTORID:A,B
                        // WHERE:{and PDistributor.BranchId in("B1")} ToDate:<date>".
                        Session["selection" + dtTimeStamp] = strAllMasterName;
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
            export.WriteToLog("MarketSharePerformance.aspx.cs:In btnGo_Click() Function", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
        }
    }
    /// <summary>
    /// Writes the cached report as an HTML file with an .xls extension under ManualExcelsheet, can
    /// convert it through genClass, and then opens it in a popup window. It relies on btnGo_Click
    /// having cached the DataSet and criteria in ViewState.
    /// </summary>
    protected void btnExportToExcel_Click(object sender, ImageClickEventArgs e)
    {
        try
        {
            string strFilepath = string.Empty;
            string strFilename = string.Empty;
            string strFileType = string.Empty;
            string strFilePath = string.Empty;
            string strFileName = string.Empty;
            string firstString = string.Empty;
            DataSet dsMarketShare = null;
            strFileType = "xls";
            // The report number only chooses the file name here. The content always comes from the
            // cached DataSet.
            strHdnMarketShareReportId = hdnMarketShareReportId.Value.ToString();
            // This is null if Go has not produced rows since the last reset. CreateExportString
            // then throws inside its own try block.
            dsMarketShare = (DataSet)ViewState["dsMarketShare"];
            strCriteria = (string)ViewState["strCriteria"];

            if (strHdnMarketShareReportId == "1")
            {
                // The file name is UserName_MarketSharePerformanceReport_ followed by the
                // timestamp and ".xls". The other report numbers change only the middle part.
                strFileName = (string)Session["UserName"] + "_MarketSharePerformanceReport_" + Convert.ToString((DateTime.Parse(System.DateTime.Now.ToString())).ToString("yyyyMMMddhhmmss")) + "." + strFileType;
            }
            else if (strHdnMarketShareReportId == "2")
            {
                strFileName = (string)Session["UserName"] + "_VolumePerformanceReport_" + Convert.ToString((DateTime.Parse(System.DateTime.Now.ToString())).ToString("yyyyMMMddhhmmss")) + "." + strFileType;
            }
            else if (strHdnMarketShareReportId == "3")
            {
                strFileName = (string)Session["UserName"] + "_CoverageSharePerformanceReport_" + Convert.ToString((DateTime.Parse(System.DateTime.Now.ToString())).ToString("yyyyMMMddhhmmss")) + "." + strFileType;
            }
            else if (strHdnMarketShareReportId == "4")
            {
                strFileName = (string)Session["UserName"] + "_WallbayMarketShareReport_" + Convert.ToString((DateTime.Parse(System.DateTime.Now.ToString())).ToString("yyyyMMMddhhmmss")) + "." + strFileType;
            }
            else if (strHdnMarketShareReportId == "5")
            {
                strFileName = (string)Session["UserName"] + "_WallbayOtherMetricsReport_" + Convert.ToString((DateTime.Parse(System.DateTime.Now.ToString())).ToString("yyyyMMMddhhmmss")) + "." + strFileType;
            }
            else if (strHdnMarketShareReportId == "6")
            {
                strFileName = (string)Session["UserName"] + "_LargeGroupMarketInitiativeReport_" + Convert.ToString((DateTime.Parse(System.DateTime.Now.ToString())).ToString("yyyyMMMddhhmmss")) + "." + strFileType;
            }
            else if (strHdnMarketShareReportId == "7")
            {
                strFileName = (string)Session["UserName"] + "_ConsolidatedReport_" + Convert.ToString((DateTime.Parse(System.DateTime.Now.ToString())).ToString("yyyyMMMddhhmmss")) + "." + strFileType;
            }
            string filePath = string.Empty;
            // MapPath turns the relative folder and file name into a physical path under the
            // application.
            filePath = Server.MapPath("ManualExcelsheet\\" + strFileName);
            // Any existing file is deleted first, because AppendText below would otherwise add to
            // its end instead of starting a new file.
            if (System.IO.File.Exists(filePath))
            {
                System.IO.File.Delete(filePath);
            }
            // The same location written with forward slashes, as a relative URL for the browser
            // popup.
            strFilepath = "ManualExcelsheet/" + strFileName;
            System.IO.StringWriter sw = new System.IO.StringWriter();
            HtmlTextWriter Hw = new HtmlTextWriter(sw);

            // Setting IsHeader before rendering adds the "Generated on" line and the criteria
            // wrapper rows that the on-screen version leaves out.
            IsHeader = true;
            // The file content is the same HTML table markup as the on-screen report, just saved
            // with an .xls extension.
            firstString = CreateExportString("Wall Bay Report", "", "", dsMarketShare, true, true);

            // AppendText creates the file if it is missing, and the file was deleted above, so the
            // writer starts empty.
            System.IO.StreamWriter objfile = System.IO.File.AppendText(filePath);
            objfile.WriteLine(firstString);
            objfile.Close();

            // Session["IsExcel"] must hold a value whose string form Convert.ToBoolean accepts,
            // such as "True" or "False". A missing entry makes ToString throw, and the catch below
            // logs it.
            bool isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
            if (isExcel)
            {
                // Only when the flag is true is the written file handed to genClass.SaveAsExcel.
                // Otherwise the browser opens the plain HTML file.
                genClass.SaveAsExcel(filePath);
            }

            // The popup opens the relative file URL in a window named MarketShareReports, so later
            // exports reuse that same window.
            string strScript = "<script language=JavaScript>window.open('" + strFilepath + "','MarketShareReports','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // A startup script is registered only once per key per response, so a repeated
            // registration on the same request is ignored.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }



        }
        catch (Exception ex)
        {
            export.WriteToLog("MarketSharePerformance.aspx.cs:In btnExportToExcel_Click() Function", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
        }
    }
    /// <summary>
    /// Renders every result table after the first into HTML, using the first table's rows as
    /// per-table labels. Column names of the form "Group_Sub" become a two-row header with merged
    /// group cells, and repeated values in body cells are merged with rowspan. It returns the
    /// markup built so far even when an exception stops it partway.
    /// </summary>
    public string CreateExportString(String ReportTitle, String WC, String Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        ArrayList stringRowLen = new ArrayList();
        ArrayList FirstColumn = new ArrayList();

        StringBuilder ExportStr = null;
        string strColumn = "";

        // These Session entries record where the rendering reached. They are updated at
        // checkpoints so error handling elsewhere can report the last position.
        System.Web.HttpContext.Current.Session["ErrorLocation"] = "MarketSharePerformance , Export_Master_WallBayReport Function";
        System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export_Master_WallBayReport, Begin";

        string ColumnValue = "";
        string SortKey = "";
        string tempHalfString = string.Empty;

        // groupColumnCount counts the columns in the header group currently being collected, and
        // groupColumnFlag marks that the group closes at the current column.
        int groupColumnCount = 0;
        int groupColumnFlag = 0;

        // Both counters start at 1, meaning no vertical merge. They return to 1 after each rowspan
        // cell is written.
        int rowspanOption = 1;
        int rowSpanInstance = 1;

        DataTable dtMarketSharePerformance = new DataTable();

        try
        {
            System.IO.StringWriter sw = new System.IO.StringWriter();
            HtmlTextWriter hw = new HtmlTextWriter(sw);

            ExportStr = new StringBuilder();

            //start multiples tables separated by criteria row


            if (IsHeader)
                ExportStr.Append("Generated on " + System.DateTime.Now.ToString());
            
            // Starts at index 1 because table 0 holds the labels. Row j-1 of table 0 labels table
            // j, so table 0 needs at least Tables.Count-1 rows.
            for (int j = 1; j < oDS.Tables.Count; j++)
            {
                // A line break separates this table from whatever came before it, unless nothing
                // has been written yet.
                if (ExportStr.Length > 0)
                {
                    ExportStr.Append("<br/>");
                }
                dtMarketSharePerformance = oDS.Tables[j];
                strMaxVoucherDate = string.Empty;

                // The label is shown unless it contains "max invoice date", compared
                // case-insensitively.
                if (!oDS.Tables[0].Rows[j - 1][0].ToString().ToLower().Contains("max invoice date"))
                {
                    strMaxVoucherDate = oDS.Tables[0].Rows[j - 1][0].ToString();
                }

                if (!string.IsNullOrEmpty(strMaxVoucherDate))
                {
                    ExportStr.Append("<label>" + strMaxVoucherDate + "</label><br/>");
                }

                // Only tables with rows and more than one column get a full grid. A single-column
                // table with rows produces the "Data updated till" line in the else branch
                // instead.
                if (dtMarketSharePerformance.Rows.Count > 0 && dtMarketSharePerformance.Columns.Count > 1)
                {

                    // Goes through the column names that contain an underscore and records their
                    // FirstString prefixes and full names in the two lists.
                    for (int k = 0; k <= (dtMarketSharePerformance.Columns.Count - 1); k++)
                    {
                        string xColumnName = dtMarketSharePerformance.Columns[k].ColumnName.ToString();
                        if (xColumnName.Contains("_"))
                        {
                            bool firstStringFlag = true;
                            bool firstStringFlag1 = true;

                            string strFirstString = FirstString(xColumnName);
                            string strSecondString = xColumnName;

                            if (stringRowLen.Count > 0)
                            {
                                for (int fsL = 0; fsL < stringRowLen.Count; fsL++)
                                {
                                    string strStatus = (string)stringRowLen[fsL];
                                    if (strStatus == strFirstString)
                                    {
                                        firstStringFlag = false;
                                    }
                                    else
                                    {
                                        firstStringFlag = true;
                                    }
                                }
                                if (firstStringFlag == true)
                                {
                                    stringRowLen.Add(strFirstString);
                                }
                            }
                            else if (stringRowLen.Count == 0)
                            {
                                stringRowLen.Add(strFirstString);
                            }
                            if (FirstColumn.Count > 0)
                            {
                                for (int fc = 0; fc < FirstColumn.Count; fc++)
                                {
                                    string strFirstInstance = (string)FirstColumn[fc];
                                    if (strFirstInstance == strSecondString)
                                    {
                                        firstStringFlag1 = false;
                                    }
                                    else
                                    {
                                        firstStringFlag1 = true;
                                    }
                                }
                                if (firstStringFlag1 == true)
                                {
                                    FirstColumn.Add(strSecondString);
                                }
                            }
                            else if (FirstColumn.Count == 0)
                            {
                                FirstColumn.Add(strSecondString);
                            }
                        }
                    }
                    if (oDS.Tables.Count > 0)
                    {
                        System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

                        if (IsHeader)
                        {
                            int s = dtMarketSharePerformance.Columns.Count;
                            // With IsHeader set, opens wrapper tables and writes a criteria row
                            // spanning every column. The export passes an empty Criteria argument,
                            // so the row is blank.
                            ExportStr.Append("<table class='table'><table>");
                            ExportStr.Append("<tr><td colspan=" + dtMarketSharePerformance.Columns.Count + " style='color: #003ce7;'> " + Criteria + "");
                            ExportStr.Append("</td></tr>");
                        }

                        int aa = dtMarketSharePerformance.Columns.Count;
                        if (isColumnHeader)
                        {
                            // The bordered table holds the two header rows and the body rows. It
                            // is closed after the last row of this result table.
                            ExportStr.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                            ExportStr.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");
                            for (int k = 0; k < dtMarketSharePerformance.Columns.Count; k++)
                            {
                                strColumn = dtMarketSharePerformance.Columns[k].ColumnName.ToString().Trim();
                                // A column with no underscore gets one header cell spanning both
                                // header rows, so the second header row skips it.
                                if (strColumn.IndexOf("_") == -1)
                                {
                                    ExportStr.Append("<td style='padding:5px' rowspan = 2>" + strColumn + "</td>  ");
                                }
                                else
                                {
                                    // SortKey is the next column's name. At the last column "_" is
                                    // used instead, whose empty prefix never equals the current
                                    // group, which forces the open group to close.
                                    if (k < dtMarketSharePerformance.Columns.Count - 1)
                                    {
                                        SortKey = dtMarketSharePerformance.Columns[k + 1].ColumnName.ToString().Trim();
                                    }
                                    else
                                    {
                                        SortKey = "_";
                                    }
                                    // A count of 0 means a new group starts at this column, so its
                                    // prefix is captured. A name starting with "_" (IndexOf 0)
                                    // leaves the previous prefix in place.
                                    if (groupColumnCount == 0)
                                    {
                                        if (strColumn.IndexOf("_") > 0)
                                        {
                                            tempHalfString = strColumn.Substring(0, strColumn.IndexOf("_"));
                                        }
                                    }
                                    // The group closes when the next column has no underscore or a
                                    // different prefix. For example, with Name, Sales_Q1,
                                    // Sales_Q2, Vol_Q1: Sales_Q1 counts 1, Sales_Q2 sees "Vol" and
                                    // writes Sales with colspan 2, and Vol_Q1 sees "_" and writes
                                    // Vol with colspan 1.
                                    if (SortKey.IndexOf("_") == -1 || SortKey.Substring(0, SortKey.IndexOf("_")) != tempHalfString)
                                    {
                                        groupColumnFlag = 1;
                                        groupColumnCount++;
                                    }
                                    else
                                    {
                                        groupColumnCount++;
                                    }
                                    if (groupColumnFlag == 1)
                                    {
                                        // Writes one centered group cell covering the counted
                                        // columns, then resets both counters for the next group.
                                        ExportStr.Append("<td  style='padding:5px' align=\"center\" colspan = " + groupColumnCount + "> " + tempHalfString + "</td>  ");
                                        groupColumnCount = 0;
                                        groupColumnFlag = 0;
                                    }
                                }
                            }
                            ExportStr.Append("</tr>");
                            ExportStr.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");
                            for (int k = 0; k < dtMarketSharePerformance.Columns.Count; k++)
                            {
                                strColumn = dtMarketSharePerformance.Columns[k].ColumnName.ToString().Trim();
                                // The second header row holds only the text after the first
                                // underscore, so the example above gives Q1, Q2, Q1 under the
                                // group cells.
                                if (strColumn.IndexOf("_") > 0)
                                {
                                    ExportStr.Append("<td  style='padding:5px'> " + strColumn.Substring(strColumn.IndexOf("_") + 1) + "</td>  ");
                                }
                            }
                            ExportStr.Append("</tr>");
                        }
                        string xvalue = string.Empty;
                        string xColumnName = string.Empty;

                        // ik is the row index where the next first-column merge group starts, ni
                        // is the size of the current group, and jk accumulates group sizes so
                        // later code can tell a merged group from a single row.
                        int ik = 0;
                        int jk = 0;
                        int ni = 0;
                        bool isMerged = false;


                        for (int i = 0; i <= dtMarketSharePerformance.Rows.Count - 1; i++)
                        {
                            bool skipWorking = false;
                            // Each body row opens a TableCell row. Cells that fall under an
                            // earlier rowspan are left out of the row entirely.
                            ExportStr.Append("<tr class='TableCell'>");
                            for (int k = 0; k <= dtMarketSharePerformance.Columns.Count - 1; k++)
                            {
                                xColumnName = dtMarketSharePerformance.Columns[k].ColumnName;
                                xvalue = dtMarketSharePerformance.Rows[i][k].ToString();
                                // At column 0 of a row where a group starts, DataTable.Select
                                // counts every row in the table whose first column has the same
                                // value, quotes doubled, not only adjacent rows. For example, with
                                // values A, A, B: at row 0 the count is 2, so ni=2, ik=2 and jk=2.
                                if (k == 0 && ik == i)
                                {
                                    DataRow[] drinstance = dtMarketSharePerformance.Select(xColumnName + "='" + xvalue.Replace("'", "''") + "'");

                                    // jk grows while group sizes exceed 1 and drops back to 1 for
                                    // a single row. For example, A, A, B gives jk 2 at row 0 and 1
                                    // at row 2, so B is written as a plain cell.
                                    if (drinstance.Length > 1)
                                    {
                                        jk = jk + drinstance.Length;
                                    }
                                    else
                                    {
                                        jk = drinstance.Length;
                                    }
                                    ni = drinstance.Length;
                                    ik = ik + drinstance.Length;
                                    isMerged = true;
                                }
                                // skipWorking is set to false at the start of every row and
                                // nothing sets it to true, so this block runs for every cell.
                                if (!skipWorking)
                                {
                                    string strValue = dtMarketSharePerformance.Rows[i][k].ToString();

                                    // Cell output happens only when both isSrno and isColumnHeader
                                    // are true. Both callers in this page pass true for both.
                                    if (isSrno)
                                    {
                                        if (isColumnHeader)
                                        {
                                            // Values containing ":" are written without HTML
                                            // encoding and without any merge handling. That
                                            // applies even in column 0 of a row that an earlier
                                            // rowspan already covers.
                                            if (strValue.IndexOf(":") >= 0)
                                            {
                                                // With the first colon at index 14 or 15, the value
                                                // is written whole. Otherwise a value containing
                                                // ":{" is written from just after its first colon.
                                                if ((strValue.IndexOf(":") != 14) && (strValue.IndexOf(":") != 15))
                                                {
                                                    if (!strValue.Contains(":{"))
                                                        ExportStr.Append("<td  style='padding:5px' align=left>" + strValue + "</td>");
                                                    else
                                                        ExportStr.Append("<td  style='padding:5px' align=left>" + strValue.Substring(strValue.IndexOf(":") + 1) + "</td>");
                                                }
                                                else
                                                {
                                                    ExportStr.Append("<td  style='padding:5px' align=left>" + strValue + "</td>");
                                                }
                                            }
                                            else
                                            {
                                                // A value with "}" but no ":" is written from just
                                                // after its first "}". The continue then skips the
                                                // merge logic for this cell.
                                                if (strValue.IndexOf("}") >= 0)
                                                {
                                                    ExportStr.Append("<td align=left  style='padding:5px'>" + strValue.Substring(strValue.IndexOf("}") + 1) + "</td>");
                                                    continue;
                                                }

                                                // Looks ahead while following rows match row i in
                                                // both column 1 and column k, for k > 0.
                                                // rowspanOption grows only when row i starts a new
                                                // column-1 run. For example, rows (X,5), (X,5),
                                                // (X,6) at row 0 give rowspanOption 2.
                                                while (i < dtMarketSharePerformance.Rows.Count - 1 && dtMarketSharePerformance.Rows.Count > i + rowSpanInstance && k > 0 && dtMarketSharePerformance.Rows[i][1].ToString() == dtMarketSharePerformance.Rows[i + rowSpanInstance][1].ToString() && dtMarketSharePerformance.Rows[i][k].ToString() == dtMarketSharePerformance.Rows[i + rowSpanInstance][k].ToString())
                                                {
                                                    if (i == 0)
                                                        rowspanOption = rowspanOption + 1;
                                                    else if (i > 0 && dtMarketSharePerformance.Rows[i][1].ToString() != dtMarketSharePerformance.Rows[i - 1][1].ToString())
                                                        rowspanOption = rowspanOption + 1;
                                                    rowSpanInstance = rowSpanInstance + 1;
                                                }
                                                // A cell whose column 1 and own value both match the
                                                // previous row is covered by the rowspan above, so
                                                // nothing is written. In the example, row 1 writes
                                                // no cell for that column.
                                                if (i > 0 && k > 0 && dtMarketSharePerformance.Rows[i][1].ToString() == dtMarketSharePerformance.Rows[i - 1][1].ToString() && strValue == dtMarketSharePerformance.Rows[i - 1][k].ToString())
                                                {
                                                }
                                                else
                                                {
                                                    if (k > 0 && rowspanOption > 1)
                                                    {
                                                        // Writes the merged cell, HTML-encoded, and resets
                                                        // both counters so the next column starts without a
                                                        // merge.
                                                        ExportStr.Append("<td style='padding:5px' align=left rowspan= \"" + rowspanOption + "\" >" + HttpUtility.HtmlEncode(strValue) + "</td>");
                                                        rowspanOption = 1;
                                                        rowSpanInstance = 1;
                                                    }
                                                    else if (k == 0 && isMerged != false && jk > 1)
                                                    {
                                                        // The first cell of a first-column group spans ni
                                                        // rows. isMerged then turns false, so the following
                                                        // rows of the group write no column-0 cell. In the
                                                        // A, A, B example, row 1 writes no first cell.
                                                        ExportStr.Append("<td style='padding:5px' align=left rowspan=" + ni + ">" + HttpUtility.HtmlEncode(strValue) + "</td>");
                                                        isMerged = false;
                                                    }
                                                    else if (k == 0 && jk == 1)
                                                    {
                                                        // A first-column value found only once (jk == 1)
                                                        // gets a plain cell.
                                                        ExportStr.Append("<td style='padding:5px' align=left>" + HttpUtility.HtmlEncode(strValue) + "</td>");
                                                    }
                                                    else if (k != 0)
                                                    {
                                                        ExportStr.Append("<td style='padding:5px' align=left>" + HttpUtility.HtmlEncode(strValue) + "</td>");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            ExportStr.Append("</tr>");
                        }
                        ExportStr.Append("</table>");
                        System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
                    }
                }
                else if (dtMarketSharePerformance.Rows.Count != 0)
                {
                    // Single-column tables print their first cell as a "Data updated till" line
                    // instead of a grid.
                    ExportStr.Append(" <label>Data updated till " + dtMarketSharePerformance.Rows[0][0].ToString() + "</label>");
                }
            }            
        }
        catch (Exception exe)
        {
            export.WriteToLog("MarketSharePerformance.aspx.cs:In Export_Master_Report() Function", exe.InnerException.Message.ToString());
        }
        // ExportStr is created at the start of the try block, so this returns whatever markup was
        // built before any exception.
        return ExportStr.ToString();
    }

    /// <summary>
    /// A variant of CreateExportString. It always takes header names from table 1, renders tables 1
    /// up to but not including the last, and reformats values from the third column onward. The
    /// last row of each table gets a "%" suffix and the other rows are truncated to whole numbers.
    /// </summary>
    public string CreateExportStringOtherMetrics(string ReportTitle, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        ArrayList stringRowLen = new ArrayList();
        ArrayList FirstColumn = new ArrayList();

        StringBuilder ExportStr = null;
        string strColumn = "";

        System.Web.HttpContext.Current.Session["ErrorLocation"] = "MarketSharePerformance , Export_Master_WallBayReport Function";
        System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export_Master_WallBayReport, Begin";

        string tempHalfString = "";
        string SortKey = "";

        int groupColumnCount = 0;
        int groupColumnFlag = 0;

        int rowspanOption = 1;
        int rowSpanInstance = 1;

        try
        {
            // Records prefixes and underscore column names from table 1 in the two lists. Here a
            // match anywhere in a list blocks the add, so each list stays free of duplicates.
            for (int k = 0; k <= (oDS.Tables[1].Columns.Count - 1); k++)
            {
                string xColumnName = oDS.Tables[1].Columns[k].ColumnName.ToString();
                if (xColumnName.Contains("_"))
                {
                    bool firstStringFlag = true;
                    bool firstStringFlag1 = true;

                    string strFirstString = FirstString(xColumnName);
                    string strSecondString = xColumnName;

                    if (stringRowLen.Count > 0)
                    {
                        for (int fsL = 0; fsL < stringRowLen.Count; fsL++)
                        {
                            string strStatus = (string)stringRowLen[fsL];
                            if (strStatus == strFirstString)
                            {
                                firstStringFlag = false;
                            }
                        }
                        if (firstStringFlag == true)
                        {
                            stringRowLen.Add(strFirstString);
                        }
                    }
                    else if (stringRowLen.Count == 0)
                    {
                        stringRowLen.Add(strFirstString);
                    }
                    if (FirstColumn.Count > 0)
                    {
                        for (int fc = 0; fc < FirstColumn.Count; fc++)
                        {
                            string strFirstInstance = (string)FirstColumn[fc];
                            if (strFirstInstance == strSecondString)
                            {
                                firstStringFlag1 = false;
                            }
                        }
                        if (firstStringFlag1 == true)
                        {
                            FirstColumn.Add(strSecondString);
                        }
                    }
                    else if (FirstColumn.Count == 0)
                    {
                        FirstColumn.Add(strSecondString);
                    }
                }
            }

            System.IO.StringWriter sw = new System.IO.StringWriter();
            HtmlTextWriter hw = new HtmlTextWriter(sw);

            ExportStr = new StringBuilder();

            // This check comes after table 1 has already been read above, so a DataSet with fewer
            // than two tables has already thrown by this point.
            if (oDS.Tables.Count > 0)
            {
                System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

                //Row based Query                

                for (int dsTables = 1; dsTables < oDS.Tables.Count - 1; dsTables++)
                {
                    int xWidth = oDS.Tables[dsTables].Columns.Count;
                    if (isColumnHeader)
                    {
                        if (IsHeader)
                        {
                            // The WC argument fills a spanning row, which is written before the
                            // bordered table opens. This happens only when IsHeader is set.
                            ExportStr.Append("<tr><TD colspan=" + xWidth + ">" + WC + "</tr>");
                        }

                        ExportStr.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                        ExportStr.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");
                        // Headers always come from table 1's columns, whichever table is being
                        // rendered. This assumes every rendered table has the same columns as
                        // table 1.
                        for (int k = 0; k < oDS.Tables[1].Columns.Count; k++)
                        {
                            strColumn = oDS.Tables[1].Columns[k].ColumnName.ToString().Trim();

                            if (strColumn.IndexOf("_") == -1)
                            {
                                ExportStr.Append("<td style='padding:5px' rowspan = 2>" + strColumn + "</td>  ");
                            }
                            else
                            {
                                if (k < oDS.Tables[1].Columns.Count - 1)
                                {
                                    SortKey = oDS.Tables[1].Columns[k + 1].ColumnName.ToString().Trim();
                                }
                                else
                                {
                                    SortKey = "_";
                                }
                                // Unlike CreateExportString, the start of a group counts itself
                                // without checking for closure. For example, with Name, Sales_Q1,
                                // Sales_Q2, Vol_Q1, Vol_Q2, Sales gets colspan 2, and Vol closes
                                // at the last column because SortKey "_" has an empty prefix.
                                if (groupColumnCount == 0)
                                {
                                    if (strColumn.IndexOf("_") > 0)
                                    {
                                        tempHalfString = strColumn.Substring(0, strColumn.IndexOf("_"));
                                    }
                                    groupColumnCount++;
                                }
                                else if (SortKey.IndexOf("_") == -1 || SortKey.Substring(0, SortKey.IndexOf("_")) != tempHalfString)
                                {
                                    groupColumnFlag = 1;
                                    groupColumnCount++;
                                }
                                else
                                {
                                    groupColumnCount++;
                                }
                                if (groupColumnFlag == 1)
                                {
                                    ExportStr.Append("<td  style='padding:5px' align=\"center\" colspan = " + groupColumnCount + "> " + tempHalfString + "</td>  ");
                                    groupColumnCount = 0;
                                    groupColumnFlag = 0;
                                }
                            }
                        }
                        ExportStr.Append("</tr>");
                        ExportStr.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");
                        for (int k = 0; k < oDS.Tables[1].Columns.Count; k++)
                        {
                            strColumn = oDS.Tables[1].Columns[k].ColumnName.ToString().Trim();
                            // The second header row again holds only the text after the first
                            // underscore, taken from table 1's column names.
                            if (strColumn.IndexOf("_") > 0)
                            {
                                ExportStr.Append("<td  style='padding:5px'> " + strColumn.Substring(strColumn.IndexOf("_") + 1) + "</td>  ");
                            }
                        }
                        ExportStr.Append("</tr>");
                    }
                    string xvalue = string.Empty;
                    string xColumnName = string.Empty;

                    int ik = 0;
                    int jk = 0;
                    int ni = 0;
                    bool isMerged = false;

                    for (int i = 0; i <= oDS.Tables[dsTables].Rows.Count - 1; i++)
                    {
                        bool skipWorking = false;
                        ExportStr.Append("<tr class='TableCell'>");
                        for (int k = 0; k <= oDS.Tables[dsTables].Columns.Count - 1; k++)
                        {
                            xColumnName = oDS.Tables[dsTables].Columns[k].ColumnName;
                            xvalue = oDS.Tables[dsTables].Rows[i][k].ToString();
                            if (k == 0 && ik == i)
                            {
                                DataRow[] drinstance = oDS.Tables[dsTables].Select(xColumnName + "='" + xvalue.Replace("'", "''") + "'");

                                if (drinstance.Length > 1)
                                {
                                    jk = jk + drinstance.Length;
                                }
                                else
                                {
                                    jk = drinstance.Length;
                                }
                                ni = drinstance.Length;
                                ik = ik + drinstance.Length;
                                isMerged = true;
                            }
                            if (!skipWorking)
                            {
                                string strValue = oDS.Tables[dsTables].Rows[i][k].ToString();

                                int rounded = 0;
                                double value = 0;
                                // Columns 0 and 1 are left as returned. Formatting applies only
                                // from index 2 onward.
                                if (k > 1)
                                {
                                    // The last row of each table counts as the percentage row. For
                                    // example, "45.5" becomes "45.5%". Empty cells get no suffix.
                                    if (i == (oDS.Tables[dsTables].Rows.Count - 1))
                                    {
                                        if (!string.IsNullOrEmpty(strValue))
                                        {
                                            strValue = strValue + "%";
                                        }
                                    }
                                    else
                                    {
                                        if (!string.IsNullOrEmpty(strValue))
                                        {
                                            // Other rows are parsed as doubles and cast to int,
                                            // which truncates toward zero. So "12.7" becomes "12"
                                            // and "-3.9" becomes "-3". A value that can't be
                                            // parsed throws, and rendering ends in the catch.
                                            value = Convert.ToDouble(strValue);
                                            rounded = (int)value;
                                            strValue = rounded.ToString();
                                        }
                                    }
                                }

                                if (isSrno)
                                {
                                    if (isColumnHeader)
                                    {
                                        // The colon and brace rules match CreateExportString, but
                                        // here every value is written without HTML encoding.
                                        if (strValue.IndexOf(":") >= 0)
                                        {
                                            if ((strValue.IndexOf(":") != 14) && (strValue.IndexOf(":") != 15))
                                            {
                                                if (!strValue.Contains(":{"))
                                                    ExportStr.Append("<td  style='padding:5px' align=left>" + strValue + "</td>");
                                                else
                                                    ExportStr.Append("<td  style='padding:5px' align=left>" + strValue.Substring(strValue.IndexOf(":") + 1) + "</td>");
                                            }
                                            else
                                            {
                                                ExportStr.Append("<td  style='padding:5px' align=left>" + strValue + "</td>");
                                            }
                                        }
                                        else
                                        {
                                            if (strValue.IndexOf("}") >= 0)
                                            {
                                                ExportStr.Append("<td align=left  style='padding:5px'>" + strValue.Substring(strValue.IndexOf("}") + 1) + "</td>");
                                                continue;
                                            }

                                            // Rowspan merging works as in CreateExportString,
                                            // except it compares the formatted strValue with the
                                            // raw cell text of the previous row.
                                            while (i < oDS.Tables[dsTables].Rows.Count - 1 && oDS.Tables[dsTables].Rows.Count > i + rowSpanInstance && k > 0 && oDS.Tables[dsTables].Rows[i][1].ToString() == oDS.Tables[dsTables].Rows[i + rowSpanInstance][1].ToString() && oDS.Tables[dsTables].Rows[i][k].ToString() == oDS.Tables[dsTables].Rows[i + rowSpanInstance][k].ToString())
                                            {
                                                if (i == 0)
                                                    rowspanOption = rowspanOption + 1;
                                                else if (i > 0 && oDS.Tables[dsTables].Rows[i][1].ToString() != oDS.Tables[dsTables].Rows[i - 1][1].ToString())
                                                    rowspanOption = rowspanOption + 1;
                                                rowSpanInstance = rowSpanInstance + 1;
                                            }
                                            if (i > 0 && k > 0 && oDS.Tables[dsTables].Rows[i][1].ToString() == oDS.Tables[dsTables].Rows[i - 1][1].ToString() && strValue == oDS.Tables[dsTables].Rows[i - 1][k].ToString())
                                            {
                                            }
                                            else
                                            {
                                                if (k > 0 && rowspanOption > 1)
                                                {
                                                    ExportStr.Append("<td style='padding:5px' align=left rowspan= \"" + rowspanOption + "\" >" + strValue + "</td>");
                                                    rowspanOption = 1;
                                                    rowSpanInstance = 1;
                                                }
                                                else if (k == 0 && isMerged != false && jk > 1)
                                                {
                                                    ExportStr.Append("<td style='padding:5px' align=left rowspan=" + ni + ">" + strValue + "</td>");
                                                    isMerged = false;
                                                }
                                                else if (k == 0 && jk == 1)
                                                {
                                                    ExportStr.Append("<td style='padding:5px' align=left>" + strValue + "</td>");
                                                }
                                                else if (k != 0)
                                                {
                                                    ExportStr.Append("<td style='padding:5px' align=left>" + strValue + "</td>");
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        ExportStr.Append("</tr>");
                    }
                }
                // One closing tag is written after all tables. A bordered table is opened for each
                // rendered table only when isColumnHeader is true.
                ExportStr.Append("</table>");
                System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
            }
        }
        catch (Exception exe)
        {
            export.WriteToLog("MarketSharePerformance.aspx.cs:In Export_Master_Report() Function", exe.InnerException.Message.ToString());
        }
        return ExportStr.ToString();
    }

    /// <summary>
    /// Returns the text before the first underscore, or "" when there is no underscore or it is the
    /// first character. For example, "Sales_Q1" gives "Sales", while "Name" and "_Q1" both give "".
    /// </summary>
    public static string FirstString(string name)
    {
        int length = name.Length;
        int space = name.IndexOf("_");
        if (space > 0)
        {
            return name.Substring(0, space);
        }
        else
            return "";
    }
    /// <summary>
    /// Clears every selection, result and cached value, then refills the class and zone lists.
    /// Report buttons call it directly with null arguments.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        lblErrorMsg.Text = string.Empty;
        // Index 0 is the placeholder entry inserted on first load, so this restores "nothing
        // chosen".
        ddlState.SelectedIndex = 0;
        // The distributor list is emptied and not refilled here. It comes back only when the
        // dropdown selection changes.
        lstDistributor.Items.Clear();
        lstCustomerClass.Items.Clear();
        lstOctroizone.Items.Clear();
        lblTable.Text = string.Empty;
        // Clearing both ViewState entries means a later export has no cached data to render until
        // Go runs again.
        ViewState["strCriteria"] = null;
        ViewState["dsMarketShare"] = null;
        lnkBtnFavoutrite.Visible = false;
        txtToDate.Text = string.Empty;
        // The class and octroizone lists were cleared above, and this call rebinds them with all
        // their items unselected.
        fillCombo();
    }
    /// <summary>
    /// Opens the add-favourite page in a popup window. It passes the control id and timestamp that
    /// btnGo_Click stored in Session, plus a title built from the report number and the current
    /// time.
    /// </summary>
    protected void lnkBtnFavoutrite_Click(object sender, EventArgs e)
    {


        // Comes from the last successful Go click in this session. If there was none, both values
        // are null and the URL carries empty parameters.
        dtTimeStamp = (string)Session["dtTimeStamp"];
        string strControlID = (string)Session["ControlId" + dtTimeStamp];

        string strTitle = string.Empty;
        strHdnMarketShareReportId = hdnMarketShareReportId.Value.ToString();
        if (strHdnMarketShareReportId == "1")
        {
            // The title is the report name, an underscore and a "yyyyMMMddhhmmss" timestamp.
            // Report number "5" has no branch here, so its title stays empty.
            strTitle = "Market Share Performance Report" + "_" + Convert.ToString((DateTime.Parse(System.DateTime.Now.ToString())).ToString("yyyyMMMddhhmmss"));
        }
        else if (strHdnMarketShareReportId == "2")
        {
            strTitle = "Volume Performance Report" + "_" + Convert.ToString((DateTime.Parse(System.DateTime.Now.ToString())).ToString("yyyyMMMddhhmmss"));
        }
        else if (strHdnMarketShareReportId == "3")
        {
            strTitle = "Coverage Performance Report" + "_" + Convert.ToString((DateTime.Parse(System.DateTime.Now.ToString())).ToString("yyyyMMMddhhmmss"));
        }
        else if (strHdnMarketShareReportId == "4")
        {
            strTitle = "Wallbay Initiative Report" + "_" + Convert.ToString((DateTime.Parse(System.DateTime.Now.ToString())).ToString("yyyyMMMddhhmmss"));
        }
        else if (strHdnMarketShareReportId == "6")
        {
            strTitle = "Large Group Market Initiative Report" + "_" + Convert.ToString((DateTime.Parse(System.DateTime.Now.ToString())).ToString("yyyyMMMddhhmmss"));
        }
        else if (strHdnMarketShareReportId == "7")
        {
            strTitle = "Consolidated Report" + "_" + Convert.ToString((DateTime.Parse(System.DateTime.Now.ToString())).ToString("yyyyMMMddhhmmss"));
        }
        // The query string is built without URL encoding, so spaces in the title go out as they
        // are. ID carries the timestamp suffix that btnGo_Click used for its Session keys.
        string strurl = "AddFavouriteReport.aspx?ControlId=" + strControlID + "&RptTitle=" + strTitle + " &selection=''&ReportHead=''&ID=" + dtTimeStamp;
        string str = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=565,left=200,top=50\");mywin.location.href=\"" + strurl + "\";mywin.focus();</script>";
        // Response.Write puts the script ahead of the page markup. It opens a blank window, then
        // sets its location to the favourites URL and focuses it.
        Response.Write(str);
    }

    /// <summary>
    /// Rewrites the first table in place from its third column onward. The last row's non-empty
    /// cells get a "%" suffix, other non-empty cells are truncated to integers, and the same
    /// DataSet is returned, or partly changed if an assignment fails.
    /// </summary>
    protected DataSet UpdateNumerics(DataSet dsMarketShare)
    {
        string strNumerics = string.Empty;
        int num = 0;
        double value = 0;
        try
        {
            for (int i = 0; i < dsMarketShare.Tables[0].Rows.Count; i++)
            {
                // Starting at k = 2 leaves the first two columns, which are treated as labels,
                // unchanged.
                for (int k = 2; k < dsMarketShare.Tables[0].Columns.Count; k++)
                {
                    strNumerics = dsMarketShare.Tables[0].Rows[i][k].ToString();
                    if (i == (dsMarketShare.Tables[0].Rows.Count - 1))
                    {
                        if (!string.IsNullOrEmpty(strNumerics))
                        {
                            // The assigned value must convert to the column's data type. For
                            // example, "45.5%" in a numeric column makes the DataRow setter throw,
                            // and the catch logs it.
                            dsMarketShare.Tables[0].Rows[i][k] = strNumerics + "%";
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(strNumerics))
                        {
                            value = Convert.ToDouble(strNumerics);
                            num = (int)value;
                            // The cast truncates toward zero, so 12.9 is stored as 12.
                            dsMarketShare.Tables[0].Rows[i][k] = num;
                        }
                    }
                }
            }
            // AcceptChanges marks every edited row as Unchanged, so the rewritten values count as
            // the row's original values afterward.
            dsMarketShare.AcceptChanges();
        }
        catch (Exception exe)
        {
            export.WriteToLog("MarketSharePerformance.aspx.cs:In UpdateNumerics() Function", exe.InnerException.Message.ToString());
        }
        return dsMarketShare;
    }
    /// <summary>
    /// Builds a real Excel workbook through COM automation with five named sheets. It writes result
    /// tables 1 to 4 and 6 to their sheets (table 5 goes under table 4 on the wall bay sheet),
    /// saves the workbook to filePath in the finally block, and registers a popup that opens
    /// fileName.
    /// </summary>
    protected void ExportToExcel(DataSet dsMarketPerformance, string filePath, string fileName)
    {
        string firstString = string.Empty;
        string secondString = string.Empty;
        string strValue = string.Empty;

        string dr = string.Empty;
        int groupColumnCount = 0;
        int groupColumnFlag = 0;

        int row = 0;
        int column = 0;
        int strColumn = 0;

        strHdnMarketShareReportId = hdnMarketShareReportId.Value.ToString();
        DataTable dtMarketPerformance = new DataTable();

        DataTable dtMarketShare = new DataTable();
        DataTable dtMarketVolume = new DataTable();
        DataTable dtMarketCoverage = new DataTable();
        DataTable dtWallbay = new DataTable();
        DataTable dtLargeGroup = new DataTable();

        // Starts an Excel instance on the server. The finally block closes the workbooks and quits
        // it, even after an exception.
        Excel.Application oXL = new Excel.ApplicationClass();
        Excel.Workbook oWB = oXL.Workbooks.Add(System.Type.Missing);
        Excel.Worksheet oSheetMarketShare = null;
        Excel.Worksheet oSheetMarketVolume = null;
        Excel.Worksheet oSheetMarketCoverage = null;
        Excel.Worksheet oSheetWallbayInitiative = null;
        Excel.Worksheet oSheetMarketLargeGroup = null;

        try
        {
            //------ Create first sheet--------
            if (oSheetMarketShare != null)
            {
                oSheetMarketShare = (Excel.Worksheet)oWB.Worksheets.Add(
                Missing.Value, oSheetMarketShare, Missing.Value, Missing.Value);
            }
            else
            {
                oSheetMarketShare = (Excel.Worksheet)oWB.ActiveSheet;
            }
            oSheetMarketShare.Name = "MarketSharePerformance ";

            // Each new sheet is added right after the first sheet, so later additions push earlier
            // ones to the right. The final tab order is MarketShare, LargeGroup, Wallbay,
            // Coverage, Volume.
            oSheetMarketVolume = (Excel.Worksheet)oWB.Worksheets.Add(
                   Missing.Value, oSheetMarketShare, Missing.Value, Missing.Value);
            oSheetMarketVolume.Name = "MarketVolumePerformance";

            oSheetMarketCoverage = (Excel.Worksheet)oWB.Worksheets.Add(
                   Missing.Value, oSheetMarketShare, Missing.Value, Missing.Value);
            oSheetMarketCoverage.Name = "MarketCoveragePerformance";

            oSheetWallbayInitiative = (Excel.Worksheet)oWB.Worksheets.Add(
                  Missing.Value, oSheetMarketShare, Missing.Value, Missing.Value);
            oSheetWallbayInitiative.Name = "WallbayInitiative";

            oSheetMarketLargeGroup = (Excel.Worksheet)oWB.Worksheets.Add(
                   Missing.Value, oSheetMarketShare, Missing.Value, Missing.Value);
            oSheetMarketLargeGroup.Name = "MarketLargeGroupInitiative";


            string colCriteria = string.Empty;
            Excel.Range oRange;
            int ctableCount = 0;
            // Table 0 again holds the labels, and row cTables-1 belongs to table cTables.
            for (int cTables = 1; cTables < dsMarketPerformance.Tables.Count; cTables++)
            {                
                string queryingcolumn = string.Empty;
                bool groupingappears = false;
                strMaxVoucherDate = string.Empty;



                if (!dsMarketPerformance.Tables[0].Rows[cTables - 1][0].ToString().ToLower().Contains("max invoice date"))
                {
                    strMaxVoucherDate = dsMarketPerformance.Tables[0].Rows[cTables - 1][0].ToString();
                }


                // Only tables with more than one row and more than one column are drawn. Smaller
                // tables go to the else branch at the end of the loop.
                if ((dsMarketPerformance.Tables[cTables].Rows.Count > 1) && (dsMarketPerformance.Tables[cTables].Columns.Count > 1))
                {
                    //Finding whether the grouping is happening
                    List<string> columnarray;
                    List<string> NewColumn = new List<string>();
                    Dictionary<string, int> dictionarycolumn;
                    List<string> secondarray;
                    List<int> thirdarray;
                    // groupingappears becomes true when two adjacent columns share the text before
                    // their first underscore. For example, Name, Sales_Q1, Sales_Q2 sets it at
                    // Sales_Q2, while Sales_Q1, Vol_Q1 does not. Any column without an underscore
                    // breaks the run.
                    foreach (DataColumn dataColumn in dsMarketPerformance.Tables[cTables].Columns)
                    {
                        NewColumn.Add(dataColumn.ColumnName.ToString());
                        if (dataColumn.ColumnName.ToString().Contains("_"))
                        {
                            columnarray = new List<string>(dataColumn.ColumnName.ToString().Split('_'));
                            if (!string.IsNullOrEmpty(queryingcolumn))
                            {
                                if (queryingcolumn.Equals(columnarray[0]))
                                {
                                    groupingappears = true;
                                }
                                else
                                {
                                    queryingcolumn = string.Empty;
                                }
                            }
                            queryingcolumn = columnarray[0];
                        }
                        else
                        {
                            queryingcolumn = string.Empty;
                        }
                    }
                    // The dictionary maps each prefix to its column count, and each non-underscore
                    // column to 0. secondarray holds the second split piece of each name, and
                    // thirdarray its 1-based column position.
                    dictionarycolumn = new Dictionary<string, int>();
                    secondarray = new List<string>();
                    thirdarray = new List<int>();
                    int colcounter = 0;
                    // row is shared across tables. For table 1 it starts at 0, so the first line
                    // written below lands on row 1 or 2.
                    row++;
                    if (groupingappears)
                    {
                        foreach (String secondarrayelement in NewColumn)
                        {
                            colcounter = colcounter + 1;
                            if (secondarrayelement.Contains("_"))
                            {
                                columnarray = new List<string>(secondarrayelement.Split('_'));
                                firstString = string.Empty;
                                secondString = string.Empty;
                                firstString = columnarray[0];
                                // Split('_') returns every piece, so this takes only the piece
                                // between the first and second underscore. For "A_B_C" that is
                                // "B".
                                secondString = columnarray[1];
                                if (!dictionarycolumn.Keys.Contains(firstString))
                                {
                                    dictionarycolumn.Add(firstString, 1);
                                }
                                else
                                {
                                    dictionarycolumn[firstString] = dictionarycolumn[firstString] + 1;
                                }
                                secondarray.Add(secondString);
                                thirdarray.Add(colcounter);
                            }
                            else
                            {
                                // Dictionary.Add throws if this name already exists as a key, for
                                // example a plain column whose name equals a prefix used earlier.
                                dictionarycolumn.Add(secondarrayelement, 0);
                            }
                        }
                    }

                    if (cTables == 1)
                    {
                        if (!string.IsNullOrEmpty(strMaxVoucherDate))
                        {
                            row++;
                            // The label row is written into column 1. The range covering the whole
                            // table width is assigned but not used further.
                            oRange = oSheetMarketShare.get_Range(oSheetMarketShare.Cells[row, 1], oSheetMarketShare.Cells[row, NewColumn.Count]);
                            oSheetMarketShare.Cells[row, 1] = "Data updated till " + strMaxVoucherDate;
                        }
                        row++;
                        oRange = oSheetMarketShare.get_Range(oSheetMarketShare.Cells[row, 1], oSheetMarketShare.Cells[row, NewColumn.Count]);
                        oSheetMarketShare.Cells[row, 1] = "Generated on " + DateTime.Now.ToString();

                        // Leaves one empty row between the "Generated on" line and the header.
                        row = row + 2;

                        column = 0;
                        strColumn = 1;
                        if (groupingappears)
                        {
                            // Each key covers the columns from strColumn to column. For example,
                            // Name(0), Sales(2), Vol(1) give spans 1–1, 2–3 and 4–4, and
                            // Merge(true) merges each row of a range separately.
                            foreach (KeyValuePair<string, int> keyvalue in dictionarycolumn)
                            {
                                strColumn = column + 1;
                                if (keyvalue.Value.ToString().Equals("0"))
                                {
                                    column = column + 1;
                                }
                                else
                                {
                                    column = column + Convert.ToInt16(keyvalue.Value);
                                }
                                oSheetMarketShare.Cells[row, column] = keyvalue.Key.ToString();
                                oRange = oSheetMarketShare.get_Range(oSheetMarketShare.Cells[row, strColumn], oSheetMarketShare.Cells[row, column]);
                                oRange.Merge(true);
                            }
                        }
                        else
                        {
                            // Without grouping, the raw column names go into one header row
                            // starting at column 1.
                            for (int i1 = 0; i1 < NewColumn.Count; i1++)
                            {
                                oSheetMarketShare.Cells[row, i1 + 1] = NewColumn[i1];
                            }
                        }
                        row = row + 1;
                        strColumn = 0;
                        // Writes each sub-heading into the header row below, at the column
                        // position recorded for it in thirdarray.
                        foreach (string z1 in secondarray)
                        {
                            strValue = z1.ToString();
                            column = Convert.ToInt32(thirdarray[strColumn].ToString());
                            oSheetMarketShare.Cells[row, column] = strValue;
                            strColumn++;
                        }

                        int p1 = 0;
                        row = row + 1;
                        int startrow = row;
                        // The array has one more row than the table, and the target range runs
                        // from startrow to startrow + row count, so both are the same size. For
                        // example, 10 data rows give an 11-row array and range, and the last row
                        // stays blank.
                        object[,] arr = new object[dsMarketPerformance.Tables[cTables].Rows.Count + 1, NewColumn.Count];
                        foreach (DataRow dr1 in dsMarketPerformance.Tables[cTables].Rows)
                        {
                            //Write the values from whatever selected column index you want.
                            column = 0;
                            foreach (DataColumn dc in dsMarketPerformance.Tables[cTables].Columns)
                            {
                                strValue = dr1[dc].ToString();

                                if (IsNumber(strValue))
                                {
                                    if (strValue.Contains("."))
                                    {
                                        arr[p1, column] = Convert.ToDecimal(strValue);
                                    }
                                    else
                                    {
                                        arr[p1, column] = Convert.ToDouble(strValue);
                                    }
                                }
                                else
                                {
                                    arr[p1, column] = strValue;
                                }
                                arr[p1, column] = strValue;
                                column++;
                            }
                            p1++;
                        }                        
                        Excel.Range OPR, OPLR;
                        // OPR is the single top-left cell and OPLR the whole block. Combining them
                        // with get_Range gives the block that receives all values in a single
                        // Value2 assignment.
                        OPR = oSheetMarketShare.get_Range(oSheetMarketShare.Cells[startrow, 1], oSheetMarketShare.Cells[startrow, 1]);
                        OPLR = oSheetMarketShare.get_Range(oSheetMarketShare.Cells[startrow, 1], oSheetMarketShare.Cells[(dsMarketPerformance.Tables[cTables].Rows.Count + startrow), NewColumn.Count]);
                        oRange = oSheetMarketShare.get_Range(OPR, OPLR);
                        // Assigning a 2-D object array to Value2 writes every cell in one COM call
                        // instead of one call per cell.
                        oRange.Value2 = arr;

                    }
                    else if (cTables == 2)
                    {
                        // Each later sheet starts its own row count at 1, so its first written
                        // line is row 2.
                        row = 1;
                        if (!string.IsNullOrEmpty(strMaxVoucherDate))
                        {
                            row++;
                            oRange = oSheetMarketVolume.get_Range(oSheetMarketVolume.Cells[row, 1], oSheetMarketVolume.Cells[row, NewColumn.Count]);
                            oSheetMarketVolume.Cells[row, 1] = "Data updated till " + strMaxVoucherDate;
                        }
                        row++;
                        oRange = oSheetMarketVolume.get_Range(oSheetMarketVolume.Cells[row, 1], oSheetMarketVolume.Cells[row, NewColumn.Count]);
                        oSheetMarketVolume.Cells[row, 1] = "Generated on " + DateTime.Now.ToString();

                        row = row + 2;

                        column = 0;
                        strColumn = 1;
                        if (groupingappears)
                        {
                            foreach (KeyValuePair<string, int> keyvalue in dictionarycolumn)
                            {
                                strColumn = column + 1;
                                if (keyvalue.Value.ToString().Equals("0"))
                                {
                                    column = column + 1;
                                }
                                else
                                {
                                    column = column + Convert.ToInt16(keyvalue.Value);
                                }
                                oSheetMarketVolume.Cells[row, column] = keyvalue.Key.ToString();
                                oRange = oSheetMarketVolume.get_Range(oSheetMarketVolume.Cells[row, strColumn], oSheetMarketVolume.Cells[row, column]);
                                oRange.Merge(true);
                            }
                            // On this sheet the row advances only when a group header row was
                            // written. Without grouping, secondarray is empty, so the sub-heading
                            // step writes nothing.
                            row = row + 1;
                        }
                        else
                        {
                            for (int i1 = 0; i1 < NewColumn.Count; i1++)
                            {
                                oSheetMarketVolume.Cells[row, i1 + 1] = NewColumn[i1];
                            }
                        }
                        strColumn = 0;
                        foreach (string z1 in secondarray)
                        {
                            strValue = z1.ToString();
                            column = Convert.ToInt32(thirdarray[strColumn].ToString());
                            oSheetMarketVolume.Cells[row, column] = strValue;
                        }

                        int p1 = 0;
                        row = row + 1;
                        int startrow = row;
                        object[,] arr = new object[dsMarketPerformance.Tables[cTables].Rows.Count + 1, NewColumn.Count];
                        foreach (DataRow dr1 in dsMarketPerformance.Tables[cTables].Rows)
                        {
                            //Write the values from whatever selected column index you want.
                            column = 0;
                            foreach (DataColumn dc in dsMarketPerformance.Tables[cTables].Columns)
                            {
                                strValue = dr1[dc].ToString();

                                if (IsNumber(strValue))
                                {
                                    if (strValue.Contains("."))
                                    {
                                        arr[p1, column] = Convert.ToDecimal(strValue);
                                    }
                                    else
                                    {
                                        arr[p1, column] = Convert.ToDouble(strValue);
                                    }
                                }
                                else
                                {
                                    arr[p1, column] = strValue;
                                }
                                arr[p1, column] = strValue;
                                column++;
                            }
                            p1++;
                        }
                        Excel.Range OPR, OPLR;
                        OPR = oSheetMarketVolume.get_Range(oSheetMarketVolume.Cells[startrow, 1], oSheetMarketVolume.Cells[startrow, 1]);
                        OPLR = oSheetMarketVolume.get_Range(oSheetMarketVolume.Cells[startrow, 1], oSheetMarketVolume.Cells[(dsMarketPerformance.Tables[cTables].Rows.Count + startrow), NewColumn.Count]);
                        oRange = oSheetMarketVolume.get_Range(OPR, OPLR);
                        oRange.Value2 = arr;

                    }
                    else if (cTables == 3)
                    {
                        row = 1;
                        if (!string.IsNullOrEmpty(strMaxVoucherDate))
                        {
                            row++;
                            oRange = oSheetMarketCoverage.get_Range(oSheetMarketCoverage.Cells[row, 1], oSheetMarketCoverage.Cells[row, NewColumn.Count]);
                            oSheetMarketCoverage.Cells[row, 1] = "Data updated till " + strMaxVoucherDate;
                        }
                        row++;
                        oRange = oSheetMarketCoverage.get_Range(oSheetMarketCoverage.Cells[row, 1], oSheetMarketCoverage.Cells[row, NewColumn.Count]);
                        oSheetMarketCoverage.Cells[row, 1] = "Generated on " + DateTime.Now.ToString();

                        row = row + 2;

                        column = 0;
                        strColumn = 1;
                        if (groupingappears)
                        {
                            foreach (KeyValuePair<string, int> keyvalue in dictionarycolumn)
                            {
                                strColumn = column + 1;
                                if (keyvalue.Value.ToString().Equals("0"))
                                {
                                    column = column + 1;
                                }
                                else
                                {
                                    column = column + Convert.ToInt16(keyvalue.Value);
                                }
                                oSheetMarketCoverage.Cells[row, column] = keyvalue.Key.ToString();
                                oRange = oSheetMarketCoverage.get_Range(oSheetMarketCoverage.Cells[row, strColumn], oSheetMarketCoverage.Cells[row, column]);
                                oRange.Merge(true);
                            }
                            row = row + 1;
                        }
                        else
                        {
                            for (int i1 = 0; i1 < NewColumn.Count; i1++)
                            {
                                oSheetMarketCoverage.Cells[row, i1 + 1] = NewColumn[i1];
                            }
                        }
                        strColumn = 0;
                        foreach (string z1 in secondarray)
                        {
                            strValue = z1.ToString();
                            column = Convert.ToInt32(thirdarray[strColumn].ToString());
                            oSheetMarketCoverage.Cells[row, column] = strValue;
                        }

                        int p1 = 0;
                        row = row + 1;
                        int startrow = row;
                        object[,] arr = new object[dsMarketPerformance.Tables[cTables].Rows.Count + 1, NewColumn.Count];
                        foreach (DataRow dr1 in dsMarketPerformance.Tables[cTables].Rows)
                        {
                            //Write the values from whatever selected column index you want.
                            column = 0;
                            foreach (DataColumn dc in dsMarketPerformance.Tables[cTables].Columns)
                            {
                                strValue = dr1[dc].ToString();

                                if (IsNumber(strValue))
                                {
                                    if (strValue.Contains("."))
                                    {
                                        arr[p1, column] = Convert.ToDecimal(strValue);
                                    }
                                    else
                                    {
                                        arr[p1, column] = Convert.ToDouble(strValue);
                                    }
                                }
                                else
                                {
                                    arr[p1, column] = strValue;
                                }
                                arr[p1, column] = strValue;
                                column++;
                            }
                            p1++;
                        }
                        Excel.Range OPR, OPLR;
                        OPR = oSheetMarketCoverage.get_Range(oSheetMarketCoverage.Cells[startrow, 1], oSheetMarketCoverage.Cells[startrow, 1]);
                        OPLR = oSheetMarketCoverage.get_Range(oSheetMarketCoverage.Cells[startrow, 1], oSheetMarketCoverage.Cells[(dsMarketPerformance.Tables[cTables].Rows.Count + startrow), NewColumn.Count]);
                        oRange = oSheetMarketCoverage.get_Range(OPR, OPLR);
                        oRange.Value2 = arr;

                    }
                    else if (cTables == 4)
                    {
                        row = 1;
                        if (!string.IsNullOrEmpty(strMaxVoucherDate))
                        {
                            row++;
                            oRange = oSheetWallbayInitiative.get_Range(oSheetWallbayInitiative.Cells[row, 1], oSheetWallbayInitiative.Cells[row, NewColumn.Count]);
                            oSheetWallbayInitiative.Cells[row, 1] = "Data updated till " + strMaxVoucherDate;
                        }
                        row++;
                        oRange = oSheetWallbayInitiative.get_Range(oSheetWallbayInitiative.Cells[row, 1], oSheetWallbayInitiative.Cells[row, NewColumn.Count]);
                        oSheetWallbayInitiative.Cells[row, 1] = "Generated on " + DateTime.Now.ToString();

                        row = row + 2;

                        column = 0;
                        strColumn = 1;
                        if (groupingappears)
                        {
                            foreach (KeyValuePair<string, int> keyvalue in dictionarycolumn)
                            {
                                strColumn = column + 1;
                                if (keyvalue.Value.ToString().Equals("0"))
                                {
                                    column = column + 1;
                                }
                                else
                                {
                                    column = column + Convert.ToInt16(keyvalue.Value);
                                }
                                oSheetWallbayInitiative.Cells[row, column] = keyvalue.Key.ToString();
                                oRange = oSheetWallbayInitiative.get_Range(oSheetWallbayInitiative.Cells[row, strColumn], oSheetWallbayInitiative.Cells[row, column]);
                                oRange.Merge(true);
                            }
                            row = row + 1;
                        }
                        else
                        {
                            for (int i1 = 0; i1 < NewColumn.Count; i1++)
                            {
                                oSheetWallbayInitiative.Cells[row, i1 + 1] = NewColumn[i1];
                            }
                        }
                        strColumn = 0;
                        foreach (string z1 in secondarray)
                        {
                            strValue = z1.ToString();
                            column = Convert.ToInt32(thirdarray[strColumn].ToString());
                            oSheetWallbayInitiative.Cells[row, column] = strValue;
                        }

                        int p1 = 0;
                        row = row + 1;
                        int startrow = row;
                        object[,] arr = new object[dsMarketPerformance.Tables[cTables].Rows.Count + 1, NewColumn.Count];
                        foreach (DataRow dr1 in dsMarketPerformance.Tables[cTables].Rows)
                        {
                            //Write the values from whatever selected column index you want.
                            column = 0;
                            foreach (DataColumn dc in dsMarketPerformance.Tables[cTables].Columns)
                            {
                                strValue = dr1[dc].ToString();

                                if (IsNumber(strValue))
                                {
                                    if (strValue.Contains("."))
                                    {
                                        arr[p1, column] = Convert.ToDecimal(strValue);
                                    }
                                    else
                                    {
                                        arr[p1, column] = Convert.ToDouble(strValue);
                                    }
                                }
                                else
                                {
                                    arr[p1, column] = strValue;
                                }
                                arr[p1, column] = strValue;
                                column++;
                            }
                            p1++;
                            // On the wall bay sheet the row counter also moves past every data
                            // row, so the second block below starts under the first one.
                            row++;
                        }
                        Excel.Range OPR, OPLR;
                        OPR = oSheetWallbayInitiative.get_Range(oSheetWallbayInitiative.Cells[startrow, 1], oSheetWallbayInitiative.Cells[startrow, 1]);
                        OPLR = oSheetWallbayInitiative.get_Range(oSheetWallbayInitiative.Cells[startrow, 1], oSheetWallbayInitiative.Cells[(dsMarketPerformance.Tables[cTables].Rows.Count + startrow), NewColumn.Count]);
                        oRange = oSheetWallbayInitiative.get_Range(OPR, OPLR);
                        oRange.Value2 = arr;

                        //Does the second table for Wallbay
                        NewColumn = new List<string>();

                        foreach (DataColumn column1 in dsMarketPerformance.Tables[cTables + 1].Columns)
                        {
                            NewColumn.Add(column1.ColumnName.ToString());
                            if (column1.ColumnName.ToString().Contains("_"))
                            {
                                columnarray = new List<string>(column1.ColumnName.ToString().Split('_'));
                                if (!string.IsNullOrEmpty(queryingcolumn))
                                {
                                    if (queryingcolumn.Equals(columnarray[0]))
                                    {
                                        groupingappears = true;
                                    }
                                    else
                                    {
                                        queryingcolumn = string.Empty;
                                    }
                                }
                                queryingcolumn = columnarray[0];
                            }
                            else
                            {
                                queryingcolumn = string.Empty;
                            }
                        }
                        dictionarycolumn = new Dictionary<string, int>();
                        secondarray = new List<string>();
                        thirdarray = new List<int>();
                        int newcolcounter = 0;
                        if (groupingappears)
                        {
                            foreach (String newcolumn in NewColumn)
                            {
                                newcolcounter = newcolcounter + 1;
                                if (newcolumn.Contains("_"))
                                {
                                    columnarray = new List<string>(newcolumn.Split('_'));
                                    firstString = string.Empty;
                                    secondString = string.Empty;
                                    firstString = columnarray[0];
                                    secondString = columnarray[1];
                                    if (!dictionarycolumn.Keys.Contains(firstString))
                                    {
                                        dictionarycolumn.Add(firstString, 1);
                                    }
                                    else
                                    {
                                        dictionarycolumn[firstString] = dictionarycolumn[firstString] + 1;
                                    }
                                    secondarray.Add(secondString);
                                    thirdarray.Add(newcolcounter);
                                }
                                else
                                {
                                    dictionarycolumn.Add(newcolumn, 0);
                                }
                            }
                        }
                        // Leaves a one-row gap between the two wall bay blocks.
                        row = row + 2;

                        column = 0;
                        strColumn = 1;
                        if (groupingappears)
                        {
                            foreach (KeyValuePair<string, int> keyvalue in dictionarycolumn)
                            {
                                strColumn = column + 1;
                                if (keyvalue.Value.ToString().Equals("0"))
                                {
                                    column = column + 1;
                                }
                                else
                                {
                                    column = column + Convert.ToInt16(keyvalue.Value);
                                }
                                oSheetWallbayInitiative.Cells[row, column] = keyvalue.Key.ToString();
                                oRange = oSheetWallbayInitiative.get_Range(oSheetWallbayInitiative.Cells[row, strColumn], oSheetWallbayInitiative.Cells[row, column]);
                                oRange.Merge(true);
                            }
                            row = row + 1;
                        }
                        else
                        {
                            for (int i1 = 0; i1 < NewColumn.Count; i1++)
                            {
                                oSheetWallbayInitiative.Cells[row, i1 + 1] = NewColumn[i1];
                            }
                        }
                        strColumn = 0;
                        foreach (string z1 in secondarray)
                        {
                            strValue = z1.ToString();
                            column = Convert.ToInt32(thirdarray[strColumn].ToString());
                            oSheetWallbayInitiative.Cells[row, column] = strValue;
                        }

                        p1 = 0;
                        row = row + 1;
                        startrow = row;
                        // Sized from table 5, with the same one-extra-row rule as the first block.
                        arr = new object[dsMarketPerformance.Tables[cTables+1].Rows.Count + 1, NewColumn.Count];

                        foreach (DataRow dr1 in dsMarketPerformance.Tables[cTables+1].Rows)
                        {
                            //Write the values from whatever selected column index you want.
                            column = 0;
                            foreach (DataColumn dc in dsMarketPerformance.Tables[cTables+1].Columns)
                            {
                                strValue = dr1[dc].ToString();

                                if (IsNumber(strValue))
                                {
                                    if (strValue.Contains("."))
                                    {
                                        arr[p1, column] = Convert.ToDecimal(strValue);
                                    }
                                    else
                                    {
                                        arr[p1, column] = Convert.ToDouble(strValue);
                                    }
                                }
                                else
                                {
                                    arr[p1, column] = strValue;
                                }
                                arr[p1, column] = strValue;
                                column++;
                            }
                            p1++;
                        }
                        OPR = oSheetWallbayInitiative.get_Range(oSheetWallbayInitiative.Cells[startrow, 1], oSheetWallbayInitiative.Cells[startrow, 1]);
                        OPLR = oSheetWallbayInitiative.get_Range(oSheetWallbayInitiative.Cells[startrow, 1], oSheetWallbayInitiative.Cells[(dsMarketPerformance.Tables[cTables+1].Rows.Count + startrow), NewColumn.Count]);
                        oRange = oSheetWallbayInitiative.get_Range(OPR, OPLR);
                        oRange.Value2 = arr;
                        ctableCount++;

                    }
                    else if (cTables == 6)
                    {
                        row = 1;
                        if (!string.IsNullOrEmpty(strMaxVoucherDate))
                        {
                            row++;
                            oRange = oSheetMarketLargeGroup.get_Range(oSheetMarketLargeGroup.Cells[row, 1], oSheetMarketLargeGroup.Cells[row, NewColumn.Count]);
                            oSheetMarketLargeGroup.Cells[row, 1] = "Data updated till " + strMaxVoucherDate;
                        }
                        row++;
                        oRange = oSheetMarketLargeGroup.get_Range(oSheetMarketLargeGroup.Cells[row, 1], oSheetMarketLargeGroup.Cells[row, NewColumn.Count]);
                        oSheetMarketLargeGroup.Cells[row, 1] = "Generated on " + DateTime.Now.ToString();

                        row = row + 2;

                        column = 0;
                        strColumn = 1;
                        if (groupingappears)
                        {
                            foreach (KeyValuePair<string, int> keyvalue in dictionarycolumn)
                            {
                                strColumn = column + 1;
                                if (keyvalue.Value.ToString().Equals("0"))
                                {
                                    column = column + 1;
                                }
                                else
                                {
                                    column = column + Convert.ToInt16(keyvalue.Value);
                                }
                                oSheetMarketLargeGroup.Cells[row, column] = keyvalue.Key.ToString();
                                oRange = oSheetMarketLargeGroup.get_Range(oSheetMarketLargeGroup.Cells[row, strColumn], oSheetMarketLargeGroup.Cells[row, column]);
                                oRange.Merge(true);
                            }
                            row = row + 1;
                        }
                        else
                        {
                            for (int i1 = 0; i1 < NewColumn.Count; i1++)
                            {
                                oSheetMarketLargeGroup.Cells[row, i1 + 1] = NewColumn[i1];
                            }
                        }
                        strColumn = 0;
                        foreach (string z1 in secondarray)
                        {
                            strValue = z1.ToString();
                            column = Convert.ToInt32(thirdarray[strColumn].ToString());
                            oSheetMarketLargeGroup.Cells[row, column] = strValue;
                        }

                        int p1 = 0;
                        row = row + 1;
                        int startrow = row;
                        object[,] arr = new object[dsMarketPerformance.Tables[cTables].Rows.Count + 1, NewColumn.Count];
                        foreach (DataRow dr1 in dsMarketPerformance.Tables[cTables].Rows)
                        {
                            //Write the values from whatever selected column index you want.
                            column = 0;
                            foreach (DataColumn dc in dsMarketPerformance.Tables[cTables].Columns)
                            {
                                strValue = dr1[dc].ToString();

                                if (IsNumber(strValue))
                                {
                                    if (strValue.Contains("."))
                                    {
                                        arr[p1, column] = Convert.ToDecimal(strValue);
                                    }
                                    else
                                    {
                                        arr[p1, column] = Convert.ToDouble(strValue);
                                    }
                                }
                                else
                                {
                                    arr[p1, column] = strValue;
                                }
                                arr[p1, column] = strValue;
                                column++;
                            }
                            p1++;
                        }
                        Excel.Range OPR, OPLR;
                        OPR = oSheetMarketLargeGroup.get_Range(oSheetMarketLargeGroup.Cells[startrow, 1], oSheetMarketLargeGroup.Cells[startrow, 1]);
                        OPLR = oSheetMarketLargeGroup.get_Range(oSheetMarketLargeGroup.Cells[startrow, 1], oSheetMarketLargeGroup.Cells[(dsMarketPerformance.Tables[cTables].Rows.Count + startrow), NewColumn.Count]);
                        oRange = oSheetMarketLargeGroup.get_Range(OPR, OPLR);
                        oRange.Value2 = arr;
                    }
                }
                else
                {
                    // A table with at most one row or column is not drawn. Its first cell is read,
                    // so a table with no rows throws here and the exception ends the loop, though
                    // the workbook is still saved in finally.
                    strMaxVoucherDate = dsMarketPerformance.Tables[cTables].Rows[0][0].ToString();
                    ctableCount++;
                }
            }
            // fileName is placed straight into window.open, so it must be a URL the browser can
            // reach.
            string strScript = "<script language=JavaScript>window.open('" + fileName + "','MarketShareReports','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }
        }
        catch (Exception exe)
        {

        }
        finally
        {
            //True indicates that the changes should be saved.
            oWB.Close(true, filePath, System.Type.Missing);

            // Closing the workbook in finally saves it to filePath (true means save changes).
            // Closing the workbooks and quitting then end the automation session whether or not
            // drawing succeeded.
            oXL.Workbooks.Close();
            oXL.Quit();
        }
    }

    /// <summary>
    /// True only when the whole string is any number of leading hyphens followed by one or more
    /// digits, commas or dots. For example, "1,234.5", "-12" and "." match, while "", "1e5" and "
    /// 12" do not.
    /// </summary>
    public bool IsNumber(string strValue)
    {
        if (System.Text.RegularExpressions.Regex.Match(strValue, @"^-*[0-9,\.]+$").Success)
        {
            return true;
        }
        return false;
    }
    protected void fillCombo()
    {
        // Octroizone
        lstOctroizone.DataSource = genClass.ExecuteSQL(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT DISTINCT OCTROIZONE AS NAME, OCTROIZONEID AS ID FROM PCustomer ORDER BY NAME");
        // Octroizone items come from the distinct zones in PCustomer, sorted by name, with no
        // settings filter.
        lstOctroizone.DataTextField = "Name";
        lstOctroizone.DataValueField = "id";
        lstOctroizone.DataBind();

        //CustomerClass
        strQuery = "select name from settings where id='PerformanceReportCustomerClass'";
        // Reads a settings value that is placed directly inside IN(...), so it must already be a
        // valid SQL list such as 1,2,3. An empty value lists every customer class.
        string strCustomerClass = genClass.ReturnScaler(connectionString, strQuery);
        strQuery = "select distinct CustomerClass as Name,CustomerClassId as id from PCUSTOMER ";
        if (!string.IsNullOrEmpty(strCustomerClass))
        {
            strQuery = strQuery + " where CustomerClassId in(" + strCustomerClass + ")";
        }
        // No leading space is needed here: the base query ends with a space, and the optional
        // filter ends with ")", which SQL Server accepts right before ORDER.
        strQuery = strQuery + "ORDER BY NAME";
        lstCustomerClass.DataSource = genClass.ExecuteSQL(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
        lstCustomerClass.DataTextField = "Name";
        lstCustomerClass.DataValueField = "id";
        // Binds with no item selected, which is why reports 6 and 7 need an explicit choice before
        // Go passes validation.
        lstCustomerClass.DataBind();
    }
}
