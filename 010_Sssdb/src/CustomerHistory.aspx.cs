/*
 * Shows a sales history report for one party, a firm or a customer group. The customer comes from
 * the CustID query string, from a typed customer whose prefixed id is in a hidden field, or from a
 * stored recent-report parameter list. btnDisplay_Click runs prCustomerHistory over ODBC, flattens
 * its result tables into one all-string DataTable with BLANK separator rows and header rows, and
 * binds it. For firms and groups it also binds a per-customer DataGrid whose item command loads
 * one member's history into a nested grid. The flattened tables go into Session with isParty,
 * ColNo, CustomerName, CustomerId and DatagridRowIndex, and the export handlers read them back, so
 * a display must run before an export in the same session. Row-bound handlers hide rows, add
 * client toggle images and right-align numbers, and Export_Master_Excel renders a DataSet as HTML
 * table markup.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Text;
using System.Data.SqlTypes;
using System.Drawing;
using CLImport;
using Excel = Microsoft.Office.Interop.Excel;
using AjaxControlToolkit;


public partial class CustomerHistory : System.Web.UI.Page
{
    /// <summary>
    /// Logger used by the click and bind handlers: their catch blocks pass ODBC exceptions to
    /// WriteToLog and do not rethrow them.
    /// </summary>
    Export exp = new Export();
    string connectionString;
    string CompName;
    /// <summary>
    /// Starts at -1 so the header row, whose RowIndex is -1, passes the colCountTwo &lt;= RowIndex
    /// test in GridView11_RowDataBound. GridView2_RowDataBound raises it once per bound row. Page
    /// fields are rebuilt on each request, so the count restarts with every postback.
    /// </summary>
    int colCountTwo = -1;
    /// <summary>
    /// Plays the same role as colCountTwo, but only for GridView1_RowDataBound. Its else branch
    /// hides the row and advances the counter.
    /// </summary>
    int colCountTwoMain = -1;
    /// <summary>
    /// Holds the firm or group customer list in btnDisplay_Click. It is replaced by a fresh
    /// procedure result in the item command and master row handlers, so its contents depend on
    /// which handler ran last.
    /// </summary>
    DataSet ds = new DataSet();
    int Oldds;
    int PageCount, colCountOne, colCountOneMain, widestData;
    string strLoginId;
    string excelHeader, excelTitle, excelTD, excelTotal, excelMainHeader, excelTable;
    GenClass objGen = new GenClass();
    /// <summary>
    /// execStmt holds the quoted, comma-separated procedure arguments of the last display and is
    /// saved as the recent-report parameter. execStmtCriteria is the readable criteria text saved
    /// with it.
    /// </summary>
    string execStmt = "", execStmtCriteria = "";
    /// <summary>
    /// Non-empty only while Page_Load replays a recent report. While it is set, btnDisplay_Click
    /// takes the customer id and the whole argument list from it instead of from the controls.
    /// </summary>
    string RecentReportParameter = "";
    /// <summary>
    /// Settings-table defaults read on every request. Page_Load turns an empty value into "0". They
    /// preselect the radio lists and become the last two procedure arguments on the query-string
    /// path.
    /// </summary>
    string strCustomerHistoryDefaultItemSequence = string.Empty;
    string strCustomerHistoryDefaultFetchItem = string.Empty;
    string strItemRCMName = string.Empty;
    /// <summary>
    /// Read by Export_Master_Excel when it decides whether a header name is cut at a "~".
    /// </summary>
    public string colGroup = "";

    /// <summary>
    /// Doubles each single quote so the value can sit inside a SQL string literal, and turns null
    /// into an empty string. For example, O'Neil becomes O''Neil.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }

    /// <summary>
    /// Rebuilds a stored argument list, such as execStmt, into a freshly quoted list. Each quoted
    /// token is unescaped and then escaped again, so the result holds only well-formed literals.
    /// Example: 'G12','u1','x''y' comes back as 'G12','u1','x''y'.
    /// </summary>
    private static string QuoteParameterList(string list)
    {
        StringBuilder sb = new StringBuilder();
        // The pattern matches a single-quoted token in which a doubled quote counts as part of the
        // token. Text outside quotes is dropped, so 'A', 5 yields only 'A'. Null input gives an
        // empty result.
        foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(list ?? "", "'((?:[^']|'')*)'"))
        {
            if (sb.Length > 0) { sb.Append(','); }
            // Group 1 of x''y is x''y. Replacing '' with ' gives x'y, and EscapeSql turns it back
            // into x''y inside new quotes, so an already escaped value is not doubled twice.
            sb.Append("'").Append(EscapeSql(m.Groups[1].Value.Replace("''", "'"))).Append("'");
        }
        return sb.ToString();
    }

    /// <summary>
    /// Adds double-submit protection and loads the settings defaults. On the first request it sets
    /// up the labels, then either shows the customer picker or runs the report at once from the
    /// CustID value. On postbacks it only restores the accordion header text.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Disables the button in the browser as soon as it is clicked and then posts back through
        // an explicit postback reference, because a disabled submit button does not submit itself.
        // A second click therefore cannot start another run while the first is pending.
        btnDisplay.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnDisplay, ""));
        btnExcel.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExcel, ""));

        // The login id is later matched inside ParentIdList with a LIKE pattern to limit which
        // firm or group members are listed.
        strLoginId = (string)(Session["LoginId"]);
        CompName = (string)(Session["CompName"]);
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        System.Data.Odbc.OdbcConnection concon = new System.Data.Odbc.OdbcConnection(connectionString);

        // An empty setting becomes "0", so the radio lists and the procedure arguments get a value
        // when the settings row is blank.
        strCustomerHistoryDefaultItemSequence = objGen.ReturnScaler(connectionString, "select Name from settings where id ='CUSTOMERHISTORYDEFAULTITEMSEQUENCE'");
        if (strCustomerHistoryDefaultItemSequence == "")
        {
            strCustomerHistoryDefaultItemSequence = "0";
        }
        strCustomerHistoryDefaultFetchItem = objGen.ReturnScaler(connectionString, "select Name from settings where id ='CUSTOMERHISTORYDEFAULTFETCHITEM'");
        if (strCustomerHistoryDefaultFetchItem == "")
        {
            strCustomerHistoryDefaultFetchItem = "0";
        }
        if (!IsPostBack)
        {
            try
            {
                // The configured classification column name is spliced into SQL with ALIAS
                // appended, so the default ITEMTYPE reads the column ITEMTYPEALIAS. Each value
                // gets a TOTAL prefix; for example, BEER becomes TOTAL BEER, the form
                // GridView1_RowDataBound matches against cell 2.
                string colNames = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from settings where id ='CUSTOMERHISTORYITEMCLASSIFICATION'");
                if (colNames.Trim() == "")
                {
                    colNames = "ITEMTYPE";
                }

                DataSet dsType = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct 'TOTAL ' + " + colNames + "ALIAS as ItemType from pitem ");
                // Kept in ViewState because GridView1_RowDataBound needs it on postbacks too, when
                // this first-request block is skipped.
                ViewState["dsItemType"] = dsType;
                rbnType.SelectedValue = strCustomerHistoryDefaultItemSequence; rbnOrderBy.SelectedValue = strCustomerHistoryDefaultFetchItem;
                strItemRCMName = objGen.getLabelName("ITEM");
                // The getLabelName result loses its last two characters before it is used in label
                // text, so each label it returns must be at least two characters long.
                lblItem.Text = strItemRCMName; lblItem.Text = lblItem.Text.Substring(0, lblItem.Text.Length - 2) + " Criteria";
                rbnType.Items[0].Text = "All " + strItemRCMName.Substring(0, strItemRCMName.Length - 2);
                rbnType.Items[1].Text = "Sale " + strItemRCMName.Substring(0, strItemRCMName.Length - 2);
                rbnOrderBy.Items[1].Text = strItemRCMName.Substring(0, strItemRCMName.Length - 2) + " Sequence";
                // CustID must be present in the query string, even if empty, because ToString on a
                // missing value throws before the checks below.
                string RequestQuery = Request.QueryString["CustID"].ToString();
                lblCustomer.Text = objGen.getLabelName("PARTY");
                if (Request.QueryString["CustID"] != "")
                {
                    // The recent-report id is the text after the last underscore; for example,
                    // DisplayRecent_17 gives 17. If the reader returns several rows, the last
                    // row's criteria and parameter win.
                    if (Request.QueryString["CustID"].Contains("DisplayRecent"))
                    {
                        OdbcDataReader SearchRs = objGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["CustID"].ToString().Substring(Request.QueryString["CustID"].ToString().LastIndexOf('_') + 1));
                        while (SearchRs.Read())
                        {
                            lblRecentCriteria.Text = SearchRs["criteria"].ToString();
                            RecentReportParameter = SearchRs["parameter"].ToString();
                        }
                        // RecentReportParameter must be set before this call and cleared after it,
                        // since btnDisplay_Click takes its replay path whenever the field is
                        // non-empty.
                        btnDisplay_Click(sender, e);
                        RecentReportParameter = "";
                    }
                    else
                    {
                        // The first letter selects the lookup: P is a party, F a firm, and
                        // anything else a customer group. The rest of the value is the id, so F12
                        // queries GROUPFIRMID '12'.
                        string strCustomerId = Request.QueryString["CustID"];
                        string strQry = "";
                        if (strCustomerId.StartsWith("P"))
                        {
                            strQry = "SELECT RTRIM(PARTY)+','+ AREA + ',' +LICENCETYPE+ ',' +LICENCENO as Name FROM PCUSTOMER WHERE CUSTOMERID ='" + EscapeSql(strCustomerId.Substring(1)) + "'";
                        }
                        else if (strCustomerId.StartsWith("F"))
                        {
                            strQry = "SELECT DISTINCT FIRMNAME as Name FROM PCUSTOMER WHERE GROUPFIRMID ='" + EscapeSql(strCustomerId.Substring(1)) + "'";
                        }
                        else
                        {
                            strQry = "SELECT DISTINCT CUSTOMERGROUP as Name FROM PCUSTOMER WHERE CUSTOMERGROUPID ='" + EscapeSql(strCustomerId.Substring(1)) + "'";
                        }
                        // With a customer fixed by the URL, the text-box picker is hidden and the
                        // looked-up name is shown instead.
                        DivCustomer.Visible = false;
                        lblCustomerNameMaster.Visible = true;
                        lblCustomerNameMaster.Text = objGen.ReturnScaler(connectionString, strQry);
                        // Runs the report immediately. btnDisplay_Click does not read its sender
                        // or event arguments, so null is accepted here.
                        btnDisplay_Click(null, EventArgs.Empty);
                    }
                }
                else
                {
                    // With no CustID, the picker is shown with a watermark built from the party
                    // label minus its last two characters.
                    TextBoxWatermarkExtender1.WatermarkText = "Enter " + lblCustomer.Text.Substring(0, lblCustomer.Text.Length - 2) + " Name (Minimum 3 character)";
                    DivCustomer.Visible = true;
                    lblCustomerNameMaster.Visible = false;
                }
            }
            catch (OdbcException)
            {
            }
            finally
            {
                if (concon.State == ConnectionState.Open) { concon.Close(); }
            }
        }
        else
        {
            // Header text added as LiteralControls in btnDisplay_Click is not rebuilt by view
            // state, so it is re-added from ViewState on postbacks. This happens only when the
            // hidden field or the CustID value matches the customer id stored at the last display.
            if (hdfCustomerid.Value.ToString() == (string)Session["CustomerId"] || Request.QueryString["CustID"].ToString() ==  (string)Session["CustomerId"])
            {
                if (ViewState["GroupName"] != null)
                {
                    accPanGroupCust.HeaderContainer.Controls.Add(new LiteralControl(ViewState["GroupName"].ToString()));
                }
                if (ViewState["customerName"] != null)
                {
                    accPanGroupTotal.HeaderContainer.Controls.Add(new LiteralControl(ViewState["customerName"].ToString()));
                }
            }
        }
    }

    /// <summary>
    /// Runs prCustomerHistory for the chosen customer, binds the flattened result and, for firms
    /// and groups, the member list. It stores the result in Session for the exports and records a
    /// recent report for typed-customer runs. The first non-empty source wins: the replayed
    /// parameter list, then the CustID query value, then the text box with its hidden id.
    /// </summary>
    protected void btnDisplay_Click(object sender, EventArgs e)
    {
        System.Data.Odbc.OdbcConnection concon = null;
        int i = 0;
        int isParty = 0;
        OdbcDataAdapter custda;
        OdbcDataAdapter cda;
        DataSet dsResult = new DataSet();
        string winPartyId = "";

        accCustHistory.Visible = true;
        // Fallback values for the procedure's last two arguments. The typed-customer path
        // overwrites them from the radio lists, and the query-string path from the settings.
        string sType = "0";
        string sOrderBy = "0";
        string sItemFetch = "0";
        string sItemSequence = "0";

        try
        {
            sType = Convert.ToString(rbnType.SelectedValue);
            sOrderBy = Convert.ToString(rbnOrderBy.SelectedValue);

            // Reads the settings again instead of using the fields set in Page_Load. Empty values
            // become "0" in sItemFetch and sItemSequence.
            strCustomerHistoryDefaultItemSequence = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from settings where id ='CUSTOMERHISTORYDEFAULTITEMSEQUENCE'");
            strCustomerHistoryDefaultFetchItem = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from settings where id ='CUSTOMERHISTORYDEFAULTFETCHITEM'");
            sItemFetch = strCustomerHistoryDefaultFetchItem;
            if (strCustomerHistoryDefaultFetchItem == "")
            {
                sItemFetch = "0";
            }
            else
            {
                sItemFetch = strCustomerHistoryDefaultFetchItem;
            }
            if (strCustomerHistoryDefaultItemSequence == "")
            {
                sItemSequence = "0";
            }
            else
            {
                sItemSequence = strCustomerHistoryDefaultItemSequence;
            }
            concon = new System.Data.Odbc.OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            DataTable dtMasterResult = new DataTable();
            // Runs only when a customer is named by the query string or the text box. Otherwise
            // nothing is bound, but the focus script at the end is still registered.
            if (Request.QueryString["CustID"] != "" || txt_customer.Text != "")
            {
                concon.Open();
                // ds gets a fresh DataSet before the customer-list query fills it, so an earlier
                // result cannot show in the member grid.
                ds = new DataSet();
                if (RecentReportParameter != "")
                {
                    // The customer id is the first comma-separated item with its quotes turned
                    // into spaces and trimmed. For a stored list 'P105','u1','D1','0','1', the
                    // first item 'P105' becomes P105.
                    string uid = RecentReportParameter.Split(',')[0].Replace('\'' , ' ').Trim();
                    winPartyId = uid;
                    if (uid != "")
                    {
                        // A G id loads the group's active customers visible to this login into ds.
                        // The procedure then runs with the replayed arguments re-quoted by
                        // QuoteParameterList, and isParty 1 makes the member grid visible further
                        // down.
                        if (uid.StartsWith("G"))
                        {
                            custda = new System.Data.Odbc.OdbcDataAdapter("select distinct PCustomer.CustomerId,PARTYHISTORY as Party from PCustomer,CUSTOMERDIVISIONSALESMAN where PCustomer.customerid = CUSTOMERDIVISIONSALESMAN.CustomerId and ParentIdList like '%" + strLoginId + "%' and CUSTOMERGROUPID ='" + uid.Substring(1) + "' and IsActive ='1'", concon);
                            // A CommandTimeout of 0 means no time limit, so a long procedure run
                            // is not cut off by the driver default.
                            custda.SelectCommand.CommandTimeout = 0;
                            // Records a step marker in Session before each fill.
                            Session["ErrorPosition"] = "before EXEC prCustomerHistory ";
                            custda.Fill(ds);

                            cda = new System.Data.Odbc.OdbcDataAdapter("EXEC prCustomerHistory " + QuoteParameterList(RecentReportParameter), concon);
                            cda.SelectCommand.CommandTimeout = 0;
                            Session["ErrorPosition"] = "After EXEC prCustomerHistory ";
                            cda.Fill(dsResult);
                            isParty = 1;
                        }
                        else if (uid.StartsWith("F"))
                        {
                            custda = new OdbcDataAdapter("select distinct PCustomer.CustomerId,PARTYHISTORY as Party from PCustomer,CUSTOMERDIVISIONSALESMAN where PCustomer.customerid = CUSTOMERDIVISIONSALESMAN.CustomerId and ParentIdList like '%" + strLoginId + "%' and GroupFirmId ='" + uid.Substring(1) + "' and IsActive ='1'", concon);
                            custda.SelectCommand.CommandTimeout = 0;
                            Session["ErrorPosition"] = "After EXEC prCustomerHistory";
                            custda.Fill(ds);
                            cda = new System.Data.Odbc.OdbcDataAdapter("EXEC prCustomerHistory " + QuoteParameterList(RecentReportParameter), concon);
                            cda.SelectCommand.CommandTimeout = 0;
                            Session["ErrorPosition"] = "After EXEC prCustomerHistory";
                            cda.Fill(dsResult);
                            isParty = 1;
                        }
                        else if (uid.StartsWith("P"))
                        {
                            cda = new System.Data.Odbc.OdbcDataAdapter("EXEC prCustomerHistory " + QuoteParameterList(RecentReportParameter), concon);
                            cda.SelectCommand.CommandTimeout = 0;
                            Session["ErrorPosition"] = "After EXEC prCustomerHistory";
                            cda.Fill(dsResult);
                            isParty = 0;
                        }
                    }
                }
                else if (Request.QueryString["CustID"] != "" && Request.QueryString["CustID"].Contains("DisplayRecent") == false)
                {
                    if (Request.QueryString["CustID"].ToString().StartsWith("G"))
                    {
                        custda = new System.Data.Odbc.OdbcDataAdapter("select distinct PCustomer.CustomerId,PARTYHISTORY as Party from PCustomer,CUSTOMERDIVISIONSALESMAN where PCustomer.customerid = CUSTOMERDIVISIONSALESMAN.CustomerId and ParentIdList like '%" + strLoginId + "%' and CUSTOMERGROUPID ='" + EscapeSql(Request.QueryString["CustID"].Substring(1)) + "' and IsActive ='1'", concon);
                        custda.SelectCommand.CommandTimeout = 0;
                        Session["ErrorPosition"] = "After EXEC prCustomerHistory";
                        custda.Fill(ds);

                        // The first argument keeps the prefix letter, and the last two come from
                        // the settings defaults. The same argument text is saved to execStmt so a
                        // replay can rebuild the call.
                        cda = new System.Data.Odbc.OdbcDataAdapter("EXEC prCustomerHistory '" + EscapeSql(Request.QueryString["CustID"]) + "','" + strLoginId + "','" + Session["SelDevision"] + "','" + sItemFetch + "','" + sItemSequence + "'", concon);
                        execStmt = "'" + EscapeSql(Request.QueryString["CustID"]) + "','" + strLoginId + "','" + Session["SelDevision"] + "','" + sItemFetch + "','" + sItemSequence + "'";
                        cda.SelectCommand.CommandTimeout = 0;
                        Session["ErrorPosition"] = "After EXEC prCustomerHistory";
                        cda.Fill(dsResult);
                        isParty = 1;
                    }
                    else if (Request.QueryString["CustID"].ToString().StartsWith("F"))
                    {
                        custda = new System.Data.Odbc.OdbcDataAdapter("select distinct PCustomer.CustomerId,PARTYHISTORY as Party from PCustomer,CUSTOMERDIVISIONSALESMAN where PCustomer.customerid = CUSTOMERDIVISIONSALESMAN.CustomerId and ParentIdList like '%" + strLoginId + "%' and GroupFirmId ='" + EscapeSql(Request.QueryString["CustID"].Substring(1)) + "' and IsActive ='1'", concon);
                        custda.SelectCommand.CommandTimeout = 0;
                        Session["ErrorPosition"] = "After EXEC prCustomerHistory";
                        custda.Fill(ds);

                        cda = new System.Data.Odbc.OdbcDataAdapter("EXEC prCustomerHistory '" + EscapeSql(Request.QueryString["CustID"]) + "','" + strLoginId + "','" + Session["SelDevision"] + "','" + sItemFetch + "','" + sItemSequence + "'", concon);
                        execStmt = "'" + EscapeSql(Request.QueryString["CustID"]) + "','" + strLoginId + "','" + Session["SelDevision"] + "','" + sItemFetch + "','" + sItemSequence + "'";
                        cda.SelectCommand.CommandTimeout = 0;
                        Session["ErrorPosition"] = "After EXEC prCustomerHistory";
                        cda.Fill(dsResult);
                        isParty = 1;
                    }
                    else if (Request.QueryString["CustID"].ToString().StartsWith("P"))
                    {
                        cda = new System.Data.Odbc.OdbcDataAdapter("EXEC prCustomerHistory '" + EscapeSql(Request.QueryString["CustID"]) + "','" + strLoginId + "','" + Session["SelDevision"] + "','" + sItemFetch + "','" + sItemSequence + "'", concon);
                        execStmt = "'" + EscapeSql(Request.QueryString["CustID"]) + "','" + strLoginId + "','" + Session["SelDevision"] + "','" + sItemFetch + "','" + sItemSequence + "'";
                        cda.SelectCommand.CommandTimeout = 0;
                        Session["ErrorPosition"] = "After EXEC prCustomerHistory";
                        cda.Fill(dsResult);
                        isParty = 0;
                    }
                    // Kept with its prefix; the later branches and Session CustomerId use it in
                    // that form.
                    winPartyId = Request.QueryString["CustID"];
                }
                else if (txt_customer.Text != "")
                {
                    // The hidden field carries the prefixed id of the customer typed into the text
                    // box. On this path the last two procedure arguments are the radio-list
                    // selections.
                    winPartyId = hdfCustomerid.Value.ToString();
                    if (hdfCustomerid.Value.ToString().StartsWith("G"))
                    {
                        custda = new System.Data.Odbc.OdbcDataAdapter("select distinct PCustomer.CustomerId,PARTYHISTORY as Party from PCustomer,CUSTOMERDIVISIONSALESMAN where PCustomer.customerid = CUSTOMERDIVISIONSALESMAN.CustomerId and ParentIdList like '%" + strLoginId + "%' and CUSTOMERGROUPID ='" + EscapeSql(hdfCustomerid.Value.ToString().Substring(1)) + "' and IsActive ='1'", concon);
                        custda.SelectCommand.CommandTimeout = 0;
                        Session["ErrorPosition"] = "After EXEC prCustomerHistory";
                        custda.Fill(ds);

                        cda = new System.Data.Odbc.OdbcDataAdapter("EXEC prCustomerHistory '" + EscapeSql(hdfCustomerid.Value.ToString()) + "','" + strLoginId + "','" + Session["SelDevision"] + "','" + EscapeSql(sType) + "','" + EscapeSql(sOrderBy) + "'", concon);
                        execStmt = "'" + EscapeSql(hdfCustomerid.Value.ToString()) + "','" + strLoginId + "','" + Session["SelDevision"] + "','" + EscapeSql(sType) + "','" + EscapeSql(sOrderBy) + "'";
                        cda.SelectCommand.CommandTimeout = 0;
                        Session["ErrorPosition"] = "After EXEC prCustomerHistory";
                        cda.Fill(dsResult);
                        isParty = 1;
                    }
                    else if (hdfCustomerid.Value.ToString().StartsWith("F"))
                    {
                        custda = new System.Data.Odbc.OdbcDataAdapter("select distinct PCustomer.CustomerId,PARTYHISTORY as Party from PCustomer,CUSTOMERDIVISIONSALESMAN where PCustomer.customerid = CUSTOMERDIVISIONSALESMAN.CustomerId and ParentIdList like '%" + strLoginId + "%' and GroupFirmId ='" + EscapeSql(hdfCustomerid.Value.ToString().Substring(1)) + "' and IsActive ='1'", concon);
                        custda.SelectCommand.CommandTimeout = 0;
                        Session["ErrorPosition"] = "After EXEC prCustomerHistory";
                        custda.Fill(ds);

                        cda = new System.Data.Odbc.OdbcDataAdapter("EXEC prCustomerHistory '" + EscapeSql(hdfCustomerid.Value.ToString()) + "','" + strLoginId + "','" + Session["SelDevision"] + "','" + EscapeSql(sType) + "','" + EscapeSql(sOrderBy) + "'", concon);
                        execStmt = "'" + EscapeSql(hdfCustomerid.Value.ToString()) + "','" + strLoginId + "','" + Session["SelDevision"] + "','" + EscapeSql(sType) + "','" + EscapeSql(sOrderBy) + "'";
                        cda.SelectCommand.CommandTimeout = 0;
                        Session["ErrorPosition"] = "After EXEC prCustomerHistory";
                        cda.Fill(dsResult);
                        isParty = 1;
                    }
                    else if (hdfCustomerid.Value.ToString().StartsWith("P"))
                    {
                        string strCustomerHistory = "EXEC prCustomerHistory '" + EscapeSql(hdfCustomerid.Value.ToString()) + "','" + strLoginId + "','" + Session["SelDevision"] + "','" + EscapeSql(sType) + "','" + EscapeSql(sOrderBy) + "'";
                        cda = new System.Data.Odbc.OdbcDataAdapter(strCustomerHistory, concon);
                        execStmt = "'" + EscapeSql(hdfCustomerid.Value.ToString()) + "','" + strLoginId + "','" + Session["SelDevision"] + "','" + EscapeSql(sType) + "','" + EscapeSql(sOrderBy) + "'";
                        cda.SelectCommand.CommandTimeout = 0;
                        Session["ErrorPosition"] = "After EXEC prCustomerHistory";
                        cda.Fill(dsResult);
                        isParty = 0;
                    }
                }
                string strCustomerName = "";
                
                // Returns when no customer id was found. The finally block still closes the
                // connection, but the focus script after it is not registered.
                if (string.IsNullOrEmpty(winPartyId))
                    return;
                // Looks up the display name by the same prefix rules as Page_Load. Only P and F
                // are checked, so every other prefix is treated as a customer group.
                if (winPartyId.StartsWith("P"))
                {
                    strCustomerName = "SELECT PARTYHISTORY as Name FROM PCUSTOMER WHERE CUSTOMERID ='" + EscapeSql(winPartyId.Substring(1)) + "'";
                }
                else if (winPartyId.StartsWith("F"))
                {
                    strCustomerName = "SELECT DISTINCT FIRMNAME as Name FROM PCUSTOMER WHERE GROUPFIRMID ='" + EscapeSql(winPartyId.Substring(1)) + "'";
                }
                else
                {
                    strCustomerName = "SELECT DISTINCT CUSTOMERGROUP as Name FROM PCUSTOMER WHERE CUSTOMERGROUPID ='" + EscapeSql(winPartyId.Substring(1)) + "'";
                }
                string customerName = objGen.ReturnScaler(connectionString, strCustomerName);
                // Session CustomerId is what Page_Load compares on postback before it restores the
                // header text, and CustomerName names the export.
                Session["CustomerName"] = customerName;
                Session["CustomerId"] = winPartyId;
                execStmtCriteria = "";
                // A party shows its own name on the totals pane and hides the member pane. A firm
                // or group shows its name on the member pane and the literal Firm Total or Group
                // Total on the totals pane. The same texts go to ViewState for the postback
                // restore.
                if (winPartyId.StartsWith("P"))
                {
                    ViewState["customerName"] = customerName;
                    ViewState["GroupName"] = "";
                    accPanGroupTotal.HeaderContainer.Controls.Add(new LiteralControl(customerName));
                    accPanGroupCust.Visible = false;
                    // For a party, the criteria prefix is the party label minus its last two
                    // characters, with no trailing space, unlike FIRM and GROUP.
                    execStmtCriteria = lblCustomer.Text.Substring(0,lblCustomer.Text.Length-2);
                }
                else if (winPartyId.StartsWith("F"))
                {
                    ViewState["GroupName"] = customerName;
                    ViewState["customerName"] = "Firm Total";
                    accPanGroupTotal.HeaderContainer.Controls.Add(new LiteralControl("Firm Total"));
                    accPanGroupCust.Visible = true;
                    accPanGroupCust.HeaderContainer.Controls.Add(new LiteralControl(customerName));
                    execStmtCriteria = "FIRM ";
                }
                else
                {
                    ViewState["GroupName"] = customerName;
                    ViewState["customerName"] = "Group Total";
                    accPanGroupCust.Visible = true;
                    accPanGroupCust.HeaderContainer.Controls.Add(new LiteralControl(customerName));
                    accPanGroupTotal.HeaderContainer.Controls.Add(new LiteralControl("Group Total"));
                    execStmtCriteria = "GROUP ";
                }
                // The member list fills the DataGrid only for firms and groups. Its item command
                // later loads one member's history on demand.
                if (isParty == 1)
                {
                    dgGroupCustomerHistory.Visible = true;
                    dgGroupCustomerHistory.DataSource = ds.Tables[0];
                    dgGroupCustomerHistory.DataBind();
                }
                else
                {
                    dgGroupCustomerHistory.Visible = false;
                }

                // dtMasterResult takes the first result table's column names, all typed as string.
                // Later tables' header names and the BLANK marker can therefore be stored in the
                // same columns.
                for (i = 0; i < dsResult.Tables[0].Columns.Count; i++)
                {
                    dtMasterResult.Columns.Add(dsResult.Tables[0].Columns[i].ColumnName, System.Type.GetType("System.String"));
                }
                object[] values = new object[dsResult.Tables[0].Columns.Count];

                // Each row is copied as strings into a new array. A null database value becomes an
                // empty string through ToString.
                foreach (DataRow row in dsResult.Tables[0].Rows)
                {
                    values = new object[dsResult.Tables[0].Columns.Count];
                    for (i = 0; i < dsResult.Tables[0].Columns.Count; i++)
                    {
                        values[i] = row[i].ToString();
                    }
                    dtMasterResult.Rows.Add(values);
                }

                // Each later table is appended after two BLANK separator rows and one row of its
                // column names. For example, a 3-column first table with 2 rows and a second table
                // with 1 row give 2 data rows, 2 BLANK rows, 1 name row and 1 data row: 6 rows in
                // all.
                for (int ctr = 1; ctr < dsResult.Tables.Count; ctr++)
                {
                    // Clears as many slots as the previous table had columns, then puts BLANK in
                    // column 0, the marker that the row handlers and Export_Master_Excel key on.
                    // Rows.Add copies the array, so adding it twice gives two separate rows.
                    for (i = 0; i < dsResult.Tables[ctr-1].Columns.Count; i++)
                    {
                        values[i] = "";
                    }
                    values[0] = "BLANK";
                    dtMasterResult.Rows.Add(values);  //Add Blank Rows
                    dtMasterResult.Rows.Add(values);  //Add Blank Rows
                    // Later tables must have no more columns than the first, since dtMasterResult
                    // has only the first table's columns and Rows.Add rejects a longer array.
                    for (i = 0; i < dsResult.Tables[ctr].Columns.Count; i++)
                    {
                        values[i] = dsResult.Tables[ctr].Columns[i].ColumnName.ToString();
                    }
                    dtMasterResult.Rows.Add(values);  //Add Header Columns Name
                    foreach (DataRow row in dsResult.Tables[ctr].Rows)
                    {
                        values = new object[dsResult.Tables[ctr].Columns.Count];
                        for (i = 0; i < dsResult.Tables[ctr].Columns.Count; i++)
                        {
                            values[i] = row[i].ToString();
                        }
                        dtMasterResult.Rows.Add(values);
                    }
                }
                DataSet MainDs = new DataSet();
                MainDs.Tables.Add(dtMasterResult);
                txtHiddenMain.Value = "";
                // DataSetMain, isParty and ColNo are what btnExcel_Click and btnText_Click read
                // back, so an export depends on this display having run in the session.
                Session["DataSetMain"] = MainDs;
                Session["isParty"] = isParty;
                Session["ColNo"] = MainDs.Tables[0].Columns.Count;
                
                grdCustAndTotal.DataSource = null;
                int k = 0;
                // Copies each total row's figures up into its heading row. A Brand ending in ZZZZ
                // marks a heading, and k keeps the first one seen, with zero meaning none pending.
                // The next Brand ending in TOTAL copies columns 1 onward into row k and resets k.
                // Example: row 3 BEERZZZZ and row 7 BEER TOTAL copy row 7's figures into row 3.
                for (int i1 = 0; i1 < dtMasterResult.Rows.Count; i1++)
                {
                    if (!String.IsNullOrEmpty(dtMasterResult.Rows[i1]["Brand"].ToString()))
                    {
                        string js = dtMasterResult.Rows[i1]["Brand"].ToString();
                        if (js.ToUpper().Contains("ZZZZ") == true || js.ToUpper().Contains("TOTAL") == true)
                        {
                            // A Brand containing ZZZZ or TOTAL must be at least five characters
                            // long, since the last four and the last five characters are both
                            // taken.
                            string newData = js.Substring(js.Length - 4, 4);
                            string newData1 = dtMasterResult.Rows[i1]["Brand"].ToString().Substring(dtMasterResult.Rows[i1]["Brand"].ToString().Length - 5, 5);
                            if (newData.ToUpper() == "ZZZZ" && k == 0)
                            {
                                k = i1;
                            }
                            if (newData1.ToUpper() == "TOTAL")
                            {
                                for (int j1 = 1; j1 < dtMasterResult.Columns.Count; j1++)
                                {
                                    dtMasterResult.Rows[k][j1] = dtMasterResult.Rows[i1][j1];
                                }
                                k = 0;
                            }
                        }
                    }
                }
                grdCustAndTotal.DataSource = dtMasterResult;
                grdCustAndTotal.DataBind();

                //Recent Report
                if (RecentReportParameter == "" && Request.QueryString["CustID"] == "")
                {
                    // Recorded only for the text-box path, meaning no replay and no CustID.
                    // SubMenu must be in Session; its value is appended to the procedure name to
                    // form the stored report key.
                    var SubMenu = Session["SubMenu"].ToString();
                    // Gives criteria text such as GROUP : <name>, Division: <division>, saved next
                    // to execStmt so the replay can label its run.
                    execStmtCriteria = execStmtCriteria + ": " + customerName + ", Division: " + (string)(Session["Division"]);
                    objGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)(Session["UserId"]), DateTime.Now.ToString(), objGen.getPageHeading(Path.GetFileName(Request.Path), 0), "0", "prCustomerHistory_" + SubMenu, execStmt, execStmtCriteria, "");
                }
            }
        }
        catch (OdbcException ex)
        {
            // Only ODBC exceptions are caught and logged here; other exceptions propagate after
            // the finally block closes the connection.
            exp.WriteToLog("CustomerHistory.aspx.cs :btnDisplay_Click()", ex.ToString());
        }
        finally
        {
            if (concon.State == ConnectionState.Open) { concon.Close(); }
        }
        // Registered after the finally block, so the focus script runs after a logged ODBC error
        // but not after the early return.
        this.Page.RegisterStartupScript("onload", "<script>document.getElementById('txt_customer').focus();</script>");
    }
    /// <summary>
    /// Writes the currently shown data to a file in the web folder as HTML table markup that a
    /// spreadsheet can open, then opens it in a new browser window. It depends on Session values
    /// left by btnDisplay_Click, and for the member pane on those left by the item command.
    /// </summary>
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in CustomerHistory.aspx.cs :btnExcel_Click()";
        Session["ErrorPosition"] = "Before Export()";
        try
        {
            if (txt_customer.Text != "" || Request.QueryString["CustID"] != "")
            {
                // Session ColNo must exist, which holds only after a display has run in this
                // session.
                colCountOneMain = int.Parse(Session["ColNo"].ToString());
                Export objExport = new Export();

                // The file name joins the user name and a timestamp formatted as yyyyMMMddhhmmss
                // with the .xls extension.
                string filePath = (string)(Session["UserName"]) + "_CustomerHistory_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                
                String reportName = "Customer History";
                string CName1 = "", strPartyName1 = "";
                String Control = String.Empty, SubControl1 = String.Empty, WC = String.Empty;
                String ReportTitle = String.Empty, Criteria = String.Empty;
                string Str = string.Empty;

                string filePhysicalPath = string.Empty;
                // MapPath resolves the name against the current request's folder. An existing file
                // is deleted so that AppendText below starts a fresh file.
                filePhysicalPath = Server.MapPath(filePath);

                if (System.IO.File.Exists(filePhysicalPath))
                {
                    File.Delete(filePhysicalPath);
                }
                StringWriter stw = new StringWriter();
                HtmlTextWriter htextw = new HtmlTextWriter(stw);
                StreamWriter myWriter1;
                DataSet ds = new DataSet();
                // With isParty 0 the combined party table is exported under the customer name.
                // Otherwise the accordion decides: pane 0 is the member drilled into, stored as
                // Session DataSet, and any other pane is the firm or group total under its name.
                if (int.Parse(Session["isParty"].ToString()) == 0)
                {
                    ds = (DataSet)Session["DataSetMain"];
                    CName1 = (string)ViewState["customerName"];
                }
                else
                {
                    if (accCustHistory.SelectedIndex == 0)
                    {
                        ds = (DataSet)Session["DataSet"];
                        CName1 = (string)Session["CustomerName"];
                    }
                    else
                    {
                        ds = (DataSet)Session["DataSetMain"];
                        CName1 = (string)ViewState["GroupName"];
                    }
                }

                if (ds != null)
                {
                    DataSet DSNew = new DataSet();
                    DSNew = objGen.DataTableToDataSet(ds.Tables[0]);
                    // Arguments map by position: the customer or group name becomes Control, the
                    // empty SubControl1 becomes WC, and the empty WC becomes Criteria in
                    // Export_Master_Excel.
                    Str = Export_Master_Excel(System.Configuration.ConfigurationSettings.AppSettings["CompName"], reportName, CName1, SubControl1, WC, DSNew, true, true);
                    myWriter1 = File.AppendText(filePhysicalPath);
                    myWriter1.WriteLine(Str);
                    myWriter1.Close();

                    // The browser opens the written file by its relative name. The window only
                    // appears if the page output reaches the client with this startup script.
                    string onLoadScript1 = "<script language=JavaScript>window.open('" + filePath + "','CustomerHistory','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                    // Keyed registration stops a second copy of the script when the key is already
                    // registered in this request.
                    if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                    {
                        ClientScript.RegisterStartupScript(this.GetType(), "clientScript", onLoadScript1);
                    }
                    // Rebinds the visible grid from the exported table, following the same isParty
                    // and pane choice as above.
                    if (int.Parse(Session["isParty"].ToString()) == 0)
                    {
                        grdCustAndTotal.DataSource = null;
                        grdCustAndTotal.DataSource = ds.Tables[0];
                        grdCustAndTotal.DataBind();
                    
                    }
                    else
                    {
                        if (accCustHistory.SelectedIndex == 0)
                        {
                            // DatagridRowIndex is set by the item command, so this finds the
                            // nested grid inside the member row that was drilled into.
                            int i = int.Parse(Session["DatagridRowIndex"].ToString());
                            GridView grdGroupFirm = (GridView)dgGroupCustomerHistory.Items[i].FindControl("grdGroupFirm");
                            grdGroupFirm.DataSource = ds.Tables[0];
                            grdGroupFirm.DataBind();
                        }
                        else if (accCustHistory.SelectedIndex == 1)
                        {
                            grdCustAndTotal.DataSource = null;
                            grdCustAndTotal.DataSource = ds.Tables[0];
                            grdCustAndTotal.DataBind();
                        }
                    }
                }
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("CustomerHistory.aspx.cs :btnExcel_Click()", ex.ToString());
        }
    }
    /// <summary>
    /// Sends the same chosen data as a text attachment built by Export.Export_To_Text, replacing
    /// the page output with that text. The data selection follows the same isParty and pane rules
    /// as btnExcel_Click.
    /// </summary>
    protected void btnText_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in CustomerHistory.aspx.cs :btnText_Click()";
        Session["ErrorPosition"] = "Before Export()";
        try
        {
            if (txt_customer.Text != "" || Request.QueryString["CustID"] != "")
            {
                string CName1 = "";
                Export objExport = new Export();
                string Str = "";

                DataSet ds = new DataSet();
                if (int.Parse(Session["isParty"].ToString()) == 0)
                {
                    ds = (DataSet)Session["DataSetMain"];
                    CName1 = (string)ViewState["customerName"];
                }
                else
                {
                    if (accCustHistory.SelectedIndex == 0)
                    {
                        ds = (DataSet)Session["DataSet"];
                        CName1 = (string)Session["CustomerName"];
                    }
                    else
                    {
                        ds = (DataSet)Session["DataSetMain"];
                        CName1 = (string)ViewState["GroupName"];
                    }
                }
                if (ds != null)
                {
                    // Clears the buffered page output so the response body holds only the exported
                    // text. The content-disposition header names the download after the user id
                    // and a timestamp.
                    Response.Clear();
                    Response.AddHeader("content-disposition", "attachment;filename=" + (string)(Session["UserId"]) + "_CustomerHistory_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".txt");
                    Response.Charset = "";
                    Response.ContentType = "application/vnd.text";
                    Session["ErrorPosition"] = "Before Export_To_Text()";

                    DataSet DSNew = new DataSet();
                    DSNew = objGen.DataTableToDataSet(ds.Tables[0]);
                    // CompName comes from Session here, whereas the spreadsheet export passes the
                    // CompName application setting, which Export_Master_Excel then clears.
                    Str = objExport.Export_To_Text(CompName, "Customer History", CName1, "", "", DSNew, true, true);
                    Response.Write(Str);
                    // Response.End ends the response right after the text is written.
                    Response.End();

                    if (int.Parse(Session["isParty"].ToString()) == 0)
                    {
                        grdCustAndTotal.DataSource = null;
                        grdCustAndTotal.DataSource = ds.Tables[0];
                        grdCustAndTotal.DataBind();
                    }
                    else
                    {
                        if (accCustHistory.SelectedIndex == 0)
                        {
                            int i = int.Parse(Session["DatagridRowIndex"].ToString());
                            GridView grdGroupFirm = (GridView)dgGroupCustomerHistory.Items[i].FindControl("grdGroupFirm");
                            grdGroupFirm.DataSource = ds.Tables[0];
                            grdGroupFirm.DataBind();
                        }
                        else if (accCustHistory.SelectedIndex == 1)
                        {
                            grdCustAndTotal.DataSource = null;
                            grdCustAndTotal.DataSource = ds.Tables[0];
                            grdCustAndTotal.DataBind();
                        }
                    }
                }
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("CustomerHistory.aspx.cs :btnText_Click()", ex.ToString());
        }
    }
    /// <summary>
    /// Opens the add-favourite page in a pop-up for this report, passing a fixed control id, the
    /// report title, an empty quoted selection, a fixed report heading and the user id.
    /// </summary>
    protected void lnkBtnFavoutrite_Click(object sender, EventArgs e)
    {
        string controlId = "506";
        string rptTitle, rptOption, rptRefine, rptSortOrder;
        string reportHead;
        string selection;
        rptTitle = "";
        rptOption = "";
        rptRefine = "";
        rptSortOrder = "";
        reportHead = "WISE: CRITERIA:";
        selection = "";

        // Empties the shared strSql key and the user-specific selection key in Session before the
        // favourite page opens.
        Session["strSql"] = "";
        Session["selection" + (string)(Session["UserId"])] = "";
        string ReportURL = "AddFavouriteReport.aspx?ControlId=" + controlId + "&RptTitle=Customer History" + "&selection='" + selection + "'" + "&ReportHead=" + reportHead + "&ID=" + (string)(Session["UserId"]);
        // Opens an empty window first and then sets its location, so the pop-up gets the size and
        // scrollbar options before it loads the URL.
        string strPop = "<Script language=javascript>" +
            "mywin=window.open" + @"(""""" + "," + @"""_blank""" + "," + "\"status=no,scrollbars=1,width=650,height=500,left=200,top=200\"" + ");"
            + "mywin.location.href=" + @"""" + ReportURL + "\";"
            + "mywin.focus();</script>";
        // Response.Write puts the script ahead of the page markup in the response.
        Response.Write(strPop);
    }    
    /// <summary>
    /// Formats rows of the combined customer and total grid. It hides empty rows and rows whose
    /// cell 1 holds TOTAL, shows rows for the item-type totals from dsItemType, turns BLANK rows
    /// into separators and adds ToggleMain images. Every row must have at least 17 cells, since
    /// cell 16 is always touched.
    /// </summary>
    protected void GridView1_RowDataBound(Object sender, GridViewRowEventArgs e)
    {      
      
        DataSet dsItemType = (DataSet)ViewState["dsItemType"];
        // Rows whose index is below colCountTwoMain are hidden and the counter advances. The value
        // PreviousYear in the hidden field lets all rows through.
        if (colCountTwoMain <= e.Row.RowIndex || txtHiddenMain.Value == "PreviousYear")
        {
            if (e.Row.RowType == DataControlRowType.Header)
            {
                // Cell 16 of the header is emptied after its width is set from its text, at 10
                // pixels per character; a 7-character heading becomes 70 pixels wide.
                e.Row.Cells[16].BorderStyle = System.Web.UI.WebControls.BorderStyle.None;              
                int headWth = e.Row.Cells[16].Text.Length * 10;
                e.Row.Cells[16].Width = Unit.Pixel(headWth);
                e.Row.Cells[16].Text = "";                
                // A header whose cell 1 reads BLANK gets no toggle image. Any other header gets a
                // ToggleMain image with its row index and section 1.
                if (e.Row.Cells[1].Text == "BLANK")
                {
                    e.Row.Cells[0].Text = "";
                }
                else
                {
                    //Only For Header 'imgTab' - +(Click) Function
                    e.Row.Cells[0].Text = "<table><tr><td><img ID='imgTab' onclick='javascript:ToggleMain(this, " + e.Row.RowIndex + ",1);'  src='plus.gif' /></td></tr></table>";
                }
            }


            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                if (e.Row.Cells.Count > 0)
                {
                    // A row counts as a separator when cell 1 is BLANK and cell 2 is empty, shown
                    // as &nbsp;, or when both cells are blank. It turns aqua only if every cell
                    // from 2 up to the second-to-last is also &nbsp;.
                    if ((e.Row.Cells[1].Text == "BLANK" && e.Row.Cells[2].Text == "&nbsp;") || (e.Row.Cells[1].Text.Trim() == "" && e.Row.Cells[2].Text.Trim() == ""))
                    {
                        bool flag = false;
                        for (int i = 2; i < e.Row.Cells.Count - 1; i++)
                        {
                            if (e.Row.Cells[i].Text.Trim() != "&nbsp;")
                            {
                                flag = true;
                            }
                        }
                        if (!flag)
                        {
                            e.Row.BackColor = Color.Aqua;
                        }
                    }
                  
                }

                // The checks run in order and the first match wins. An empty cell 1 is hidden, a
                // TOTAL row is hidden, a BLANK row is cleared into a borderless spacer, and a ZZZZ
                // heading gets its toggle.
                if (e.Row.Cells[1].Text == "&nbsp;")
                {
                    e.Row.Style["display"] = "none";
                }
                else if (e.Row.Cells[1].Text.Contains("TOTAL"))
                {
                    e.Row.Style["display"] = "none";
                }

                else if (e.Row.Cells[1].Text == "BLANK")
                {
                    e.Row.Cells[0].Text = "";
                    e.Row.Cells[1].Text = "";
                    e.Row.BorderStyle = BorderStyle.None;
                }
                else if (e.Row.Cells[1].Text.Contains("ZZZZ")&&e.Row.Cells[0].Text=="")
                {
                    // Removes the ZZZZ marker from the shown text and gives the heading row a
                    // ToggleMain image keyed by its row index.
                    e.Row.Cells[1].Text = e.Row.Cells[1].Text.Replace("ZZZZ", "");
                    e.Row.Cells[0].Text = "<table><tr><td><img ID='imgTab' onclick='javascript:ToggleMain(this, " + e.Row.RowIndex + ",1);'  src='plus.gif' /></td></tr></table>";
                }
                
                // Right-aligns cells made only of digits, commas and dots, such as 1,234.50. An
                // empty text also matches, but &nbsp; does not.
                for (int i = 0; i < e.Row.Cells.Count; i++)
                {
                    if (System.Text.RegularExpressions.Regex.IsMatch(e.Row.Cells[i].Text.Trim(), "^[0-9,.]*$"))
                        e.Row.Cells[i].HorizontalAlign = HorizontalAlign.Right;
                }

                // A row whose cell 2 equals one of the TOTAL item-type values from Page_Load is
                // shown again, even if a rule above hid it. This lets item-type totals stay
                // visible while other total rows are hidden.
                DataRow[] drs = dsItemType.Tables[0].Select("[ItemType] = '" + e.Row.Cells[2].Text + "'");
                if (drs.Length > 0)
                {
                    e.Row.Style["display"] = "";
                }

                e.Row.Cells[16].BorderStyle = BorderStyle.None;
                return;
            }
        }
        else
        {
            // Rows below the counter are hidden, and the counter advances so the next row index is
            // compared against the new value.
            colCountTwoMain++;
            e.Row.Visible = false;
        }
    }
    /// <summary>
    /// Formats rows of the nested per-member grid. It works like GridView1_RowDataBound but uses
    /// Toggle with a page number derived from the drilled row, tints rows with empty cells, and
    /// shows only the TOTAL BEER and TOTAL WINE rows by name.
    /// </summary>
    protected void GridView11_RowDataBound(Object sender, GridViewRowEventArgs e)
    {
        // The page number passed to Toggle is the drilled member row plus 2; for example,
        // DatagridRowIndex 3 gives 5. It is 1 before any member has been drilled into.
        int setPage = 1;
        if (Session["DatagridRowIndex"] != null)
        {
            setPage = int.Parse(Session["DatagridRowIndex"].ToString()) + 2;
        }
        if (colCountTwo <= e.Row.RowIndex || txtHidden.Value == "PreviousYear")
        {
            if (e.Row.RowType == DataControlRowType.Header)
            {
                e.Row.Cells[16].BorderStyle = System.Web.UI.WebControls.BorderStyle.None;
                int headWth = e.Row.Cells[16].Text.Length * 10;
                e.Row.Cells[16].Width = Unit.Pixel(headWth);
                e.Row.Cells[16].Text = "";                
                if (e.Row.Cells[1].Text == "BLANK")
                {
                    e.Row.Cells[0].Text = "";
                }
                else
                {
                    //Only For Header 'imgTab' - +(Click) Function
                    e.Row.Cells[0].Text = "<table><tr><td><img ID='imgTab' onclick='javascript:Toggle(this, " + e.Row.RowIndex + "," + setPage + ");'  src='plus.gif' /></td></tr></table>";
                }
            }
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                if (e.Row.Cells.Count > 0)
                {
                    // A row turns aqua if any cell except the last has an empty Text.
                    bool flag = false;
                    for (int i = 0; i < e.Row.Cells.Count - 1; i++)
                    {
                        if (string.IsNullOrEmpty(e.Row.Cells[i].Text))
                        {
                            flag = true;
                        }
                    }
                    if (flag)
                    {
                        e.Row.BackColor = Color.Aqua;
                    }
                }


                // Here only an empty cell 1 hides a row. Rows with TOTAL in cell 1 stay visible,
                // unlike the combined grid.
                if (e.Row.Cells[1].Text == "&nbsp;")
                {
                    e.Row.Style["display"] = "none";
                }
                else if (e.Row.Cells[1].Text == "BLANK")
                {
                    e.Row.Cells[0].Text = "";
                    e.Row.Cells[1].Text = "";
                    e.Row.BorderStyle = BorderStyle.None;
                }
                else if (e.Row.Cells[0].Text == "")
                {
                    // Rows with an empty cell 0 get a Toggle image carrying the row index and the
                    // derived page number.
                    e.Row.Cells[0].Text = "<table><tr><td><img ID='imgTab' onclick='javascript:Toggle(this, " + e.Row.RowIndex + "," + setPage + ");'  src='plus.gif' /></td></tr></table>";
                }

                for (int i = 0; i < e.Row.Cells.Count; i++)
                {
                    if (System.Text.RegularExpressions.Regex.IsMatch(e.Row.Cells[i].Text.Trim(), "^[0-9,.]*$"))
                        e.Row.Cells[i].HorizontalAlign = HorizontalAlign.Right;
                }
                // Only these two literal names are forced visible here; the combined grid matches
                // against the item-type list instead.
                if (e.Row.Cells[2].Text == "TOTAL BEER" || e.Row.Cells[2].Text == "TOTAL WINE")
                {
                    e.Row.Style["display"] = "";
                }

                e.Row.Cells[16].BorderStyle = BorderStyle.None;
                return;            
            }
        }
        else
        {
            // Works like the combined grid, but advances colCountTwo, which GridView2_RowDataBound
            // also raises.
            colCountTwo++;
            e.Row.Visible = false;
        }
    }

    /// <summary>
    /// Adds Toggle images with section 2 to the header and to every non-empty data row, hides rows
    /// with an empty cell 1 and shows TOTAL BEER and TOTAL WINE rows. Each bound row, header
    /// included, raises colCountTwo, which later changes which rows GridView11_RowDataBound lets
    /// through in the same request.
    /// </summary>
    protected void GridView2_RowDataBound(Object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.Header)
        {
            //Only For Header 'imgTab' - +(Click) Function
            e.Row.Cells[0].Text = "<table><tr><td><img ID='imgTab' onclick='javascript:Toggle(this, " + e.Row.RowIndex + ",2);'  src='plus.gif' /></td></tr></table>";
        }

        if (e.Row.RowType == DataControlRowType.DataRow)
        {

            if (e.Row.Cells[1].Text == "&nbsp;")
            {
                e.Row.Style["display"] = "none";
            }
            else
            {
                //Only For DataRow 'imgTab' in + (Click) Function
                e.Row.Cells[0].Text = "<table><tr><td><img ID='imgTab' onclick='javascript:Toggle(this, " + e.Row.RowIndex + ",2);'  src='plus.gif' /></td></tr></table>";
            }

            if (e.Row.Cells[2].Text == "TOTAL BEER" || e.Row.Cells[2].Text == "TOTAL WINE")
            {
                e.Row.Style["display"] = "";
            }
        }
        colCountTwo++;
    }

    /// <summary>
    /// Handles a click in the member DataGrid by running prCustomerHistory for that member as a
    /// party. It flattens the result like btnDisplay_Click and binds it to the grdGroupFirm grid
    /// inside the clicked item. It stores the result as Session DataSet, which the exports use for
    /// pane 0.
    /// </summary>
    protected void dgGroupCustomerHistory_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        #region CustomerName

        
        txtHidden.Value = "";
        ds = new DataSet();
        System.Data.Odbc.OdbcConnection concon = null;

        concon = new System.Data.Odbc.OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        try
        {
            GridView grdGroupFirm = (GridView)e.Item.FindControl("grdGroupFirm");
            // CommandArgument holds the member's id without a prefix, so P is added to make it a
            // party id.
            string str_gl = (string)e.CommandArgument;

            OdbcDataAdapter custda;
            int index = e.Item.ItemIndex;

            // Stored so that GridView11_RowDataBound and both exports can find this same member
            // row later.
            Session["DatagridRowIndex"] = index;
            // Only three arguments are passed here, so the procedure's item-fetch and sequence
            // arguments are not sent from this path.
            custda = new System.Data.Odbc.OdbcDataAdapter("EXEC prCustomerHistory '" + "P" + EscapeSql(str_gl) + "','" + EscapeSql((string)(Session["LoginId"])) + "','" + EscapeSql((string)(Session["SelDevision"])) + "'", concon);
            custda.SelectCommand.CommandTimeout = 0;
            Session["ErrorPosition"] = "After EXEC prCustomerHistory";
            custda.Fill(ds);

            int i = 0;
            DataTable dtMasterResult = new DataTable();

            // CommandName carries the member's display name, which becomes the export title for
            // pane 0.
            string Name = e.CommandName;
            Session["CustomerName"] = Name;            
            // Same flattening as btnDisplay_Click: string columns from the first table, then two
            // BLANK rows, a row of column names and the data rows of each later table, which must
            // not be wider than the first.
            for (i = 0; i < ds.Tables[0].Columns.Count; i++)
            {
                dtMasterResult.Columns.Add(ds.Tables[0].Columns[i].ColumnName, System.Type.GetType("System.String"));
            }
            object[] values = new object[ds.Tables[0].Columns.Count];

            foreach (DataRow row in ds.Tables[0].Rows)
            {
                values = new object[ds.Tables[0].Columns.Count];
                for (i = 0; i < ds.Tables[0].Columns.Count; i++)
                {
                    values[i] = row[i].ToString();
                }
                dtMasterResult.Rows.Add(values);
            }

            for (int ctr = 1; ctr < ds.Tables.Count; ctr++)
            {
                for (i = 0; i < ds.Tables[ctr-1].Columns.Count; i++)
                {
                    values[i] = "";
                }
                values[0] = "BLANK";
                dtMasterResult.Rows.Add(values);  //Add Blank Rows
                dtMasterResult.Rows.Add(values);  //Add Blank Rows
                for (i = 0; i < ds.Tables[ctr].Columns.Count; i++)
                {
                    values[i] = ds.Tables[ctr].Columns[i].ColumnName.ToString();
                }
                dtMasterResult.Rows.Add(values);  //Add Header Columns Name
                foreach (DataRow row in ds.Tables[ctr].Rows)
                {
                    values = new object[ds.Tables[ctr].Columns.Count];
                    for (i = 0; i < ds.Tables[ctr].Columns.Count; i++)
                    {
                        values[i] = row[i].ToString();
                    }
                    dtMasterResult.Rows.Add(values);
                }
            }
            DataSet MainDs = new DataSet();
            MainDs.Tables.Add(dtMasterResult);
            // Overwrites any earlier member's data in Session, so an export reflects the last
            // member clicked.
            Session["DataSet"] = MainDs;
            Session["ColNo"] = MainDs.Tables[0].Columns.Count;
            grdGroupFirm.DataSource = dtMasterResult;
            grdGroupFirm.DataBind();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("CustomerHistory.aspx.cs :dgGroupCustomerHistory_ItemCommand ", ex.ToString());
        }
        finally
        {
            if (concon.State == ConnectionState.Open) { concon.Close(); }
        }

        #endregion
    }

    protected void dgGroupCustomerHistory_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
    }
    
    /// <summary>
    /// For each data row of a master grid, runs prCustomerHistory with the row's Id and binds the
    /// second and third result tables into that row's nested grdGroupFirm. Each bound row makes its
    /// own procedure call and overwrites Session DataSet and ColNo, so the last row bound wins.
    /// </summary>
    protected void gridViewMaster_RowDataBound(Object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            System.Data.Odbc.OdbcConnection concon = null;
            concon = new System.Data.Odbc.OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            try
            {
                GridView grdGroupFirm = (GridView)e.Row.FindControl("grdGroupFirm");
                // The Id is passed as bound, without adding a prefix, so it must already carry
                // whatever prefix the procedure expects.
                string str_gl = System.Convert.ToString(DataBinder.Eval(e.Row.DataItem, "Id"));

                OdbcDataAdapter custda;
                custda = new System.Data.Odbc.OdbcDataAdapter("EXEC prCustomerHistory '" + EscapeSql(str_gl) + "','" + EscapeSql((string)(Session["LoginId"])) + "','" + EscapeSql((string)(Session["SelDevision"])) + "'", concon);
                ds = new DataSet();
                custda.SelectCommand.CommandTimeout = 0;
                Session["ErrorPosition"] = "After EXEC prCustomerHistory";
                // The result must contain at least three tables, since tables 1 and 2 are read.
                // Table 0 is not used here.
                custda.Fill(ds);

                int i = 0;
                DataTable dtMasterResult = new DataTable();

                int index = int.Parse(System.Convert.ToString(DataBinder.Eval(e.Row.DataItem, "indexRow")));
                // Columns come from table 1, so table 2 must not have more columns than table 1.
                for (i = 0; i < ds.Tables[1].Columns.Count; i++)
                {
                    dtMasterResult.Columns.Add(ds.Tables[1].Columns[i].ColumnName, System.Type.GetType("System.String"));
                }
                object[] values = new object[ds.Tables[1].Columns.Count];

                foreach (DataRow row in ds.Tables[1].Rows)
                {
                    values = new object[ds.Tables[1].Columns.Count];
                    for (i = 0; i < ds.Tables[1].Columns.Count; i++)
                    {
                        values[i] = row[i].ToString();
                    }
                    dtMasterResult.Rows.Add(values);
                }
                // Writes the BLANK marker into the last row's array and adds it twice as
                // separators, then adds a row of table 2's column names, the same layout
                // btnDisplay_Click uses.
                for (i = 0; i < ds.Tables[1].Columns.Count; i++)
                {
                    values[i] = "";
                }
                values[0] = "BLANK";
                dtMasterResult.Rows.Add(values);  //Add Blank Rows
                dtMasterResult.Rows.Add(values);  //Add Blank Rows
                for (i = 0; i < ds.Tables[2].Columns.Count; i++)
                {
                    values[i] = ds.Tables[2].Columns[i].ColumnName.ToString();
                }
                dtMasterResult.Rows.Add(values);  //Add Header Columns Name
                foreach (DataRow row in ds.Tables[2].Rows)
                {
                    values = new object[ds.Tables[2].Columns.Count];
                    for (i = 0; i < ds.Tables[2].Columns.Count; i++)
                    {
                        values[i] = row[i].ToString();
                    }
                    dtMasterResult.Rows.Add(values);
                }
                DataSet MainDs = new DataSet();
                MainDs.Tables.Add(dtMasterResult);
                Session["DataSet"] = MainDs;
                Session["ColNo"] = MainDs.Tables[0].Columns.Count;
                grdGroupFirm.DataSource = dtMasterResult;
                grdGroupFirm.DataBind();

            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("CustomerHistory.aspx.cs :gridViewMaster_RowDataBound ", ex.ToString());
            }
            finally
            {
                if (concon.State == ConnectionState.Open) { concon.Close(); }
            }
        }
    }

    private void fetchExcelCss()
    {
        // Wraps each style string from Session in double quotes so it can follow style= directly.
        // A missing value gives an empty quoted pair, because concatenating null yields an empty
        // string.
        excelHeader = "\"" + (string)System.Web.HttpContext.Current.Session["excelHeader"] + "\"";
        excelTitle = "\"" + (string)System.Web.HttpContext.Current.Session["excelTitle"] + "\"";
        excelTD = "\"" + (string)System.Web.HttpContext.Current.Session["excelTD"] + "\"";
        excelTotal = "\"" + (string)System.Web.HttpContext.Current.Session["excelTotal"] + "\"";
        excelMainHeader = "\"" + (string)System.Web.HttpContext.Current.Session["excelMainHeader"] + "\"";
        excelTable = "\"" + (string)System.Web.HttpContext.Current.Session["excelTable"] + "\"";
    }

    /// <summary>
    /// Returns HTML table markup for every table in oDS. A title block holds ReportTitle, Control,
    /// WC and Criteria, followed by a bordered table with cleaned column headers and one row per
    /// data row. It first rewrites ZZZZ heading rows in oDS itself. BLANK rows become one aqua
    /// spacer cell, and total rows take the excelTotal style from Session. CName is ignored.
    /// </summary>
    public string Export_Master_Excel(String CName, String ReportTitle, string Control, string WC, String Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        fetchExcelCss();
        // Pre-pass over oDS: a first-column value ending in ZZZZ loses the marker and every other
        // cell in that row is emptied. The loop stops before each table's last row, so a final row
        // is left as it is.
        for (int i = 0; i < oDS.Tables.Count; i++)
        {
            for (int j = 0; j < oDS.Tables[i].Rows.Count - 1; j++)
            {
                string colValue = oDS.Tables[i].Rows[j][0].ToString();
                if (!string.IsNullOrEmpty(colValue))
                {
                    // Values shorter than four characters are compared whole, so they never equal
                    // ZZZZ and no substring is taken past the start.
                    string newData = colValue.Length >= 4 ? colValue.Substring(colValue.Length - 4, 4) : colValue;
                    if (newData == "ZZZZ")
                    {
                        oDS.Tables[i].Rows[j][0] = oDS.Tables[i].Rows[j][0].ToString().Replace("ZZZZ", "");

                        for (int k = 1; k < oDS.Tables[i].Columns.Count; k++)
                        {
                            oDS.Tables[i].Rows[j][k] = "";
                        }
                    }
                }
            }
        }

        StringBuilder sb = null;
        CName = ""; //Removed Company Name For Excel

        // Session markers that record how far the export got.
        System.Web.HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {
            StringWriter stw = new StringWriter();
            HtmlTextWriter htextw = new HtmlTextWriter(stw);

            sb = new StringBuilder();

            if (oDS.Tables.Count > 0)
            {
                System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

                // Opens the outer table and the title table and starts the title cell, spanning
                // the first table's column count. The title cell stays open here and is closed by
                // the header block for the first table.
                sb.Append("<table style=" + excelTable.ToString() + "><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);
                // For each table, when isColumnHeader is true, writes the Control, WC and Criteria
                // rows, closes the title table, and opens a bordered table with a header row.
                for (int DSet = 0; DSet < oDS.Tables.Count; DSet++)
                {
                    int colCount = oDS.Tables[DSet].Columns.Count;
                    if (isColumnHeader)
                    {
                        sb.Append("</TD></tr>");
                        sb.Append("<tr><TD colspan=" + colCount + " style=" + excelMainHeader.ToString() + ">" + Control);
                        sb.Append("</TD></tr>");
                        sb.Append("<tr><TD colspan=" + colCount + " style=" + excelTitle.ToString() + ">" + WC);
                        sb.Append("</TD></tr>");
                        sb.Append("<tr><TD colspan=" + colCount + " style=" + excelTitle.ToString() + ">" + Criteria + "");
                        sb.Append("</TD></tr></table>");

                        sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                        sb.Append("<tr style=" + excelHeader.ToString() + ">");

                        // Header cells, when isSrno and isColumnHeader are both true as in this
                        // page's call, show the column name after brace cleanup. When isSrno is
                        // false, the names are shown as is, except for an SL column.
                        for (int i = 0; i <= oDS.Tables[DSet].Columns.Count - 1; i++)
                        {
                            string str = oDS.Tables[DSet].Columns[i].ColumnName.ToString();                            
                            int dph = 0;
                            object prop = new CLImport.TestMailImport();
                            string AddRows = colGroup;
                            if (str.Contains("-") == false || str.Contains("-") == false)
                            {
                                if (AddRows != null)                                
                                {
                                    if(AddRows.Contains("BRAND") || AddRows.Contains("BRANDALIAS") || AddRows.Contains("ITEMALIAS") || AddRows.Contains("ITEM"))
                                    {
                                        if (str.Contains("~"))
                                        {
                                            dph = str.IndexOf("~");
                                            string data = str.Substring(dph + 1);
                                            str = data;
                                        }
                                    }
                                }
                            }
                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    // Names with :{...} groups replace each group with a hyphen,
                                    // drop a leading hyphen and then remove all colons. Each :{
                                    // must be followed by a } and no } may come before it, or
                                    // Substring gets a negative length. Example: A:{x}B becomes
                                    // A-B, and :{Q}Jan becomes Jan.
                                    string SalesOutletCoverageColumnName = oDS.Tables[DSet].Columns[i].ColumnName.ToString();
                                    int index = 0;
                                    if (SalesOutletCoverageColumnName.IndexOf(":{") >= 0)
                                    {
                                        string st1 = "";
                                        while (SalesOutletCoverageColumnName.IndexOf(":{") >= 0)
                                        {
                                            dph = SalesOutletCoverageColumnName.IndexOf("}");
                                            index = SalesOutletCoverageColumnName.IndexOf(":{");
                                            st1 = SalesOutletCoverageColumnName.Substring(index, dph + 1 - index);
                                            SalesOutletCoverageColumnName = SalesOutletCoverageColumnName.Replace(st1, "-");
                                            if (SalesOutletCoverageColumnName.IndexOf("-") == 0)
                                            {
                                                dph = SalesOutletCoverageColumnName.IndexOf("-");
                                                st1 = SalesOutletCoverageColumnName.Substring(dph + 1);
                                                SalesOutletCoverageColumnName = st1;
                                            }
                                        }
                                        // The whole string is scanned for colons, so all remaining
                                        // colons are removed in one Replace and the loop ends
                                        // after one pass.
                                        while (SalesOutletCoverageColumnName.IndexOf(":") >= 0)
                                        {
                                            st1 = SalesOutletCoverageColumnName.Substring(SalesOutletCoverageColumnName.IndexOf(":"), 1);
                                            st1 = SalesOutletCoverageColumnName.Replace(st1, "");
                                            SalesOutletCoverageColumnName = st1;
                                        }
                                        sb.Append("<td> " + SalesOutletCoverageColumnName + " </td>");
                                    }
                                    else if (SalesOutletCoverageColumnName.ToString().Contains("}"))
                                    {
                                        // A name holding } without :{ keeps the text from the
                                        // first } onward with the braces removed. Example: abc}Jan
                                        // becomes Jan.
                                        string st2 = SalesOutletCoverageColumnName.Substring(SalesOutletCoverageColumnName.IndexOf('}'), SalesOutletCoverageColumnName.Length - SalesOutletCoverageColumnName.IndexOf('}'));
                                        sb.Append("<td> " + st2.ToString().Replace("}", "").Replace("{", "") + " </td>");
                                    }
                                    else
                                    {
                                        sb.Append("<td> " + SalesOutletCoverageColumnName.ToString() + " </td>");
                                    }
                                }
                            }
                            if (!isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    if (oDS.Tables[DSet].Columns[i].ColumnName != "SL")
                                    {
                                        sb.Append("<td> " + oDS.Tables[DSet].Columns[i].ColumnName.ToString() + " </td>");
                                    }
                                }
                            }
                        }
                        sb.Append("</tr>");
                    }

                    // Each data row opens with the excelTD style. The flags below are reset per
                    // row, so hideGrandTotal only stops cells later in the same row.
                    for (int i = 0; i <= oDS.Tables[DSet].Rows.Count - 1; i++)
                    {
                        bool hideGrandTotal = false;
                        string searchString = string.Empty;
                        bool isFound = false;
                        sb.Append("<tr style = " + excelTD.ToString() + ">");
                        for (int j = 0; j <= oDS.Tables[DSet].Columns.Count - 1; j++)
                        {
                            // When column 0 reads BLANK, the row gets a single aqua cell spanning
                            // the first table's width, written once per row. The other branches
                            // skip the row's cells, so nothing else is written for it.
                            searchString = oDS.Tables[DSet].Rows[i][0].ToString();
                            if (searchString == "BLANK")//blank
                            {
                                if (isFound == false)
                                {
                                    isFound = true;
                                    sb.Append(" <TD bgcolor=Aqua colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + "></td>");
                                }
                            }
                            if (hideGrandTotal == false)
                            {
                                bool isSTNumeric = IsNumeric(oDS.Tables[DSet].Rows[i][j].ToString());
                                string searchKey = "";
                                // Only for titles containing SALES SUMMARY: the Session value
                                // SalesSubTotal names a column whose value marks subtotal rows.
                                // With it unset, only the cell text itself can mark a total.
                                if (ReportTitle.Contains("SALES SUMMARY"))//Sales Summary
                                {
                                    string searchKeyName = (string)System.Web.HttpContext.Current.Session["SalesSubTotal"];
                                    if (searchKeyName == null || searchKeyName == "")
                                    {
                                        searchKey = "";
                                    }
                                    else
                                    {
                                        searchKey = oDS.Tables[DSet].Rows[i][searchKeyName].ToString();
                                    }                                                                        
                                }
                                string col0Value = oDS.Tables[DSet].Rows[i][j].ToString();
                                if (isSrno)
                                {
                                    if (isColumnHeader)
                                    {
                                        // A cell is styled as a total when its row is a sales
                                        // subtotal or its own text is SUBTOTAL or GRANDTOTAL.
                                        if (searchKey == "SUBTOTAL" || col0Value == "SUBTOTAL" || col0Value == "GRANDTOTAL")
                                        {
                                            if (isSTNumeric)
                                            {
                                                if (oDS.Tables[DSet].Rows[i][j].ToString().Contains("."))
                                                {
                                                    sb.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[DSet].Rows[i][j].ToString() + "</td>");
                                                }
                                                else
                                                {
                                                    // A whole-number total drops the two-decimal number
                                                    // format from the style, so 12 is not shown as
                                                    // 12.00.
                                                    sb.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "").ToString() + ">" + oDS.Tables[DSet].Rows[i][j].ToString() + "</td>");
                                                }
                                            }
                                            else
                                            {
                                                // A non-numeric total cell keeps the total style
                                                // with right alignment swapped to left.
                                                sb.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">" + oDS.Tables[DSet].Rows[i][j].ToString() + "</td>");
                                            }
                                        }
                                        else if (isSTNumeric)
                                        {
                                            if (oDS.Tables[DSet].Rows[i][j].ToString().Contains("."))
                                            {
                                                sb.Append("<td >" + oDS.Tables[DSet].Rows[i][j].ToString() + "</td>");
                                            }
                                            else
                                            {
                                                sb.Append("<td >" + oDS.Tables[DSet].Rows[i][j].ToString() + "</td>");
                                            }
                                        }
                                        else if (oDS.Tables[DSet].Rows[i][j].ToString().IndexOf(":") >= 0)
                                        {

                                            // A value with a colon is left-aligned. A colon at
                                            // position 14 or 15 keeps the whole text. Otherwise a
                                            // value containing :{ keeps only the text after its
                                            // first colon, so North:{3}Zone becomes {3}Zone.
                                            if (oDS.Tables[DSet].Rows[i][j].ToString().IndexOf(":") != 14 && oDS.Tables[DSet].Rows[i][j].ToString().IndexOf(":") != 15)
                                            {
                                                if (!(oDS.Tables[DSet].Rows[i][j].ToString().Contains(":{")))
                                                {
                                                    sb.Append("<td align=left>" + oDS.Tables[DSet].Rows[i][j].ToString() + "</td>");
                                                }
                                                else
                                                {
                                                    sb.Append("<td align=left>" + oDS.Tables[DSet].Rows[i][j].ToString().Substring(oDS.Tables[DSet].Rows[i][j].ToString().IndexOf(":") + 1) + "</td>");
                                                }
                                            }
                                            else
                                            {
                                                sb.Append("<td align=left>" + oDS.Tables[DSet].Rows[i][j].ToString() + "</td>");
                                            }
                                        }
                                        else if(oDS.Tables[DSet].Rows[i][j].ToString().IndexOf("}") >= 0)
                                        {
                                            // A value containing } keeps only the text after its
                                            // first }, so a}b becomes b.
                                            sb.Append("<td align=left>" + oDS.Tables[DSet].Rows[i][j].ToString().Substring(oDS.Tables[DSet].Rows[i][j].ToString().IndexOf("}") + 1) + "</td>");
                                        }
                                        else if(oDS.Tables[DSet].Rows[i][0].ToString() != "BLANK")
                                        {
                                            // Any remaining text in a non-BLANK row is written
                                            // left-aligned as it is.
                                            sb.Append("<td align=left>" + oDS.Tables[DSet].Rows[i][j].ToString() + "</td>");
                                        }
                                    }
                                }
                                // When headers are off, each row stops writing cells from the
                                // first value that reads GRANDTOTAL or AVAILABILITY, and a column
                                // named GRANDTOTAL is never written.
                                if (isSrno)
                                {
                                    if (!isColumnHeader)
                                    {
                                        if (oDS.Tables[DSet].Columns[j].ColumnName.ToString() != "GRANDTOTAL")
                                        {
                                            string Whatever = oDS.Tables[DSet].Rows[i][j].ToString();
                                            if (Whatever == "GRANDTOTAL" || Whatever == "AVAILABILITY")
                                            {
                                                hideGrandTotal = true;
                                            }
                                            else
                                            {
                                                sb.Append("<td >" + oDS.Tables[DSet].Rows[i][j].ToString() + "</td>");
                                            }
                                        }
                                    }
                                }

                                // When isSrno is false but headers are on, every cell except an SL
                                // column is written plainly.
                                if (!isSrno)
                                {
                                    if (isColumnHeader)
                                    {
                                        if (oDS.Tables[DSet].Columns[j].ColumnName != "SL")
                                        {
                                            sb.Append("<td >" + oDS.Tables[DSet].Rows[i][j].ToString() + "</td>");
                                        }
                                    }
                                }
                                // When both isSrno and headers are off, SL and GRANDTOTAL columns
                                // are skipped, and a GRANDTOTAL or AVAILABILITY value stops the
                                // rest of the row.
                                if (!isSrno)
                                {
                                    if (!isColumnHeader)
                                    {
                                        if (oDS.Tables[DSet].Columns[j].ColumnName.ToString() != "SL" && oDS.Tables[DSet].Columns[j].ColumnName.ToString() != "GRANDTOTAL")
                                        {
                                            string Whatever = oDS.Tables[DSet].Rows[i][j].ToString();
                                            if (Whatever == "GRANDTOTAL" || Whatever == "AVAILABILITY")
                                            {
                                                hideGrandTotal = true;
                                            }
                                            else
                                            {
                                                sb.Append("<td >" + oDS.Tables[DSet].Rows[i][j].ToString() + "</td>");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        sb.Append("</tr>");
                    }
                }
                // Closes the last data table. With no tables in oDS, the result is an empty
                // string.
                sb.Append("</table>");
                System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("Export_Master_Excel Function", ex.ToString());
        }
        // Only ODBC exceptions are logged inside this method; other exceptions propagate to the
        // caller.
        return sb.ToString();
    }
    /// <summary>
    /// True when the text parses as an int, or else as a double in the current culture. For
    /// example, 12 and 1,234.5 pass in a culture that uses comma grouping, while an empty string or
    /// &amp;nbsp; returns false.
    /// </summary>
    public bool IsNumeric(string NDays)
    {
        bool result;
        int i1;
        result = int.TryParse(NDays, out i1);
        if (!result)
        {
            double i2;
            result = double.TryParse(NDays, out i2);
        }
        return result;
    }

}
