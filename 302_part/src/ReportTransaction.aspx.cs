/*
 * Code-behind for an ASP.NET Web Forms page that builds an order fulfilment report from row
 * groupings and filters the user picks. On the first request Page_Load runs prSalesanalysisLoad
 * and several SUBGROUPMASTER queries and caches the results in Session. It also binds the grouping
 * list, the filter dropdown and the output-unit dropdown, and creates the empty "grpList"
 * DataTable that holds the chosen filters. The add and remove handlers move grouping fields
 * between lstGroup and lstRows, and add filters from ddlCriteria/ddlValue to lstValue and grpList.
 * btnGenrate_Click turns lstRows into a parameter list through getRows and grpList into an SQL
 * condition through getWhereClauseFromCriteria, then builds the prOrderFullfilment call and stores
 * it with display text in Session. It then either switches the MultiView to the result view or,
 * when reached from btnExportExcel_Click, runs the procedure and writes an .xls file that a
 * startup script opens.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections.Generic;
using System.Web;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using AjaxControlToolkit;
using System.IO;

public partial class OrderFullfilment : System.Web.UI.Page
{
    /// <summary>
    /// Protected fields for the page's server controls; ASP.NET assigns each one from the markup
    /// element with the same ID, so renaming a field here needs the same change in the .aspx
    /// markup.
    /// </summary>
    protected HtmlHead Head1;
    protected ScriptManager Scriptmanager2;
    protected Label lblDateMessage;
    protected UpdatePanel UpError;
    protected Label lblSelectControl;
    protected ListBox lstGroup;
    protected Button btnAddRows;
    protected Button btnRemoveRow;
    protected ListBox lstRows;
    protected Button btnRowsUP;
    protected Button btnRowDown;
    protected UpdatePanel uplStk_slsRow;
    protected Label lblPeriod;
    protected DropDownList cmbOption;
    protected Label lblNDays;
    protected TextBox txtNDays;
    protected Label lblFrom;
    protected TextBox txtFromDate;
    protected Label lblTo;
    protected TextBox txtToDate;
    protected CalendarExtender CalendarExtender1;
    protected CalendarExtender CalendarExtender2;
    protected UpdatePanel stk_slsDate;
    protected CheckBox chkMonthwiseSplit;
    protected CheckBox chkDispatchDate;
    protected Label lblOutputIn;
    protected DropDownList ddlValueQty;
    protected Panel PanelOutputIn;
    protected Label lblCriteria;
    protected DropDownList ddlCriteria;
    protected Label lblValue;
    protected DropDownList ddlValue;
    protected TextBox txtAreaName;
    protected LinkButton MyLnkButton;
    protected ListBox lstValue;
    protected Button btnAddCriteria;
    protected Button btnRemoveCriteria;
    protected UpdatePanel uplstk_slsCriteria;
    protected Button btnGenrate;
    protected Button btnExportExcel;
    protected Button btnReset;
    protected View View1;
    protected Button btnBack;
    protected View View2;
    protected MultiView mvStnsls;
    protected TextBox txtAreaID;
    protected HtmlForm Form1;

    /// <summary>
    /// Report helper used by this page for month text in date strings, for date format checks and
    /// for moving lstRows items up or down.
    /// </summary>
    Report Move = new Report();
    /// <summary>
    /// Helper whose FillCombo, ReturnScaler, ExecuteSQLStmt and related calls run the page's SQL
    /// text against the ConnectionString setting; the page uses their results as DataSets and
    /// strings.
    /// </summary>
    GenClass genClass = new GenClass();
    DataTable dt = new DataTable();
    /// <summary>
    /// Used by this page only to write the audit log entry when a report is generated.
    /// </summary>
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// Used for error and report logging and, on the direct export path, to produce the file
    /// content written to the .xls file.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Every one of these fields is rebuilt on each request because ASP.NET creates a new page
    /// object per request; values that must survive postbacks are copied into Session, and later
    /// handlers read them back from Session rather than from these fields.
    /// </summary>
    DataTable dtUserCust = new DataTable();
    DataTable dtUserDiv = new DataTable();
    DataTable dtUserDivValid = new DataTable();
    DataTable newDataTable = new DataTable();
    DataSet ds = new DataSet();
    DataTable dtCustomermst = new DataTable();
    DataTable dtUOM = new DataTable();
    DataTable dtProductHierarchy = new DataTable();
    DataTable dataTable = new DataTable();
    DataSet dsItemAlias = new DataSet();
    DataSet dsDistributorERPCode = new DataSet();
    DataSet dsItemERPCode = new DataSet();
    DataTable dtItemAlias = new DataTable();
    DataTable dtDistributorERPCode = new DataTable();
    DataTable dtItemERPCode = new DataTable();
    DataSet dsDistBranch = new DataSet();
    DataTable dtDistBranch = new DataTable();
    DataTable dtCustArea = new DataTable();
    DataTable dtDistArea = new DataTable();
    DataTable dtAreaLevel = new DataTable();
    DataTable dtDefaultDist = new DataTable();
    DataTable dtFirmName = new DataTable();
    DataTable dtArea = new DataTable();
    DataTable dtCity = new DataTable();
    DataTable dtDistrict = new DataTable();
    DataTable dtCountry = new DataTable();
    DataTable dtState = new DataTable();
    DataTable dtSubzone = new DataTable();
    DataTable dtZone = new DataTable();
    DataTable dtManager = new DataTable();
    DataTable dtCustBranch = new DataTable();
    DataTable dtProductTree = new DataTable();
    DataTable dtRoute = new DataTable();
    DataTable dtDistERPCode = new DataTable();
    DataTable dtDistERPCodeValid = new DataTable();
    DataTable dtDistValid = new DataTable();
    DataTable dtDivisionValid = new DataTable();
    DataTable dtYear = new DataTable();
    DataTable dtMonth = new DataTable();
    DataTable dtDay = new DataTable();
    DataTable dtCompanyMaster = new DataTable();
    /// <summary>
    /// Start and end times around the stored procedure call on the direct export path; their
    /// difference is written to the report log as hours:minutes:seconds.
    /// </summary>
    DateTime dtSpExecutionStartTime = DateTime.Now;
    DateTime dtSpExecutionEndTime = DateTime.Now;
    TimeSpan TStimeDiff = new TimeSpan();

    /// <summary>
    /// Shared scratch variable reassigned before each SQL statement in Page_Load and
    /// btnReset_Click; no value from one query is meant to carry over to the next.
    /// </summary>
    private string query;
    private string connectionString;
    private string strLoginId;
    private DataSet dtset;
    /// <summary>
    /// Financial-year start month (1 to 12), read from the FIRSTMONTH setting on every request,
    /// including postbacks, so cmbOption_SelectedIndexChanged always has it.
    /// </summary>
    private int FirstMonth;
    /// <summary>
    /// Set to true only by btnExportExcel_Click just before it calls btnGenrate_Click in the same
    /// request; on every other request the new page object starts with false, so Generate shows the
    /// on-screen result view instead of writing a file.
    /// </summary>
    private bool IsDirectExport = false;
    string strSelDivision = "";
    string strSelUserArea = "";
    string strSelUserDivision = "";
    /// <summary>
    /// Empty at the start of every request; btnAddCriteria_Click copies txtAreaID into it when it
    /// adds an area filter row.
    /// </summary>
    string areaViewId = "";
    DataSet dsCriteria;
    OdbcDataAdapter daCriteria;
    DateTime t;
    DateTime t1;
    /// <summary>
    /// conn and con are created and opened in Page_Load and closed in its finally block, so every
    /// later event handler starts with them closed and must open them itself; OdbcConnection.Open
    /// on an already open connection throws InvalidOperationException.
    /// </summary>
    private OdbcConnection conn;
    private OdbcConnection con1;
    private OdbcConnection con;
    DataTable dtCr;
    private DataTable dtUsermst;
    private DataTable dtUsermstValid;
    private DataTable dtItem;
    private DataTable dtDistGroup;
    private string UserId;
    private bool flagAreaAll;
    private Report rpt = new Report();
    /// <summary>
    /// Upper-cased label for the reporting-area filter, derived from genClass.getLabelName("AREA")
    /// in Page_Load and used as the prefix of that filter's display text.
    /// </summary>
    private string strAreaReportingName = string.Empty;


    /// <summary>
    /// Runs on every request before the control event handlers. Every request opens conn and con
    /// and reads FIRSTMONTH and the IsExcelCriteria setting. Only the first request for the page
    /// also loads and caches the lookup tables, binds the lists and creates grpList, which later
    /// handlers and getWhereClauseFromCriteria need to find in Session.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // All three connections use the ConnectionString app setting; none of them is open until
        // the explicit Open calls further down.
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(connectionString);
        con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        con1 = new OdbcConnection(connectionString);
        strLoginId = (string)Session["LoginId"];
        lblDateMessage.Text = "";

        // Session["ErrorLocation"] and Session["ErrorPosition"] are overwritten at checkpoints
        // throughout this page, so after a failure Session holds the last checkpoint that was
        // reached.
        Session["ErrorLocation"] = "Error in ReportTransaction.aspx.cs :Page_Load()";
        Session["ErrorPosition"] = "Order Fullfilment 1000";
        try
        {
            // readonly, unlike a disabled box, keeps the field posted back with the form, and
            // btnAddCriteria_Click reads txtAreaName.Text when an AREA or DISTAREA filter is
            // added.
            txtAreaName.Attributes.Add("readonly", "readonly");
            strLoginId = (string)Session["LoginId"];
            UserId = (string)Session["UserId"];

            // t is today and t1 starts as 1 January of this year; on the first load t1 is
            // reassigned below to compute the default date range.
            t = DateTime.Today;
            t1 = new DateTime(t.Year, 1, 1);
            // Both connections are opened here and closed in the finally block whether or not an
            // ODBC error occurs.
            conn.Open();
            con.Open();
            // First request only; on postbacks the lists keep their items through ViewState and
            // the lookup tables come from Session.
            if (!IsPostBack)
            {
             
                // Defaults: the report filters on the expected delivery date, and the area name
                // box and its link stay hidden until ddlCriteria selects AREA or DISTAREA.
                chkDispatchDate.Checked = true;
                txtAreaName.Visible = false;
                MyLnkButton.Visible = false;

                // The from date is day 1 of the current month. Its day is not zero-padded, so the
                // text is "1-" followed by the month text and the year; btnGenrate_Click accepts
                // this form through its d-MMM-yyyy branch. t1 then moves to the last day of the
                // current month.
                t1 = new DateTime(t.Year, t.Month, 1);
                txtFromDate.Text = t1.Day.ToString() + "-" + Move.getMonthInWords(t1.Month) + "-" + t1.Year.ToString();
                t1 = t1.AddMonths(1);
                t1 = t1.AddDays(-1);

                // Index 0 is month-to-date, so the to date is today; otherwise it is the last day
                // of the current month. For a 30-day month, t1 is day 30 after
                // AddMonths(1).AddDays(-1), and DaysInMonth also returns 30.
                if (cmbOption.SelectedIndex == 0)
                {
                    txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
                }
                else
                {
                    txtToDate.Text = DateTime.DaysInMonth(t1.Year, t1.Month) + "-" + Move.getMonthInWords(t1.Month) + "-" + t1.Year.ToString();
                }
                query = "";

                // ODBC uses positional ? markers, so the three parameters must be added in this
                // order: login id, user area and selected division. The fourth argument is passed
                // as an empty literal. CommandTimeout 0 means the call never times out.
                query = "Exec [prSalesanalysisLoad] ?,?,?,''";
                daCriteria = new OdbcDataAdapter(query, con);
                daCriteria.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
                // Session["UserAreaID"], Session["SelDevision"] and
                // Session["ItemClassificationCriteria"] must already be set; calling ToString on a
                // missing value throws NullReferenceException, which the OdbcException catch below
                // does not handle.
                daCriteria.SelectCommand.Parameters.AddWithValue("@UserAreaId", Session["UserAreaID"].ToString());
                daCriteria.SelectCommand.Parameters.AddWithValue("@Division", Session["SelDevision"].ToString());
                daCriteria.SelectCommand.CommandTimeout = 0;
                dsCriteria = new DataSet();
                daCriteria.Fill(dsCriteria);
                // Result sets are taken by position, so the order of the procedure's result sets
                // is a fixed contract with this code; result set 18 is not read.
                dtUserCust = dsCriteria.Tables[0];
                dtUsermst = dsCriteria.Tables[1];
                dtCustomermst = dsCriteria.Tables[2];
                dtDefaultDist = dsCriteria.Tables[3];
                dtFirmName = dsCriteria.Tables[4];
                dtArea = dsCriteria.Tables[5];
                dtCity = dsCriteria.Tables[6];
                dtDistrict = dsCriteria.Tables[7];
                dtCountry = dsCriteria.Tables[8];
                dtState = dsCriteria.Tables[9];
                dtSubzone = dsCriteria.Tables[10];
                dtZone = dsCriteria.Tables[11];
                dtCustArea = dsCriteria.Tables[12];
                dtDistArea = dsCriteria.Tables[13];
                dtDistGroup = dsCriteria.Tables[14];
                dtUOM = dsCriteria.Tables[15];
                dtDistBranch = dsCriteria.Tables[16];
                dtCustBranch = dsCriteria.Tables[17];
                dtRoute = dsCriteria.Tables[19];
                dtDistERPCode = dsCriteria.Tables[20];
                dtDistERPCodeValid = dsCriteria.Tables[21];
                dtYear = dsCriteria.Tables[22];
                dtMonth = dsCriteria.Tables[23];
                dtDay = dsCriteria.Tables[24];
                // With no item-classification criteria, result set 25 feeds both dt and dtUserDiv
                // and the remaining tables start at 26. With criteria the procedure yields one
                // more set, so each later table shifts up by one (dtUserDiv is 26, dtItem 27, up
                // to dtItemAlias at 32).
                if (Session["ItemClassificationCriteria"].ToString() == "")
                {
                    dt = dsCriteria.Tables[25];
                    dtUserDiv = dsCriteria.Tables[25];
                    dtItem = dsCriteria.Tables[26];
                    dtManager = dsCriteria.Tables[27];
                    dtProductTree = dsCriteria.Tables[28];
                    dtDistValid = dsCriteria.Tables[29];
                    dtDivisionValid = dsCriteria.Tables[30];
                    dtItemAlias = dsCriteria.Tables[31];
                }
                else
                {
                    dt = dsCriteria.Tables[25];
                    dtUserDiv = dsCriteria.Tables[26];
                    dtItem = dsCriteria.Tables[27];
                    dtManager = dsCriteria.Tables[28];
                    dtProductTree = dsCriteria.Tables[29];
                    dtDistValid = dsCriteria.Tables[30];
                    dtDivisionValid = dsCriteria.Tables[31];
                    dtItemAlias = dsCriteria.Tables[32];
                }
                // Cached under fixed keys for later postbacks. ddlCriteria_SelectedIndexChanged
                // reads UserMst, ItemMst, DistGroup, dtUOM, DistBranch, dtItemAlias and
                // dtDistERPCode back from here; session keys are case-insensitive, so
                // "CustomerMst" there finds "Customermst".
                Session["table1"] = dtUserCust;
                Session["UserMst"] = dtUsermst;
                Session["Customermst"] = dtCustomermst;
                Session["DefaultDist"] = dtDefaultDist;
                Session["GroupFirmMaster"] = dtFirmName;
                Session["Area"] = dtArea;
                Session["City"] = dtCity;
                Session["District"] = dtDistrict;
                Session["Country"] = dtCountry;
                Session["State"] = dtState;
                Session["Subzone"] = dtSubzone;
                Session["Zone"] = dtZone;
                Session["CustAreaMst"] = dtCustArea;
                Session["DistAreaMst"] = dtDistArea;
                // This value is replaced a few lines below by the plain SUBGROUPMASTER query,
                // which is what ddlCriteria_SelectedIndexChanged later filters by groupid.
                Session["table"] = dt;
                Session["table2"] = dtUserDiv;
                Session["ItemMst"] = dtItem;
                Session["Manager"] = dtManager;
                Session["DistGroup"] = dtDistGroup;
                Session["dtUOM"] = dtUOM;
                Session["DistBranch"] = dtDistBranch;
                Session["CustBranch"] = dtCustBranch;
                Session["Route"] = dtRoute;
                Session["dtProductTree"] = dtProductTree;

                Session["dtDistValid"] = dtDistValid;
                Session["dtDivisionValid"] = dtDivisionValid;

                Session["dtDistERPCode"] = dtDistERPCode;
                Session["dtDistERPCodeValid"] = dtDistERPCodeValid;

                Session["dtItemAlias"] = dtItemAlias;
                Session["dtYear"] = dtYear;
                Session["dtMonth"] = dtMonth;
                Session["dtDay"] = dtDay;


                // With QUOTED_IDENTIFIER OFF, SQL Server treats double-quoted text as a string
                // literal, so double quotes inside ItemClassificationCriteria act as values. The
                // same convention explains why the filter text built in getWhereClauseFromCriteria
                // wraps ids in double quotes.
                query = "set quoted_identifier off select id,Name from CompanyMaster where id in(select distinct companyid from pitem ";

                if (Session["ItemClassificationCriteria"].ToString() != "")
                {
                    // The session criteria is inserted as SQL text and limits which pitem rows
                    // count before their company ids are joined with those from pitemCompetition.
                    query = query + " Where " + Session["ItemClassificationCriteria"].ToString() + " ";
                }
                query = query + " union select distinct companyid from pitemCompetition)";

                ds = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "CompanyMaster", query);

                dtCompanyMaster = ds.Tables[0];

                Session["dtCompanyMaster"] = dtCompanyMaster;



                Session["ErrorPosition"] = "Total Record For table ";
                // Logs the row count of the first result set of prSalesanalysisLoad.
                exp.WriteToLog("Invoice Count ", dtUserCust.Rows.Count.ToString());

                query = "";
                OdbcCommand cmd = new OdbcCommand("select Name from SETTINGS where Id= 'ConsiderReportDate'", conn);
                // ExecuteScalar returns null when no SETTINGS row matches, and ToString on it
                // throws, so the ConsiderReportDate row must exist.
                string strConsiderReportDate = cmd.ExecuteScalar().ToString();
                string[] strConsiderReportDateArr = strConsiderReportDate.ToString().Split(',');

                OdbcCommand cmdAreaId = new OdbcCommand("select AreaId from UserMaster where id=?", conn);
                cmdAreaId.Parameters.AddWithValue("@Id", strLoginId ?? "");
                string strAreaId = (string)cmdAreaId.ExecuteScalar();

                // Rows flagged IsSelrarenOrder='1' in reportcontrolmaster define both the grouping
                // fields and the filter types offered on this page. They are added as table
                // "Category" to the DataSet just returned for CompanyMaster.
                query = "select ControlName,Parameter from reportcontrolmaster where IsSelrarenOrder='1' order by controlname";

                OdbcDataAdapter da = new OdbcDataAdapter(query, conn);
                da.SelectCommand.CommandTimeout = 0;
                da.Fill(ds, "Category");

                DataView obj = new DataView();
                obj = ds.Tables["Category"].DefaultView;
                // Sorts by the first column, ControlName, which is also the SQL order.
                obj.Sort = ds.Tables["Category"].Columns[0].ToString();
                Session["ErrorPosition"] = "Order Fullfilment 2000";

                // Text is ControlName and value is Parameter; getRows later looks Parameter up
                // again by each lstRows item's text, so ControlName values must be unique for the
                // lookup to return one row per item.
                lstGroup.DataSource = obj;
                lstGroup.DataTextField = "ControlName";
                lstGroup.DataValueField = "Parameter";
                lstGroup.DataBind();

                // The same control rows, this time with ControlId as the value. These ControlId
                // strings (AREA, BRAND, ITEM and so on) become the GroupID of grpList rows, and
                // getWhereClauseFromCriteria matches on them.
                query = "select ControlName,ControlId from reportcontrolmaster where IsSelrarenOrder='1' order by controlname";
                dsCriteria = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Criteria", query);
                dtCr = dsCriteria.Tables["Criteria"];
                Session["dtCra"] = dtCr;

                ddlCriteria.DataSource = dtCr;
                ddlCriteria.DataTextField = "ControlName";
                ddlCriteria.DataValueField = "ControlId";
                ddlCriteria.DataBind();

                Session["GroupID"] = obj;
                // Placeholder at index 0; btnAddCriteria_Click requires SelectedIndex > 0, so it
                // rejects the placeholder.
                ddlCriteria.Items.Insert(0, "Select A Filter");

                ddlValue.Items.Insert(0, "Select Value");

                Session["ErrorPosition"] = "Order Fullfilment 3000";

                if (Session["ItemClassificationCriteria"].ToString() == "")
                {
                    strSelDivision = "";
                }
                else
                {
                    // Double quotes are turned into single quotes here because this query runs
                    // without QUOTED_IDENTIFIER OFF. The result keeps only subgroups linked
                    // through itemdetails to items that match the criteria.
                    strSelDivision = "where id in (select subgroupid from itemdetails where itemid in (select itemid from pitem where " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + "))";
                }
                query = "Select DISTINCT * From SUBGROUPMASTER " + strSelDivision;
                daCriteria = new OdbcDataAdapter(query, conn);
                daCriteria.SelectCommand.CommandTimeout = 0;
                dsCriteria = new DataSet();
                daCriteria.Fill(dsCriteria, "SUBGROUPMASTER");
                dt = dsCriteria.Tables["SUBGROUPMASTER"];
                Session["table"] = dt;


                Session["ErrorPosition"] = "Order Fullfilment 4000";
                // For a user with a mapped area, a derived table A lists the subgroup ids of
                // customers whose area sits under any of the user's mapped areas (AreaParentId
                // contains the mapped id). SUBGROUPMASTER is then joined to A on id.
                if (Session["UserAreaID"].ToString() == "")
                {
                    strSelUserArea = "";
                }
                else
                {
                    strSelUserArea = " (select distinct subgroupid from customerdetails,pcustomer, (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId =?) as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') as area where  pcustomer.customerid =customerdetails.CustomerId and pcustomer.areaid=area.AreaId ) as A where id = a.SubGroupId";
                }
                // Without a user area this is "Select DISTINCT * From SUBGROUPMASTER". Otherwise
                // ", " and the derived-table text are appended, so the single ? inside it appears
                // only in that case, and the UserId parameter is added only then.
                query = "Select DISTINCT * From SUBGROUPMASTER" + (strSelUserArea == "" ? "" : ", " + strSelUserArea);
                daCriteria = new OdbcDataAdapter(query, conn);
                if (strSelUserArea != "")
                {
                    daCriteria.SelectCommand.Parameters.AddWithValue("@UserId", UserId ?? "");
                }
                daCriteria.SelectCommand.CommandTimeout = 0;
                dsCriteria = new DataSet();
                daCriteria.Fill(dsCriteria, "SUBGROUPMASTER1");
                dtUserCust = dsCriteria.Tables["SUBGROUPMASTER1"];
                Session["ErrorPosition"] = "Order Fullfilment 5000";
                Session["UserCust"] = dtUserCust;


                // Division list for the DIVISION filter: with item criteria, only subgroups used
                // as DivisionId by matching items in branchdivisionitem.
                if (Session["ItemClassificationCriteria"].ToString() == "")
                {
                    strSelUserDivision = "";
                }
                else
                {
                    strSelUserDivision = " where id in (select distinct DivisionId from branchdivisionitem where itemid in (select itemid from pitem where " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + "))";
                }
                query = "Select DISTINCT * From SUBGROUPMASTER " + strSelUserDivision;
                daCriteria = new OdbcDataAdapter(query, conn);
                daCriteria.SelectCommand.CommandTimeout = 0;
                dsCriteria = new DataSet();
                daCriteria.Fill(dsCriteria, "SUBGROUPMASTER2");
                dtUserDiv = dsCriteria.Tables["SUBGROUPMASTER2"];
                Session["ErrorPosition"] = "Order Fullfilment 6000";
                Session["UserDiv"] = dtUserDiv;

                //Division permission
                if (Session["ItemClassificationCriteria"].ToString() == "")
                {
                    strSelUserDivision = "";
                }
                else
                {
                    strSelUserDivision = " and id in (select distinct DivisionId from branchdivisionitem where itemid in (select itemid from pitem where " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + "))";
                }
                query = "Select DISTINCT id,name,Groupid From SUBGROUPMASTER,DistributorDivisionVerification where subgroupmaster.id=DistributorDivisionVerification.divisionid " + strSelUserDivision;
                daCriteria = new OdbcDataAdapter(query, conn);
                daCriteria.SelectCommand.CommandTimeout = 0;
                dsCriteria = new DataSet();
                daCriteria.Fill(dsCriteria, "SUBGROUPMASTER2");
                dtUserDivValid = dsCriteria.Tables["SUBGROUPMASTER2"];
                Session["ErrorPosition"] = "Order Fullfilment 7000";
                Session["UserDivValid"] = dtUserDivValid;


                // Output-unit dropdown: UOMMaster ids 1 and 2, followed by an appended
                // "ReportingUnit" item with value 0 at index 2, which btnGenrate_Click rejects.
                // The DefaultUOM setting must be blank or match one of these values, because
                // setting SelectedValue to a value not in the list throws
                // ArgumentOutOfRangeException.
                string strDefaultUOM = (genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'DefaultUOM'"));

                query = "select ID,UOMDescription as Name from UOMMaster where Id in (1,2)";

                DataSet dsUOM = new DataSet();
                dsUOM = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "UOMMaster", query);

                if (dsUOM.Tables.Count > 0)
                {
                    ddlValueQty.DataSource = dsUOM;
                    ddlValueQty.DataTextField = "Name";
                    ddlValueQty.DataValueField = "ID";
                    ddlValueQty.DataBind();
                    ddlValueQty.Items.Add(new ListItem("ReportingUnit", "0"));
                    PanelOutputIn.Visible = true;
                    dtUOM = dsUOM.Tables[0];
                    if (strDefaultUOM != "")
                    {
                        ddlValueQty.SelectedValue = strDefaultUOM;
                    }
                    else
                    {
                        ddlValueQty.SelectedValue = "0";
                    }
                    Session["dtUOM"] = dtUOM;
                }




                // grpList holds one row per chosen filter: GroupId is the filter's ControlId, Name
                // is the display text "label:  value" and ID is the value's id. Other methods
                // index these columns by position ([0], [1], [2]) and by names in other casing
                // ("GroupID", "id"), which DataTable resolves case-insensitively.
                dtset = new DataSet();
                dataTable = dtset.Tables.Add("GroupList");
                dataTable.Columns.Add("GroupId", typeof(string));
                dataTable.Columns.Add("Name", typeof(string));
                dataTable.Columns.Add("ID", typeof(string));
                // Name is the primary key, so adding a second row with the same display text
                // throws ConstraintException; btnAddCriteria_Click checks Rows.Contains or
                // lstValue first to avoid it.
                DataColumn[] PrimaryKeyColumns = new DataColumn[1];
                PrimaryKeyColumns[0] = dataTable.Columns[1];
                dataTable.PrimaryKey = PrimaryKeyColumns;
                Session["grpList"] = dataTable;

                //Area Reporting Tree
                OdbcCommand arCmd = new OdbcCommand("select AreaId from UserReportingArea where userid=?", con);
                arCmd.Parameters.AddWithValue("@UserId", UserId ?? "");
                string getAreaReportingId = (string)arCmd.ExecuteScalar();
                if (getAreaReportingId != null)
                {
                    
                    strAreaReportingName = genClass.getLabelName("AREA");
                    // The label keeps everything except its last two characters, trimmed and
                    // upper-cased; the call throws ArgumentOutOfRangeException if the label is
                    // shorter than two characters.
                    strAreaReportingName = strAreaReportingName.Substring(0, strAreaReportingName.Length - 2).Trim().ToUpper();

                    OdbcCommand rptCmd = new OdbcCommand("SELECT NAME FROM SUBGROUPMASTER WHERE ID=?", con);
                    rptCmd.Parameters.AddWithValue("@Id", getAreaReportingId);
                    object objAreaReportingName = rptCmd.ExecuteScalar();
                    // Both no row (null) and a NULL NAME (DBNull) skip the preloaded filter.
                    if (objAreaReportingName != null)
                    {
                        if (objAreaReportingName != DBNull.Value)
                        {
                            string getAreaReportingName = objAreaReportingName.ToString();
                            Session["ReportingArea"] = getAreaReportingName;
                            Session["ReportingAreaID"] = getAreaReportingId;

                            // The two spaces after the colon match the Name format used by
                            // btnAddCriteria_Click; btnRemoveCriteria_Click splits item text on ":
                            // ", and getWhereClauseFromCriteria cuts the label at the first colon.
                            lstValue.Items.Add(strAreaReportingName + ":  " + getAreaReportingName);

                            dataTable = (DataTable)Session["grpList"];
                            DataRow NewGroup23 = dataTable.NewRow();
                            NewGroup23["GroupID"] = "AREA";
                            NewGroup23["Name"] = strAreaReportingName + ":  " + getAreaReportingName;
                            NewGroup23["ID"] = getAreaReportingId;
                            dataTable.Rows.Add(NewGroup23);
                            Session["grpList"] = dataTable;
                        }
                    }
                }

            }

            // Runs on every request, including postbacks. int.Parse throws FormatException for a
            // blank or non-numeric setting, and the OdbcException catch below does not handle it.
            OdbcCommand cmdmonth = new OdbcCommand("select name from settings where id='FIRSTMONTH'", conn);
            FirstMonth = int.Parse(cmdmonth.ExecuteScalar().ToString());

            // The IsExcelCriteria setting must be blank or a text that Boolean.Parse accepts
            // ("true" or "false" in any case); any other text throws FormatException.
            string strIsExcel = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'IsExcelCriteria'");
            if (strIsExcel != "")
            {
                if (Boolean.Parse(strIsExcel.ToLower()) == true)
                {
                    Boolean.Parse(strIsExcel.ToLower());
                }
            }

        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("  ReportTransaction.aspx.cs :Page_Load()", ex.ToString());
        }
        finally
        {
            // Closing here means conn and con are closed before any control event handler runs.
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }

            if (con.State == System.Data.ConnectionState.Open)
            {
                con.Close();
            }
        }
    }
    /// <summary>
    /// Moves the selected grouping field from the available list to lstRows; with nothing selected
    /// nothing happens.
    /// </summary>
    protected void btnAddRows_Click(object sender, EventArgs e)
    {
        if (lstGroup.SelectedIndex != -1)
        {
            ListItem items = new ListItem(lstGroup.SelectedItem.Text, lstGroup.SelectedItem.Value);
            lstRows.Items.Add(items);
            // Remove finds the original entry through the new ListItem because ListItem equality
            // compares Text and Value.
            lstGroup.Items.Remove(items);

        }
    }
    /// <summary>
    /// Moves the selected field back to lstGroup and then rebinds lstGroup sorted by ControlName,
    /// so the returned item does not stay at the bottom of the list.
    /// </summary>
    protected void btnRemoveRow_Click(object sender, EventArgs e)
    {
        if (lstRows.SelectedIndex != -1)
        {
            ListItem items = new ListItem(lstRows.SelectedItem.Text, lstRows.SelectedItem.Value);
            lstRows.Items.Remove(items);
            lstGroup.Items.Add(items);

            //Sorting ListItem
            DataTable dt = new DataTable();

            dt.Columns.Add("ControlName", typeof(string));
            dt.Columns.Add("Parameter", typeof(string));

            foreach (ListItem li in lstGroup.Items)
            {
                // The local dt hides the page field of the same name. Its column names match the
                // DataTextField and DataValueField set in Page_Load, which ViewState keeps, so the
                // rebinding below shows the same text and values.
                dt.Rows.Add(li.Text.ToString(), li.Value.ToString());
            }

            DataView view = new DataView(dt);
            view.Sort = "ControlName";


            lstGroup.DataSource = view;
            lstGroup.DataBind();
        }
    }
    /// <summary>
    /// Validates the selections, builds the filter condition and the prOrderFullfilment call,
    /// stores them and their display text in Session, and then either shows the result view or, on
    /// the direct export path, writes and opens an .xls file. At least one lstRows entry is
    /// required.
    /// </summary>
    protected void btnGenrate_Click(object sender, EventArgs e)
    {

        Dictionary<String, String> stringValue = new Dictionary<string, string>();

        string strRowGrpName = string.Empty;
        string strColGrpName = string.Empty;
        string criteria = "";

        string strColumns = "";
        string strVisibleColumns = "";

        int intIndex = 0;
        string strWhere = "";

        newDataTable = (DataTable)Session["grpList"];

        dataTable = (DataTable)Session["grpList"];

        // The count equals lstRows.Items.Count; zero falls through to the "add at least one entry"
        // message.
        foreach (ListItem item in lstRows.Items)
        {
            intIndex = intIndex + 1;
        }


        // Index 2 is the "ReportingUnit" item appended in Page_Load; it cannot be used to run this
        // report.
        if (ddlValueQty.SelectedIndex == 2)
        {
            lblDateMessage.Text = "Please select Cases or Bottles";
            ddlValueQty.Focus();
            return;
        }


        if (intIndex > 0)
        {
            Session["ErrorLocation"] = "Error in ReportTransaction.aspx.cs :btGenerate_Click()";
            Session["ErrorPosition"] = "Before distributor_criteria";

            try
            {
                // getRows opens and closes conn itself, so it must run while conn is closed. It
                // also stores the lstRows display text in Session["GetRows"], which the column
                // heading below reads.
                string strCriteria = getRows();
                string strCustCriteria = string.Empty;
                string strSql = "";
                string strDworkingUnitId = string.Empty;
                string strHideCol = string.Empty;
                string strSelCriteria = string.Empty;
                string strDynHideCol = string.Empty;

                bool flag = false;


                //Session ID
                string uid = (string)Session["UserId"];
                uid = uid + DateTime.Now.ToString("yyyyMMMddhhmmss");


                // Heading text "FOR THE PERIOD <from> TO <to>" shown with the report; the
                // cmbOption branch further down may set it again with the same text.
                if (cmbOption.SelectedIndex == 4 || cmbOption.SelectedIndex == 7)
                {
                    strWhere = "FOR THE PERIOD " + this.txtFromDate.Text + " TO " + this.txtToDate.Text;
                }
                else
                {
                    strWhere = "FOR THE PERIOD " + this.txtFromDate.Text + " TO " + this.txtToDate.Text;
                }

                // getWhereClauseFromCriteria needs the grpList rows in Session; for AREA filters
                // it opens and closes con on its own.
                conn.Open();
                criteria = getWhereClauseFromCriteria();
                conn.Close();

                Session["ErrorPosition"] = "Before where clause for distributor";


                // An 11-character date such as a two-digit day, a three-letter month and a
                // four-digit year is checked as dd-MMM-yyyy. Any other length is checked as
                // d-MMM-yyyy, which matches the one-digit-day text Page_Load and
                // cmbOption_SelectedIndexChanged write for day 1.
                bool frmDt = true;
                bool toDt = true;
                if (txtFromDate.Text.Length == 11)
                {//dd-MMM-yyyy
                    frmDt = Move.ValidateDate(txtFromDate.Text, "dd-MMM-yyyy");
                }
                else
                {
                    frmDt = Move.ValidateDate(txtFromDate.Text, "d-MMM-yyyy");
                }
                if (txtToDate.Text.Length == 11)
                {
                    toDt = Move.ValidateDate(txtToDate.Text, "dd-MMM-yyyy");
                }
                else
                {
                    toDt = Move.ValidateDate(txtToDate.Text, "d-MMM-yyyy");
                }

                // Both dates must pass; otherwise only the format message is shown and nothing is
                // stored.
                if (frmDt && toDt != false)
                {
                    Session["ErrorPosition"] = "Before insert whereclause & id into storedprocedurewhereclause";

                    // The checkbox picks which column the range applies to: ExpectedDeliveryDate
                    // when checked, CurrentDateTime otherwise. Dates go in as double-quoted
                    // literals with any embedded double quote doubled, and the filter condition,
                    // which begins with " and" when not empty, follows the range.
                    if (chkDispatchDate.Checked)
                    {
                        strCustCriteria = "WHERE ExpectedDeliveryDate>=\"" + EscapeQuotes(txtFromDate.Text, "\"") + "\"  and ExpectedDeliveryDate<= \"" + EscapeQuotes(txtToDate.Text, "\"") +
                        "\" " + criteria;
                    }
                    else
                    {
                        strCustCriteria = "WHERE CurrentDateTime>=\"" + EscapeQuotes(txtFromDate.Text, "\"") + "\"  and CurrentDateTime<= \"" + EscapeQuotes(txtToDate.Text, "\"") +
                        "\" " + criteria;
                    }

                    Session["WhereClause"] = strCustCriteria;
                    // The full condition is stored under the run key with single quotes doubled.
                    // The same uid is passed as the third argument of prOrderFullfilment, which
                    // links the call to this row.
                    query = "insert into storedprocedurewhereclause values('" + uid.Replace("'", "''") + "','" + strCustCriteria.Replace("'", "''") + "')";
                    genClass.ExecuteSQLStmt(connectionString, query);


                    if (flag == true)
                    {
                        if (strCriteria.Contains("ITEM"))
                        {
                            strCriteria = strCriteria + ",NETRATE";
                        }
                    }
                    // Session["UId"] is written by getWhereClauseFromCriteria when SALESMAN or
                    // MANAGER filters are chosen, and it is sent as the last procedure argument.
                    strDworkingUnitId = (string)Session["UId"];
                   
                    // Argument order: row parameters, user id, run key, month-wise split and
                    // dispatch-date flags (bool.ToString gives "True" or "False"), from date, to
                    // date, output unit and unit ids. The text parameters have their single quotes
                    // doubled.
                    strSql = "exec prOrderFullfilment '" + strCriteria + "','" + Session["UserId"] + "','" + uid + "','" + chkMonthwiseSplit.Checked + "','" + chkDispatchDate.Checked + "', '" + EscapeQuotes(txtFromDate.Text, "'") + "','" + EscapeQuotes(txtToDate.Text, "'") + "','" + EscapeQuotes(ddlValueQty.SelectedValue, "'") + "','" + EscapeQuotes(strDworkingUnitId, "'") + "'";

                    if (strCriteria != "")
                    {
                        // With lstRows texts "A" and "B", Session["GetRows"] is " A B"; it holds
                        // no commas, so this produces " A BWISE ", the column heading stored as
                        // ControlHead.
                        strHideCol = (string)Session["GetRows"];
                        strHideCol = strHideCol.Replace(",", "WISE ");
                        strHideCol = strHideCol + "WISE ";
                    }


                    Session["ErrorPosition"] = "Before exec prOrderFullfilment";

                    //******FROM & TO VALUE******//
                    string frValue = "";
                    string toValue = "";
                    // The period option is recorded only in the Session selection text as a
                    // placeholder pair. Options 0, 1, 2, 3, 5 and 6 use fixed brace tokens; option
                    // 4, index 7 and any other option use the literal from and to dates in double
                    // quotes.
                    if (cmbOption.SelectedIndex == 0)
                    {
                        frValue = "{frmn}";
                        toValue = "{tomn}";
                    }
                    else if (cmbOption.SelectedIndex == 1)
                    {
                        frValue = "{fryr}";
                        toValue = "{toyr}";
                    }
                    else if (cmbOption.SelectedIndex == 2)
                    {
                        frValue = "{frpmn}";
                        toValue = "{topmn}";
                    }
                    else if (cmbOption.SelectedIndex == 3)
                    {
                        frValue = "{frpyr}";
                        toValue = "{topyr}";
                    }
                    else if (cmbOption.SelectedIndex == 5)
                    {
                        frValue = "{frwk}";
                        toValue = "{towk}";
                    }
                    else if (cmbOption.SelectedIndex == 6)
                    {
                        frValue = "{frpwk}";
                        toValue = "{topwk}";
                    }
                    else
                    {
                        strWhere = "FOR THE PERIOD " + this.txtFromDate.Text + " TO " + this.txtToDate.Text;
                        frValue = "\"" + this.txtFromDate.Text + "\"";
                        toValue = "\"" + this.txtToDate.Text + "\"";
                    }

                    Session["ReportTitle"] = "Order Fullfilment";
                    Session["wClause"] = strWhere;

                    // Display line for the output unit, for example " OUTPUT IN : " followed by
                    // the selected unit name; it goes to Session["rptWC"] and the Excel header.
                    if (ddlValueQty.SelectedValue.ToString() != "")
                    {
                        strDynHideCol = strDynHideCol + " OUTPUT IN : " + ddlValueQty.SelectedItem.Text;
                    }

                    // Keys ending in uid belong to this run only, while the plain keys are
                    // overwritten by the next run in the same session.
                    Session["ControlHead"] = strHideCol;
                    Session["strSql"] = strSql;
                    Session["Criteria"] = strSelCriteria.Trim();
                    Session["Criteria"] = strSelCriteria.Trim();
                    Session["Top"] = "";
                    Session["hClause"] = "";
                    Session["sort"] = "";
                    Session["ControlId" + uid] = "588";
                    Session["ProcedureName"] = "prOrderFullfilment";
                    Session["rptWC"] = strDynHideCol;
                    Session["fvWhere" + uid] = strCustCriteria.ToString();
                    Session["fvrowGrp" + uid] = strCriteria.ToString();
                    Session["fvcolGrp" + uid] = strColumns.ToString();
                    Session["fvOrderby"+uid] = "";
                    Session["fvHClause" + uid] = "";
                    Session["fvData" + uid] = "";
                    Session["fvInvTp" + uid] = "";
                    // One-line summary of the run: row groups, full condition, period
                    // placeholders, user, output unit and visible columns.
                    Session["selection" + uid] = "ROW:" + strCriteria + " WHERE:" + strCustCriteria + " FRDT:" + frValue + " TODT:" + toValue + " LOGINID:" + Session["UserId"] + " VALUEQTY:" + this.ddlValueQty.SelectedValue + " VISIBLECOLUMNS:" + strVisibleColumns;
                    // Number of row groups plus one; "p1,p2" gives 3. An empty strCriteria still
                    // splits into one element, giving 2.
                    string[] strnewrow = strCriteria.Split(',');
                    int len = strnewrow.Length;
                    len = len + 1;
                    Session["rowGroupCnt"] = len;
                    Session["strDynHideCol"] = "";

                    //Audit Log Generated
                    string sessionID = Session.SessionID;
                    // The audit entry records the row groups and the full condition, with a
                    // timestamp in MM/dd/yyyy hh:mm:ss format.
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], sessionID, (string)Session["UserId"], "Order Fullfilment Report Generated By Taking At Row: " + strCriteria + " WhereClause: " + strCustCriteria, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                    Session["frurl"] = uid;
                    // Direct export: run the procedure now, log its timing, and write the result
                    // as an .xls file under the page's folder.
                    if (IsDirectExport == true)
                    {
                        dtSpExecutionStartTime = DateTime.Now;
                        DataSet dsout = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);
                        dtSpExecutionEndTime = DateTime.Now;
                        TimeSpan timeDiff = dtSpExecutionEndTime - dtSpExecutionStartTime;
                        // One comma-separated log line with every field in double quotes: title,
                        // user, time, row and column groups, period heading, criteria, start and
                        // end times, elapsed time and the SQL text.
                        exp.WriteToReportLog("\"" + Session["ReportTitle"] + "\",\"" + Session["UserName"] + "\",\""
                            + System.DateTime.Now + "\",\"" + Session["fvrowGrp" + uid] + "\",\"" + Session["fvcolGrp" + uid] + "\",\"" + Session["wClause"]
                            + "\",\"" + Session["Criteria"] + "\",\""
                            + dtSpExecutionStartTime.ToString("dd-MMM-yyyy HH:mm:ss") + "\",\""
                            + dtSpExecutionEndTime.ToString("dd-MMM-yyyy HH:mm:ss") + "\",\""
                            + DateTime.Now.ToString("T") + "\",\"" +
                            timeDiff.Hours + ":" + timeDiff.Minutes + ":" + timeDiff.Seconds + "\",\"" + strSql + "\"");

                        genClass.RemoveUnwantedCharacterInReports(ConfigurationSettings.AppSettings["ConnectionString"], dsout);

                        // File name: user name + "_OrderFullfilment_" + timestamp. Server.MapPath
                        // resolves this relative name against the current page's folder, which is
                        // also where the relative URL opened below points.
                        string strFileName = (string)Session["UserName"] + "_OrderFullfilment_" + Convert.ToString((DateTime.Parse(System.DateTime.Now.ToString())).ToString("yyyyMMMddhhmmss"));
                        string strFilePath = System.String.Empty;
                        string strPath = strFileName + ".xls";
                        strFilePath = Server.MapPath(strPath);

                        // Delete the file if it exists.
                        if (System.IO.File.Exists(strFilePath))
                        {
                            System.IO.File.Delete(strFilePath);
                        }
                        StringWriter sw = new StringWriter();
                        HtmlTextWriter hw = new HtmlTextWriter(sw);
                        // The string returned by Export_Master_Excel becomes the whole file
                        // content, despite the variable name.
                        string filename = exp.Export_Master_Excel((string)Session["CompName"], (string)Session["ReportTitle"] + " " + (string)Session["wClause"], (string)Session["ControlHead"], strDynHideCol, (string)Session["Criteria"], dsout, true, true);
                        StreamWriter swfinal = System.IO.File.AppendText(strFilePath);
                        swfinal.WriteLine(filename);
                        swfinal.Close();

                        // Session["IsExcel"] must be set to a text that Convert.ToBoolean accepts;
                        // a missing value throws NullReferenceException at ToString.
                        bool IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                        if (IsExcel)
                        {
                            genClass.SaveAsExcel(strFilePath);
                        }


                        // Registered once per request under the "clientScript" key; the popup
                        // opens strPath relative to the page URL.
                        string execString = "<script language=JavaScript>window.open('" + strPath + "','SupplierMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                        {
                            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", execString);
                        }
                    }
                    else
                    {
                        // Switching to View2 raises mvStnsls_ActiveViewChanged, which registers
                        // the client seturl() call.
                        mvStnsls.ActiveViewIndex = 1;
                    }

                }
                else
                {
                    lblDateMessage.Text = "Invalid Date, Enter date in 'dd-MMM-yyyy' format";
                }
            }
            catch (OdbcException Ex)
            {
                // Only ODBC errors are caught and logged; the finally block still closes conn if
                // getWhereClauseFromCriteria left it open.
                exp.WriteToLog("  ReportShow.aspx.cs :btnExcel_Click()", Ex.ToString());
            }
            finally
            {
                if (conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }
        else
        {
            lblDateMessage.Text = "Please add atleast single entry in Rows Listbox.";
        }
    }
    /// <summary>
    /// Turns the grpList rows into an SQL condition and the matching readable text. Each pass of
    /// the outer loop handles one distinct GroupID: its block collects the chosen ids as a
    /// double-quoted list "\"a\", \"b\", ", the GroupID names and the display text. The shared
    /// section after the blocks then turns each collected list into an " and ..." clause, appends
    /// it to wClause and marks the list "FILL" so later passes do not add it again. The method also
    /// writes Session["Criteria"] and, for SALESMAN or MANAGER, Session["UId"].
    /// </summary>
    public string getWhereClauseFromCriteria()
    {
        String wClause = "";
        string strItemWhere = "";
        string strDefDistWhere = "";
        string strFirmWhere = "";
        string strDistWhere = "";
        string strAreaWhere = "";
        string strCityWhere = "";
        string strDistrictWhere = "";
        string strStateWhere = "";
        string strCountryWhere = "";
        string strSubzoneWhere = "";
        string strZoneWhere = "";
        string strRouteHead = "";
        string strCustHead = "";
        string strDistHead = "";
        string strCustBranchHead = "";
        string strDistBranchHead = "";
        string strAreaHead = "";
        string strCityHead = "";
        string strDistrictHead = "";
        string strStateHead = "";
        string strCountryHead = "";
        string strSubzoneHead = "";
        string strZoneHead = "";
        string strDefDistHead = "";
        string strFirmHead = "";
        string strDistGrpWhere = "";
        string rate = "";
        string strDealerCode = "";
        string strItemERPCode = "";
        string strLocation = string.Empty;
        string strItemLvlCriteria = string.Empty;
        string strItem = string.Empty;

        // A copy is used so the escaping does not touch the Session table: every ID has its double
        // quotes doubled because ids are placed inside double-quoted SQL literals.
        DataTable grpList = (DataTable)Session["grpList"];
        newDataTable = grpList == null ? null : grpList.Copy();
        if (newDataTable != null)
        {
            foreach (DataRow grpRow in newDataTable.Rows)
            {
                grpRow["ID"] = EscapeQuotes(grpRow["ID"].ToString(), "\"");
            }
        }

        // The original Session table is used below only to list the distinct GroupID values.
        dataTable = (DataTable)Session["grpList"];

        string strAreaReporting = "AREA:  " + (string)Session["ReportingArea"];

        ListItem li1 = new ListItem();
        li1.Value = strAreaReporting;

        dtCr = (DataTable)Session["dtCra"];

        string strDistBranch = "";
        string strDistBranchGrp = "";
        string strArea = "";
        string strAreaGrp = "";
        string strAreaNameCriteria = "";
        string strCity = "";
        string strCityGrp = "";
        string strCityCriteria = "";
        string strDistrict = "";
        string strDistrictGrp = "";
        string strDistrictCriteria = "";
        string strState = "";
        string strStateGrp = "";
        string strStateCriteria = "";
        string strCountry = "";
        string strCountryGrp = "";
        string strCountryCriteria = "";
        string strSubzone = "";
        string strSubzoneGrp = "";
        string strSubzoneCriteria = "";
        string strZone = "";
        string strZoneGrp = "";
        string strZoneCriteria = "";
        string strCustGrp = "";
        string strRouteGrp = "";
        string strItemClassGrp = "";
        string strCustBranch = "";
        string strRoute = "";
        string strBrand = "";
        string strDiv = "";
        string strDistributorGrp = "";
        string strSalesmnGrp = "";
        string strSalesMn = "";
        string strDefDist = "";
        string strFirmName = "";
        string strBrandCriteria = "";
        string strFlavourCriteria = "";
        string strItemSizeCriteria = "";
        string strItemTypeCriteria = "";
        string strItemClsCriteria = "";
        string strItemGrpCriteria = "";
        string strItemCriteria = "";
        string strItemId = "";
        string strItemNameGrp = "";
        string strItemLevel = "";
        string strCustBranchCriteria = "";
        string strCustGrpCriteria = "";
        string strCustClsCriteria = "";
        string strRouteCriteria = "";
        string strDivCriteria = "";
        string strBranchCriteria = "";
        string strCustAreaCriteria = "";
        string strLicCriteria = "";
        string strCompetitor = "";
        string strSalesmnCriteria = "";
        string strDistCriteria = "";
        string strDist = "";
        string strDefDistCriteria = "";
        string strFirmNameCriteria = "";
        string strDistGrp = "";
        string strDistGrpCriteria = "";
        string strDistGroupGrp = "";
        string strCustSubSegCriteria = "";
        string strCustSegCriteria = "";
        string strParty = "";
        string strPartyGrp = "";
        string strPartyNameCriteria = "";
        string strPartyWhere = "";
        string strDefDistGrp = "";
        string strFirmNameGrp = "";
        string strManagerGrp = "";
        string strManagerCriteria = "";
        string strManager = "";
        string strSurgeonGrp = "";
        string strSurgeonCriteria = "";
        string strSurgeon = "";
        string strUOMCriteria = "";
        string strUOM = "";
        string strDistERPCodeCriteria = "";
        string strDistERPCode = "";
        string strItemAliasCriteria = "";
        string strItemAlias = "";
        string strYearCriteria = "";
        string strYear = "";
        string strMonthCriteria = "";
        string strMonth = "";
        string strDayCriteria = "";
        string strDay = "";
        string strCompanyIdCriteria = string.Empty;
        string strCompanyId = string.Empty;
        string strItemSubGrpCriteria = "";
        int getItemIndex, getIndex;
        DataRow[] foundRows = null;
        dtCr.Select(null);
        Session["ColNo"] = 0;
        Dictionary<String, String> stringValue = new Dictionary<string, string>();
        String tempValue = "";
        String tempOldValue = "";
        String[] colNames = new String[] { "GroupID" };
        bool isOutLetOf = false;

        // Reduces grpList to its distinct GroupIDs in ascending order; for example, two BRAND rows
        // and one AREA row give two passes, AREA first and then BRAND.
        if (dataTable != null)
        {
            dataTable = dataTable.DefaultView.ToTable(true, colNames);
            foundRows = dataTable.Select(null, "GroupID ASC");
        }
        for (int NdTb = 0; NdTb <= foundRows.GetUpperBound(0); NdTb++)
        {
            // stringValue collects product-level ids for the current pass only.
            stringValue.Clear();
            Session["ErrorPosition"] = "Before BRAND";
            // Item classification filters filter items through ItemDetails.SubGroupId. Each row's
            // label is the Name text before the first colon, so every Name must contain a colon or
            // Substring throws; all Names built on this page do.
            if (foundRows[NdTb][0].ToString() == "BRAND")
            {
                strBrand = "";
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'BRAND'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    // The id goes into strBrand wrapped in double quotes with a trailing ", ", for
                    // example "\"7\", "; the trailing two characters are cut off when the clause
                    // is built.
                    strBrand = strBrand + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getItemIndex = strItemClassGrp.IndexOf("\"" + "BRAND" + "\"");
                    if (getItemIndex != 0)
                    {
                        strItemClassGrp = strItemClassGrp + "\"" + foundRows1[first1][0].ToString() + "\", ";
                    }
                    // IndexOf returns 0 only when the text already starts with this label, so only
                    // the first value keeps its label. With "Brand:  X" and then "Brand:  Y", the
                    // first call appends "Brand:  X, " and the second strips "Brand: ", giving
                    // "Brand:  X,  Y, ".
                    getIndex = strBrandCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strBrandCriteria = strBrandCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strBrandCriteria = strBrandCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before FLAVOUR";
            if (foundRows[NdTb][0].ToString() == "FLAVOUR")
            {
                // strBrand is shared by BRAND, FLAVOUR, ITEMSIZE, ITEMCLASS, ITEMTYPE, ITEMGROUP
                // and ITEMSUBGROUP. Each one resets it, and the ItemDetails clause built later in
                // the same pass uses it before the next group's pass can overwrite it.
                strBrand = "";
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'FLAVOUR'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    strBrand = strBrand + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getItemIndex = strItemClassGrp.IndexOf("\"" + "FLAVOUR" + "\"");
                    if (getItemIndex != 0)
                    {
                        strItemClassGrp = strItemClassGrp + "\"" + foundRows1[first1][0].ToString() + "\", ";
                    }
                    getIndex = strFlavourCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strFlavourCriteria = strFlavourCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strFlavourCriteria = strFlavourCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before ITEMSIZE";
            if (foundRows[NdTb][0].ToString() == "ITEMSIZE")
            {
                strBrand = "";
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'ITEMSIZE'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    strBrand = strBrand + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getItemIndex = strItemClassGrp.IndexOf("ITEMSIZE");
                    if (getItemIndex != 0)
                    {
                        strItemClassGrp = strItemClassGrp + "\"" + foundRows1[first1][0].ToString() + "\", ";
                    }
                    getIndex = strItemSizeCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strItemSizeCriteria = strItemSizeCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strItemSizeCriteria = strItemSizeCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before ITEMCLASS";
            if (foundRows[NdTb][0].ToString() == "ITEMCLASS")
            {
                strBrand = "";
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'ITEMCLASS'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    strBrand = strBrand + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getItemIndex = strItemClassGrp.IndexOf("ITEMCLASS");
                    if (getItemIndex != 0)
                    {
                        strItemClassGrp = strItemClassGrp + "\"" + foundRows1[first1][0].ToString() + "\", ";
                    }
                    getIndex = strItemClsCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strItemClsCriteria = strItemClsCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strItemClsCriteria = strItemClsCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before ITEMTYPE";
            if (foundRows[NdTb][0].ToString() == "ITEMTYPE")
            {
                strBrand = "";
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'ITEMTYPE'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    strBrand = strBrand + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getItemIndex = strItemClassGrp.IndexOf("ITEMTYPE");
                    if (getItemIndex != 0)
                    {
                        strItemClassGrp = strItemClassGrp + "\"" + foundRows1[first1][0].ToString() + "\", ";
                    }
                    getIndex = strItemTypeCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strItemTypeCriteria = strItemTypeCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strItemTypeCriteria = strItemTypeCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before ITEMGROUP";
            if (foundRows[NdTb][0].ToString() == "ITEMGROUP")
            {
                strBrand = "";
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'ITEMGROUP'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    strBrand = strBrand + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getItemIndex = strItemClassGrp.IndexOf("ITEMGROUP");
                    if (getItemIndex != 0)
                    {
                        strItemClassGrp = strItemClassGrp + "\"" + foundRows1[first1][0].ToString() + "\", ";
                    }
                    getIndex = strItemGrpCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strItemGrpCriteria = strItemGrpCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strItemGrpCriteria = strItemGrpCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }

                }
            }
            Session["ErrorPosition"] = "Before ITEMSUBGROUP";
            // This block uses the fixed label "ITEMSUBGROUP: " instead of cutting the label at the
            // first colon.
            if (foundRows[NdTb][0].ToString() == "ITEMSUBGROUP")
            {
                strBrand = "";
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'ITEMSUBGROUP'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strBrand = strBrand + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getItemIndex = strItemClassGrp.IndexOf("ITEMSUBGROUP");
                    if (getItemIndex != 0)
                    {
                        strItemClassGrp = strItemClassGrp + "\"" + foundRows1[first1][0].ToString() + "\", ";
                    }
                    getIndex = strItemSubGrpCriteria.IndexOf("ITEMSUBGROUP: ");
                    if (getIndex != 0)
                    {
                        strItemSubGrpCriteria = strItemSubGrpCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strItemSubGrpCriteria = strItemSubGrpCriteria + foundRows1[first1][1].ToString().Replace("ITEMSUBGROUP: ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before DISTBRANCH";
            // DISTBRANCH and DISTAREA share strDistBranch, strDistBranchGrp and strBranchCriteria;
            // the GroupID at the start of strDistBranchGrp later decides whether the ids filter
            // PDistributor.BranchId or AreaId.
            if (foundRows[NdTb][0].ToString() == "DISTBRANCH")
            {
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'DISTBRANCH'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    strDistBranch = strDistBranch + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getItemIndex = strDistBranchGrp.IndexOf("DISTBRANCH");
                    if (getItemIndex != 0)
                    {
                        strDistBranchGrp = strDistBranchGrp + "\"" + foundRows1[first1][0].ToString() + "\", ";
                    }
                    getIndex = strBranchCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strBranchCriteria = strBranchCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strBranchCriteria = strBranchCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before CUSTBRANCH";
            // CUSTBRANCH, BRANCH, CUSTAREA, CUSTOMERGROUP, LICENCETYPE, the customer classes and
            // segments, and OCTROIZONE all reset strCustBranch and append to strCustGrp. The first
            // GroupID in strCustGrp later picks between the BranchId clause and the
            // CustomerDetails.SubGroupId clause.
            if (foundRows[NdTb][0].ToString() == "CUSTBRANCH")
            {
                strCustBranch = "";
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'CUSTBRANCH'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    strCustBranch = strCustBranch + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getItemIndex = strCustGrp.IndexOf("CUSTBRANCH");
                    if (getItemIndex != 0)
                    {
                        strCustGrp = strCustGrp + "\"" + foundRows1[first1][0].ToString() + "\", ";
                    }
                    getIndex = strCustBranchCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strCustBranchCriteria = strCustBranchCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strCustBranchCriteria = strCustBranchCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before BRANCH";
            if (foundRows[NdTb][0].ToString() == "BRANCH")
            {
                strCustBranch = "";
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'BRANCH'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    strCustBranch = strCustBranch + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getItemIndex = strCustGrp.IndexOf("BRANCH");
                    if (getItemIndex != 0)
                    {
                        strCustGrp = strCustGrp + "\"" + foundRows1[first1][0].ToString() + "\", ";
                    }
                    getIndex = strCustBranchCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strCustBranchCriteria = strCustBranchCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strCustBranchCriteria = strCustBranchCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before CUSTAREA";
            if (foundRows[NdTb][0].ToString() == "CUSTAREA")
            {
                strCustBranch = "";
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'CUSTAREA'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    strCustBranch = strCustBranch + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getItemIndex = strCustGrp.IndexOf("CUSTAREA");
                    if (getItemIndex != 0)
                    {
                        strCustGrp = strCustGrp + "\"" + foundRows1[first1][0].ToString() + "\", ";
                    }
                    getIndex = strCustAreaCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strCustAreaCriteria = strCustAreaCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strCustAreaCriteria = strCustAreaCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before DISTAREA";
            if (foundRows[NdTb][0].ToString() == "DISTAREA")
            {
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'DISTAREA'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    strDistBranch = strDistBranch + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getItemIndex = strDistBranchGrp.IndexOf("DISTAREA");
                    if (getItemIndex != 0)
                    {
                        strDistBranchGrp = strDistBranchGrp + "\"" + foundRows1[first1][0].ToString() + "\", ";
                    }
                    getIndex = strBranchCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strBranchCriteria = strBranchCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strBranchCriteria = strBranchCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before AREA";
            if (foundRows[NdTb][0].ToString() == "AREA")
            {

                // strArea gets an opening quote once per pass. The query returns every AreaId
                // whose AreaParentId contains the chosen area id, joined by FOR XML PATH as
                // a","b"," ; together with the opening quote this gives "a","b"," and cutting the
                // last two characters later leaves "a","b". An area with no matches adds nothing.
                strArea = strArea + "\"";
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'AREA'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));

                    // con is opened and closed around each area lookup, so the method works
                    // whether or not the caller left con closed.
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    OdbcCommand getSuggestion = new OdbcCommand("SELECT SUBSTRING((SELECT Areaid + '\",\"' FROM AreaParentList where AreaParentid like '%' + ? + '%' FOR XML PATH('')),0,8000000)", con);
                    getSuggestion.Parameters.AddWithValue("@AreaId", foundRows1[first1][2].ToString());
                    strArea = strArea + getSuggestion.ExecuteScalar();

                    getItemIndex = strAreaGrp.IndexOf("AREA");
                    if (getItemIndex != 0)
                    {
                        strAreaGrp = strAreaGrp + "\"" + foundRows1[first1][0].ToString() + "\", ";
                    }
                    getIndex = strAreaNameCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strAreaNameCriteria = strAreaNameCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strAreaNameCriteria = strAreaNameCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                    if (con.State == System.Data.ConnectionState.Open)
                    {
                        con.Close();
                    }
                }
            }
            Session["ErrorPosition"] = "Before CITY";
            if (foundRows[NdTb][0].ToString() == "CITY")
            {
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'CITY'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    strCity = strCity + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getItemIndex = strCityGrp.IndexOf("CITY");
                    if (getItemIndex != 0)
                    {
                        strCityGrp = strCityGrp + "\"" + foundRows1[first1][0].ToString() + "\", ";
                    }
                    getIndex = strCityCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strCityCriteria = strCityCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strCityCriteria = strCityCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before DISTAREA";
            if (foundRows[NdTb][0].ToString() == "DISTAREA")
            {
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'DISTAREA'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    strDistBranch = strDistBranch + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getItemIndex = strDistBranchGrp.IndexOf("DISTAREA");
                    if (getItemIndex != 0)
                    {
                        strDistBranchGrp = strDistBranchGrp + "\"" + foundRows1[first1][0].ToString() + "\", ";
                    }
                    getIndex = strBranchCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strBranchCriteria = strBranchCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strBranchCriteria = strBranchCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before DISTRICT";
            if (foundRows[NdTb][0].ToString() == "DISTRICT")
            {
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'DISTRICT'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    strDistrict = strDistrict + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getItemIndex = strDistrictGrp.IndexOf("DISTRICT");
                    if (getItemIndex != 0)
                    {
                        strDistrictGrp = strDistrictGrp + "\"" + foundRows1[first1][0].ToString() + "\", ";
                    }
                    getIndex = strDistrictCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strDistrictCriteria = strDistrictCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strDistrictCriteria = strDistrictCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before STATE";
            if (foundRows[NdTb][0].ToString() == "STATE")
            {
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'STATE'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    strState = strState + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getItemIndex = strStateGrp.IndexOf("STATE");
                    if (getItemIndex != 0)
                    {
                        strStateGrp = strStateGrp + "\"" + foundRows1[first1][0].ToString() + "\", ";
                    }
                    getIndex = strStateCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strStateCriteria = strStateCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strStateCriteria = strStateCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before COUNTRY";
            if (foundRows[NdTb][0].ToString() == "COUNTRY")
            {
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'COUNTRY'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    strCountry = strCountry + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getItemIndex = strCountryGrp.IndexOf("COUNTRY");
                    if (getItemIndex != 0)
                    {
                        strCountryGrp = strCountryGrp + "\"" + foundRows1[first1][0].ToString() + "\", ";
                    }
                    getIndex = strCountryCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strCountryCriteria = strCountryCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strCountryCriteria = strCountryCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before SUBZONE";
            if (foundRows[NdTb][0].ToString() == "SUBZONE")
            {
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'SUBZONE'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    strSubzone = strSubzone + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getItemIndex = strSubzoneGrp.IndexOf("SUBZONE");
                    if (getItemIndex != 0)
                    {
                        strSubzoneGrp = strSubzoneGrp + "\"" + foundRows1[first1][0].ToString() + "\", ";
                    }
                    getIndex = strSubzoneCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strSubzoneCriteria = strSubzoneCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strSubzoneCriteria = strSubzoneCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before ZONE";
            if (foundRows[NdTb][0].ToString() == "ZONE")
            {
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'ZONE'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    strZone = strZone + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getItemIndex = strZoneGrp.IndexOf("ZONE");
                    if (getItemIndex != 0)
                    {
                        strZoneGrp = strZoneGrp + "\"" + foundRows1[first1][0].ToString() + "\", ";
                    }
                    getIndex = strZoneCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strZoneCriteria = strZoneCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strZoneCriteria = strZoneCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before CUSTOMERGROUP";
            if (foundRows[NdTb][0].ToString() == "CUSTOMERGROUP")
            {
                strCustBranch = "";
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'CUSTOMERGROUP'", "Name ASC");

                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    strCustBranch = strCustBranch + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getItemIndex = strCustGrp.IndexOf("CUSTOMERGROUP");
                    if (getItemIndex != 0)
                    {
                        strCustGrp = strCustGrp + "\"" + foundRows1[first1][0].ToString() + "\", ";
                    }
                    getIndex = strCustGrpCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strCustGrpCriteria = strCustGrpCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strCustGrpCriteria = strCustGrpCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before LICENCETYPE";
            if (foundRows[NdTb][0].ToString() == "LICENCETYPE")
            {
                strCustBranch = "";
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'LICENCETYPE'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    strCustBranch = strCustBranch + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getItemIndex = strCustGrp.IndexOf("LICENCETYPE");
                    if (getItemIndex != 0)
                    {
                        strCustGrp = strCustGrp + "\"" + foundRows1[first1][0].ToString() + "\", ";
                    }
                    getIndex = strLicCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strLicCriteria = strLicCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strLicCriteria = strLicCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before CUSTOMERCLASS";
            if (foundRows[NdTb][0].ToString() == "CUSTOMERCLASS")
            {
                strCustBranch = "";
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'CUSTOMERCLASS'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    strCustBranch = strCustBranch + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getItemIndex = strCustGrp.IndexOf("CUSTOMERCLASS");
                    if (getItemIndex != 0)
                    {
                        strCustGrp = strCustGrp + "\"" + foundRows1[first1][0].ToString() + "\", ";
                    }
                    getIndex = strCustClsCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strCustClsCriteria = strCustClsCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strCustClsCriteria = strCustClsCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before CUSTOMERSEGMENT";
            if (foundRows[NdTb][0].ToString() == "CUSTOMERSEGMENT")
            {
                strCustBranch = "";
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'CUSTOMERSEGMENT'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    strCustBranch = strCustBranch + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getItemIndex = strCustGrp.IndexOf("CUSTOMERSEGMENT");
                    if (getItemIndex != 0)
                    {
                        strCustGrp = strCustGrp + "\"" + foundRows1[first1][0].ToString() + "\", ";
                    }
                    getIndex = strCustSegCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strCustSegCriteria = strCustSegCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strCustSegCriteria = strCustSegCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before CUSTOMERSUBSEGMENT";
            if (foundRows[NdTb][0].ToString() == "CUSTOMERSUBSEGMENT")
            {
                strCustBranch = "";
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'CUSTOMERSUBSEGMENT'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    strCustBranch = strCustBranch + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getItemIndex = strCustGrp.IndexOf("CUSTOMERSUBSEGMENT");
                    if (getItemIndex != 0)
                    {
                        strCustGrp = strCustGrp + "\"" + foundRows1[first1][0].ToString() + "\", ";
                    }
                    getIndex = strCustSubSegCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strCustSubSegCriteria = strCustSubSegCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strCustSubSegCriteria = strCustSubSegCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before ROUTE";
            if (foundRows[NdTb][0].ToString() == "ROUTE")
            {
                strRoute = "";
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'ROUTE'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    strRoute = strRoute + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getItemIndex = strRouteGrp.IndexOf("ROUTE");
                    if (getItemIndex != 0)
                    {
                        strRouteGrp = strRouteGrp + "\"" + foundRows1[first1][0].ToString() + "\", ";
                    }
                    getIndex = strRouteCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strRouteCriteria = strRouteCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strRouteCriteria = strRouteCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before CUSTOMERCLASS2";
            if (foundRows[NdTb][0].ToString() == "CUSTOMERCLASS2")
            {
                strCustBranch = "";
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'CUSTOMERCLASS2'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    strCustBranch = strCustBranch + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getItemIndex = strCustGrp.IndexOf("CUSTOMERCLASS2");
                    if (getItemIndex != 0)
                    {
                        strCustGrp = strCustGrp + "\"" + foundRows1[first1][0].ToString() + "\", ";
                    }
                    getIndex = strCustClsCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strCustClsCriteria = strCustClsCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strCustClsCriteria = strCustClsCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before DIVISION";
            // Division ids only go into strDiv; the ItemWhere section later uses them to filter
            // items through BRANCHDIVISIONITEM.
            if (foundRows[NdTb][0].ToString() == "DIVISION")
            {
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'DIVISION'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    strDiv = strDiv + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getIndex = strDivCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strDivCriteria = strDivCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strDivCriteria = strDivCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                }
            }

            Session["ErrorPosition"] = "Before DISTRIBUTOR";
            // DISTRIBUTOR and OUTLETSOF share strDist and strDistCriteria; isOutLetOf, set only by
            // OUTLETSOF, later makes the same ids filter PDistributor.OutletsOf instead of
            // DistributorID.
            if (foundRows[NdTb][0].ToString() == "DISTRIBUTOR")
            {
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'DISTRIBUTOR'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    strDist = strDist + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getItemIndex = strDistributorGrp.IndexOf(strItem);
                    if (getItemIndex != 0)
                    {
                        strDistributorGrp = strDistributorGrp + "\"" + foundRows1[first1][0].ToString() + "\", ";
                    }
                    getIndex = strDistCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strDistCriteria = strDistCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strDistCriteria = strDistCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                }
            }

            Session["ErrorPosition"] = "Before DISTRIBUTORGROUP";
            if (foundRows[NdTb][0].ToString() == "DISTRIBUTORGROUP")
            {
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'DISTRIBUTORGROUP'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    strDistGrp = strDistGrp + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getItemIndex = strDistGroupGrp.IndexOf("DISTRIBUTORGROUP");
                    if (getItemIndex != 0)
                    {
                        strDistGroupGrp = strDistGroupGrp + "\"" + foundRows1[first1][0].ToString() + "\", ";
                    }
                    getIndex = strDistGrpCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strDistGrpCriteria = strDistGrpCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strDistGrpCriteria = strDistGrpCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                }
            }

            Session["ErrorPosition"] = "Before DEFAULTDISTRIBUTOR";
            if (foundRows[NdTb][0].ToString() == "DEFAULTDISTRIBUTOR")
            {
                strDefDist = "";
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'DEFAULTDISTRIBUTOR'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    strDefDist = strDefDist + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getItemIndex = strDefDistGrp.IndexOf("DEFAULTDISTRIBUTOR");
                    if (getItemIndex != 0)
                    {
                        strDefDistGrp = strDefDistGrp + "\"" + foundRows1[first1][0].ToString() + "\", ";
                    }
                    getIndex = strDefDistCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strDefDistCriteria = strDefDistCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strDefDistCriteria = strDefDistCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before FIRMNAME";
            if (foundRows[NdTb][0].ToString() == "FIRMNAME")
            {
                strFirmName = "";
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'FIRMNAME'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    strFirmName = strFirmName + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getItemIndex = strFirmNameGrp.IndexOf("FIRMNAME");
                    if (getItemIndex != 0)
                    {
                        strFirmNameGrp = strFirmNameGrp + "\"" + foundRows1[first1][0].ToString() + "\", ";
                    }
                    getIndex = strFirmNameCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strFirmNameCriteria = strFirmNameCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strFirmNameCriteria = strFirmNameCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before SALESMAN";
            if (foundRows[NdTb][0].ToString() == "SALESMAN")
            {
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'SALESMAN'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    // Salesman ids are gathered without quotes as "12,34," because they are passed
                    // on through Session["UId"] as a plain list, not placed in the SQL condition.
                    strSalesMn = strSalesMn + foundRows1[first1][2].ToString() + ",";
                    getItemIndex = strSalesmnGrp.IndexOf("SALESMAN");
                    if (getItemIndex != 0)
                    {
                        strSalesmnGrp = strSalesmnGrp + "\"" + foundRows1[first1][0].ToString() + "\", ";
                    }
                    getIndex = strSalesmnCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strSalesmnCriteria = strSalesmnCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strSalesmnCriteria = strSalesmnCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before PARTY";
            if (foundRows[NdTb][0].ToString() == "PARTY")
            {
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'PARTY'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    strParty = strParty + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getItemIndex = strPartyGrp.IndexOf("PARTY");
                    if (getItemIndex != 0)
                    {
                        strPartyGrp = strPartyGrp + "\"" + foundRows1[first1][0].ToString() + "\", ";
                    }
                    getIndex = strPartyNameCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strPartyNameCriteria = strPartyNameCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strPartyNameCriteria = strPartyNameCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                }
            }

            Session["ErrorPosition"] = "Before ITEM";
            if (foundRows[NdTb][0].ToString() == "ITEM")
            {
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'ITEM'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    strItemId = strItemId + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getItemIndex = strItemNameGrp.IndexOf("ITEM");
                    if (getItemIndex != 0)
                    {
                        strItemNameGrp = strItemNameGrp + "\"" + foundRows1[first1][0].ToString() + "\", ";
                    }
                    getIndex = strItemCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strItemCriteria = strItemCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strItemCriteria = strItemCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before OCTROIZONE";
            if (foundRows[NdTb][0].ToString() == "OCTROIZONE")
            {
                strCustBranch = "";
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'OCTROIZONE'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    strCustBranch = strCustBranch + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getItemIndex = strCustGrp.IndexOf("OCTROIZONE");
                    if (getItemIndex != 0)
                    {
                        strCustGrp = strCustGrp + "\"" + foundRows1[first1][0].ToString() + "\", ";
                    }
                    getIndex = strCustGrpCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strCustGrpCriteria = strCustGrpCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strCustGrpCriteria = strCustGrpCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }

                }
            }
            Session["ErrorPosition"] = "Before MANAGER";
            if (foundRows[NdTb][0].ToString() == "MANAGER")
            {
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'MANAGER'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    // Manager ids use the same unquoted form as salesmen and are appended to the
                    // same Session["UId"] list further down.
                    strManager = strManager + foundRows1[first1][2].ToString() + ",";
                    getItemIndex = strManagerGrp.IndexOf("MANAGER");
                    if (getItemIndex != 0)
                    {
                        strManagerGrp = strManagerGrp + "\"" + foundRows1[first1][0].ToString() + "\", ";
                    }
                    getIndex = strManagerCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strManagerCriteria = strManagerCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strManagerCriteria = strManagerCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }	
                }
            }
            Session["ErrorPosition"] = "Before UOM";
            if (foundRows[NdTb][0].ToString() == "UOM")
            {
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'UOM'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    // UOM ids filter Pitem.ReportingUOMID.
                    strUOM = strUOM + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getIndex = strUOMCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strUOMCriteria = strUOMCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strUOMCriteria = strUOMCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                }
            }

            Session["ErrorPosition"] = "Before SURGEON";
            if (foundRows[NdTb][0].ToString() == "SURGEON")
            {
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'SURGEON'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    strSurgeon = strSurgeon + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getItemIndex = strSurgeonGrp.IndexOf("MANAGER");
                    if (getItemIndex != 0)
                    {
                        strSurgeonGrp = strSurgeonGrp + "\"" + foundRows1[first1][0].ToString() + "\", ";
                    }
                    getIndex = strSurgeonCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strSurgeonCriteria = strSurgeonCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strSurgeonCriteria = strSurgeonCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before DEALERCODE";
            if (foundRows[NdTb][0].ToString() == "DEALERCODE")
            {
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'DEALERCODE'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    // Dealer codes are matched against PDistributor.ERPCODE further down.
                    strDistERPCode = strDistERPCode + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getIndex = strDistERPCodeCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strDistERPCodeCriteria = strDistERPCodeCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strDistERPCodeCriteria = strDistERPCodeCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before ITEMALIAS";
            if (foundRows[NdTb][0].ToString() == "ITEMALIAS")
            {
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'ITEMALIAS'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    // Aliases are matched against Pitem.ItemAlias further down.
                    strItemAlias = strItemAlias + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getIndex = strItemAliasCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strItemAliasCriteria = strItemAliasCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strItemAliasCriteria = strItemAliasCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before YEAR";
            if (foundRows[NdTb][0].ToString() == "YEAR")
            {
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'YEAR'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    // YEAR, MONTH and DAY filters build their id lists and their readable text the
                    // same way as the other filters.
                    strYear = strYear + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getIndex = strYearCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strYearCriteria = strYearCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strYearCriteria = strYearCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before MONTH";
            if (foundRows[NdTb][0].ToString() == "MONTH")
            {
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'MONTH'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    strMonth = strMonth + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getIndex = strMonthCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strMonthCriteria = strMonthCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strMonthCriteria = strMonthCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before DAY";
            if (foundRows[NdTb][0].ToString() == "DAY")
            {
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'DAY'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    strDay = strDay + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getIndex = strDayCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strDayCriteria = strDayCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strDayCriteria = strDayCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before COMPANYID";
            if (foundRows[NdTb][0].ToString() == "COMPANYID")
            {
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'COMPANYID'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    strCompanyId = strCompanyId + "\"" + foundRows1[first1][2].ToString() + "\", ";

                    getIndex = strCompanyIdCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strCompanyIdCriteria = strCompanyIdCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strCompanyIdCriteria = strCompanyIdCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                }
            }
            Session["ErrorPosition"] = "Before OUTLETSOF";
            if (foundRows[NdTb][0].ToString() == "OUTLETSOF")
            {
                // Marks the distributor ids gathered in this pass as outlet filters.
                isOutLetOf = true;
                DataRow[] foundRows1 = newDataTable.Select("GroupID = 'OUTLETSOF'", "Name ASC");
                for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                {
                    strItem = foundRows1[first1][1].ToString();
                    strItem = strItem.Substring(0, strItem.IndexOf(":"));
                    strDist = strDist + "\"" + foundRows1[first1][2].ToString() + "\", ";
                    getItemIndex = strDistributorGrp.IndexOf(strItem);
                    if (getItemIndex != 0)
                    {
                        strDistributorGrp = strDistributorGrp + "\"" + foundRows1[first1][0].ToString() + "\", ";
                    }
                    getIndex = strDistCriteria.IndexOf(strItem + ": ");
                    if (getIndex != 0)
                    {
                        strDistCriteria = strDistCriteria + foundRows1[first1][1].ToString() + ", ";
                    }
                    else
                    {
                        strDistCriteria = strDistCriteria + foundRows1[first1][1].ToString().Replace(strItem + ": ", "") + ", ";
                    }
                }
            }

            Session["ErrorPosition"] = "Before ProductLevelSequence";
            // Product hierarchy levels come from ProductLevelSequence, two queries per pass. Level
            // names other than ITEM are read as a comma list, the trailing comma is dropped and
            // the names are upper-cased; a GroupID that matches one of them is treated as a
            // product level.
            string getLevel = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select count(*) from ProductLevelSequence ");
            if (getLevel != "0")
            {
                getLevel = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select SUBSTRING((SELECT LevelName + ',' FROM \tProductLevelSequence where levelname <> 'ITEM' FOR XML PATH('')),0,4000)");
                if (getLevel != "")
                {
                    getLevel = getLevel.Substring(0, getLevel.Length - 1).ToUpper();
                    string[] getItemLevel = getLevel.Split(',');
                    string TreeValue = "";
                    if (Array.IndexOf(getItemLevel, foundRows[NdTb][0].ToString()) >= 0)
                    {
                        DataRow[] foundRows1 = newDataTable.Select("GroupID = '" + foundRows[NdTb][0].ToString() + "'", "Name ASC");
                        for (int first1 = 0; first1 <= foundRows1.GetUpperBound(0); first1++)
                        {

                            // Ids are grouped per GroupID; a second id for the same level becomes
                            // "\"a\",\"b\"". Unlike the other filters, the readable text strips
                            // the label whenever it already appears after a space, so each level's
                            // label is shown once.
                            if (stringValue.TryGetValue(foundRows1[first1][0].ToString(), out tempOldValue))
                            {
                                tempValue = stringValue[foundRows1[first1][0].ToString()];
                                if (tempValue.Trim() != "")
                                {
                                    tempValue = tempValue + ",\"" + foundRows1[first1][2].ToString() + "\"";

                                }
                                else
                                {
                                    tempValue = "\"" + foundRows1[first1][2].ToString() + "\"";
                                }
                                stringValue[foundRows1[first1][0].ToString()] = tempValue;
                            }
                            else
                            {
                                stringValue.Add(foundRows1[first1][0].ToString(), "\"" + foundRows1[first1][2].ToString() + "\"");
                            }
                            TreeValue = foundRows1[first1][1].ToString();
                            TreeValue = TreeValue.Substring(0, TreeValue.IndexOf(":"));
                            getIndex = strItemLvlCriteria.IndexOf(" " + TreeValue + ": ");
                            if (getIndex < 0)
                            {
                                strItemLvlCriteria = strItemLvlCriteria + " " + foundRows1[first1][1].ToString() + ",";
                            }
                            else
                            {
                                strItemLvlCriteria = strItemLvlCriteria + " " + foundRows1[first1][1].ToString().Replace(TreeValue + ": ", "") + ",";
                            }
                        }
                    }
                }
            }


            //Product Level Closed
            if (strRouteGrp != "" && strRouteGrp != "FILL")
            {
                // The Grp strings start with a double quote, so Substring(1, n) reads the first
                // GroupID: "\"ROUTE\", " gives "ROUTE", and Substring(1, 8) on "\"CUSTAREA\", "
                // gives "CUSTAREA". A string shorter than n + 1 characters would throw.
                strRouteHead = strRouteGrp.Substring(1, 5);
            }
            if (strCustGrp != "" && strCustGrp != "FILL")
            {
                strCustHead = strCustGrp.Substring(1, 8);
            }
            if (strDistBranchGrp != "" && strDistBranchGrp != "FILL")
            {
                strDistHead = strDistBranchGrp.Substring(1, 8);
            }
            if (strCustGrp != "" && strCustGrp != "FILL" && strCustGrp.Length > 10)
            {
                strCustBranchHead = strCustGrp.Substring(1, 10);
            }
            if (strDistBranchGrp != "" && strDistBranchGrp != "FILL")
            {
                strDistBranchHead = strDistBranchGrp.Substring(1, 10);
            }
            if (strAreaHead != "" && strAreaGrp != "FILL")
            {
                strAreaHead = strAreaGrp.Substring(1, 8);
            }
            if (strCityHead != "" && strCityGrp != "FILL")
            {
                strCityHead = strCityGrp.Substring(1, 8);
            }
            if (strDistrictGrp != "" && strDistrictGrp != "FILL")
            {
                strDistrictHead = strDistrictGrp.Substring(1, 8);
            }
            if (strStateHead != "" && strStateGrp != "FILL")
            {
                strStateHead = strStateGrp.Substring(1, 8);
            }
            if (strCountryHead != "" && strCountryGrp != "FILL")
            {
                strCountryHead = strCountryGrp.Substring(1, 8);
            }
            if (strSubzoneHead != "" && strSubzoneGrp != "FILL")
            {
                strSubzoneHead = strSubzoneGrp.Substring(1, 8);
            }
            if (strZoneHead != "" && strZoneGrp != "FILL")
            {
                strZoneHead = strZoneGrp.Substring(1, 8);
            }
            if (strDefDistHead != "" && strDefDistGrp != "FILL")
            {
                strDefDistHead = strDefDistGrp.Substring(1, 8);
            }
            if (strFirmHead != "" && strFirmNameGrp != "FILL")
            {
                strFirmHead = strFirmNameGrp.Substring(1, 8);
            }
            // Item filters: with a division, items must be in ItemDetails under the strBrand
            // subgroups and also in BRANCHDIVISIONITEM under the chosen divisions. Without a
            // division, only the ItemDetails part applies. Substring(0, Length - 2) removes the
            // trailing ", " so "\"5\", " becomes "\"5\"".
            if (strDiv != "" && strDiv != "FILL")
            {
                strItemWhere = " and PItem.ItemId in (select itemid from ItemDetails where ";
                if (strItemClassGrp != "")
                {
                    strItemWhere = strItemWhere + " ItemDetails.SubGroupId in (" + strBrand.Substring(0, strBrand.ToString().Length - 2) + ")) and ITemid in (select itemid from BRANCHDIVISIONITEM where " +
                        " BRANCHDIVISIONITEM.DivisionId in (" + strDiv.Substring(0, strDiv.ToString().Length - 2) + "))";
                    strDiv = "FILL";
                }
                else
                {
                    strItemWhere = " and PItem.ItemId in (select itemid from BRANCHDIVISIONITEM where BRANCHDIVISIONITEM.DivisionId in (" + strDiv.Substring(0, strDiv.ToString().Length - 2) + "))";
                    strDiv = "FILL";
                }

            }
            else if (strItemClassGrp != "" && strItemClassGrp != "FILL")
            {
                strItemWhere = strItemWhere + " and PItem.ItemId in (select itemid from ItemDetails where ";
                strItemWhere = strItemWhere + " ItemDetails.SubGroupId in (" + strBrand.Substring(0, strBrand.ToString().Length - 2) + "))";
                strItemClassGrp = "FILL";
            }



            // CUSTAREA values are customer subgroup ids and filter customers through
            // CustomerDetails.SubGroupId.
            if (strCustHead == "CUSTAREA" && strCustGrp != "FILL")
            {
                strCustGrp = strCustGrp.Remove(1, 4);
                if (strCustGrp != "")
                {
                    wClause = wClause + " and PCustomer.CustomerId in (select CustomerId from CustomerDetails Where ";
                    wClause = wClause + " CustomerDetails.SubGroupId in (" + strCustBranch.Substring(0, strCustBranch.ToString().Length - 2) + "))";
                    strCustGrp = "FILL";
                }
            }

            // ROUTE ids filter PCustomer.RouteId.
            if (strRouteHead == "ROUTE" && strCustGrp != "FILL")
            {
                strRouteGrp = strRouteGrp.Remove(1, 4);
                if (strRouteGrp != "")
                {
                    wClause = wClause + " and PCustomer.RouteId in (" + strRoute.Substring(0, strRoute.ToString().Length - 2) + ")";
                    strRouteGrp = "FILL";
                }
            }

            // DISTBRANCH ids filter PDistributor.BranchId.
            if (strDistBranchHead != "" && strDistBranchHead.Substring(0, 10) == "DISTBRANCH" && strDistBranchGrp != "FILL")
            {
                if (strDistBranchGrp != "")
                {
                    strDistWhere = strDistWhere + " and PDistributor.BranchId in (" + strDistBranch.Substring(0, strDistBranch.ToString().Length - 2) + ")";
                    strDistBranchGrp = "FILL";
                }
            }

            // A strCustGrp that starts with CUSTBRANCH filters PCustomer.BranchId; any other
            // customer GroupID filters customers through CustomerDetails.SubGroupId using the same
            // strCustBranch ids.
            if (strCustBranchHead != "" && strCustBranchHead.Substring(0, 10) == "CUSTBRANCH" && strCustGrp != "FILL")
            {
                if (strCustGrp != "")
                {
                    wClause = wClause + " and PCustomer.BranchId in (" + strCustBranch.Substring(0, strCustBranch.ToString().Length - 2) + ")";
                    strCustGrp = "FILL";
                }
            }
            else if (strCustGrp != "" && strCustGrp != "FILL")
            {
                wClause = wClause + " and PCustomer.CustomerId in (select CustomerId from CustomerDetails Where ";
                wClause = wClause + " CustomerDetails.SubGroupId in (" + strCustBranch.Substring(0, strCustBranch.ToString().Length - 2) + "))";
                strCustGrp = "FILL";
            }

            // Default distributor ids filter customers by DefaultDistributorId.
            if (strDefDistHead == "DEFAULTDISTRIBUTOR" && strDefDistGrp != "FILL")
            {
                strDefDistGrp = strDefDistGrp.Remove(1, 4);
                if (strDefDistGrp != "")
                {
                    strDefDistWhere = strDefDistWhere + " and PCustomer.CustomerId in ( select CustomerId from PCustomer where DefaultDistributorId in (" + strDefDist.Substring(0, strDefDist.ToString().Length - 2) + "))";
                    strDefDistGrp = "FILL";
                }
            }
            else if (strDefDistGrp != "" && strDefDistGrp != "FILL")
            {
                strDefDistWhere = strDefDistWhere + " and PCustomer.CustomerId in ( select CustomerId from PCustomer where DefaultDistributorId in (" + strDefDist.Substring(0, strDefDist.ToString().Length - 2) + "))";
                strDefDistGrp = "FILL";
            }

            // Firm ids filter customers by GroupFirmId.
            if (strFirmHead == "FIRMNAME" && strFirmNameGrp != "FILL")
            {
                strFirmNameGrp = strFirmNameGrp.Remove(1, 4);
                if (strFirmNameGrp != "")
                {
                    strFirmWhere = strFirmWhere + " and PCustomer.CustomerId in ( select CustomerId from PCustomer where GroupFirmId in (" + strFirmName.Substring(0, strFirmName.ToString().Length - 2) + "))";
                    strFirmNameGrp = "FILL";
                }
            }
            else if (strFirmNameGrp != "" && strFirmNameGrp != "FILL")
            {
                strFirmWhere = strFirmWhere + " and PCustomer.CustomerId in ( select CustomerId from PCustomer where GroupFirmId in (" + strFirmName.Substring(0, strFirmName.ToString().Length - 2) + "))";
                strFirmNameGrp = "FILL";
            }

            // DISTAREA ids filter PDistributor.AreaId.
            if (strDistHead == "DISTAREA" && strDistBranchGrp != "FILL")
            {
                strDistBranchGrp = strDistBranchGrp.Remove(1, 4);
                if (strDistBranchGrp != "" && strDistBranchGrp != "FILL")
                {
                    strDistWhere = strDistWhere + " and PDistributor.AreaId in (" + strDistBranch.Substring(0, strDistBranch.ToString().Length - 2) + ")";
                    strDistBranchGrp = "FILL";
                }
            }
            else if (strDistBranchGrp != "" && strDistBranchGrp != "FILL" && strDistBranchGrp != "" && strDistBranchGrp != "FILL")
            {
                strDistWhere = strDistWhere + " DistributorDetails.GroupId in (" + strDistBranchGrp.Substring(0, strDistBranchGrp.ToString().Length - 2) + ") and DistributorDetails.SubGroupId in (" + strDistBranch.Substring(0, strDistBranch.ToString().Length - 2) + "))";
                strDistBranchGrp = "FILL";
            }

            if (strAreaHead == "AREA" && strAreaGrp != "FILL")
            {
                strAreaGrp = strAreaGrp.Remove(1, 4);
                if (strAreaGrp != "" && strAreaGrp != "FILL")
                {
                    strAreaWhere = strAreaWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where AREAID in (" + strArea.Substring(0, strArea.ToString().Length - 2) + "))";
                    strAreaGrp = "FILL";
                }
            }
            else if (strAreaGrp != "" && strAreaGrp != "FILL")
            {
                // Customers match when their AREAID in vw_CustomerAreaTree is any id gathered in
                // strArea, that is, any area listed in AreaParentList under a chosen area.
                strAreaWhere = strAreaWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where AREAID in (" + strArea.Substring(0, strArea.ToString().Length - 2) + "))";
                strAreaGrp = "FILL";
            }

            if (strCityHead == "CITY" && strCityGrp != "FILL")
            {
                strCityGrp = strCityGrp.Remove(1, 4);
                if (strCityGrp != "" && strCityGrp != "FILL")
                {
                    strCityWhere = strCityWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where CITYID in (" + strCityGrp.Substring(0, strCityGrp.ToString().Length - 2) + "))";
                    strCityGrp = "FILL";
                }
            }
            else if (strCityGrp != "" && strCityGrp != "FILL")
            {
                // City, district, state, country, subzone and zone ids each filter customers
                // through the matching id column of vw_CustomerAreaTree.
                strCityWhere = strCityWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where CITYID in (" + strCity.Substring(0, strCity.ToString().Length - 2) + "))";
                strCityGrp = "FILL";
            }

            if (strDistrictHead == "DISTRICT" && strDistrictGrp != "FILL")
            {
                strDistrictGrp = strDistrictGrp.Remove(1, 4);
                if (strDistrictGrp != "" && strDistrictGrp != "FILL")
                {
                    strDistrictWhere = strDistrictWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where DISTRICTID in (" + strDistrict.Substring(0, strDistrict.ToString().Length - 2) + "))";
                    strDistrictGrp = "FILL";
                }
            }
            else if (strDistrictGrp != "" && strDistrictGrp != "FILL")
            {
                strDistrictWhere = strDistrictWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where DISTRICTID in (" + strDistrict.Substring(0, strDistrict.ToString().Length - 2) + "))";
                strDistrictGrp = "FILL";
            }

            if (strStateHead == "STATE" && strStateGrp != "FILL")
            {
                strStateGrp = strStateGrp.Remove(1, 4);
                if (strStateGrp != "" && strStateGrp != "FILL")
                {
                    strStateWhere = strStateWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where STATEID in (" + strState.Substring(0, strState.ToString().Length - 2) + "))";
                    strStateGrp = "FILL";
                }
            }
            else if (strStateGrp != "" && strStateGrp != "FILL")
            {
                strStateWhere = strStateWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where STATEID in (" + strState.Substring(0, strState.ToString().Length - 2) + "))";
                strStateGrp = "FILL";
            }
            if (strCountryHead == "COUNTRY" && strCountryGrp != "FILL")
            {
                strCountryGrp = strCountryGrp.Remove(1, 4);
                if (strCountryGrp != "" && strCountryGrp != "FILL")
                {
                    strCountryWhere = strCountryWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where COUNTRYID in (" + strCountry.Substring(0, strCountry.ToString().Length - 2) + "))";
                    strCountryGrp = "FILL";
                }
            }
            else if (strCountryGrp != "" && strCountryGrp != "FILL")
            {
                strCountryWhere = strCountryWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where COUNTRYID in (" + strCountry.Substring(0, strCountry.ToString().Length - 2) + "))";
                strCountryGrp = "FILL";
            }
            if (strSubzoneHead == "SUBZONE" && strSubzoneGrp != "FILL")
            {
                strSubzoneGrp = strSubzoneGrp.Remove(1, 4);
                if (strSubzoneGrp != "" && strSubzoneGrp != "FILL")
                {
                    strSubzoneWhere = strSubzoneWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where SUBZONEID in (" + strSubzone.Substring(0, strSubzone.ToString().Length - 2) + "))";
                    strSubzoneGrp = "FILL";
                }
            }
            else if (strSubzoneGrp != "" && strSubzoneGrp != "FILL")
            {
                strSubzoneWhere = strSubzoneWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where SUBZONEID in (" + strSubzone.Substring(0, strSubzone.ToString().Length - 2) + "))";
                strSubzoneGrp = "FILL";
            }
            if (strZoneHead == "ZONE" && strZoneGrp != "FILL")
            {
                strZoneGrp = strZoneGrp.Remove(1, 4);
                if (strZoneGrp != "" && strZoneGrp != "FILL")
                {
                    strZoneWhere = strZoneWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where ZONEID in (" + strZone.Substring(0, strZone.ToString().Length - 2) + "))";
                    strZoneGrp = "FILL";
                }
            }
            else if (strZoneGrp != "" && strZoneGrp != "FILL")
            {
                strZoneWhere = strZoneWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where ZONEID in (" + strZone.Substring(0, strZone.ToString().Length - 2) + "))";
                strZoneGrp = "FILL";
            }
            // Chosen item ids filter PItem.itemid directly.
            if (strItemId != "" && strItemId != "FILL")
            {
                strItemLevel = " and PItem.itemid in (" + strItemId.Substring(0, strItemId.ToString().Length - 2) + ")";
                strItemId = "FILL";
            }

            // The same distributor id list filters OutletsOf after an OUTLETSOF filter and
            // DistributorID otherwise.
            if (strDistributorGrp != "" && strDistributorGrp != "FILL")
            {
                if (isOutLetOf)
                {
                    strCompetitor = " and PDistributor.OutletsOf in (" + strDist.Substring(0, strDist.ToString().Length - 2) + ")";
                }
                else
                {
                    strCompetitor = " and PDistributor.DistributorID in (" + strDist.Substring(0, strDist.ToString().Length - 2) + ")";
                }
                strDistributorGrp = "FILL";
            }

            if (strDistGroupGrp != "" && strDistGroupGrp != "FILL")
            {
                strDistGrpWhere = " and PDistributor.DistributorGroupID in (" + strDistGrp.Substring(0, strDistGrp.ToString().Length - 2) + ")";
                strDistGroupGrp = "FILL";
            }

            // Party ids are customer ids.
            if (strParty != "" && strParty != "FILL")
            {
                strPartyWhere = " and PCustomer.CustomerId in (" + strParty.Substring(0, strParty.ToString().Length - 2) + ")";
                strParty = "FILL";
            }


            // Drops the trailing comma, so "12,34," becomes "12,34", and publishes the list for
            // btnGenrate_Click as the unit ids argument.
            if (strSalesmnGrp != "" && strSalesmnGrp != "FILL")
            {
                strSalesMn = strSalesMn.Substring(0, strSalesMn.Length - 1);
                Session["UId"] = strSalesMn;
                strSalesmnGrp = "FILL";
            }

            // Manager ids are appended after any salesman ids with a comma, so both kinds travel
            // together in Session["UId"].
            if (strManagerGrp != "" && strManagerGrp != "FILL")
            {
                if (strSalesMn.Length > 0)
                {
                    strSalesMn = strSalesMn + "," + strManager.Substring(0, strManager.Length-1);
                }
                else
                {
                    strSalesMn = strManager.Substring(0, strManager.Length - 1);
                }

                Session["UId"] = strSalesMn;
                strManagerGrp = "FILL";
            }

            // Trim removes the trailing space of "\"1\", " and the final character removed is the
            // comma, leaving "\"1\"".
            if (strUOM != "")
            {
                strUOM = strUOM.Trim();
                rate = " and Pitem.ReportingUOMID in(" + strUOM.Substring(0, strUOM.Length - 1) + ")";
            }

            //DealerCode
            if (strDistERPCode != "")
            {
                strDistERPCode = strDistERPCode.Trim();
                strDealerCode = " and Pdistributor.ERPCODE in(" + strDistERPCode.Substring(0, strDistERPCode.Length - 1) + ")";
            }
            //ItemAlias
            if (strItemAlias != "")
            {
                strItemAlias = strItemAlias.Trim();
                strItemERPCode = " and Pitem.ItemAlias in(" + strItemAlias.Substring(0, strItemAlias.Length - 1) + ")";
            }
            // The company filter is added to strItemWhere, so it appears where the item clauses
            // appear in the combined text.
            if (strCompanyId != "")
            {
                strCompanyId = strCompanyId.Trim();
                strItemWhere = strItemWhere + " and PITEM.COMPANYID in (" + strCompanyId.Substring(0, strCompanyId.Length - 1) + ")";
            }
            // Each product level becomes " and Pitem.<GroupID>ID in(...)"; a level with GroupID L1
            // and ids a and b gives " and Pitem.L1ID in(\"a\",\"b\")".
            if (stringValue.Count > 0)
            {
                foreach (KeyValuePair<String, String> pair in stringValue)
                {
                    strLocation = " and Pitem." + pair.Key.ToString() + "ID in(" + pair.Value.ToString() + ")";
                }
            }

            // The clauses from this pass are appended in a fixed order, and the per-type variables
            // below are cleared so the next pass cannot add them again.
            wClause = wClause + strItemWhere + strCompetitor + strItemLevel + strPartyWhere + strDistWhere + strDefDistWhere + strDistGrpWhere + strAreaWhere + strCityWhere
                + strCountryWhere + strStateWhere + strSubzoneWhere + strZoneWhere + strDistrictWhere + strFirmWhere + rate + strLocation + strDealerCode + strItemERPCode;
            strItemWhere = "";
            strCompetitor = "";
            strItemLevel = "";
            strPartyWhere = "";
            strDistWhere = "";
            strDefDistWhere = "";
            strDistGrpWhere = "";
            strAreaWhere = "";
            strCityWhere = "";
            strCountryWhere = "";
            strStateWhere = "";
            strSubzoneWhere = "";
            strZoneWhere = strDistrictWhere ?? "";
        }

        // Readable filter text made from every filter's display list, separated by spaces and
        // stored trimmed in Session["Criteria"].
        string strCriteria = strBrandCriteria + " "
                         + strFlavourCriteria + " "
                         + strItemSizeCriteria + " "
                         + strItemClsCriteria + " "
                         + strItemGrpCriteria + " "
                         + strItemTypeCriteria + " "
                         + strCustBranchCriteria + " "
                         + strCustGrpCriteria + " "
                         + strCustClsCriteria + " "
                         + strDivCriteria + " "
                         + strBranchCriteria + "  "
                         + strCustAreaCriteria + " "
                         + strLicCriteria + " "
                         + strCustSegCriteria + " "
                         + strCustSubSegCriteria + " "
                         + strDistCriteria + " "
                         + strDistGrpCriteria + "  "
                         + strItemCriteria + " "
                         + strPartyNameCriteria + " "
                         + strSalesmnCriteria + " "
                         + strCountryCriteria + " "
                         + strStateCriteria + " "
                         + strAreaNameCriteria + " "
                         + strDistrictCriteria + " "
                         + strSubzoneCriteria + " "
                         + strZoneCriteria + " "
                         + strManagerCriteria + " "
                         + strFirmNameCriteria + " "
                         + strUOMCriteria + " "
                         + strItemLvlCriteria + " "
                         + strDistERPCodeCriteria + "  "
                         + strItemAliasCriteria + " "
                         + strItemSubGrpCriteria + " "
                         + strYearCriteria + " "
                         + strMonthCriteria + " "
                         + strDayCriteria + " "
                         + strCompanyIdCriteria;

        Session["Criteria"] = strCriteria.Trim();
        // Returns an empty string or text that begins with " and"; btnGenrate_Click appends it
        // straight after the date range.
        return wClause;
    }
    /// <summary>
    /// Builds the comma-separated procedure row groups in lstRows order by looking up each item's
    /// Parameter in ReportControlMaster. Texts "A" and "B" with parameters p1 and p2 give "p1,p2".
    /// It also saves the texts, each preceded by a space, in Session["GetRows"].
    /// </summary>
    private string getRows()
    {
        string _Criteria = "";
        try
        {
            // conn must be closed on entry, because Open on an already open OdbcConnection throws
            // InvalidOperationException.
            conn.Open();

            string rownames = "";
            foreach (ListItem li in lstRows.Items)
            {
                rownames = rownames + " " + li.Text;
                string cmdText = "select Parameter from ReportControlMaster where ControlName =?";
                OdbcCommand cmd = new OdbcCommand(cmdText, conn);
                cmd.Parameters.AddWithValue("@ControlName", li.Text);
                OdbcDataReader dr = cmd.ExecuteReader();
                // A control name with several rows contributes every Parameter found; a name with
                // none contributes nothing.
                while (dr.Read())
                {
                    _Criteria = _Criteria + dr["Parameter"].ToString() + ",";
                }
                dr.Close();
            }
            Session["GetRows"] = rownames;
            conn.Close();
            // An empty list stays empty; otherwise the trailing comma is removed.
            if (_Criteria == "")
            {
                _Criteria = "";
            }
            else
            {
                _Criteria = _Criteria.Substring(0, _Criteria.Length - 1);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ReportTransaction.aspx.cs:In getRows() Function", ex.ToString());
        }
        finally
        {
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
        return _Criteria;
    }
    /// <summary>
    /// Fills ddlValue with the values for the chosen filter type from the tables cached in Session.
    /// Every source must have Name and Id columns, because the binding below uses them for every
    /// type. AREA and DISTAREA use the read-only area box and its link instead of the dropdown.
    /// </summary>
    protected void ddlCriteria_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (ddlCriteria.SelectedValue == "AREA" || ddlCriteria.SelectedValue == "DISTAREA")
        {
            ddlValue.Visible = false;
            lblValue.Visible = false;

            txtAreaName.Visible = true;
            MyLnkButton.Visible = true;
        }
        else
        {
            ddlValue.Visible = true;
            lblValue.Visible = true;

            txtAreaName.Visible = false;
            MyLnkButton.Visible = false;
        }

        ddlValue.Items.Clear();
        string testing = ddlCriteria.SelectedItem.Text;
        dt = (DataTable)Session["table"];
        DataView view = new DataView();
        DataView viewUm = new DataView();
        dtUsermst = (DataTable)Session["UserMst"];
        viewUm = new DataView(dtUsermst);

        dtUserDiv = (DataTable)Session["UserDiv"];
        DataView viewdiv = new DataView();
        viewdiv = new DataView(dtUserDiv);

        dtDistributorERPCode = (DataTable)Session["dtDistERPCode"];
        dtDistGroup = (DataTable)Session["DistGroup"];
        DataView view1 = new DataView(dt);
        DataView viewdist = new DataView(dtDistGroup);
        dtItem = (DataTable)Session["ItemMst"];
        DataView viewitem = new DataView(dtItem);
        dtUserCust = (DataTable)Session["UserCust"];
        DataView viewCust = new DataView(dtUserCust);
        dtUOM = (DataTable)Session["dtUOM"];
        dtCustomermst = (DataTable)Session["CustomerMst"];
        DataView viewcustmst = new DataView(dtCustomermst);
        dtProductHierarchy = (DataTable)Session["dtProductHierarchy"];
        DataView viewProductData = new DataView(dtProductHierarchy);
        dtItemAlias = (DataTable)Session["dtItemAlias"];
        dtItemERPCode = (DataTable)Session["dtItemERPCode"];
        dtDistBranch = (DataTable)Session["DistBranch"];
        // Distributors and salesmen both come from the user master table; salesmen are the rows
        // with Type=2.
        if (ddlCriteria.SelectedValue.ToString() == "DISTRIBUTOR")
        {
            viewUm.Sort = "Name";
            ddlValue.DataSource = viewUm;
        }
        else if (ddlCriteria.SelectedValue.ToString() == "DISTRIBUTORGROUP")
        {
            viewdist.Sort = "Name";
            ddlValue.DataSource = viewdist;
        }
        else if (ddlCriteria.SelectedValue.ToString() == "ITEM")
        {
            viewitem.Sort = "Name";
            ddlValue.DataSource = viewitem;
        }

        else if (ddlCriteria.SelectedValue.ToString() == "UOM")
        {
            ddlValue.DataSource = dtUOM;
            Session["ErrorPosition"] = "After Inside IF UOM";
        }

        else if (ddlCriteria.SelectedValue.ToString() == "DEALERCODE")
        {
            ddlValue.DataSource = dtDistributorERPCode;
            Session["ErrorPosition"] = "After Inside IF DEALERCODE";
        }
        else if (ddlCriteria.SelectedValue.ToString() == "SKUCODE")
        {
            ddlValue.DataSource = dtItemERPCode;
            Session["ErrorPosition"] = "After Inside IF SKUCODE";
        }

        else if (ddlCriteria.SelectedValue.ToString() == "ITEMALIAS")
        {
            ddlValue.DataSource = dtItemAlias;
            Session["ErrorPosition"] = "After Inside IF ITEMALIAS";
        }
        else if (ddlCriteria.SelectedValue.ToString() == "DISTBRANCH" || ddlCriteria.SelectedValue.ToString() == "BRANCH")
        {
            ddlValue.DataSource = dtDistBranch;
            Session["ErrorPosition"] = "After Inside IF DISTBRANCH";
        }

        else if (ddlCriteria.SelectedValue.ToString() == "PARTY")
        {

            Session["ErrorPosition"] = "Before DataSource IF PARTY";
            ddlValue.DataSource = viewcustmst;
            Session["ErrorPosition"] = "After Inside IF PARTY";
        }
        else if (ddlCriteria.SelectedValue.ToString() == "SALESMAN")
        {
            Session["ErrorPosition"] = "Before Sort IF SALESMAN";
            viewUm.Sort = "Name";

            Session["ErrorPosition"] = "Before RowFilter IF SALESMAN";
            viewUm.RowFilter = "Type=2";

            Session["ErrorPosition"] = "Before DataSource IF SALESMAN";
            ddlValue.DataSource = viewUm;
            Session["ErrorPosition"] = "After Inside IF SALESMAN";
        }
        else
        {
            // The remaining types are checked with separate ifs, so a later match replaces an
            // earlier data source. Item classifications filter the SUBGROUPMASTER table by
            // groupid, customer classifications filter the user-area table, and DIVISION filters
            // the division table.
            string crtName = ddlCriteria.SelectedValue.ToString();
            if (crtName == "FLAVOUR" ||
            crtName == "ITEMGROUP" ||
            crtName == "BRAND" ||
            crtName == "ITEMTYPE" ||
            crtName == "ITEMCLASS" ||
            crtName == "ITEMSIZE")
            {
                Session["ErrorPosition"] = "Before Sort IF Else";
                view1.Sort = "Name";

                Session["ErrorPosition"] = "Before RowFilter IF Else";
                view1.RowFilter = "groupid='" + ddlCriteria.SelectedValue.ToString() + "'";

                Session["ErrorPosition"] = "Before DataSource IF Else";
                ddlValue.DataSource = view1;
                Session["ErrorPosition"] = "Before Inside IF Else";
            }
            if (crtName == "CUSTOMERCLASS" ||
                crtName == "CUSTOMERCLASS2" ||
                crtName == "CUSTOMERGROUP" ||
                crtName == "LICENCETYPE" ||
                crtName == "OCTROIZONE" ||
                crtName == "BRANCH")
            {
                Session["ErrorPosition"] = "Before Sort IF Else";
                viewCust.Sort = "Name";

                Session["ErrorPosition"] = "Before RowFilter IF Else";
                viewCust.RowFilter = "groupid='" + ddlCriteria.SelectedValue.ToString() + "'";

                Session["ErrorPosition"] = "Before DataSource IF Else";
                ddlValue.DataSource = viewCust;
                Session["ErrorPosition"] = "Before Inside IF Else";
            }

            if (crtName == "DIVISION")
            {
                Session["ErrorPosition"] = "Before Sort IF Else";
                viewdiv.Sort = "Name";

                Session["ErrorPosition"] = "Before RowFilter IF Else";
                viewdiv.RowFilter = "groupid='" + ddlCriteria.SelectedValue.ToString() + "'";

                Session["ErrorPosition"] = "Before DataSource IF Else";
                ddlValue.DataSource = viewdiv;
                Session["ErrorPosition"] = "Before Inside IF Else";
            }


            // A filter type listed in ProductLevelSequence takes its values from
            // Session["dtProductHierarchy"] filtered by groupid; this check runs last, so it wins
            // over the earlier branches.
            string getLevel = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select SUBSTRING((SELECT LevelName + ',' FROM ProductLevelSequence where levelname <> 'ITEM' FOR XML PATH('')),0,4000)");
            if (getLevel.Length > 0)
            {
                getLevel = getLevel.Substring(0, getLevel.Length - 1).ToUpper();
                string[] getItemLevel = getLevel.Split(',');

                if (Array.IndexOf(getItemLevel, ddlCriteria.SelectedValue.ToString()) >= 0)
                {
                    Session["ErrorPosition"] = "Before Sort IF Else";
                    viewProductData.Sort = "Name";

                    Session["ErrorPosition"] = "Before RowFilter IF Else";
                    viewProductData.RowFilter = "groupid='" + ddlCriteria.SelectedValue.ToString() + "'";

                    Session["ErrorPosition"] = "Before DataSource IF Else";
                    ddlValue.DataSource = viewProductData;
                    Session["ErrorPosition"] = "Before Inside IF Else";
                }
            }



        }
        // If no branch set a data source, the list is left with only the placeholder inserted
        // below.
        ddlValue.DataTextField = "Name";
        ddlValue.DataValueField = "Id";
        ddlValue.DataBind();

        // Placeholder at index 0, which btnAddCriteria_Click rejects through its SelectedIndex > 0
        // check.
        ddlValue.Items.Insert(0, "Select Value");


    }
    /// <summary>
    /// Adds the chosen filter to lstValue and as a row in grpList. Session["grpList"] must exist,
    /// which Page_Load ensures on the first request; a lost session makes the cast return null and
    /// the row calls throw NullReferenceException.
    /// </summary>
    protected void btnAddCriteria_Click(object sender, EventArgs e)
    {
        if (ddlCriteria.SelectedValue.ToString() == "AREA" || ddlCriteria.SelectedValue.ToString() == "DISTAREA")
        {
            if (areaViewId == "")
            {
                dataTable = (DataTable)Session["grpList"];
                // The primary key on Name makes Contains a lookup of the exact display text
                // "label:  area name", so an area already added is not added again.
                if (!dataTable.Rows.Contains(ddlCriteria.SelectedItem.Text.ToString() + ":  " + txtAreaName.Text))
                {
                    // Area items are added by text only, so their ListItem value equals their
                    // text; btnRemoveCriteria_Click relies on this when it removes them by Name.
                    lstValue.Items.Add(ddlCriteria.SelectedItem.Text.ToString() + ":  " + txtAreaName.Text);

                    DataRow NewGroup = dataTable.NewRow();
                    NewGroup["GroupID"] = ddlCriteria.SelectedValue.ToString();
                    NewGroup["Name"] = ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text;
                    // The area id comes from txtAreaID, which is not visible on the form; the area
                    // picker behind MyLnkButton fills it together with txtAreaName.
                    areaViewId = txtAreaID.Text;
                    NewGroup["id"] = areaViewId;
                    dataTable.Rows.Add(NewGroup);

                    Session["grpList"] = dataTable;
                }
            }
        }
        else
        {
            // Both the filter type and a value must be chosen; index 0 in each list is the
            // placeholder.
            if (ddlCriteria.SelectedIndex > 0 && ddlValue.SelectedIndex > 0)
            {
                // The duplicate check uses the lstValue text, which equals the Name key of
                // grpList, so Rows.Add below does not meet a key clash for filters added here.
                if (lstValue.Items.FindByText(ddlCriteria.SelectedItem.Text.ToString() + ":  " + ddlValue.SelectedItem.Text.ToString()) == null)
                {
                    lstValue.Items.Add(new ListItem(ddlCriteria.SelectedItem.Text.ToString() + ":  " + ddlValue.SelectedItem.Text.ToString(), ddlValue.SelectedValue.ToString()));

                    dataTable = (DataTable)Session["grpList"];
                    DataRow NewGroup = dataTable.NewRow();
                    NewGroup["GroupID"] = ddlCriteria.SelectedValue.ToString();
                    NewGroup["Name"] = ddlCriteria.SelectedItem.Text + ":  " + ddlValue.SelectedItem.Text;
                    NewGroup["id"] = ddlValue.SelectedValue.ToString();
                    dataTable.Rows.Add(NewGroup);
                    Session["grpList"] = dataTable;
                }
            }
        }
    }
    /// <summary>
    /// Removes the selected filter from lstValue and grpList. Area filters are found by Name, since
    /// their list value is their text; other filters are found by the ID stored as their list
    /// value.
    /// </summary>
    protected void btnRemoveCriteria_Click(object sender, EventArgs e)
    {
        string remValue = string.Empty;
        string getValue = string.Empty;
        string getCrt = string.Empty;
        int value = 0;
        dataTable = (DataTable)Session["grpList"];

        for (int i = 0; i < lstValue.Items.Count; i++)
        {
            // Each item's label is the text before ":  " and is looked up as a ControlName to get
            // its ControlId, one query per item in lstValue.
            remValue = lstValue.Items[i].Text.Substring(0, lstValue.Items[i].Text.IndexOf(":  "));
            getCrt = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select ControlId from ReportControlMaster where ControlName= '" + remValue.Replace("'", "''") + "'");
            // When any listed filter is AREA or DISTAREA and an item is selected, the grpList rows
            // whose Name equals the selected item's text are removed.
            if (getCrt == "AREA" || getCrt == "DISTAREA")
            {
                if (lstValue.SelectedIndex != -1)
                {
                    value = lstValue.SelectedIndex;
                    getValue = lstValue.Items[value].ToString();

                    if (dataTable.Rows.Contains(getValue))
                    {
                        DataRow[] foundRows = dataTable.Select("Name='" + getValue + "'");
                        foreach (DataRow dr in foundRows)
                        {
                            dataTable.Rows.Remove(dr);
                            dataTable.AcceptChanges();
                            Session["grpList"] = dataTable;
                        }
                    }


                }
            }
        }

        if (lstValue.SelectedIndex != -1)
        {
            dataTable = (DataTable)Session["grpList"];

            // Deletes every grpList row whose ID equals the selected value. For an area item the
            // value is its display text, so this usually matches nothing and the Name-based
            // removal above has done the work.
            DataRow[] foundRows = dataTable.Select("ID = '" + lstValue.SelectedValue.ToString() + "' ");
            if (foundRows.Length > 0)
            {
                foreach (DataRow tfrRow in foundRows)
                {
                    tfrRow.Delete();
                }
                dataTable.AcceptChanges();

                Session["grpList"] = dataTable;
            }
            lstValue.Items.RemoveAt(lstValue.SelectedIndex);
        }
    }
    /// <summary>
    /// lstRows order matters because getRows emits the procedure's row groups in list order.
    /// </summary>
    protected void btnRowDown_Click(object sender, EventArgs e)
    {
        Move.reorderList(lstRows, false);
    }
    protected void btnRowsUP_Click(object sender, EventArgs e)
    {
        Move.reorderList(lstRows, true);
    }
    /// <summary>
    /// Returns the form to its empty state. The dates are blanked and disabled, and setting
    /// cmbOption.SelectedIndex in code does not raise its SelectedIndexChanged event, so no range
    /// is filled in until the user picks an option.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        lstGroup.SelectedIndex = -1;
        ddlCriteria.SelectedIndex = -1;
        ddlValue.Items.Clear();
        ddlValue.Items.Insert(0, "Select Value");
        lstRows.Items.Clear();
        lstValue.Items.Clear();
        cmbOption.SelectedIndex = 0;
        chkMonthwiseSplit.Checked = false;
        this.chkDispatchDate.Checked = true;
        txtFromDate.Text = "";
        txtToDate.Text = "";
        this.txtNDays.Text = "";
        this.txtFromDate.Enabled = false;
        this.txtToDate.Enabled = false;

        DataSet ds = new DataSet();
        query = "select ControlName,Parameter from reportcontrolmaster where IsSelrarenOrder='1' order by controlname";
        ds = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Category", query);

        DataView obj = new DataView();
        obj = ds.Tables["Category"].DefaultView;
        obj.Sort = "ControlName";
        Session["GroupID"] = obj;

        lstGroup.Items.Clear();
        // Binding to the DataSet uses its first table, "Category", in SQL order; the sorted view
        // is only stored in Session["GroupID"].
        lstGroup.DataSource = ds;
        lstGroup.DataTextField = "ControlName";
        lstGroup.DataValueField = "Parameter";
        lstGroup.DataBind();

        Session["strSql"] = null;
        Session["Criteria"] = null;
        Session["Top"] = null;
        Session["hClause"] = null;
        Session["sort"] = null;

        // Clears the rows of the same DataTable object that Session holds, so no reassignment is
        // needed; the preloaded reporting-area filter is cleared too.
        dataTable = (DataTable)Session["grpList"];
        dataTable.Rows.Clear();
    }
    /// <summary>
    /// Fills the date boxes for the chosen period. The local Move and t hide the page fields, and
    /// FirstMonth comes from Page_Load on this same request. Options other than 0 to 4 leave the
    /// date boxes unchanged.
    /// </summary>
    protected void cmbOption_SelectedIndexChanged(object sender, EventArgs e)
    {
        Report Move = new Report();
        DateTime t = DateTime.Today;
        lblNDays.Visible = false;
        if (cmbOption.SelectedIndex == 0)
        {
            txtFromDate.Enabled = false;
            txtToDate.Enabled = false;
            DateTime t1 = new DateTime(t.Year, t.Month, 1);
            txtFromDate.Text = t1.Day.ToString() + "-" + Move.getMonthInWords(t1.Month) + "-" + t1.Year.ToString();
            t1 = t1.AddMonths(1);
            t1 = t1.AddDays(-1);
            txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
            lblNDays.Visible = false;
            txtNDays.Visible = false;
        }
        // Financial year to date: the year starts on day 1 of FirstMonth, a year earlier when the
        // current month comes before FirstMonth. With FirstMonth 4 and current month 2 of year Y,
        // the from date is day 1 of month 4 of Y-1.
        if (cmbOption.SelectedIndex == 1)
        {
            txtFromDate.Enabled = false;
            txtToDate.Enabled = false;
            DateTime t2 = DateTime.Today;
            if (t2.Month < FirstMonth)
            {
                this.txtFromDate.Text = "01-" + Move.getMonthInWords(FirstMonth) + "-" + (t2.Year - 1);
            }
            else
                this.txtFromDate.Text = "01-" + Move.getMonthInWords(FirstMonth) + "-" + t2.Year;
            txtToDate.Text = (t2.Day.ToString() + "-" + Move.getMonthInWords(t2.Month) + "-" + t2.Year);
            lblNDays.Visible = false;
            this.txtNDays.Visible = false;
        }
        // Previous calendar month: January wraps to month 12 of the previous year. t1 is moved to
        // the end of the current month, but only its month and year are used to pick the previous
        // month, and DaysInMonth gives that month's last day.
        if (cmbOption.SelectedIndex == 2)
        {
            txtFromDate.Enabled = false;
            txtToDate.Enabled = false;
            DateTime t1 = new DateTime(t.Year, t.Month, 1);
            this.txtFromDate.Text = t1.Day.ToString() + "-" + Move.getMonthInWords(t1.Month == 1 ? 12 : t1.Month - 1) + "-" + (t1.Month == 1 ? Convert.ToString(t1.Year - 1) : t1.Year.ToString());

            t1 = t1.AddMonths(1);
            t1 = t1.AddDays(-1);

            txtToDate.Text = DateTime.DaysInMonth(t1.Year, t1.Month == 1 ? 12 : t1.Month - 1) + "-" + Move.getMonthInWords(t1.Month == 1 ? 12 : t1.Month - 1) + "-" + (t1.Month == 1 ? Convert.ToString(t1.Year - 1) : t1.Year.ToString());
            lblNDays.Visible = false;
            this.txtNDays.Visible = false;
        }
        // Previous financial year. With FirstMonth 4 in month 6 of year Y, the from date is day 1
        // of month 4 of Y-1, and the to date is the day before month 4 of Y+1, printed with year
        // Y+1-1 = Y, so it is the last day of month 3 of Y. In month 2, both years are one lower.
        if (cmbOption.SelectedIndex == 3)
        {
            txtFromDate.Enabled = false;
            txtToDate.Enabled = false;
            DateTime t2 = DateTime.Today;
            if (t2.Month < FirstMonth)
            {
                this.txtFromDate.Text = "01-" + Move.getMonthInWords(FirstMonth) + "-" + (t2.Year - 1 - 1);
            }
            else
            {
                this.txtFromDate.Text = "01-" + Move.getMonthInWords(FirstMonth) + "-" + (t2.Year - 1);
            }
            if (t2.Month < FirstMonth)
            {
                DateTime t1 = new DateTime(t2.Year, FirstMonth, 1);
                TimeSpan tt = new TimeSpan(24, 0, 0);
                DateTime t3 = t1.Subtract(tt);
                txtToDate.Text = t3.Day.ToString() + "-" + Move.getMonthInWords(t3.Month) + "-" + (t3.Year - 1);
            }
            else
            {
                DateTime t1 = new DateTime((t2.Year + 1), FirstMonth, 1);
                TimeSpan tt = new TimeSpan(24, 0, 0);
                DateTime t3 = t1.Subtract(tt);
                txtToDate.Text = t3.Day.ToString() + "-" + Move.getMonthInWords(t3.Month) + "-" + (t3.Year - 1);
            }
            lblNDays.Visible = false;
            txtNDays.Visible = false;
        }
        // Custom range: the boxes become editable, start at financial year to date, and the client
        // popupCalender() function is called on load.
        if (cmbOption.SelectedIndex == 4)
        {
            txtFromDate.Enabled = true;
            txtToDate.Enabled = true;

            DateTime t3 = DateTime.Today;

            if (t3.Month < FirstMonth)
            {
                txtFromDate.Text = "01-" + Move.getMonthInWords(FirstMonth) + "-" + (t3.Year - 1);
            }
            else
                txtFromDate.Text = "01-" + Move.getMonthInWords(FirstMonth) + "-" + t3.Year;
            txtToDate.Text = (t3.Day.ToString() + "-" + Move.getMonthInWords(t3.Month) + "-" + t3.Year);
            lblNDays.Visible = false;
            this.txtNDays.Visible = false;
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "PopupCalender",
                     "popupCalender();", true);
        }
    }
    /// <summary>
    /// Sets the range to the last N days ending today. A value that is not a whole number only
    /// shows a red message. A negative N gives a from date after today, and an N large enough to
    /// pass year 1 or the TimeSpan limit throws ArgumentOutOfRangeException.
    /// </summary>
    protected void txtNDays_TextChanged(object sender, EventArgs e)
    {
        Report Move = new Report();
        DateTime t = DateTime.Today;
        bool numValue = IsNumeric(txtNDays.Text);
        if (numValue != true)
        {
            lblDateMessage.ForeColor = System.Drawing.Color.Red;
            lblDateMessage.Text = "Enter Valid N Days.";
            return;
        }
        TimeSpan ts = new TimeSpan(Int32.Parse(txtNDays.Text), 0, 0, 0);
        DateTime p = t.Subtract(ts);

        txtFromDate.Text = p.ToString("dd-MMM-yyyy");
        txtToDate.Text = t.ToString("dd-MMM-yyyy");

    }
    /// <summary>
    /// Int32.TryParse with the current culture: an optional sign and surrounding white space are
    /// accepted, decimals and values outside the int range are not.
    /// </summary>
    private bool IsNumeric(string NDays)
    {
        bool b;
        Int32 a;
        b = (Int32.TryParse(NDays, out a));
        return b;
    }
    /// <summary>
    /// Doubles each occurrence of the given quote character, so ab"c becomes ab""c for a
    /// double-quoted SQL literal; null becomes an empty string.
    /// </summary>
    private static string EscapeQuotes(string value, string quote)
    {
        return (value ?? "").Replace(quote, quote + quote);
    }

    protected void btnBack_Click(object sender, EventArgs e)
    {
        mvStnsls.ActiveViewIndex = 0;
    }
    /// <summary>
    /// When the result view becomes active, the client seturl() function is called after the page
    /// loads.
    /// </summary>
    protected void mvStnsls_ActiveViewChanged(object sender, EventArgs e)
    {
        if (mvStnsls.ActiveViewIndex == 1)
        {
            ScriptManager.RegisterStartupScript(this.Page, GetType(), "Scripturl", "seturl()", true);
        }
    }
    /// <summary>
    /// Runs the full Generate path in this request with the direct export flag set;
    /// btnGenrate_Click does not use its sender or event arguments, so null is passed for both.
    /// </summary>
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        IsDirectExport = true;
        btnGenrate_Click(null, null);
    }
    protected void ddlValueQty_SelectedIndexChanged(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Reads the excel to table.
    /// </summary>
    /// <param name="path">The path.</param>
    /// <returns></returns>
    private DataSet ReadExcelToTable(string path)
    {
        // SaveAsExcel rewrites the file through Excel before it is read, so an exception there
        // propagates without the logging below.
        string excelConnectionString = string.Empty;
        DataSet ds = null;
        DataSet dsExcel = new DataSet();
        SaveAsExcel(path);
        try
        {

            string extension = Path.GetExtension(path);

            // ACE OLE DB 12.0 reads the workbook with HDR=NO, so the first row is data and columns
            // get default names, and IMEX=1, so mixed-type columns are read as text.
            excelConnectionString = @"Provider=Microsoft.ACE.OLEDB.12.0;" + "Data Source=" + path +
                ";Extended Properties='Excel 12.0 Xml;HDR=NO;IMEX=1';";

            using (OleDbConnection connection = new OleDbConnection(excelConnectionString))
            {
                if (connection.State == ConnectionState.Open)
                {
                    connection.Close();
                }
                connection.Open();

                // Lists the workbook's tables; column 2 of each schema row is the table name, and
                // worksheet names end with "$".
                DataTable schemaTable = connection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "Table" });

                string query, sheetName;
                for (int i = 0; i < schemaTable.Rows.Count; i++)
                {
                    sheetName = schemaTable.Rows[i][2].ToString();
                    query = string.Format("SELECT * FROM [{0}]", sheetName);
                    OleDbDataAdapter da = new OleDbDataAdapter(query, excelConnectionString);
                    // Fill with no table name loads into the table named "Table"; renaming it to
                    // the sheet name right away makes the next sheet's Fill create a new table at
                    // index i + 1 instead of adding rows to the previous one.
                    da.Fill(dsExcel);
                    dsExcel.Tables[i].TableName = sheetName.Replace("$", "");

                }
                ds = dsExcel;
            }

        }
        catch (Exception ex)
        {
            // The error message is logged and the exception is rethrown to the caller.
            exp.WriteToLog("ReportTransaction page, ReadExcelToTable function", ex.Message);
            throw;
        }
        return ds;
    }
    /// <summary>
    /// Opens the file through Excel COM automation, which needs Excel on the machine running the
    /// page, and saves it in place in the xlWorkbookNormal format. The workbook must contain a
    /// sheet named "Data"; without it the sheet lookup throws.
    /// </summary>
    public void SaveAsExcel(string strFilePath)
    {
        Excel.Application excelApp = new Excel.ApplicationClass();
        excelApp.SheetsInNewWorkbook = 1;
        Excel.Workbook excelWB = excelApp.Workbooks.Open(strFilePath, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
        // Alerts are off so that saving over the file that was just opened does not wait for a
        // confirmation prompt; they are turned back on before the workbook closes.
        excelApp.DisplayAlerts = false;
        Excel.Worksheet excelWS = (Excel.Worksheet)excelWB.Sheets["Data"];
        excelWS.Visible = Excel.XlSheetVisibility.xlSheetVisible;
        excelWB.SaveAs(strFilePath, Excel.XlFileFormat.xlWorkbookNormal,
            System.Reflection.Missing.Value, System.Reflection.Missing.Value, false, false, Excel.XlSaveAsAccessMode.xlNoChange,
            Excel.XlSaveConflictResolution.xlLocalSessionChanges, System.Reflection.Missing.Value, System.Reflection.Missing.Value,
            System.Reflection.Missing.Value, System.Reflection.Missing.Value);
        excelApp.DisplayAlerts = true;
        excelWB.Close(true, strFilePath, System.Reflection.Missing.Value);
        excelApp.Workbooks.Close();
        excelApp.Quit();
    }
    /// <summary>
    /// Returns "id:name" for a filter type and value id, or an empty string when the type is not
    /// handled or no name is found. Most ids are left-padded with zeros to 15 characters, so "42"
    /// gives "000000000000042:" followed by the name. DAY is padded to 2 characters, and code,
    /// alias, UOM, surgeon, route, year and month values are used as given.
    /// </summary>
    private string FindNameById(string ControlName, string ControlValue)
    {
        string strValue = string.Empty;
        string tempval = string.Empty;
        string strCmd = string.Empty;

        try
        {
            // Single quotes are doubled because the value is placed inside single-quoted SQL
            // literals.
            string strSafeValue = (ControlValue ?? "").Replace("'", "''");
            if (ControlName == "AREA")
            {
                strCmd = "select name from subgroupmaster where Id ='" + strSafeValue.PadLeft(15, '0') + "' and GroupId='AREA'";
                tempval = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "DISTAREA")
            {
                strCmd = "select distinct Area from pdistributor where AreaId ='" + strSafeValue.PadLeft(15, '0') + "'";
                tempval = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "CUSTAREA")
            {
                strCmd = "select distinct Area from pcustomer where AreaId ='" + strSafeValue.PadLeft(15, '0') + "'";
                tempval = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "CUSTBRANCH")
            {
                strCmd = "select distinct Branch from pcustomer where BranchId ='" + strSafeValue.PadLeft(15, '0') + "'";
                tempval = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "FIRMNAME")
            {
                strCmd = "select distinct FIRMNAME from pcustomer where GroupFirmId ='" + strSafeValue.PadLeft(15, '0') + "'";
                tempval = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "PARTY")
            {
                strCmd = "select distinct PARTY from pcustomer where CustomerId ='" + strSafeValue.PadLeft(15, '0') + "'";
                tempval = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "DISTBRANCH")
            {
                strCmd = "select distinct Branch from pdistributor where BranchId ='" + strSafeValue.PadLeft(15, '0') + "'";
                tempval = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "DISTRIBUTOR")
            {
                strCmd = "select distributor from pdistributor where DistributorId ='" + strSafeValue.PadLeft(15, '0') + "'";
                tempval = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "DEALERCODE")
            {
                strCmd = "select ERPCode from pdistributor where ERPCode ='" + strSafeValue + "'";
                tempval = ControlValue;
            }
            else if (ControlName == "DISTRIBUTORGROUP")
            {
                strCmd = "select distinct DistributorGroup from pdistributor where DistributorId ='" + strSafeValue.PadLeft(15, '0') + "'";
                tempval = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "ITEM")
            {
                strCmd = "select item from pitem where ItemId ='" + strSafeValue.PadLeft(15, '0') + "'";
                tempval = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "ITEMERPCODE")
            {
                strCmd = "select ERPCode from pitem where ERPCode ='" + strSafeValue + "'";
                tempval = ControlValue;
            }
            else if (ControlName == "ITEMALIAS")
            {
                strCmd = "select ItemAlias from pitem where ItemAlias ='" + strSafeValue + "'";
                tempval = ControlValue;
            }
            else if (ControlName == "UOM")
            {
                strCmd = "select UOMDescription from UOMMaster where Id ='" + strSafeValue + "'";
                tempval = ControlValue;
            }
            else if (ControlName == "MANAGER")
            {
                // Matches the 15 characters that start at position 17 of
                // CUSTOMERDIVISIONSALESMAN.PARENTIDLIST against the padded id and returns the user
                // master name.
                strCmd = "select Name from usermaster where id in(select distinct SUBSTRING(CUSTOMERDIVISIONSALESMAN.PARENTIDLIST,17,15) from CUSTOMERDIVISIONSALESMAN where SUBSTRING(CUSTOMERDIVISIONSALESMAN.PARENTIDLIST,17,15)='" + strSafeValue.PadLeft(15, '0') + "')";
                tempval = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "SALESMAN")
            {
                strCmd = "select distinct CUSTOMERDIVISIONSALESMAN.SALESMAN from CUSTOMERDIVISIONSALESMAN where userid ='" + strSafeValue.PadLeft(15, '0') + "'";
                tempval = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "SURGEON")
            {
                strCmd = "select distinct SurgeonName from SURGEONMASTER where Id ='" + strSafeValue + "'";
                tempval = ControlValue;
            }
            else if (ControlName == "ROUTE")
            {
                strCmd = "select distinct RouteName from pcustomer where RouteId ='" + strSafeValue + "'";
                tempval = ControlValue;
            }
            else if (ControlName == "YEAR")
            {
                strCmd = "select distinct [year] from pdate where year ='" + strSafeValue + "'";
                tempval = ControlValue;
            }
            else if (ControlName == "MONTH")
            {
                strCmd = "select distinct [MonthName] from pdate where  [month] ='" + strSafeValue + "'";
                tempval = ControlValue;
            }
            else if (ControlName == "DAY")
            {
                strCmd = "select distinct [day] from pdate where [day] ='" + strSafeValue.PadLeft(2, '0') + "'";
                tempval = ControlValue.PadLeft(2, '0');
            }
            else
            {
                // For the remaining types, item classifications and DIVISION read Pitem and
                // customer classifications read PCustomer, using the column named after the type
                // with "Id" appended. Product levels from ProductLevelSequence and area levels
                // from arealevelsequence are checked afterwards and replace any earlier command.
                string crtName = ControlName;
                if (crtName == "FLAVOUR" ||
                crtName == "ITEMGROUP" ||
                crtName == "BRAND" ||
                crtName == "ITEMTYPE" ||
                crtName == "ITEMCLASS" ||
                crtName == "ITEMSIZE" || crtName == "DIVISION")
                {
                    strCmd = "select distinct " + crtName + " from Pitem where " + crtName + "Id ='" + strSafeValue.PadLeft(15, '0') + "'";
                    tempval = ControlValue.PadLeft(15, '0');
                }
                if (crtName == "CUSTOMERCLASS" ||
                crtName == "CUSTOMERCLASS2" ||
                crtName == "CUSTOMERGROUP" ||
                crtName == "LICENCETYPE" ||
                crtName == "OCTROIZONE" ||
                crtName == "BRANCH" || crtName == "CUSTOMERSUBSEGMENT" || crtName == "CUSTOMERSEGMENT")
                {
                    strCmd = "select distinct " + crtName + " from PCustomer where " + crtName + "Id ='" + strSafeValue.PadLeft(15, '0') + "'";
                    tempval = ControlValue.PadLeft(15, '0');
                }
                string getLevel = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select SUBSTRING((SELECT LevelName + ',' FROM ProductLevelSequence where levelname <> 'ITEM' FOR XML PATH('')),0,4000)");
                if (getLevel != "")
                {
                    getLevel = getLevel.Substring(0, getLevel.Length - 1).ToUpper();
                    string[] getItemLevel = getLevel.Split(',');

                    if (Array.IndexOf(getItemLevel, crtName) >= 0)
                    {
                        strCmd = "select distinct " + crtName + " from Pitem where " + crtName + "Id ='" + strSafeValue.PadLeft(15, '0') + "'";
                        tempval = ControlValue.PadLeft(15, '0');
                    }
                }
                string getAreaLevel = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select SUBSTRING((SELECT LevelName + ',' FROM arealevelsequence where levelname <> 'AREA' FOR XML PATH('')),0,4000)");
                if (getAreaLevel != "")
                {
                    getAreaLevel = getAreaLevel.Substring(0, getAreaLevel.Length - 1).ToUpper();
                    string[] getItemLevel = getAreaLevel.Split(',');

                    if (Array.IndexOf(getItemLevel, crtName) >= 0)
                    {
                        strCmd = "select distinct " + crtName + " from arealevelmaster where " + crtName + "Id ='" + strSafeValue.PadLeft(15, '0') + "'";
                        tempval = ControlValue.PadLeft(15, '0');
                    }
                }
            }
            // No command means no query runs and the method returns an empty string.
            if (strCmd.Trim() != "")
            {
                strValue = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strCmd.Trim());
            }
        }
        catch (Exception ex)
        {
            // The error message is logged and the exception is rethrown to the caller.
            exp.WriteToLog("ReportTransaction page, FindNameById function", ex.Message);
            throw;
        }
        if (strValue != "")
        {
            // The prefix is the padded id, so callers get the same id form the query used,
            // followed by a colon and the name.
            strValue = tempval + ":" + strValue;
        }
        return strValue;
    }
}
