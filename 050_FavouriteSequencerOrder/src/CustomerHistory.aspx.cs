/*
 * Shows a customer's sales history for a single party, a firm or a customer group, picked from a
 * prefixed ID ("P", "F" or other) that comes from the CustID query string, from a stored recent
 * report, or from a hidden field filled for a typed name. Page_Load reads the default sequence
 * settings and, on first load, either replays a recent report or calls btnDisplay_Click at once.
 * btnDisplay_Click runs prCustomerHistory and flattens every result table into one all-string
 * table, with BLANK separator rows and a header row between tables. It then binds the grids and
 * leaves the table, the member dataset and name strings in Session and ViewState. The Excel and
 * text exports, and the postback header rebuild in Page_Load, read those saved values back, so a
 * display must come before them. The RowDataBound handlers hide, tag, colour and align rows by the
 * marker texts "BLANK", "ZZZZ" and "TOTAL" that the flattening and the procedure leave in the
 * cells.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Data.Odbc;
using System.IO;
using CLImport;
using System.Web.UI.HtmlControls;
using System.Drawing;
using System.Text.RegularExpressions;
using AjaxControlToolkit;
using System.Text;


public partial class CustomerHistory : System.Web.UI.Page
{
    /// <summary>
    /// Logger used by every catch block in the page; each catch handles only OdbcException, so any
    /// other exception leaves the handler uncaught.
    /// </summary>
    private Export exp = new Export();
    /// <summary>
    /// Row-hiding thresholds for the two toggle grids. At -1 the test "counter &gt; RowIndex" is
    /// false for the header (RowIndex -1) and for every data row, so nothing is hidden until a
    /// counter is raised. GridView2_RowDataBound raises colCountTwo once per bound row.
    /// </summary>
    int colCountTwo = -1, colCountTwoMain = -1;
    /// <summary>
    /// Page-level dataset that is replaced, not merged: btnDisplay_Click fills it with the group or
    /// firm member list, and the grid handlers refill it with one customer's procedure results.
    /// </summary>
    DataSet ds = new DataSet();
    private string connectionString;
    private string CompName;
    GenClass objGen = new GenClass();
    /// <summary>
    /// Quoted, comma-separated argument list of the last prCustomerHistory call, in the exact form
    /// that follows "EXEC prCustomerHistory ". It is saved with the recent report so that
    /// RecentReportParameter can later be appended to EXEC unchanged.
    /// </summary>
    private string execStmt = "";
    /// <summary>
    /// Readable criteria line saved with the recent report, for example "GROUP : &lt;group
    /// name&gt;, Division: &lt;division&gt;".
    /// </summary>
    private string execStmtCriteria = "";
    /// <summary>
    /// Non-empty only while Page_Load replays a recent report. btnDisplay_Click then takes its
    /// arguments from here instead of the query string or the hidden field, and it skips recording
    /// a new recent report.
    /// </summary>
    private string RecentReportParameter = "";
    private int Oldds, PageCount, colCountOne, colCountOneMain, widestData;
    private string strLoginId;

    /// <summary>
    /// Defaults loaded from the settings table on every request; an empty setting becomes "0".
    /// </summary>
    private string strCustomerHistoryDefaultItemSequence = string.Empty;
    private string strCustomerHistoryDefaultFetchItem = string.Empty;
    private string strItemRCMName = string.Empty;
    /// <summary>
    /// Read by Export_Master_Excel when it trims "~" prefixes from column names. While it stays
    /// empty, none of its BRAND/ITEM checks match.
    /// </summary>
    public string colGroup = "";

    /// <summary>
    /// Runs on every request. The settings lookups always happen; the control setup and the
    /// automatic display run only on the first GET, and postbacks only rebuild accordion headers
    /// from ViewState.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        ((Button)btnDisplay).Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnDisplay, "").ToString());
        ((Button)btnExcel).Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExcel, "").ToString());
        // Login ID is matched with LIKE '%id%' against ParentIdList in the member queries and is
        // passed as the second procedure argument.
        strLoginId = (string)Session["LoginId"];
        CompName = (string)Session["CompName"];
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        OdbcConnection con = new OdbcConnection(connectionString);

        // An empty result, as when no settings row exists, falls back to "0" just below.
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
        // First request only; on a postback the control values come back from ViewState.
        if (!IsPostBack)
        {
            try
            {
                // Names the item classification column; a blank setting defaults to ITEMTYPE, so
                // the query below reads ITEMTYPEALIAS.
                string strSelParseData = objGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select Name from settings where id ='CUSTOMERHISTORYITEMCLASSIFICATION'");
                if (strSelParseData.Trim() == "")
                {
                    strSelParseData = "ITEMTYPE";
                    
                }

                // Builds distinct strings of the form "TOTAL " + alias. They are kept in ViewState
                // so GridView1_RowDataBound can show again any row whose third cell equals one of
                // them.
                DataSet dsItemType = objGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct 'TOTAL ' + " + strSelParseData + "ALIAS as ItemType from pitem ");
                this.ViewState["dsItemType"] = dsItemType;
                // Both radio lists start on the configured defaults; each setting must equal one
                // of the list's item values for the assignment to succeed.
                rbnType.SelectedValue = strCustomerHistoryDefaultItemSequence;

                rbnOrderBy.SelectedValue = strCustomerHistoryDefaultFetchItem;
                // The label text loses its last two characters before " Criteria" is appended, so
                // the label must be at least two characters long.
                strItemRCMName = objGen.getLabelName("ITEM");
                lblItem.Text = strItemRCMName;
                lblItem.Text = lblItem.Text.Substring(0, lblItem.Text.Length - 2) + " Criteria";

                // Renames the first two rbnType items and the second rbnOrderBy item with the
                // trimmed item label; the lists must hold at least that many items.
                rbnType.Items[0].Text = "All " + strItemRCMName.Substring(0, strItemRCMName.Length - 2);
                rbnType.Items[1].Text = "Sale " + strItemRCMName.Substring(0, strItemRCMName.Length - 2);
                rbnOrderBy.Items[1].Text = strItemRCMName.Substring(0, strItemRCMName.Length - 2) + " Sequence";

                // Dereferences the CustID parameter, so the page needs it present, even if empty.
                // When it is absent, a NullReferenceException escapes, because only OdbcException
                // is caught below.
                Request.QueryString["CustID"].ToString();
                if (Request.QueryString["CustID"] != "")
                {
                    // Recent-report form: the key is the text after the last underscore, so
                    // "DisplayRecent_42" looks up record "42".
                    if (Request.QueryString["CustID"].Contains("DisplayRecent"))
                    {
                        OdbcDataReader oReader = objGen.SearchRecentRecord(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["CustID"].ToString().Substring(Request.QueryString["CustID"].ToString().LastIndexOf('_') + 1));
                        // When several rows come back, the last one wins for both the criteria
                        // label and the stored parameter string.
                        while (oReader.Read())
                        {
                            lblRecentCriteria.Text = oReader["criteria"].ToString();
                            RecentReportParameter = oReader["parameter"].ToString();
                        }
                        // Replays the stored arguments through the normal display path. The field
                        // is then cleared so that nothing later in this request treats the page as
                        // a replay.
                        btnDisplay_Click(sender, e);
                        RecentReportParameter = "";
                    }
                    else
                    {
                        // The first character picks the kind of ID and Substring(1) strips it, so
                        // "P123" queries CUSTOMERID '123'. "F" means firm and any other prefix is
                        // treated as a group.
                        string QueryID = Request.QueryString["CustID"];
                        string _QueryText = "";
                        if (QueryID.StartsWith("P"))
                        {
                            // Party display name joins party, area, licence type and licence
                            // number with commas.
                            _QueryText = "SELECT RTRIM(PARTY)+','+ AREA + ',' +LICENCETYPE+ ',' +LICENCENO as Name FROM PCUSTOMER WHERE CUSTOMERID ='" + EscapeSql(QueryID.Substring(1)) + "'";
                        }
                        else if (QueryID.StartsWith("F"))
                        {
                            _QueryText = "SELECT DISTINCT FIRMNAME as Name FROM PCUSTOMER WHERE GROUPFIRMID ='" + EscapeSql(QueryID.Substring(1)) + "'";
                        }
                        else
                        {
                            _QueryText = "SELECT DISTINCT CUSTOMERGROUP as Name FROM PCUSTOMER WHERE CUSTOMERGROUPID ='" + EscapeSql(QueryID.Substring(1)) + "'";
                        }
                        // A CustID from the URL replaces the search box with a fixed name label,
                        // and the history is displayed at once with a null sender.
                        DivCustomer.Visible = false;
                        lblCustomerNameMaster.Visible = true;
                        lblCustomerNameMaster.Text = objGen.ReturnScaler(connectionString, _QueryText);
                        btnDisplay_Click(null, EventArgs.Empty);
                    }
                }
                else
                {
                    // Without a CustID the user types a name; the watermark reuses the party label
                    // minus its last two characters.
                    lblCustomer.Text = objGen.getLabelName("PARTY");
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
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            }
        }
        else
        {
            // Accordion header text is added to the controls in code, so it is not rebuilt on
            // postback. It is re-added from ViewState only when the hidden ID or the query-string
            // ID matches the customer last displayed, which btnDisplay_Click stores in Session.
            if (hdfCustomerid.Value.ToString() == (string)Session["CustomerId"] || Request.QueryString["CustID"].ToString() == (string)Session["CustomerId"])
            {
                if (this.ViewState["GroupName"] != null)
                    ((System.Web.UI.Control)this.accPanGroupCust.HeaderContainer).Controls.Add((System.Web.UI.Control)new System.Web.UI.LiteralControl(this.ViewState["GroupName"].ToString()));
                if (this.ViewState["customerName"] != null)
                    ((System.Web.UI.Control)this.accPanGroupTotal.HeaderContainer).Controls.Add((System.Web.UI.Control)new System.Web.UI.LiteralControl(this.ViewState["customerName"].ToString()));
            }
        }
    }

    /// <summary>
    /// Loads and binds the history for the selected ID. It is called from Page_Load as well as by
    /// the button, so it must not rely on its sender. Its outputs are the bound grids,
    /// Session["DataSetMain"], Session["isParty"], Session["ColNo"], Session["CustomerId"] and
    /// Session["CustomerName"], the ViewState names, and for fresh searches a recent-report entry.
    /// </summary>
    protected void btnDisplay_Click(object sender, EventArgs e)
    {
        OdbcConnection con = null;
        // 1 when the ID is a group or firm, so a member list was loaded into ds; 0 for a single
        // party. It is stored as Session["isParty"], where 0 means party.
        int foundmain = 0;
        OdbcDataAdapter cmd;
        OdbcDataAdapter cmdhis;
        DataSet dshis = new DataSet();
       string qury = "";
        string _queryID = "";
        ((Control)this.accCustHistory).Visible = true;
        // Safe defaults for the procedure's fourth and fifth arguments in case the selections or
        // settings give nothing.
        string seqValue = "0";
        string typeValue = "0";
        string methodValue = "0";
        string ieValue = "0";
        try
        {
            // The radio selections are used only on the typed-customer path, as the fourth and
            // fifth procedure arguments in that order.
            seqValue = Convert.ToString(this.rbnType.SelectedValue);
            typeValue = Convert.ToString(this.rbnOrderBy.SelectedValue);

            string ss = "'" + seqValue + "','" + typeValue + "'";
            // Settings are read again here because the method can run before Page_Load's copies
            // matter. The query-string path passes ieValue (fetch setting) then methodValue
            // (sequence setting) as the fourth and fifth arguments.
            strCustomerHistoryDefaultItemSequence = objGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select Name from settings where id ='CUSTOMERHISTORYDEFAULTITEMSEQUENCE'");
            strCustomerHistoryDefaultFetchItem = objGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select Name from settings where id ='CUSTOMERHISTORYDEFAULTFETCHITEM'");
            ieValue = strCustomerHistoryDefaultFetchItem; 
             if (strCustomerHistoryDefaultFetchItem == "")
            {
                ieValue = "0";
            }
             else
             {
                 ieValue = strCustomerHistoryDefaultFetchItem; 
             }
             if (strCustomerHistoryDefaultItemSequence == "")
             {
                 methodValue = "0";
             }
             else
             {
                 methodValue = strCustomerHistoryDefaultItemSequence; 
             }

            con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
            DataTable myTable = new DataTable();
            // Work is done only when there is a query-string ID or typed text; otherwise the grids
            // stay as they were.
            if (Request.QueryString["CustID"] != "" || txt_customer.Text != "")
            {
                con.Open();
                ds = new DataSet();
                // A replay takes the prefixed ID from the first stored argument by turning quotes
                // into spaces and trimming, so "'G15','u1','D1','0','0'" gives "G15".
                if (RecentReportParameter != "")
                {
                    qury = RecentReportParameter.Split(',')[0].Replace('\'', ' ').Trim();
                    _queryID = qury;
                    if (qury != "")
                    {
                        if (qury.StartsWith("G"))
                        {
                            // Member list for a group: distinct active customers linked to
                            // CUSTOMERDIVISIONSALESMAN whose ParentIdList contains the login ID.
                            // It feeds dgGroupCustomerHistory.
                            cmd = new OdbcDataAdapter("select distinct PCustomer.CustomerId,PARTYHISTORY as Party from PCustomer,CUSTOMERDIVISIONSALESMAN where PCustomer.customerid = CUSTOMERDIVISIONSALESMAN.CustomerId and ParentIdList like '%" + strLoginId + "%' and CUSTOMERGROUPID ='" + EscapeSql(qury.Substring(1)) + "' and IsActive ='1'", con);
                            cmd.SelectCommand.CommandTimeout = 0;
                            // Breadcrumb in Session recording how far the handler got, kept for
                            // error reporting.
                            Session["ErrorPosition"] = "before EXEC prCustomerHistory ";
                            cmd.Fill(ds);
                            // The stored argument string is appended verbatim, so it must already
                            // be a complete, quoted argument list as built into execStmt.
                            cmdhis = new OdbcDataAdapter("EXEC prCustomerHistory " + RecentReportParameter, con);
                            cmdhis.SelectCommand.CommandTimeout = 0;
                            Session["ErrorPosition"] = "After EXEC prCustomerHistory ";
                            cmdhis.Fill(dshis);
                            foundmain = 1;
                        }
                        else if (qury.StartsWith("F"))
                        {
                            cmd = new OdbcDataAdapter("select distinct PCustomer.CustomerId,PARTYHISTORY as Party from PCustomer,CUSTOMERDIVISIONSALESMAN where PCustomer.customerid = CUSTOMERDIVISIONSALESMAN.CustomerId and ParentIdList like '%" + strLoginId + "%' and GroupFirmId ='" + EscapeSql(qury.Substring(1)) + "' and IsActive ='1'", con);
                            cmd.SelectCommand.CommandTimeout = 0;
                            Session["ErrorPosition"] = "After EXEC prCustomerHistory";
                            cmd.Fill(ds);

                            cmdhis = new OdbcDataAdapter("EXEC prCustomerHistory " + RecentReportParameter, con);
                            cmdhis.SelectCommand.CommandTimeout = 0;
                            Session["ErrorPosition"] = "After EXEC prCustomerHistory";
                            cmdhis.Fill(dshis);
                            foundmain = 1;
                        }
                        else if (qury.StartsWith("P"))
                        {
                            // A single party has no member list, so only the history procedure
                            // runs and foundmain stays 0.
                            cmdhis = new OdbcDataAdapter("EXEC prCustomerHistory " + RecentReportParameter, con);
                            cmdhis.SelectCommand.CommandTimeout = 0;
                            Session["ErrorPosition"] = "After EXEC prCustomerHistory";
                            cmdhis.Fill(dshis);
                            foundmain = 0;
                        }
                    }
                }
                else if (Request.QueryString["CustID"] != "" && (!Request.QueryString["CustID"].Contains("DisplayRecent")))
                {

                    if (Request.QueryString["CustID"].ToString().StartsWith("G"))
                    {

                        cmd = new OdbcDataAdapter("select distinct PCustomer.CustomerId,PARTYHISTORY as Party from PCustomer,CUSTOMERDIVISIONSALESMAN where PCustomer.customerid = CUSTOMERDIVISIONSALESMAN.CustomerId and ParentIdList like '%" + strLoginId + "%' and CUSTOMERGROUPID ='" + EscapeSql(Request.QueryString["CustID"].Substring(1)) + "' and IsActive ='1'", con);
                        cmd.SelectCommand.CommandTimeout = 0;
                        Session["ErrorPosition"] = "After EXEC prCustomerHistory";
                        cmd.Fill(ds);
                        // The full ID, prefix included, goes to the procedure with login, the
                        // session division and the two settings values.
                        cmdhis = new OdbcDataAdapter("EXEC prCustomerHistory '" + EscapeSql(Request.QueryString["CustID"]) + "','" + strLoginId + "','" + Session["SelDevision"] + "','" + ieValue + "','" + methodValue + "'", con);
                        // Same argument list as the command above, kept so a recent report can
                        // replay this exact call.
                        execStmt = "'" + EscapeSql(Request.QueryString["CustID"]) + "','" + strLoginId + "','" + Session["SelDevision"] + "','" + ieValue + "','" + methodValue + "'";
                        cmdhis.SelectCommand.CommandTimeout = 0;
                        Session["ErrorPosition"] = "After EXEC prCustomerHistory";
                        cmdhis.Fill(dshis);
                        foundmain = 1;
                    }
                    else if (Request.QueryString["CustID"].ToString().StartsWith("F"))
                    {
                        cmd = new OdbcDataAdapter("select distinct PCustomer.CustomerId,PARTYHISTORY as Party from PCustomer,CUSTOMERDIVISIONSALESMAN where PCustomer.customerid = CUSTOMERDIVISIONSALESMAN.CustomerId and ParentIdList like '%" + strLoginId + "%' and GroupFirmId ='" + EscapeSql(Request.QueryString["CustID"].Substring(1)) + "' and IsActive ='1'", con);
                        cmd.SelectCommand.CommandTimeout = 0;
                        Session["ErrorPosition"] = "After EXEC prCustomerHistory";
                        cmd.Fill(ds);
                        cmdhis = new OdbcDataAdapter("EXEC prCustomerHistory '" + EscapeSql(Request.QueryString["CustID"]) + "','" + strLoginId + "','" + Session["SelDevision"] + "','" + ieValue + "','" + methodValue + "'", con);
                        execStmt = "'" + EscapeSql(Request.QueryString["CustID"]) + "','" + strLoginId + "','" + Session["SelDevision"] + "','" + ieValue + "','" + methodValue + "'";
                        cmdhis.SelectCommand.CommandTimeout = 0;
                        Session["ErrorPosition"] = "After EXEC prCustomerHistory";
                        cmdhis.Fill(dshis);
                        foundmain = 1;
                    }
                    else if (Request.QueryString["CustID"].ToString().StartsWith("P"))
                    {
                        cmdhis = new OdbcDataAdapter("EXEC prCustomerHistory '" + EscapeSql(Request.QueryString["CustID"]) + "','" + strLoginId + "','" + Session["SelDevision"] + "','" + ieValue + "','" + methodValue + "'", con);
                        execStmt = "'" + EscapeSql(Request.QueryString["CustID"]) + "','" + strLoginId + "','" + Session["SelDevision"] + "','" + ieValue + "','" + methodValue + "'";
                        cmdhis.SelectCommand.CommandTimeout = 0;
                        Session["ErrorPosition"] = "After EXEC prCustomerHistory";
                        cmdhis.Fill(dshis);
                        foundmain = 0;
                    }
                    // The prefixed ID drives the name lookup and header choice below; an ID
                    // starting with any other letter runs no procedure in this branch.
                    _queryID = Request.QueryString["CustID"];
                }
                else if (txt_customer.Text != "")
                {
                    // For a typed name, the prefixed ID comes from the hidden field rather than
                    // from the text box.
                    _queryID = hdfCustomerid.Value.ToString();
                    if (hdfCustomerid.Value.ToString().StartsWith("G"))
                    {
                        cmd = new OdbcDataAdapter("select distinct PCustomer.CustomerId,PARTYHISTORY as Party from PCustomer,CUSTOMERDIVISIONSALESMAN where PCustomer.customerid = CUSTOMERDIVISIONSALESMAN.CustomerId and ParentIdList like '%" + strLoginId + "%' and CUSTOMERGROUPID ='" + EscapeSql(hdfCustomerid.Value.ToString().Substring(1)) + "' and IsActive ='1'", con);
                        cmd.SelectCommand.CommandTimeout = 0;
                        Session["ErrorPosition"] = "After EXEC prCustomerHistory";
                        cmd.Fill(ds);
                        cmdhis = new OdbcDataAdapter("EXEC prCustomerHistory '" + EscapeSql(hdfCustomerid.Value.ToString()) + "','" + strLoginId + "','" + Session["SelDevision"] + "','" + seqValue + "','" + typeValue + "'", con);
                        execStmt = "'" + EscapeSql(hdfCustomerid.Value.ToString()) + "','" + strLoginId + "','" + Session["SelDevision"] + "','" + seqValue + "','" + typeValue + "'";
                        cmdhis.SelectCommand.CommandTimeout = 0;
                        Session["ErrorPosition"] = "After EXEC prCustomerHistory";
                        cmdhis.Fill(dshis);
                        foundmain = 1;
                    }
                    else if (hdfCustomerid.Value.ToString().StartsWith("F"))
                    {
                        cmd = new OdbcDataAdapter("select distinct PCustomer.CustomerId,PARTYHISTORY as Party from PCustomer,CUSTOMERDIVISIONSALESMAN where PCustomer.customerid = CUSTOMERDIVISIONSALESMAN.CustomerId and ParentIdList like '%" + strLoginId + "%' and GroupFirmId ='" + EscapeSql(hdfCustomerid.Value.ToString().Substring(1)) + "' and IsActive ='1'", con);
                        cmd.SelectCommand.CommandTimeout = 0;
                        Session["ErrorPosition"] = "After EXEC prCustomerHistory";
                        cmd.Fill(ds);
                        cmdhis = new OdbcDataAdapter("EXEC prCustomerHistory '" + EscapeSql(hdfCustomerid.Value.ToString()) + "','" + strLoginId + "','" + Session["SelDevision"] + "','" + seqValue + "','" + typeValue + "'", con);
                        execStmt = "'" + EscapeSql(hdfCustomerid.Value.ToString()) + "','" + strLoginId + "','" + Session["SelDevision"] + "','" + seqValue + "','" + typeValue + "'";
                        cmdhis.SelectCommand.CommandTimeout = 0;
                        Session["ErrorPosition"] = "After EXEC prCustomerHistory";
                        cmdhis.Fill(dshis);
                        foundmain = 1;
                    }
                    else if (hdfCustomerid.Value.ToString().StartsWith("P"))
                    {
                        // Party call built into qury first; the argument order matches the group
                        // and firm branches.
                        qury = "EXEC prCustomerHistory '" + EscapeSql(hdfCustomerid.Value.ToString()) + "','" + strLoginId + "','" + Session["SelDevision"] + "','" + seqValue + "','" + typeValue + "'";

                        cmdhis = new OdbcDataAdapter(qury, con);
                        execStmt = "'" + EscapeSql(hdfCustomerid.Value.ToString()) + "','" + strLoginId + "','" + Session["SelDevision"] + "','" + seqValue + "','" + typeValue + "'";
                        cmdhis.SelectCommand.CommandTimeout = 0;
                        Session["ErrorPosition"] = "After EXEC prCustomerHistory";
                        cmdhis.Fill(dshis);
                        foundmain = 0;
                    }
                }
                string strQuery = "";
                // With no ID resolved the method returns inside try. The finally block still
                // closes the connection, but the focus script at the end is not registered.
                if (string.IsNullOrEmpty(_queryID))
                    return;
                if (_queryID.StartsWith("P"))
                {
                    // Party names come from PARTYHISTORY here, while Page_Load builds a longer
                    // comma-joined name for URL-driven parties.
                    strQuery = "SELECT PARTYHISTORY as Name FROM PCUSTOMER WHERE CUSTOMERID ='" + EscapeSql(_queryID.Substring(1)) + "'";
                }
                else if (_queryID.StartsWith("F"))
                {
                    strQuery = "SELECT DISTINCT FIRMNAME as Name FROM PCUSTOMER WHERE GROUPFIRMID ='" + EscapeSql(_queryID.Substring(1)) + "'";
                }
                else
                {
                    strQuery = "SELECT DISTINCT CUSTOMERGROUP as Name FROM PCUSTOMER WHERE CUSTOMERGROUPID ='" + EscapeSql(_queryID.Substring(1)) + "'";
                }
                string strPartyName = objGen.ReturnScaler(connectionString, strQuery);
                // Session keeps the displayed customer so postbacks can check that headers belong
                // to it and exports can title their output.
                Session["CustomerName"] = strPartyName;
                Session["CustomerId"] = _queryID;
                execStmtCriteria = "";
                if (_queryID.StartsWith("P"))
                {
                    // Party: the total pane is titled with the party name, the member pane is
                    // hidden and GroupName is emptied.
                    this.ViewState["customerName"] = strPartyName;
                    this.ViewState["GroupName"] = "";
                    ((Control)this.accPanGroupTotal.HeaderContainer).Controls.Add((Control)new LiteralControl(strPartyName));
                    accPanGroupCust.Visible = false;
                    // Criteria prefix is the party label minus its last two characters.
                    execStmtCriteria = lblCustomer.Text.Substring(0, lblCustomer.Text.Length - 2);
                }
                else if (_queryID.StartsWith("F"))
                {
                    // Firm: the member pane is titled with the firm name and the total pane with
                    // "Firm Total". Exports later use GroupName as the title for the total pane.
                    this.ViewState["GroupName"] = strPartyName;
                    this.ViewState["customerName"] = "Firm Total";
                    ((Control)this.accPanGroupTotal.HeaderContainer).Controls.Add((Control)new LiteralControl("Firm Total"));
                    ((Control)this.accPanGroupCust).Visible = true;
                    ((Control)this.accPanGroupCust.HeaderContainer).Controls.Add((Control)new LiteralControl(strPartyName));
                    execStmtCriteria = "FIRM ";
                }
                else
                {
                    // Group: same layout as a firm but labelled "Group Total"; any prefix other
                    // than P or F lands here.
                    this.ViewState["GroupName"] = strPartyName;
                    this.ViewState["customerName"] = "Group Total";
                    ((Control)this.accPanGroupCust).Visible = true;
                    ((Control)this.accPanGroupCust.HeaderContainer).Controls.Add((Control)new LiteralControl(strPartyName));
                    ((Control)this.accPanGroupTotal.HeaderContainer).Controls.Add((Control)new LiteralControl("Group Total"));
                    execStmtCriteria = "GROUP ";
                }
                // The member grid is shown only for groups and firms, bound to the first table of
                // the member query.
                if (foundmain == 1)
                {
                    dgGroupCustomerHistory.Visible = true;
                    dgGroupCustomerHistory.DataSource = ds.Tables[0];
                    dgGroupCustomerHistory.DataBind();
                }
                else
                {
                    dgGroupCustomerHistory.Visible = false;
                }

                // Copies the first result table column by column as strings, so DBNull becomes ""
                // and every later test can compare text.
                for (int l = 0; l < dshis.Tables[0].Columns.Count; l++)
                {
                    myTable.Columns.Add(dshis.Tables[0].Columns[l].ColumnName, System.Type.GetType("System.String"));
                }
                object[] dataArray = new object[dshis.Tables[0].Columns.Count];
                foreach (DataRow dr in dshis.Tables[0].Rows)
                {
                    dataArray = new object[dshis.Tables[0].Columns.Count];
                    for (int l = 0; l < dshis.Tables[0].Columns.Count; l++)
                    {
                        dataArray[l] = dr[l].ToString();
                    }
                    myTable.Rows.Add(dataArray);
                }

                // Each further result table is added after two identical BLANK rows and a row of
                // its own column names. Rows.Add copies the array's values into a new row, so the
                // reused array gives separate rows. A later table with more columns than the first
                // would not fit the rows sized to the first table.
                for (int l = 1; l < dshis.Tables.Count; l++)
                {
                    for (int k = 0; k < dshis.Tables[l - 1].Columns.Count; k++)
                    {
                        dataArray[k] = "";
                    }
                    // "BLANK" in the first column is the marker the grid and export code look for
                    // to draw separators.
                    dataArray[0] = "BLANK";
                    myTable.Rows.Add(dataArray);
                    myTable.Rows.Add(dataArray);

                    for (int k = 0; k < dshis.Tables[l].Columns.Count; k++)
                    {
                        dataArray[k] = dshis.Tables[l].Columns[k].ColumnName.ToString();
                    }
                    myTable.Rows.Add(dataArray);

                    foreach (DataRow dr in dshis.Tables[l].Rows)
                    {
                        dataArray = new object[dshis.Tables[l].Columns.Count];
                        for (int k = 0; k < dshis.Tables[l].Columns.Count; k++)
                        {
                            dataArray[k] = dr[k].ToString();
                        }
                        myTable.Rows.Add(dataArray);
                    }
                }

                DataSet myDataSet = new DataSet();
                myDataSet.Tables.Add(myTable);
                // Clearing the hidden value re-enables the row-hiding test in
                // GridView1_RowDataBound, which is skipped only while it holds "PreviousYear".
                txtHiddenMain.Value = "";
                // Saved for the exports, which read the flattened table from Session rather than
                // from the grid.
                Session["DataSetMain"] = myDataSet;
                Session["isParty"] = foundmain;
                Session["ColNo"] = myDataSet.Tables[0].Columns.Count;
                grdCustAndTotal.DataSource = null;
                
                //below block is to add subtotal and total values into first sl. no.
                int nIndex = 0;
                // Requires a "Brand" column. A Brand ending in "ZZZZ" marks a heading row, and the
                // first one since the last total is remembered. The next Brand ending in "TOTAL"
                // copies every column but the first into that heading row, then the index resets.
                // Example: row 5 "XZZZZ", row 12 "X TOTAL" gives row 5 the totals of row 12. Index
                // 0 doubles as "none", and a marker value must be at least five characters long
                // for the substrings.
                for (int i = 0; i < myTable.Rows.Count; i++)
                {
                    if (!string.IsNullOrEmpty(myTable.Rows[i]["Brand"].ToString()))
                    {
                        string strBrand = myTable.Rows[i]["Brand"].ToString();
                        if (strBrand.ToUpper().Contains("ZZZZ") || strBrand.ToUpper().Contains("TOTAL"))
                        {
                            string strAccCode = strBrand.Substring(strBrand.Length - 4, 4);
                            string strBrand2 = myTable.Rows[i]["Brand"].ToString().Substring(myTable.Rows[i]["Brand"].ToString().Length - 5, 5);
                            if (strAccCode.ToUpper() == "ZZZZ")
                            {
                                if (nIndex == 0)
                                    nIndex = i;
                            }
                            if (strBrand2.ToUpper() == "TOTAL")
                            {
                                for (int j = 1; j < myTable.Columns.Count; j++)
                                {
                                    myTable.Rows[nIndex][j] = myTable.Rows[i][j];
                                }
                                nIndex = 0;
                            }
                        }
                    }                 
                }

                // Bound after the copy step so the heading rows already carry their totals.
                grdCustAndTotal.DataSource = myTable;
                grdCustAndTotal.DataBind();

                // Only fresh searches typed on the page are recorded; replays and URL-driven
                // displays are not.
                if ((RecentReportParameter == "") && (Request.QueryString["CustID"] == ""))
                {
                    // The SubMenu session value is appended to the procedure name to form the
                    // stored report key.
                    string strBackgroundColor = Session["SubMenu"].ToString();
                    execStmtCriteria = execStmtCriteria +": "+ strPartyName +", Division: "+ (string)Session["Division"];

                    // Stores the page heading, the current time, the replayable argument list and
                    // the readable criteria, so a later DisplayRecent_<key> request can rebuild
                    // this view.
                    objGen.InsertRecentReport(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], System.DateTime.Now.ToString(), objGen.getPageHeading(Path.GetFileName(Request.Path), 0), "0", "prCustomerHistory_" + strBackgroundColor, execStmt, execStmtCriteria, "");
                }
            }
        }
        catch (OdbcException ex)
        {
            // Database errors are logged and the page renders with whatever was bound before the
            // failure.
            exp.WriteToLog("CustomerHistory.aspx.cs :btnDisplay_Click()", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
        // Puts focus back in the search box after each display.
        this.Page.RegisterStartupScript("onload", "<script>document.getElementById('txt_customer').focus();</script>");
    }

    /// <summary>
    /// Writes the currently displayed table as an HTML table into a .xls file under the site
    /// folder, then opens it in a popup. It relies on Session values left by an earlier display.
    /// </summary>
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        // Breadcrumbs for error reporting, set before any work.
        Session["ErrorLocation"] = "Error in CustomerHistory.aspx.cs :btnExcel_Click()";
        Session["ErrorPosition"] = "Before Export()";
        try
        {
            if (txt_customer.Text != "" || Request.QueryString["CustID"] != "")
            {
                // Unboxing fails if no display has run in this session, because ColNo is set only
                // by the display and grid handlers.
                int ColNo = (int)Session["ColNo"];
                Export oExport = new Export();
                // The name is the user name plus a "yyyyMMMddhhmmss" stamp. hh is a 12-hour clock,
                // so two exports twelve hours apart in the same day get the same name; the
                // existing file is deleted first.
                string FileName = Session["UserName"] + "_CustomerHistory_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                string strHeader = "Customer History";
                string strTitle = "";
                string Criteria = "";
                string X = string.Empty;

                X = Server.MapPath(FileName);
                // The file is written with AppendText, so an earlier file of the same name must be
                // removed or the new table would be added after the old one.
                if (System.IO.File.Exists(X))
                    System.IO.File.Delete(X);
                StringWriter stw = new StringWriter();
                HtmlTextWriter htextw = new HtmlTextWriter(stw);
                StreamWriter sw;

                DataSet ds = new DataSet();
                // isParty 0 exports the flattened party table titled with the party name.
                // Otherwise the selected accordion pane decides: pane 0 takes the member history
                // last loaded into Session["DataSet"], and any other pane takes the group or firm
                // total table.
                if (Int32.Parse(Session["isParty"].ToString()) == 0)
                {
                    ds = (DataSet)Session["DataSetMain"];
                    strTitle = (string)this.ViewState["customerName"];
                }
                else
                {
                    if (accCustHistory.SelectedIndex == 0)
                    {
                        ds = (DataSet)Session["DataSet"];
                        strTitle = (string)Session["CustomerName"];
                    }
                    else
                    {
                        ds = (DataSet)Session["DataSetMain"];
                        strTitle = (string)this.ViewState["GroupName"];
                    }
                }
                
                
                if (ds != null)
                {
                    // The export routine rewrites ZZZZ rows in the dataset it is given.
                    DataSet dsnew = objGen.DataTableToDataSet(ds.Tables[0]);
                    // The company name passed first is discarded inside the export routine, which
                    // sets that parameter to an empty string.
                    Criteria = Export_Master_Excel(System.Configuration.ConfigurationSettings.AppSettings["CompName"], strHeader, strTitle, "", "", dsnew, true, true);
                    sw = System.IO.File.AppendText(X);
                    sw.WriteLine(Criteria);
                    sw.Close();
                    // The popup opens the file by its bare name, relative to the page's folder.
                    string strScript = "<script language=JavaScript>window.open('" + FileName + "','CustomerHistory','width=1010,height=710," +
                           "top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                    // Registered once per request under a fixed key.
                    if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                    {
                        ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
                    }

                    // Rebinds the grid in the visible pane from the same table; pane 0 finds the
                    // member row's nested grid by the index saved in Session["DatagridRowIndex"].
                    if (Int32.Parse(Session["isParty"].ToString()) == 0)
                    {
                        grdCustAndTotal.DataSource = null;
                        grdCustAndTotal.DataSource = ds.Tables[0];
                        grdCustAndTotal.DataBind();
                    }
                    else
                    {
                        if (accCustHistory.SelectedIndex == 0)
                        {
                            int j = Int32.Parse(Session["DatagridRowIndex"].ToString());
                            GridView grdGroupFirm = (GridView)dgGroupCustomerHistory.Items[j].FindControl("grdGroupFirm");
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
    /// Streams the same choice of table as a text attachment built by Export.Export_To_Text, using
    /// the session company name.
    /// </summary>
    protected void btnText_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in CustomerHistory.aspx.cs :btnText_Click()";
        Session["ErrorPosition"] = "Before Export()";
        try
        {
            if (txt_customer.Text != "" || Request.QueryString["CustID"] != "")
            {
                string strTitle = "";
                Export oExport = new Export();
                string Criteria = "";
                DataSet ds = new DataSet();
                // Same table and title selection as the Excel export.
                if (Int32.Parse(Session["isParty"].ToString()) == 0)
                {
                    ds = (DataSet)Session["DataSetMain"];
                    strTitle = (string)this.ViewState["customerName"];
                }
                else
                {
                    if (accCustHistory.SelectedIndex == 0)
                    {
                        ds = (DataSet)Session["DataSet"];
                        strTitle = (string)Session["CustomerName"];
                    }
                    else
                    {
                        ds = (DataSet)Session["DataSetMain"];
                        strTitle = (string)this.ViewState["GroupName"];
                    }
                }
                if (ds != null)
                {
                    // Clears buffered page output so the response carries only the exported text.
                    Response.Clear();
                    // Attachment name uses the user ID, not the user name, with the same 12-hour
                    // timestamp format.
                    Response.AddHeader("content-disposition", "attachment;filename=" + Session["UserId"] + "_CustomerHistory_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".txt");
                    Response.Charset = "";
                    Response.ContentType = "application/vnd.text";

                    Session["ErrorPosition"] = "Before Export_To_Text()";
                    DataSet dsnew = objGen.DataTableToDataSet(ds.Tables[0]);
                    Criteria = oExport.Export_To_Text(CompName, "Customer History", strTitle, "", "", dsnew, true, true);
                    Response.Write(Criteria);
                    // Response.End ends the request at this point.
                    Response.End();

                    if (Int32.Parse(Session["isParty"].ToString()) == 0)
                    {
                        grdCustAndTotal.DataSource = null;
                        grdCustAndTotal.DataSource = ds.Tables[0];
                        grdCustAndTotal.DataBind();
                    }
                    else
                    {
                        if (accCustHistory.SelectedIndex == 0)
                        {
                            int j = Int32.Parse(Session["DatagridRowIndex"].ToString());
                            GridView grdGroupFirm = (GridView)dgGroupCustomerHistory.Items[j].FindControl("grdGroupFirm");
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
    /// Opens AddFavouriteReport.aspx in a new window for this report. It first clears the session
    /// SQL and the per-user selection entry, and it passes a quoted empty selection.
    /// </summary>
    protected void lnkBtnFavoutrite_Click(object sender, EventArgs e)
    {
        string strControlId = "506";
        string strSelParam = "";
        string strReportHead = "";

        strSelParam = "";
        strReportHead = "WISE: CRITERIA:";
        Session["strSql"] = "";
        Session["selection" + (string)Session["UserId"]] = "";
        // ControlId, title, heading text and user ID travel as query-string values to the
        // favourites page.
        string newWin = "AddFavouriteReport.aspx?ControlId=" + strControlId + "&RptTitle=Customer History&selection='" + strSelParam + "'&ReportHead=" + strReportHead + "&ID=" + Session["UserId"];
        string popupScript = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=200\");" + "mywin.location.href=\"" + newWin + "\";mywin.focus();</script>";
        // Written straight into the response ahead of the page markup, so the window opens when
        // the browser reads it.
        Response.Write(popupScript);
    }

    /// <summary>
    /// Formats one row of the total grid. Header and data rows need at least 17 cells because index
    /// 16 is always touched. Some rows are given display:none rather than Visible=false, so they
    /// stay in the markup.
    /// </summary>
    protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        // Item totals from Page_Load's first request; rows naming one of them are forced visible
        // at the end.
        DataSet dsItemType = (DataSet)this.ViewState["dsItemType"];
        // While the counter exceeds the row index, each row is hidden and the counter moves up by
        // one. "PreviousYear" in the hidden field turns this off.
        if ((colCountTwoMain > e.Row.RowIndex) && txtHiddenMain.Value != "PreviousYear")
        {
            colCountTwoMain++;
            e.Row.Visible = false;
        }
        else
        {
            if (e.Row.RowType == DataControlRowType.Header)
            {
                e.Row.Cells[16].BorderStyle = BorderStyle.None;
                // Sizes the seventeenth column at 10 pixels per header character, so an
                // 8-character header gives 80px, then blanks its text.
                int widthData = e.Row.Cells[16].Text.Length * 10;
                e.Row.Cells[16].Width = Unit.Pixel(widthData);
                e.Row.Cells[16].Text = "";
                if (e.Row.Cells[1].Text == "BLANK")
                {
                    e.Row.Cells[0].Text = "";
                }
                else
                {
                    // The header gets the expand image wired to ToggleMain with the header's
                    // RowIndex and a fixed 1.
                    e.Row.Cells[0].Text = "<table><tr><td><img ID='imgTab' onclick='javascript:ToggleMain(this, " + e.Row.RowIndex + ",1);'  src='plus.gif' /></td></tr></table>";
                }
            }
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                if (e.Row.Cells.Count > 0)
                {
                    // Separator rows are "BLANK" with an empty third cell, or rows whose second
                    // and third cells are empty. Such a row turns Aqua only if every cell from the
                    // third up to the one before the last renders as "&nbsp;".
                    if ((e.Row.Cells[1].Text == "BLANK" && e.Row.Cells[2].Text == "&nbsp;") || (e.Row.Cells[1].Text.Trim() == "" && e.Row.Cells[2].Text.Trim() == ""))
                    {
                        bool blnColorGrey = false;
                        for (int i = 2; i < e.Row.Cells.Count - 1; i++)
                        {
                            if (e.Row.Cells[i].Text.Trim() != "&nbsp;")
                            {
                                blnColorGrey = true;
                            }
                        }
                        if (!blnColorGrey)
                        {
                            e.Row.BackColor = System.Drawing.Color.Aqua;
                        }
                    }
                }
                // Empty-name rows and any row whose second cell contains "TOTAL" start hidden; the
                // item-type check below can show TOTAL rows again.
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
                else if (e.Row.Cells[1].Text.Contains("ZZZZ") && e.Row.Cells[0].Text == "")
                {
                    e.Row.Cells[1].Text = e.Row.Cells[1].Text.Replace("ZZZZ", "");
                    e.Row.Cells[0].Text = "<table><tr><td><img ID='imgTab' onclick='javascript:ToggleMain(this, " + e.Row.RowIndex + ",1);'  src='plus.gif' /></td></tr></table>";
                }

                for (int i = 0; i < e.Row.Cells.Count; i++)
                {
                    // Right-aligns cells made only of digits, commas and dots, such as "1,234.50".
                    // An empty string also matches, but "&nbsp;" does not.
                    if (Regex.IsMatch(@e.Row.Cells[i].Text.Trim(), @"^[0-9,.]*$"))
                    {
                        e.Row.Cells[i].HorizontalAlign = HorizontalAlign.Right;
                    }
                }
                
                // The cell text is escaped for the filter; an exact match on one of the "TOTAL
                // ..." item types clears any earlier display:none.
                DataRow[] drItemType = dsItemType.Tables[0].Select("[ItemType] = '" + EscapeSql(e.Row.Cells[2].Text) + "'");
                if (drItemType.Length > 0)
                {
                    e.Row.Style["display"] = "";
                }
                e.Row.Cells[16].BorderStyle = BorderStyle.None;
            }
        }
    }

    /// <summary>
    /// Formats rows of the nested member grid, using the same hiding counter pattern as
    /// GridView1_RowDataBound with colCountTwo and txtHidden.
    /// </summary>
    protected void GridView11_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        // Second Toggle argument: the saved member row index plus 2, or 1 when no member row has
        // been chosen yet, so row 0 gives 2.
        int j = 1;
        if (Session["DatagridRowIndex"] != null)
        {
            j = Int32.Parse(Session["DatagridRowIndex"].ToString()) + 2;
        }

        if ((colCountTwo > e.Row.RowIndex) && txtHidden.Value != "PreviousYear")
        {
            colCountTwo++;
            e.Row.Visible = false;
        }
        else
        {
            if (e.Row.RowType == DataControlRowType.Header)
            {
                e.Row.Cells[16].BorderStyle = BorderStyle.None;
                int widthData = e.Row.Cells[16].Text.Length * 10;
                e.Row.Cells[16].Width = Unit.Pixel(widthData);
                e.Row.Cells[16].Text = "";
                if (e.Row.Cells[1].Text == "BLANK")
                {
                    e.Row.Cells[0].Text = "";
                }
                else
                {
                    e.Row.Cells[0].Text = "<table><tr><td><img ID='imgTab' onclick='javascript:Toggle(this, " + e.Row.RowIndex + "," + j + ");'  src='plus.gif' /></td></tr></table>";
                }
            }

            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                if (e.Row.Cells.Count > 0)
                {
                    // Any empty cell text, apart from the last cell, colours the whole row Aqua.
                    bool blnColorGrey = false;
                    for (int i = 0; i < e.Row.Cells.Count - 1; i++)
                    {
                        if (string.IsNullOrEmpty(e.Row.Cells[i].Text))
                        {
                            blnColorGrey = true;
                        }
                    }
                    if (blnColorGrey)
                    {
                        e.Row.BackColor = System.Drawing.Color.Aqua;
                    }
                }

                // Empty-name rows are hidden; BLANK rows become borderless spacers; any other row
                // with an empty first cell gets the expand image.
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
                    e.Row.Cells[0].Text = "<table><tr><td><img ID='imgTab' onclick='javascript:Toggle(this, " + e.Row.RowIndex + "," + j + ");'  src='plus.gif' /></td></tr></table>";
                }

                for (int i = 0; i < e.Row.Cells.Count; i++)
                {
                    if (Regex.IsMatch(@e.Row.Cells[i].Text.Trim(), @"^[0-9,.]*$"))
                    {
                        e.Row.Cells[i].HorizontalAlign = HorizontalAlign.Right;
                    }
                }
                // "TOTAL BEER" and "TOTAL WINE" rows are always shown, whatever the earlier rules
                // set.
                if (e.Row.Cells[2].Text == "TOTAL BEER" || e.Row.Cells[2].Text == "TOTAL WINE")
                {
                    e.Row.Style["display"] = "";
                }
                e.Row.Cells[16].BorderStyle = BorderStyle.None;
            }
        }
    }

    /// <summary>
    /// Adds Toggle images with a fixed 2 to the header and to every data row that has a name, and
    /// hides rows without one.
    /// </summary>
    protected void GridView2_RowDataBound(object sender, GridViewRowEventArgs e)
    {

        if (e.Row.RowType == DataControlRowType.Header)
        {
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
                e.Row.Cells[0].Text = "<table><tr><td><img ID='imgTab' onclick='javascript:Toggle(this, " + e.Row.RowIndex + ",2);'  src='plus.gif' /></td></tr></table>";
            }
            if (e.Row.Cells[2].Text == "TOTAL BEER" || e.Row.Cells[2].Text == "TOTAL WINE")
            {
                e.Row.Style["display"] = "";
            }
        }

        // Runs for every bound row, header included, so colCountTwo ends up equal to the number of
        // rows this grid bound minus one.
        colCountTwo++;
    }

    /// <summary>
    /// Loads one member's history into the nested grid of the clicked member row. The command
    /// argument is the unprefixed customer ID, and the command name is shown and exported as the
    /// customer name.
    /// </summary>
    protected void dgGroupCustomerHistory_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        // Clearing txtHidden re-enables the row-hiding counter in GridView11_RowDataBound.
        txtHidden.Value = "";
        ds = new DataSet();

        OdbcConnection con = null;
        con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);

        try
        {
            GridView grdGroupFirm = (GridView)e.Item.FindControl("grdGroupFirm");
            string ID = (string)e.CommandArgument;
            int j = e.Item.ItemIndex;
            // Saved so the exports and GridView11_RowDataBound can find this member row again on
            // later requests.
            Session["DatagridRowIndex"] = j;
            // "P" is prepended because the argument is a bare customer ID. Only three arguments
            // are passed here, unlike the five in btnDisplay_Click.
            OdbcDataAdapter cmd = new OdbcDataAdapter("EXEC prCustomerHistory 'P" + EscapeSql(ID) + "','" + (string)Session["LoginId"] + "','" + (string)Session["SelDevision"] + "'", con);

            cmd.SelectCommand.CommandTimeout = 0;
            Session["ErrorPosition"] = "After EXEC prCustomerHistory";

            cmd.Fill(ds);
            int k = 0;
            DataTable myTable = new DataTable();

            string sessCust = e.CommandName;
            Session["CustomerName"] = sessCust;

            // Same flattening as btnDisplay_Click: the first table as strings, then each further
            // table after two BLANK rows and a column-name row. No ZZZZ/TOTAL copy is done here.
            for (k = 0; k < ds.Tables[0].Columns.Count; k++)
            {
                myTable.Columns.Add(ds.Tables[0].Columns[k].ColumnName, System.Type.GetType("System.String"));
            }

            object[] dataArray = new object[ds.Tables[0].Columns.Count];

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                dataArray = new object[ds.Tables[0].Columns.Count];
                for (k = 0; k < ds.Tables[0].Columns.Count; k++)
                {
                    dataArray[k] = dr[k].ToString();
                }
                myTable.Rows.Add(dataArray);
            }

            for (int l = 1; l < ds.Tables.Count; l++)
            {
                for (k = 0; k < ds.Tables[l - 1].Columns.Count; k++)
                {
                    dataArray[k] = "";
                }
                dataArray[0] = "BLANK";
                myTable.Rows.Add(dataArray);
                myTable.Rows.Add(dataArray);

                for (k = 0; k < ds.Tables[l].Columns.Count; k++)
                {
                    dataArray[k] = ds.Tables[l].Columns[k].ColumnName.ToString();
                }
                myTable.Rows.Add(dataArray);

                foreach (DataRow dr in ds.Tables[l].Rows)
                {
                    dataArray = new object[ds.Tables[l].Columns.Count];
                    for (k = 0; k < ds.Tables[l].Columns.Count; k++)
                    {
                        dataArray[k] = dr[k].ToString();
                    }
                    myTable.Rows.Add(dataArray);
                }
            }


            DataSet myDataSet = new DataSet();
            myDataSet.Tables.Add(myTable);
            // Session["DataSet"] is what the exports read when the member pane is selected.
            Session["DataSet"] = myDataSet;
            Session["ColNo"] = myDataSet.Tables[0].Columns.Count;
            grdGroupFirm.DataSource = myTable;
            grdGroupFirm.DataBind();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("CustomerHistory.aspx.cs :dgGroupCustomerHistory_ItemCommand ", ex.ToString());

        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

    protected void dgGroupCustomerHistory_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
    }

    /// <summary>
    /// For each data row of the master grid, runs the procedure for the row's "Id" as given, with
    /// no prefix added, and fills the row's nested grid. Each row overwrites Session["DataSet"] and
    /// Session["ColNo"], so the last bound row's data is what an export sees.
    /// </summary>
    protected void gridViewMaster_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            OdbcConnection con = null;

            con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);

            try
            {
                GridView grdGroupFirm = (GridView)e.Row.FindControl("grdGroupFirm");
                string ID = Convert.ToString(DataBinder.Eval(e.Row.DataItem, "Id"));
                OdbcDataAdapter cmd = new OdbcDataAdapter("EXEC prCustomerHistory '" + EscapeSql(ID) + "','" + (string)Session["LoginId"] + "','" + (string)Session["SelDevision"] + "'", con);

                cmd.SelectCommand.CommandTimeout = 0;
                Session["ErrorPosition"] = "After EXEC prCustomerHistory";

                ds = new DataSet();
                cmd.Fill(ds);

                int i = 0;
                DataTable myTable = new DataTable();
                int indexRow = Int32.Parse(Convert.ToString(DataBinder.Eval(e.Row.DataItem, "indexRow")));
                // Uses result tables 1 and 2 only, so the procedure must return at least three
                // tables here; table 0 is ignored.
                for (i = 0; i < ds.Tables[1].Columns.Count; i++)
                {
                    myTable.Columns.Add(ds.Tables[1].Columns[i].ColumnName, System.Type.GetType("System.String"));
                }
                object[] dataArray = new object[ds.Tables[1].Columns.Count];
                foreach (DataRow dr in ds.Tables[1].Rows)
                {
                    dataArray = new object[ds.Tables[1].Columns.Count];
                    for (i = 0; i < ds.Tables[1].Columns.Count; i++)
                    {
                        dataArray[i] = dr[i].ToString();
                    }
                    myTable.Rows.Add(dataArray);
                }

                {
                    // Same separator layout as elsewhere: two BLANK rows, then table 2's column
                    // names, then its rows.
                    for (i = 0; i < ds.Tables[1].Columns.Count; i++)
                    {
                        dataArray[i] = "";
                    }
                    dataArray[0] = "BLANK";
                    myTable.Rows.Add(dataArray);
                    myTable.Rows.Add(dataArray);

                    for (i = 0; i < ds.Tables[2].Columns.Count; i++)
                    {
                        dataArray[i] = ds.Tables[2].Columns[i].ColumnName.ToString();
                    }
                    myTable.Rows.Add(dataArray);

                    foreach (DataRow dr in ds.Tables[2].Rows)
                    {
                        dataArray = new object[ds.Tables[2].Columns.Count];
                        for (i = 0; i < ds.Tables[2].Columns.Count; i++)
                        {
                            dataArray[i] = dr[i].ToString();
                        }
                        myTable.Rows.Add(dataArray);
                    }
                }
                DataSet myDataSet = new DataSet();
                myDataSet.Tables.Add(myTable);
                Session["DataSet"] = myDataSet;
                Session["ColNo"] = myDataSet.Tables[0].Columns.Count;
                grdGroupFirm.DataSource = myTable;
                grdGroupFirm.DataBind();
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("CustomerHistory.aspx.cs :gridViewMaster_RowDataBound ", ex.ToString());

            }
            finally
            {
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            }
        }
    }

    /// <summary>
    /// Wraps each session style string in double quotes so it can follow "style=" directly in the
    /// HTML. A missing session value gives a quoted empty string, because concatenating null adds
    /// nothing.
    /// </summary>
    private void fetchExcelCss()
    {
        excelHeader = "\"" + (string)HttpContext.Current.Session["excelHeader"] + "\"";
        excelTitle = "\"" + (string)HttpContext.Current.Session["excelTitle"] + "\"";
        excelTD = "\"" + (string)HttpContext.Current.Session["excelTD"] + "\"";
        excelTotal = "\"" + (string)HttpContext.Current.Session["excelTotal"] + "\"";
        excelMainHeader = "\"" + (string)HttpContext.Current.Session["excelMainHeader"] + "\"";
        excelTable = "\"" + (string)HttpContext.Current.Session["excelTable"] + "\"";
    }
    private string excelHeader;
    private string excelTitle;
    private string excelTD;
    private string excelTotal;
    private string excelMainHeader;
    private string excelTable;
    //Export Excel Function:
    public String Export_Master_Excel(String CName, String ReportTitle, String Control, String WC, String Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        // Builds the HTML table text for the export: a title block, then for each table a header
        // row derived from column names and one row per data row. Styles come from Session and
        // cell handling depends on isSrno and isColumnHeader (both true from btnExcel_Click). It
        // changes the dataset it is given before rendering.
        fetchExcelCss();

        // A first-column value ending in "ZZZZ" loses every "ZZZZ" and has its other columns
        // blanked, so "SPIRITSZZZZ" becomes a bare "SPIRITS" heading. This clears the totals
        // btnDisplay_Click copied into those rows. j stops one short of Rows.Count, so the final
        // row of each table is left as it is.
        for (int i = 0; i < oDS.Tables.Count; i++)
        {
            for (int j = 0; j < oDS.Tables[i].Rows.Count - 1; j++)
            {
                string strBrand = oDS.Tables[i].Rows[j][0].ToString();
                if (!string.IsNullOrEmpty(strBrand) && strBrand.Length >= 4)
                {
                    string strAccCode = strBrand.Substring(strBrand.Length - 4, 4);
                    if (strAccCode == "ZZZZ")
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

        StringBuilder result = null;
        // The company name argument is overwritten here and never appears in the output.
        CName = "";
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {
            StringWriter stw = new StringWriter();
            HtmlTextWriter htextw = new HtmlTextWriter(stw);
            result = new StringBuilder();

            if (oDS.Tables.Count > 0)
            {
                HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                // The outer title cell spans the first table's column count and is left open; the
                // header block below closes it.
                result.Append("<table style=" + excelTable.ToString() + "><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);

                // For every table the Control, WC and Criteria lines are written as full-width
                // rows, then a bordered table with a header row starts.
                for (int i = 0; i < oDS.Tables.Count; i++)
                {
                    int ColSpan = oDS.Tables[i].Columns.Count;
                    if (isColumnHeader)
                    {
                        result.Append("</TD></tr>");
                        result.Append("<tr><TD colspan=" + ColSpan + " style=" + excelMainHeader.ToString() + ">" + Control);
                        result.Append("</TD></tr>");
                        result.Append("<tr><TD colspan=" + ColSpan + " style=" + excelTitle.ToString() + ">" + WC);
                        result.Append("</TD></tr>");
                        result.Append("<tr><TD colspan=" + ColSpan + " style=" + excelTitle.ToString() + ">" + Criteria);
                        result.Append("</TD></tr></table>");
                        result.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                        result.Append("<tr style=" + excelHeader.ToString() + ">");
                        for (int j = 0; j <= oDS.Tables[i].Columns.Count - 1; j++)
                        {
                            string strColumncheck = oDS.Tables[i].Columns[j].ColumnName.ToString();
                            int Colcount = 0;
                            CLImport.TestMailImport objCLIMport1 = new CLImport.TestMailImport();
                            string colGroup = this.colGroup;
                            if (!(strColumncheck.Contains("-") || strColumncheck.Contains("-")))
                            {
                              
                                if (colGroup != null)
                                {
                                    if (colGroup.Contains("BRAND") || colGroup.Contains("BRANDALIAS") || colGroup.Contains("ITEMALIAS") || colGroup.Contains("ITEM"))
                                    {


                                        if (strColumncheck.Contains("~"))
                                        {
                                            Colcount = strColumncheck.IndexOf("~");

                                            string str1 = strColumncheck.Substring(Colcount + 1);
                                            strColumncheck = str1;
                                        }

                                    }
                                }
                            }

                            if (isSrno)
                            {

                                if (isColumnHeader)
                                {
                                    string str3 = oDS.Tables[i].Columns[j].ColumnName.ToString();
                                    int headerIndex = 0;
                                    // Header names with ":{...}" segments have each segment
                                    // replaced by "-", and a leading "-" is then dropped, so
                                    // ":{x}Qty" becomes "Qty" and "A:{x}B" becomes "A-B". The
                                    // first "}" in the name must follow the ":{" being removed.
                                    if (str3.IndexOf(":{") >= 0)
                                    {
                                        string strVal = "";
                                        while (str3.IndexOf(":{") >= 0)
                                        {
                                            Colcount = str3.IndexOf("}");
                                            headerIndex = str3.IndexOf(":{");

                                            strVal = str3.Substring(headerIndex, Colcount + 1 - headerIndex);

                                            str3 = str3.Replace(strVal, "-");
                                            if (str3.IndexOf("-") == 0)
                                            {
                                                Colcount = str3.IndexOf("-");
                                                strVal = str3.Substring(Colcount + 1);
                                                str3 = strVal;
                                            }
                                        }

                                        // Removes every remaining colon; Replace drops all of them
                                        // at once, so the loop ends after one pass.
                                        while (str3.IndexOf(":") >= 0)
                                        {
                                            strVal = str3.Substring(str3.IndexOf(":"), 1);
                                            strVal = str3.Replace(strVal, "");
                                            str3 = strVal;
                                        }
                                        result.Append("<td> " + str3 + " </td>");
                                    }
                                    else if (str3.ToString().Contains("}"))
                                    {
                                        string str4 = str3.Substring(str3.IndexOf('}'), str3.Length - str3.IndexOf('}'));
                                        result.Append("<td> " + str4.ToString().Replace("}", "").Replace("{", "") + " </td>");
                                    }
                                    else
                                    {
                                        result.Append("<td> " + str3.ToString() + " </td>");
                                    }
                                }
                            }

                            // Without serial numbers the "SL" column is left out of the header,
                            // and matching cells are left out below.
                            if (!isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    if (oDS.Tables[i].Columns[j].ColumnName != "SL")
                                    {
                                        result.Append("<td> " + oDS.Tables[i].Columns[j].ColumnName.ToString() + " </td>");
                                    }
                                }
                            }

                        }
                        result.Append("</tr>");
                    }

                    for (int j = 0; j <= oDS.Tables[i].Rows.Count - 1; j++)
                    {
                        // DKWt, once set by a "GRANDTOTAL" or "AVAILABILITY" value in the
                        // non-header modes, stops the rest of that row's cells.
                        bool DKWt = false;
                        string strSL = string.Empty;
                        bool Isblank = false;
                        result.Append("<tr style = " + excelTD.ToString() + ">");
                        for (int k = 0; k <= oDS.Tables[i].Columns.Count - 1; k++)
                        {
                            strSL = oDS.Tables[i].Rows[j][0].ToString();
                            // A BLANK row writes one Aqua cell spanning the first table's width,
                            // once per row. Its own cells produce nothing, because "BLANK" and ""
                            // fail the numeric test and reach only the branch that skips BLANK
                            // rows.
                            if (strSL == "BLANK")
                            {
                                if (!Isblank)
                                {
                                    Isblank = true;
                                    result.Append(" <TD bgcolor=Aqua colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + "></td>");
                                }
                            }
                            if (!DKWt)
                            {
                                bool res = IsNumeric(oDS.Tables[i].Rows[j][k].ToString());
                                // do this for sales summary
                                string searCol = "";
                                // Only a title containing "SALES SUMMARY" reads the subtotal
                                // column named in Session, and that column must exist in the
                                // table. The "Customer History" title used by btnExcel_Click never
                                // enters this branch.
                                if (ReportTitle.Contains("SALES SUMMARY"))
                                {
                                    //check if subtotal column available in report
                                    string SubTotalColumn = (string)HttpContext.Current.Session["SalesSubTotal"];
                                    if (SubTotalColumn == null || SubTotalColumn == "")
                                    {
                                        searCol = "";
                                    }
                                    else
                                    {
                                        //get the value of subtotal column
                                        searCol = oDS.Tables[i].Rows[j][SubTotalColumn].ToString();
                                    }
                                }
                                string GridColVal = oDS.Tables[i].Rows[j][k].ToString();

                                if (isSrno)
                                {
                                    if (isColumnHeader)
                                    {
                                        // Total rows use the total style. Whole numbers have the
                                        // "mso-number-format:0\.00;" rule removed from it so Excel
                                        // does not show two decimals, and text cells have "right"
                                        // turned into "left".
                                        if (searCol == "SUBTOTAL" || GridColVal == "SUBTOTAL" || GridColVal == "GRANDTOTAL")
                                        {
                                            if (res == true)
                                            {
                                                if (oDS.Tables[i].Rows[j][k].ToString().Contains("."))
                                                {
                                                    result.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                                }
                                                else
                                                {
                                                    result.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "").ToString() + ">" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                                }
                                            }
                                            else
                                            {
                                                result.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                            }
                                        }
                                        else if (res == true)
                                        {
                                            if (oDS.Tables[i].Rows[j][k].ToString().Contains("."))
                                            {

                                                result.Append("<td >" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                            }
                                            else
                                            {
                                                result.Append("<td >" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                            }
                                        }

                                        else if (oDS.Tables[i].Rows[j][k].ToString().IndexOf(":") >= 0)
                                        {
                                            if (oDS.Tables[i].Rows[j][k].ToString().IndexOf(":") != 14 && oDS.Tables[i].Rows[j][k].ToString().IndexOf(":") != 15)
                                            {
                                                if (!oDS.Tables[i].Rows[j][k].ToString().Contains(":{"))
                                                {
                                                    result.Append("<td align=left>" + oDS.Tables[i].Rows[j][k].ToString().ToString() + "</td>");
                                                }
                                                else
                                                {
                                                    result.Append("<td align=left>" + oDS.Tables[i].Rows[j][k].ToString().Substring(oDS.Tables[i].Rows[j][k].ToString().IndexOf(":") + 1) + "</td>");
                                                }
                                            }
                                            else
                                            {
                                                result.Append("<td align=left>" + oDS.Tables[i].Rows[j][k].ToString().ToString() + "</td>");
                                            }
                                        }
                                        else if (oDS.Tables[i].Rows[j][k].ToString().IndexOf("}") >= 0)
                                        {
                                            result.Append("<td align=left>" + oDS.Tables[i].Rows[j][k].ToString().Substring(oDS.Tables[i].Rows[j][k].ToString().IndexOf("}") + 1) + "</td>");

                                        }
                                        else if (oDS.Tables[i].Rows[j][0].ToString() != "BLANK")
                                        {
                                            result.Append("<td align=left>" + oDS.Tables[i].Rows[j][k].ToString().ToString() + "</td>");
                                        }
                                    }
                                }

                                // Serial-number mode without a header skips "GRANDTOTAL" columns
                                // and ends the row at the first "GRANDTOTAL" or "AVAILABILITY"
                                // value.
                                if (isSrno && !isColumnHeader)
                                {
                                    if (oDS.Tables[i].Columns[k].ColumnName != "GRANDTOTAL")
                                    {
                                        string strAvailability = oDS.Tables[i].Rows[j][k].ToString();
                                        if (strAvailability == "GRANDTOTAL" || strAvailability == "AVAILABILITY")
                                        {
                                            DKWt = true;
                                        }
                                        else
                                        {
                                            result.Append("<td >" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                        }
                                    }
                                }
                                if (!isSrno)
                                {
                                    if (isColumnHeader)
                                    {
                                        if (oDS.Tables[i].Columns[k].ColumnName != "SL")
                                        {
                                            result.Append("<td >" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                        }
                                    }
                                }
                                if (!isSrno && !isColumnHeader)
                                {
                                    if (oDS.Tables[i].Columns[k].ColumnName != "SL" && oDS.Tables[i].Columns[k].ColumnName != "GRANDTOTAL")
                                    {
                                        string strAvailability = oDS.Tables[i].Rows[j][k].ToString();
                                        if (strAvailability == "GRANDTOTAL" || strAvailability == "AVAILABILITY")
                                        {
                                            DKWt = true;
                                        }
                                        else
                                        {
                                            result.Append("<td >" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                        }
                                    }
                                }
                            }
                        }
                        result.Append("</tr>");
                    }
                }
                result.Append("</table>");
                HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("Export_Master_Excel Function", ex.ToString());
        }
        // The accumulated HTML is returned even when a database error was logged partway through.
        return result.ToString();
    }

    //C# IsNumeric Function
    public bool IsNumeric(string NDays)
    {
        // Tries an int first, then a double with the current culture's rules, so "42" and
        // "1,234.5" count as numeric under an English culture, while "", "&nbsp;" and text do not.
        bool bs;
        int ndys;
        bs = int.TryParse(NDays, out ndys);
        if (!bs)
        {
            double ndys2;
            bs = double.TryParse(NDays, out ndys2);
        }
        return bs;
    }

    /// <summary>
    /// Doubles each single quote so a value fits inside a quoted SQL or DataTable.Select literal,
    /// so "O'Neil" becomes "O''Neil"; null passes through as null.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }
}
