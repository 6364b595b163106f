/*
 * Drives a sales analysis report page. The user picks grouping controls for report rows and
 * columns, plus filters, ordering, subtotals and a date period, and the page turns these choices
 * into a stored-procedure call kept for its result view. On the first request Page_Load loads the
 * lookup lists, mostly through prSalesanalysisLoad, and caches the tables in Session. On every
 * request it reads the FIRSTMONTH setting. Row and column choices live in the list boxes across
 * postbacks. Chosen filters live in the Session table grpList, which the add, remove, reset and
 * generate handlers share. btnGenrate_Click walks grpList to build SQL filter text and uses
 * getRows and getColumns to map list items to report parameters. It then validates dates and
 * overlaps, stores the exec string and settings in Session under a per-report time-stamp key, and
 * switches mvSales to its second view.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class ReportCriterias_Trans : System.Web.UI.Page
{
    /// <summary>
    /// ASP.NET builds a new page object for each request, so these fields last only one request.
    /// Anything that must survive a postback goes through Session or control state: the lookup
    /// tables, grpList and the generated report settings. genObj and insertStamp are separate
    /// GenClass instances; genObj fills the list data sets and insertStamp writes the time-stamp
    /// row.
    /// </summary>
    GenClass genObj = new GenClass();

    DataSet ds = new DataSet();
    DataTable dtUserCust = new DataTable();
    DataTable dtUserDiv = new DataTable();
    DataTable dt = new DataTable();
    /// <summary>
    /// Move and rpt are both Report instances. Move validates dates and reorders or moves list
    /// items. rpt turns month numbers into words for the date labels.
    /// cmbOption_SelectedIndexChanged and txtNDays_TextChanged declare their own local rpt instead.
    /// </summary>
    Report Move = new Report();
    AreaTree areaObj = new AreaTree();
    DataTable dataTable = new DataTable();
    DataTable newDataTable = new DataTable();
    DataTable dtItem = new DataTable();
    DataTable dtCustArea = new DataTable();
    DataTable dtDistArea = new DataTable();
    DataTable dtAreaLevel = new DataTable();
    DataTable dtUsermst = new DataTable();
    DataTable dtCustomermst = new DataTable();
    DataTable dtDefaultDist = new DataTable();
    DataTable dtFirmName = new DataTable();
    DataTable dtArea = new DataTable();
    DataTable dtCity = new DataTable();
    DataTable dtDistrict = new DataTable();
    DataTable dtCountry = new DataTable();
    DataTable dtState = new DataTable();
    DataTable dtSubzone = new DataTable();
    DataTable dtZone = new DataTable();
    GenClass insertStamp = new GenClass();
    DataTable dtManager = new DataTable();

    /// <summary>
    /// Starts empty with each new page object, so btnAddCriteria_Click's AREA branch always finds
    /// it empty when it begins.
    /// </summary>
    string areaViewId = "";
    string contents;
    string query;
    int year;
    int Remain;
    int month;
    int ToDateYear;
    int ToDateRemain;
    int ToDateMonth;
    string tempRowGroup = "";
    string tempColGroup = "";
    string tempRowGroup1 = "";
    string tempColGroup1 = "";
    string strSelDivision = "";
    string strSelUserArea = "";
    string strSelUserDivision = "";
    string isContain = "";
    string errorMsg = "";
    Report rpt = new Report();


    DataSet dsCriteria;
    OdbcDataAdapter daCriteria;
    /// <summary>
    /// Page_Load creates and opens con on every request and closes it in its finally block.
    /// Handlers that run later in the same request therefore find it closed and open it themselves
    /// (getRows, getColumns, btnOrderBy_Click, btnSubTotalBy_Click). btnGenrate_Click replaces it
    /// with a fresh connection. con1 is opened only on the first load, for the AreaLevelSequence
    /// reader.
    /// </summary>
    OdbcConnection con;
    OdbcConnection con1;
    DataTable dtCr;
    /// <summary>
    /// getColumns and getRows fill these accumulators. They start null on each request and those
    /// methods do not clear them, so each method should run at most once per request to return only
    /// the current list items.
    /// </summary>
    string colGroup;
    string rowGroup;
    DataSet dtset;

    OdbcCommand cm;
    int rowGroupCnt;
    /// <summary>
    /// First month of the year for the year-based period options. It is read from settings on every
    /// request, not only the first, so it is set before cmbOption_SelectedIndexChanged runs. It
    /// goes straight into DateTime constructors and getMonthInWords, so a value outside 1 to 12
    /// makes those constructors throw.
    /// </summary>
    private int FirstMonth;
    private int OutputIn;
    OdbcCommand cmd2;
    OdbcCommand cmd1;
    OdbcDataReader rdr;
    string strQuery;
    string UserId;
    string strLoginId;
    DateTime t;
    DateTime labelDate;
    Export exp = new Export();
    /// <summary>
    /// Runs before any event handler on each request. It opens con, reads the user's identifiers
    /// from Session, and on the first GET loads and caches the lookup data; on every request it
    /// reloads FirstMonth. Only OdbcException is caught and logged, so other exceptions propagate.
    /// The finally block closes both connections whatever happened.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        
        
        // LoginId and UserId are separate Session values. LoginId goes to the load procedure and
        // the UserMaster lookup; UserId goes to the reporting-area lookup and later becomes the
        // report owner and audit creator. A null value is sent as an empty string.
        strLoginId = (string)Session["LoginId"];

        con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
        con1 = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
        con.Open();
        t = DateTime.Today;

        UserId = (string)Session["UserId"];
        OdbcCommand cmd11 = new OdbcCommand("select AreaId from UserMaster where id=?", con);
        cmd11.Parameters.AddWithValue("@id", strLoginId ?? "");
        string AreaId = (string)cmd11.ExecuteScalar();

        // readonly is a client-side attribute. The browser blocks typing, but the value posted
        // back is still what btnAddCriteria_Click reads as the area name.
        txtAreaName.Attributes.Add("readonly", "readonly");



        labelDate = new DateTime(t.Year, 1, 1);

        String Str1 = labelDate.Day + "-" + rpt.getMonthInWords(labelDate.Month) + "-" + labelDate.Year;
        string Str2 = "31-Dec-" + labelDate.Year;

        // ErrorLocation and ErrorPosition are breadcrumbs written to Session before each risky
        // step. Nothing on this page reads them back.
        Session["ErrorLocation"] = "Error in SalesAnalysis.aspx.cs :Page_Load()";
        Session["ErrorPosition"] = "Before select query for SUBGROUPMASTER";
        try
        {
            lblDateMessage.Text = "";
            // First request only. The lists, cached tables and grpList are built once and then
            // carried by ViewState or Session. Rebinding them on a postback would reset the items
            // the user has already moved between lists.
            if (!IsPostBack)
            {
                txtAreaName.Visible = false;
                btnGetTree.Visible = false;
                // The default range is the current month. From is day 1 without padding, so the
                // text is shorter than 11 characters and btnGenrate_Click validates it with
                // d-MMM-yyyy. To is the last day, found by going to the first of the next month
                // and back one day. For any day in February of a leap year, DaysInMonth gives 29.
                labelDate = new DateTime(t.Year, t.Month, 1);
                lblFromDt.Text = labelDate.Day.ToString() + "-" + rpt.getMonthInWords(labelDate.Month) + "-" + labelDate.Year.ToString();
                labelDate = labelDate.AddMonths(1);
                labelDate = labelDate.AddDays(-1);
                //To give the current month max days
                lblToDt.Text =  DateTime.DaysInMonth(labelDate.Year, labelDate.Month) + "-" + rpt.getMonthInWords(labelDate.Month) + "-" + labelDate.Year.ToString();
                query = "";

                // The procedure returns many result sets, which are read by position into the
                // fields below. Its output order is therefore part of this page's contract.
                // CommandTimeout 0 makes the command wait with no time limit.
                query = "{call prSalesanalysisLoad(?,?,?)}";
                daCriteria = new OdbcDataAdapter(query, con);
                daCriteria.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
                // Session UserAreaID and SelDevision must already be set. ToString on a missing
                // entry throws NullReferenceException, which the OdbcException handler below does
                // not catch.
                daCriteria.SelectCommand.Parameters.AddWithValue("@UserAreaId", Session["UserAreaID"].ToString());
                daCriteria.SelectCommand.Parameters.AddWithValue("@Division", Session["SelDevision"].ToString());
                daCriteria.SelectCommand.CommandTimeout = 0;
                dsCriteria = new DataSet();
                daCriteria.Fill(dsCriteria);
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
                // With a division selected, the procedure yields one extra table at index 26, so
                // user division, item and manager each move up one index. With no division, dt and
                // dtUserDiv share table 25.
                if (Session["SelDevision"].ToString() == "")
                {
                    dt = dsCriteria.Tables[25];
                    dtUserDiv = dsCriteria.Tables[25];
                    dtItem = dsCriteria.Tables[26];
                    dtManager = dsCriteria.Tables[27];
                }
                else
                {
                    dt = dsCriteria.Tables[25];
                    dtUserDiv = dsCriteria.Tables[26];
                    dtItem = dsCriteria.Tables[27];
                    dtManager = dsCriteria.Tables[28];
                }
                // These Session copies are the only data ddlCriteria_SelectedIndexChanged uses on
                // later postbacks. Direct queries further down overwrite table, table2 and
                // ItemMst; Manager keeps the procedure result.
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

                Session["table"] = dt;
                Session["table2"] = dtUserDiv;
                Session["ItemMst"] = dtItem;
                Session["Manager"] = dtManager;
                Session["ErrorPosition"] = "Total Record For table ";
                exp.WriteToLog("Sales Analysis ", dtUserCust.Rows.Count.ToString());
                query = "";

                // Groups offered for rows and columns. ControlName is the shown text and Parameter
                // is the value; getRows and getColumns split Parameter on commas, so one group may
                // stand for several report columns.
                query = "select ControlName,Parameter from reportcontrolmaster_inter where IsApplicable='1' order by controlname";
                ds = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "Category", query);

                // The sorted view is kept in Session as GroupID and also bound to lstGroup, so the
                // first-load items appear in ControlName order.
                Session.Remove("GroupID");
                DataView view = new DataView();
                view = ds.Tables["Category"].DefaultView;
                view.Sort = "ControlName";
                Session["GroupID"] = view;
                lstGroup.DataSource = view;
                lstGroup.DataTextField = "ControlName";
                lstGroup.DataValueField = "Parameter";
                lstGroup.DataBind();

                Session["ErrorPosition"] = "Before select query on SUBGROUPMASTER for myGroup";

                // Filters offered in ddlCriteria. The ControlId value is what
                // ddlCriteria_SelectedIndexChanged and btnGenrate_Click compare with kinds such as
                // BRAND, AREA or SALESMAN.
                query = "select ControlName,ControlId from reportcontrolmaster_inter where isCriteria='1' order by controlname";
                dsCriteria = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "Criteria", query);
                dtCr = dsCriteria.Tables["Criteria"];

                Session["dtCra"] = dtCr;
                ddlCriteria.DataSource = dtCr;
                ddlCriteria.DataTextField = "ControlName";
                ddlCriteria.DataValueField = "ControlId";
                ddlCriteria.DataBind();


                // The placeholders are inserted at index 0 after binding, so they become the
                // default selection. An item created from text alone reports that text as its
                // value, so the placeholder values equal their texts.
                ddlCriteria.Items.Insert(0, "Select Filter");
                ddlValue.Items.Insert(0, "Select Value");

                if (Session["SelDevision"].ToString() == "")
                {
                    strSelDivision = "";
                }
                else
                {
                    // With a division selected, subgroups are limited to those linked to the
                    // division's items through itemdetails. ODBC binds ? markers by position, so
                    // the parameter below is added only when the marker is in the query.
                    strSelDivision = "where id in (select subgroupid from itemdetails where itemid in (select itemid from itemdetails where subgroupid=?))";
                }
                query = "Select DISTINCT * From SUBGROUPMASTER " + strSelDivision;

                daCriteria = new OdbcDataAdapter(query, con);
                if (strSelDivision != "")
                {
                    daCriteria.SelectCommand.Parameters.AddWithValue("@SubGroupId", Session["SelDevision"].ToString());
                }
                dsCriteria = new DataSet();
                daCriteria.SelectCommand.CommandTimeout = 0;
                daCriteria.Fill(dsCriteria, "SUBGROUPMASTER");
                dt = dsCriteria.Tables["SUBGROUPMASTER"];
                Session["ErrorPosition"] = "Total Record For table ";
                exp.WriteToLog("Sales Analysis ", dt.Rows.Count.ToString());
                // Replaces the procedure's table 25 in Session with this query's result.
                // ddlCriteria_SelectedIndexChanged filters it by groupid for the item category
                // filters.
                Session["table"] = dt;
                if (Session["SelDevision"].ToString() == "")
                {
                    strSelUserDivision = "";
                }
                else
                {
                    // User divisions are narrowed through branchdivisionitem rather than
                    // itemdetails. The result replaces Session table2, which the DIVISION filter
                    // reads.
                    strSelUserDivision = " where id in (select distinct DivisionId from branchdivisionitem where itemid in (select itemid from itemdetails where subgroupid=?))";
                }
                query = "Select DISTINCT * From SUBGROUPMASTER " + strSelUserDivision;


                daCriteria = new OdbcDataAdapter(query, con);
                if (strSelUserDivision != "")
                {
                    daCriteria.SelectCommand.Parameters.AddWithValue("@SubGroupId", Session["SelDevision"].ToString());
                }
                daCriteria.SelectCommand.CommandTimeout = 0;
                dsCriteria = new DataSet();
                daCriteria.Fill(dsCriteria, "SUBGROUPMASTER2");
                dtUserDiv = dsCriteria.Tables["SUBGROUPMASTER2"];
                Session["ErrorPosition"] = "Total Record For table ";
                exp.WriteToLog("Sales Analysis ", dtUserDiv.Rows.Count.ToString());
                Session["table2"] = dtUserDiv;

                con1.Open();
                OdbcCommand cmdLevel = new OdbcCommand("Select LevelName from AreaLevelSequence", con1);
                OdbcDataReader rdrAreaLevel;

                rdrAreaLevel = cmdLevel.ExecuteReader();
                while (rdrAreaLevel.Read())
                {
                    if (rdrAreaLevel["Levelname"].ToString() == "AREA")
                    { }
                    else if (rdrAreaLevel["Levelname"].ToString() == "CITY")
                    { }
                    else if (rdrAreaLevel["Levelname"].ToString() == "DISTRICT")
                    { }
                    else if (rdrAreaLevel["Levelname"].ToString() == "COUNTRY")
                    { }
                    else if (rdrAreaLevel["Levelname"].ToString() == "STATE")
                    { }
                    else if (rdrAreaLevel["Levelname"].ToString() == "SUBZONE")
                    { }
                    else if (rdrAreaLevel["Levelname"].ToString() == "ZONE")
                    { }
                }





                //for item details
                strSelDivision = "";
                if (Session["SelDevision"].ToString() != "")
                {
                    strSelDivision = " where ItemId in (select itemid from itemdetails where subgroupid=?)";
                }
                // Items come back under the column names Id and Name. The generic binding at the
                // end of ddlCriteria_SelectedIndexChanged (text Name, value Id) therefore works
                // for the ITEM filter as it does for the other tables.
                query = "SELECT ItemId Id, Item Name FROM Pitem " + strSelDivision;
                daCriteria = new OdbcDataAdapter(query, con);
                if (strSelDivision != "")
                {
                    daCriteria.SelectCommand.Parameters.AddWithValue("@SubGroupId", Session["SelDevision"].ToString());
                }
                daCriteria.SelectCommand.CommandTimeout = 0;
                dsCriteria = new DataSet();
                daCriteria.Fill(dsCriteria, "ITEMMASTER");
                dtItem = dsCriteria.Tables["ITEMMASTER"];
                Session["ErrorPosition"] = "Total Record For ItemMst ";
                exp.WriteToLog("Sales Analysis ", dtItem.Rows.Count.ToString());
                Session["ItemMst"] = dtItem;
                Session["ErrorPosition"] = "After select query  for ITEMMASTER";

                // grpList is the shared store of chosen filters, used by btnAddCriteria_Click,
                // btnRemoveCriteria_Click, btnReset_Click and btnGenrate_Click. GroupId holds the
                // filter kind, a ddlCriteria value such as BRAND. Name holds the display text
                // 'KIND:  value' that also appears in lstCriteria. ID holds the selected value's
                // id. Name is the primary key, so the same display text cannot be stored twice,
                // and btnRemoveCriteria_Click can find a row from the list text alone.
                dtset = new DataSet();
                dataTable = dtset.Tables.Add("GroupList");
                dataTable.Columns.Add("GroupId", typeof(string));
                dataTable.Columns.Add("Name", typeof(string));
                dataTable.Columns.Add("ID", typeof(string));
                DataColumn[] dcPk = new DataColumn[1];
                dcPk[0] = dataTable.Columns[1];
                dataTable.PrimaryKey = dcPk;
                Session["grpList"] = dataTable;

                //---user report specification code---
                OdbcCommand cmdUser = new OdbcCommand("select AreaId from UserReportingArea where userid=?", con);
                cmdUser.Parameters.AddWithValue("@userid", UserId ?? "");
                string reportingArea = (string)cmdUser.ExecuteScalar();
                // A user with a reporting area starts with that area as a filter, added to both
                // lstCriteria and grpList under GroupID AREA. The report is then limited to it
                // unless the user removes it. The text uses the same two-space 'AREA:  ' form as
                // btnAddCriteria_Click, so duplicate checks on Name line up.
                if (reportingArea != null)
                {
                    OdbcCommand cmdAreaName = new OdbcCommand("SELECT NAME FROM SUBGROUPMASTER WHERE ID=?", con);
                    cmdAreaName.Parameters.AddWithValue("@ID", reportingArea);
                    object result = cmdAreaName.ExecuteScalar();
                    if (result != null && result != System.DBNull.Value)
                    {
                        string areaName = result.ToString();
                        Session["ReportingArea"] = areaName;
                        Session["ReportingAreaID"] = reportingArea;
                        lstCriteria.Items.Add("AREA:  " + areaName);
                        dataTable = (DataTable)Session["grpList"];
                        DataRow row = dataTable.NewRow();
                        row["GroupID"] = "AREA";
                        row["Name"] = "AREA:  " + areaName;
                        row["ID"] = reportingArea;
                        dataTable.Rows.Add(row);
                        Session["grpList"] = dataTable;
                    }
                }

                // OUTPUTIN is a comma-separated list. Each piece becomes a choice in ddlValueQty,
                // and the panel is shown only when the setting is not empty. The chosen value is
                // the last argument of the report procedure.
                cmd1 = new OdbcCommand("select name from settings where id='OUTPUTIN'", con);
                string val = (cmd1.ExecuteScalar()).ToString();
                if (val != "")
                {
                    string[] values = null;
                    values = val.Split(',');
                    for (int i = 0; i < values.Length; i++)
                    {
                        ddlValueQty.Items.Add(values[i]);
                    }
                    PanelOutputIn.Visible = true;
                }
            }

            Session["ErrorPosition"] = "Before OdbcCommand()";
            cmd1 = new OdbcCommand("select name from settings where id='FIRSTMONTH'", con);
            FirstMonth = int.Parse(cmd1.ExecuteScalar().ToString());
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("SalesAnalysis.aspx.cs :Page_Load()", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
            if (con1.State == ConnectionState.Open)
            {
                con1.Close();
            }
        }
    }

    /// <summary>
    /// Moves the selected group from lstGroup to lstRows unless it clashes with a column group
    /// under the ALIAS naming rule. getColumns returns the columns' Parameter values, and each is
    /// compared with the selected item's text with ALIAS added on either side. A column parameter
    /// BRAND blocks adding BRANDALIAS, and a column parameter BRANDALIAS blocks BRAND.
    /// </summary>
    protected void btnAddRows_Click(object sender, EventArgs e)
    {
        string tempCol = getColumns();
        string[] Colwisegroup = null;
        Boolean isContain = false;
        // getColumns falls back to an empty string and never returns null, so Colwisegroup is
        // always set. With no columns it holds one empty string, which matches only an item text
        // of exactly ALIAS.
        if (tempCol != null)
            Colwisegroup = tempCol.Split(',');
        // tempRowGroup is a per-request field. The Session entry written at the end therefore
        // holds only this click's value followed by a comma, and nothing else on this page reads
        // it.
        tempRowGroup += lstGroup.SelectedValue.ToString() + ",";
        if (lstGroup.SelectedIndex != -1)
        {
            ListItem item = new ListItem(lstGroup.SelectedItem.Text, lstGroup.SelectedItem.Value);
            for (int i = 0; i < Colwisegroup.Length; i++)
            {
                if (Colwisegroup[i] + "ALIAS" == lstGroup.SelectedItem.Text || Colwisegroup[i] == lstGroup.SelectedItem.Text + "ALIAS")
                {
                    lblDateMessage.Text = Colwisegroup[i] + " Column Control can not Contain alias of same column ";
                    isContain = true;
                }
            }
            if (!isContain)
            {
                // A new ListItem with the same text and value is enough because ListItem equality
                // compares Text and Value, so Remove finds the original entry in lstGroup.
                lstRows.Items.Add(item);
                lstGroup.Items.Remove(item);
            }
        }
        Session["tempRowGroup"] = tempRowGroup;

    }
    /// <summary>
    /// Column version of btnAddRows_Click with one extra rule: a group whose value is CHALAN or
    /// VOUCHER may be a row but never a column, and selecting one only shows a message. The ALIAS
    /// check here compares against the row groups' Parameter values from getRows.
    /// </summary>
    protected void btnAddCol_Click(object sender, EventArgs e)
    {
        string tempRow = getRows();
        string[] Rowwisegroup = null;
        Boolean isContain = false;
        if (tempRow != null)
            Rowwisegroup = tempRow.Split(',');
        tempColGroup += lstGroup.SelectedValue.ToString() + ",";
        if (lstGroup.SelectedIndex != -1)
        {
            if (lstGroup.SelectedItem.Value == "CHALAN" || lstGroup.SelectedItem.Value == "VOUCHER")
            {
                lblDateMessage.Text = lstGroup.SelectedItem.Text + " Cannot Be Selected In Column";
            }
            else
            {
                ListItem item = new ListItem(lstGroup.SelectedItem.Text, lstGroup.SelectedItem.Value);
                for (int i = 0; i < Rowwisegroup.Length; i++)
                {
                    if (Rowwisegroup[i] + "ALIAS" == lstGroup.SelectedItem.Text || Rowwisegroup[i] == lstGroup.SelectedItem.Text + "ALIAS")
                    {
                        lblDateMessage.Text = Rowwisegroup[i] + " Column Control can not Contain alias of same column ";
                        isContain = true;
                    }
                }
                if (!isContain)
                {
                    lstColumns.Items.Add(item);
                    lstGroup.Items.Remove(item);
                }
            }
        }
        Session["tempColGroup"] = tempColGroup.ToString();
    }
    /// <summary>
    /// Returns the selected row group to lstGroup and rebinds lstGroup from a rebuilt table so the
    /// restored item shows in ControlName order. Binding a DataTable uses its DefaultView, which
    /// carries the Sort. The same item is then taken out of the order-by and subtotal lists so they
    /// do not name a group that is no longer a row.
    /// </summary>
    protected void btnRemoveRow_Click(object sender, EventArgs e)
    {

        if (lstRows.SelectedIndex != -1)
        {
            ListItem item = new ListItem(lstRows.SelectedItem.Text, lstRows.SelectedItem.Value);

            string removeTextFromSub = lstRows.SelectedItem.Value.ToString();
            string[] Rowsgroup;
            Rowsgroup = removeTextFromSub.Split(',');
            lstRows.Items.Remove(item);
            lstGroup.Items.Add(item);

            DataTable Dt = new DataTable();
            Dt.Columns.Add("ControlName", typeof(String));
            Dt.Columns.Add("Parameter", typeof(String));
            foreach (ListItem li in lstGroup.Items)
            {
                Dt.Rows.Add(li.Text.ToString(), li.Value.ToString());
            }
            Dt.DefaultView.Sort = "ControlName";
            lstGroup.DataSource = Dt;
            lstGroup.DataBind();

            // The loop runs once per comma part of the value but removes the same whole item each
            // time. Remove does nothing when the item is absent, and it matches only an entry
            // whose text and value both equal the removed row's.
            for (int i = 0; i < Rowsgroup.Length; i++)
            {
                if (lstOrderBy.Items.Count > 0)
                {
                    lstOrderBy.Items.Remove(item);
                }
                if (lstSubTotalBy.Items.Count > 0)
                {
                    lstSubTotalBy.Items.Remove(item);
                }
            }
        }
    }
    /// <summary>
    /// Column version of btnRemoveRow_Click. The order-by and subtotal lists are built only from
    /// rows, so nothing else is cleared here.
    /// </summary>
    protected void btnRemoveCol_Click(object sender, EventArgs e)
    {
        if (lstColumns.SelectedIndex != -1)
        {

            ListItem item = new ListItem(lstColumns.SelectedItem.Text, lstColumns.SelectedItem.Value);

            lstGroup.Items.Add(item);
            lstColumns.Items.Remove(item);

            DataTable Dt = new DataTable();
            Dt.Columns.Add("ControlName", typeof(String));
            Dt.Columns.Add("Parameter", typeof(String));
            foreach (ListItem li in lstGroup.Items)
            {
                Dt.Rows.Add(li.Text.ToString(), li.Value.ToString());
            }
            Dt.DefaultView.Sort = "ControlName";
            lstGroup.DataSource = Dt;
            lstGroup.DataBind();
        }
    }
    /// <summary>
    /// Turns the page state into a report request. It walks the grpList rows by GroupID and builds
    /// SQL filter fragments into CRITERIA, then validates the date range and day count and checks
    /// that no report column is both a row and a column. On success it records a WHERE clause under
    /// a time-stamp key, stores an exec string for prSalesAnalysis_UsingTransTable and the
    /// selection details in Session, writes an audit entry and shows the result view. A failed
    /// check only sets lblDateMessage.
    /// </summary>
    protected void btnGenrate_Click(object sender, EventArgs e)
    {
        con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
        string criteriaList = "";
        string topValue = "";
        string havingValue = "";
        string sortValue = "";
        string title = "";
        // The title uses the label texts. cmbOption_SelectedIndexChanged or txtNDays_TextChanged
        // may have changed them on earlier postbacks, and ViewState keeps them.
        title = "FOR THE PERIOD " + lblFromDt.Text + " TO " + lblToDt.Text;
        int II;
        int MAXII;

        string CategCond = "";
        string CRITERIA = "";
        string DEFDISTCOND = "";
        string FIRMNAMECOND = "";
        string DISTAREACOND = "";
        string AREACOND = "";
        string CITYCOND = "";
        string DISTRICTCOND = "";
        string STATECOND = "";
        string COUNTRYCOND = "";
        string SUBZONECOND = "";
        string ZONECOND = "";
        string BRANCHARW = "";
        string DISTAREAARW = "";
        string DISTRICTARW = "";

        // newDataTable and dataTable both point at the Session grpList. dataTable is replaced
        // below by a distinct GroupID projection, while newDataTable keeps every criteria row for
        // the per-group Select calls.
        newDataTable = (DataTable)Session["grpList"];
        dataTable = (DataTable)Session["grpList"];
        string Custid = "AREA:  " + Session["ReportingArea"];
        ListItem itm = new ListItem();
        itm.Value = Custid;
        dtCr = (DataTable)Session["dtCra"];

        string DistAreaId = "";
        string DISTAREAIN = "";
        string AreaId = "";
        string AREAIN = "";
        string AreaName = "";
        string CityId = "";
        string CITYIN = "";
        string CityName = "";
        string DistrictId = "";
        string DISTRICTIN = "";
        string DistrictName = "";
        string StateId = "";
        string STATEIN = "";
        string StateName = "";
        string CountryId = "";
        string COUNTRYIN = "";
        string CountryName = "";
        string SubZoneId = "";
        string SUBZONEIN = "";
        string SubZoneName = "";
        string ZoneId = "";
        string ZONEIN = "";
        string ZoneName = "";
        string BRANCHIN = "";
        string BRANDIN = "";
        string colIds_1 = "";
        string colIds = "";
        string DIVISIONIN = "";
        string DISTIN = "";
        string SALESMANIN = "";
        string SalesmanId = "";
        string DefDistId = "";
        string FirmNameId = "";
        string BrandName = "";
        string FlavourName = "";
        string ItemSizeName = "";
        string ItemTypeName = "";
        string ItemClassName = "";
        string ItemGroupName = "";
        string ItemName = "";
        string ItemId = "";
        string ITEMIN = "";
        string ITEMCOND = "";
        string BranchName = "";
        string CustomerGroupName = "";
        string CustomerClassName = "";
        string DivisionName = "";
        string DistAreaName = "";
        string OtherName = "";
        string CustAreaName = "";
        string LicenceTypeName = "";
        string DISTCOND = "";
        string SalesmanName = "";
        string DistributorName = "";
        string DistId = "";
        string DefDistName = "";
        string FirmName = "";
        string PartyId = "";
        string PARTYIN = "";
        string PartyName = "";
        string PARTYCOND = "";
        string SALESMANCOND = "";
        string DEFDISTIN = "";
        string FIRMNAMEIN = "";

        DataRow[] groupPos = null;
        dtCr.Select(null);
        Session["ColNo"] = 0;
        int groupIndex;

        string[] colName1 = new string[1];
        colName1[0] = "GroupID";
        // Read before the loop. If lstOrderBy is empty this is an empty string, and it is replaced
        // after validation by the first row parameter.
        string finalOrderList = getOrderList();

        if (dataTable != null)
        {
            // ToTable(true, ...) keeps one row per distinct GroupID, so each filter kind gets
            // exactly one pass. Sorting by GroupID fixes the order in which the passes add their
            // fragments to CRITERIA.
            dataTable = dataTable.DefaultView.ToTable(true, colName1);
            groupPos = dataTable.Select(null, "GroupID ASC");
        }
        Session["ErrorLocation"] = "Error in SalesAnalysis.aspx.cs :btnGenrate_Click()";
        Session["ErrorPosition"] = "Before BRAND";

        try
        {
            if (con.State == ConnectionState.Closed)
            {
                con.Open();
            }
            // Each pass handles one GroupID. Every group block gathers its rows sorted by Name
            // into three strings: an id list, a marker string naming the group, and a display
            // caption. The code after the group blocks turns each marker that is non-empty and not
            // FILL into a SQL condition and then sets it to FILL. A condition is therefore built
            // in the pass where its marker was set, and that pass's fragments are added to
            // CRITERIA.
            for (groupIndex = 0; groupIndex <= groupPos.GetUpperBound(0); groupIndex++)
            {
                if (groupPos[groupIndex][0].ToString() == "BRAND")
                {
                    colIds = "";
                    DataRow[] foundRows;
                    foundRows = newDataTable.Select("GroupID = 'BRAND'", "Name ASC");
                    for (int k = 0; k <= foundRows.GetUpperBound(0); k++)
                    {
                        // Example with two BRAND rows whose IDs are 7 and 9: colIds becomes "7",
                        // "9", with a trailing comma and space. Later Substring(0, Length - 2)
                        // cuts those two characters, leaving "7", "9" for the IN list. colIds is
                        // reset at the start of each category block, so it holds only the current
                        // group's ids.
                        colIds += "\"" + foundRows[k][2].ToString() + "\", ";
                        // The marker is appended unless it already sits at position 0. For the
                        // first row IndexOf returns -1 and "BRAND", is appended; for later rows it
                        // returns 0 and nothing is added. One group name is recorded however many
                        // rows there are.
                        MAXII = BRANDIN.IndexOf("\"BRAND\"");
                        if (MAXII != 0)
                        {
                            BRANDIN += "\"" + foundRows[k][0].ToString() + "\", ";
                        }
                        // Names are stored as 'BRAND:  value' with two spaces. The first row is
                        // appended whole. Once the string starts with 'BRAND: ', later rows are
                        // appended with that prefix cut off, leaving one space, so rows X and Y
                        // give 'BRAND:  X,  Y, ' for the criteria caption.
                        II = BrandName.IndexOf("BRAND: ");
                        if (II != 0)
                        {
                            BrandName += foundRows[k][1].ToString() + ", ";
                        }
                        else
                        {
                            BrandName += foundRows[k][1].ToString().Replace("BRAND: ", "") + ", ";
                        }
                    }
                }
                // FLAVOUR, ITEMSIZE, ITEMCLASS, ITEMTYPE and ITEMGROUP share BRANDIN and colIds
                // with BRAND. After a category's condition is built, BRANDIN is FILL. The next
                // category's rows append their marker to it, so it no longer equals FILL, and that
                // category gets its own ItemDetails.SubGroupId condition from its own colIds.
                if (groupPos[groupIndex][0].ToString() == "FLAVOUR")
                {
                    colIds = "";
                    DataRow[] foundRows;
                    foundRows = newDataTable.Select("GroupID = 'FLAVOUR'", "Name ASC");
                    for (int k = 0; k <= foundRows.GetUpperBound(0); k++)
                    {
                        colIds += "\"" + foundRows[k][2].ToString() + "\", ";
                        MAXII = BRANDIN.IndexOf("\"FLAVOUR\"");
                        if (MAXII != 0)
                        {
                            BRANDIN += "\"" + foundRows[k][0].ToString() + "\", ";
                        }
                        II = FlavourName.IndexOf("FLAVOUR: ");
                        if (II != 0)
                        {
                            FlavourName += foundRows[k][1].ToString() + ", ";
                        }
                        else
                        {
                            FlavourName += foundRows[k][1].ToString().Replace("FLAVOUR: ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before ITEMSIZE";
                if (groupPos[groupIndex][0].ToString() == "ITEMSIZE")
                {
                    colIds = "";
                    DataRow[] foundRows;
                    foundRows = newDataTable.Select("GroupID = 'ITEMSIZE'", "Name ASC");
                    for (int k = 0; k <= foundRows.GetUpperBound(0); k++)
                    {
                        colIds += "\"" + foundRows[k][2].ToString() + "\", ";
                        MAXII = BRANDIN.IndexOf("ITEMSIZE");
                        if (MAXII != 0)
                        {
                            BRANDIN += "\"" + foundRows[k][0].ToString() + "\", ";
                        }
                        II = ItemSizeName.IndexOf("ITEMSIZE: ");
                        if (II != 0)
                        {
                            ItemSizeName += foundRows[k][1].ToString() + ", ";
                        }
                        else
                        {
                            ItemSizeName += foundRows[k][1].ToString().Replace("ITEMSIZE: ", "") + ", ";
                        }
                    }
                }

                if (groupPos[groupIndex][0].ToString() == "ITEMCLASS")
                {
                    colIds = "";
                    DataRow[] foundRows;
                    foundRows = newDataTable.Select("GroupID = 'ITEMCLASS'", "Name ASC");
                    for (int k = 0; k <= foundRows.GetUpperBound(0); k++)
                    {
                        colIds += "\"" + foundRows[k][2].ToString() + "\", ";
                        MAXII = BRANDIN.IndexOf("ITEMCLASS");
                        if (MAXII != 0)
                        {
                            BRANDIN += "\"" + foundRows[k][0].ToString() + "\", ";
                        }
                        II = ItemClassName.IndexOf("ITEMCLASS: ");
                        if (II != 0)
                        {
                            ItemClassName += foundRows[k][1].ToString() + ", ";
                        }
                        else
                        {
                            ItemClassName += foundRows[k][1].ToString().Replace("ITEMCLASS: ", "") + ", ";
                        }
                    }
                }

                if (groupPos[groupIndex][0].ToString() == "ITEMTYPE")
                {
                    colIds = "";
                    DataRow[] foundRows;
                    foundRows = newDataTable.Select("GroupID = 'ITEMTYPE'", "Name ASC");
                    for (int k = 0; k <= foundRows.GetUpperBound(0); k++)
                    {
                        colIds += "\"" + foundRows[k][2].ToString() + "\", ";
                        MAXII = BRANDIN.IndexOf("ITEMTYPE");
                        if (MAXII != 0)
                        {
                            BRANDIN += "\"" + foundRows[k][0].ToString() + "\", ";
                        }
                        II = ItemTypeName.IndexOf("ITEMTYPE: ");
                        if (II != 0)
                        {
                            ItemTypeName += foundRows[k][1].ToString() + ", ";
                        }
                        else
                        {
                            ItemTypeName += foundRows[k][1].ToString().Replace("ITEMTYPE: ", "") + ", ";
                        }
                    }
                }

                if (groupPos[groupIndex][0].ToString() == "ITEMGROUP")
                {
                    colIds = "";
                    DataRow[] foundRows;
                    foundRows = newDataTable.Select("GroupID = 'ITEMGROUP'", "Name ASC");
                    for (int k = 0; k <= foundRows.GetUpperBound(0); k++)
                    {
                        colIds += "\"" + foundRows[k][2].ToString() + "\", ";
                        MAXII = BRANDIN.IndexOf("ITEMGROUP");
                        if (MAXII != 0)
                        {
                            BRANDIN += "\"" + foundRows[k][0].ToString() + "\", ";
                        }
                        II = ItemGroupName.IndexOf("ITEMGROUP: ");
                        if (II != 0)
                        {
                            ItemGroupName += foundRows[k][1].ToString() + ", ";
                        }
                        else
                        {
                            ItemGroupName += foundRows[k][1].ToString().Replace("ITEMGROUP: ", "") + ", ";
                        }
                    }
                }
                Session["ErrorPosition"] = "Before BRANCH";
                if (groupPos[groupIndex][0].ToString() == "BRANCH")
                {
                    // BRANCH, CUSTAREA, CUSTOMERGROUP, LICENCETYPE, CUSTOMERCLASS, CUSTOMERCLASS2
                    // and OCTROIZONE share BRANCHIN and colIds_1, the same way the item categories
                    // share BRANDIN and colIds. Their ids end up in a CustomerDetails.SubGroupId
                    // list, and for BRANCH in a DistributorDetails.SubGroupId list as well.
                    colIds_1 = "";
                    DataRow[] foundRows_2;
                    foundRows_2 = newDataTable.Select("GroupID = 'BRANCH'", "Name ASC");
                    for (int k = 0; k <= foundRows_2.GetUpperBound(0); k++)
                    {
                        colIds_1 += "\"" + foundRows_2[k][2].ToString() + "\", ";
                        MAXII = BRANCHIN.IndexOf("BRANCH");
                        if (MAXII != 0)
                        {
                            BRANCHIN += "\"" + foundRows_2[k][0].ToString() + "\", ";
                        }
                        II = BranchName.IndexOf("BRANCH: ");
                        if (II != 0)
                        {
                            BranchName += foundRows_2[k][1].ToString() + ", ";
                        }
                        else
                        {
                            BranchName += foundRows_2[k][1].ToString().Replace("BRANCH: ", "") + ", ";
                        }
                    }
                }
                if (groupPos[groupIndex][0].ToString() == "CUSTAREA")
                {
                    colIds_1 = "";
                    DataRow[] foundRows_2;
                    foundRows_2 = newDataTable.Select("GroupID = 'CUSTAREA'", "Name ASC");
                    for (int k = 0; k <= foundRows_2.GetUpperBound(0); k++)
                    {
                        colIds_1 += "\"" + foundRows_2[k][2].ToString() + "\", ";
                        MAXII = BRANCHIN.IndexOf("CUSTAREA");
                        if (MAXII != 0)
                        {
                            BRANCHIN += "\"" + foundRows_2[k][0].ToString() + "\", ";
                        }
                        II = CustAreaName.IndexOf("CUSTAREA: ");
                        if (II != 0)
                        {
                            CustAreaName += foundRows_2[k][1].ToString() + ", ";
                        }
                        else
                        {
                            CustAreaName += foundRows_2[k][1].ToString().Replace("CUSTAREA: ", "") + ", ";
                        }
                    }
                }
                if (groupPos[groupIndex][0].ToString() == "DISTAREA")
                {
                    DataRow[] foundRows_2;
                    foundRows_2 = newDataTable.Select("GroupID = 'DISTAREA'", "Name ASC");
                    for (int k = 0; k <= foundRows_2.GetUpperBound(0); k++)
                    {
                        DistAreaId += "\"" + foundRows_2[k][2].ToString() + "\", ";
                        MAXII = DISTAREAIN.IndexOf("DISTAREA");
                        if (MAXII != 0)
                        {
                            DISTAREAIN += "\"" + foundRows_2[k][0].ToString() + "\", ";
                        }
                        II = DistAreaName.IndexOf("DISTAREA: ");
                        if (II != 0)
                        {
                            DistAreaName += foundRows_2[k][1].ToString() + ", ";
                        }
                        else
                        {
                            DistAreaName += foundRows_2[k][1].ToString().Replace("DISTAREA: ", "") + ", ";
                        }
                    }
                }
                if (groupPos[groupIndex][0].ToString() == "AREA")
                {
                    // For AREA, each selected area is expanded to its descendants through
                    // fnGetAreaChildren, and FOR XML PATH('') joins every areacode, each followed
                    // by ",", into one string. AreaId starts with a single " character. For codes
                    // A1 and A2 it becomes "A1","A2"," and the later Substring(0, Length - 2) cuts
                    // the final ," to leave "A1","A2". Several selected areas simply concatenate,
                    // since each result ends with ",".
                    AreaId += "\"";
                    DataRow[] foundRows_2;
                    foundRows_2 = newDataTable.Select("GroupID = 'AREA'", "Name ASC");
                    for (int k = 0; k <= foundRows_2.GetUpperBound(0); k++)
                    {
                        OdbcCommand cmd3 = new OdbcCommand("SELECT SUBSTRING((SELECT A.areacode + '\",\"' FROM (select areacode from fnGetAreaChildren(?)) as A FOR XML PATH('')),0,2000000)", con);
                        cmd3.Parameters.AddWithValue("@AreaId", foundRows_2[k][2].ToString());
                        AreaId += cmd3.ExecuteScalar();

                        MAXII = AREAIN.IndexOf("AREA");
                        if (MAXII != 0)
                        {
                            AREAIN += "\"" + foundRows_2[k][0].ToString() + "\", ";
                        }
                        II = AreaName.IndexOf("AREA: ");
                        if (II != 0)
                        {
                            AreaName += foundRows_2[k][1].ToString() + ", ";
                        }
                        else
                        {
                            AreaName += foundRows_2[k][1].ToString().Replace("AREA: ", "") + ", ";
                        }
                    }
                }


                // CITY, DISTRICT, STATE, COUNTRY, SUBZONE and ZONE each keep their own id, marker
                // and caption strings. Each becomes a CustomerId filter through
                // vw_CustomerAreaTree on the matching level column.
                if (groupPos[groupIndex][0].ToString() == "CITY")
                {
                    DataRow[] foundRows_2;
                    foundRows_2 = newDataTable.Select("GroupID = 'CITY'", "Name ASC");
                    for (int k = 0; k <= foundRows_2.GetUpperBound(0); k++)
                    {
                        CityId += "\"" + foundRows_2[k][2].ToString() + "\", ";
                        MAXII = CITYIN.IndexOf("CITY");
                        if (MAXII != 0)
                        {
                            CITYIN += "\"" + foundRows_2[k][0].ToString() + "\", ";
                        }
                        II = CityName.IndexOf("CITY: ");
                        if (II != 0)
                        {
                            CityName += foundRows_2[k][1].ToString() + ", ";
                        }
                        else
                        {
                            CityName += foundRows_2[k][1].ToString().Replace("CITY: ", "") + ", ";
                        }
                    }
                }

                if (groupPos[groupIndex][0].ToString() == "DISTAREA")
                {
                    DataRow[] foundRows_2;
                    foundRows_2 = newDataTable.Select("GroupID = 'DISTAREA'", "Name ASC");
                    for (int k = 0; k <= foundRows_2.GetUpperBound(0); k++)
                    {
                        DistAreaId += "\"" + foundRows_2[k][2].ToString() + "\", ";
                        MAXII = DISTAREAIN.IndexOf("DISTAREA");
                        if (MAXII != 0)
                        {
                            DISTAREAIN += "\"" + foundRows_2[k][0].ToString() + "\", ";
                        }
                        II = DistAreaName.IndexOf("DISTAREA: ");
                        if (II != 0)
                        {
                            DistAreaName += foundRows_2[k][1].ToString() + ", ";
                        }
                        else
                        {
                            DistAreaName += foundRows_2[k][1].ToString().Replace("DISTAREA: ", "") + ", ";
                        }
                    }
                }

                if (groupPos[groupIndex][0].ToString() == "DISTRICT")
                {
                    DataRow[] foundRows_2;
                    foundRows_2 = newDataTable.Select("GroupID = 'DISTRICT'", "Name ASC");
                    for (int k = 0; k <= foundRows_2.GetUpperBound(0); k++)
                    {
                        DistrictId += "\"" + foundRows_2[k][2].ToString() + "\", ";
                        MAXII = DISTRICTIN.IndexOf("DISTRICT");
                        if (MAXII != 0)
                        {
                            DISTRICTIN += "\"" + foundRows_2[k][0].ToString() + "\", ";
                        }
                        II = DistrictName.IndexOf("DISTRICT: ");
                        if (II != 0)
                        {
                            DistrictName += foundRows_2[k][1].ToString() + ", ";
                        }
                        else
                        {
                            DistrictName += foundRows_2[k][1].ToString().Replace("DISTRICT: ", "") + ", ";
                        }
                    }
                }
                if (groupPos[groupIndex][0].ToString() == "STATE")
                {
                    DataRow[] foundRows_2;
                    foundRows_2 = newDataTable.Select("GroupID = 'STATE'", "Name ASC");
                    for (int k = 0; k <= foundRows_2.GetUpperBound(0); k++)
                    {
                        StateId += "\"" + foundRows_2[k][2].ToString() + "\", ";
                        MAXII = STATEIN.IndexOf("STATE");
                        if (MAXII != 0)
                        {
                            STATEIN += "\"" + foundRows_2[k][0].ToString() + "\", ";
                        }
                        II = StateName.IndexOf("STATE: ");
                        if (II != 0)
                        {
                            StateName += foundRows_2[k][1].ToString() + ", ";
                        }
                        else
                        {
                            StateName += foundRows_2[k][1].ToString().Replace("STATE: ", "") + ", ";
                        }
                    }
                }
                if (groupPos[groupIndex][0].ToString() == "COUNTRY")
                {
                    DataRow[] foundRows_2;
                    foundRows_2 = newDataTable.Select("GroupID = 'COUNTRY'", "Name ASC");
                    for (int k = 0; k <= foundRows_2.GetUpperBound(0); k++)
                    {
                        CountryId += "\"" + foundRows_2[k][2].ToString() + "\", ";
                        MAXII = COUNTRYIN.IndexOf("COUNTRY");
                        if (MAXII != 0)
                        {
                            COUNTRYIN += "\"" + foundRows_2[k][0].ToString() + "\", ";
                        }
                        II = AreaName.IndexOf("COUNTRY: ");
                        if (II != 0)
                        {
                            CountryName += foundRows_2[k][1].ToString() + ", ";
                        }
                        else
                        {
                            CountryName += foundRows_2[k][1].ToString().Replace("COUNTRY: ", "") + ", ";
                        }
                    }
                }
                if (groupPos[groupIndex][0].ToString() == "SUBZONE")
                {
                    DataRow[] foundRows_2;
                    foundRows_2 = newDataTable.Select("GroupID = 'SUBZONE'", "Name ASC");
                    for (int k = 0; k <= foundRows_2.GetUpperBound(0); k++)
                    {
                        SubZoneId += "\"" + foundRows_2[k][2].ToString() + "\", ";
                        MAXII = SUBZONEIN.IndexOf("SUBZONE");
                        if (MAXII != 0)
                        {
                            SUBZONEIN += "\"" + foundRows_2[k][0].ToString() + "\", ";
                        }
                        II = SubZoneName.IndexOf("SUBZONE: ");
                        if (II != 0)
                        {
                            SubZoneName += foundRows_2[k][1].ToString() + ", ";
                        }
                        else
                        {
                            SubZoneName += foundRows_2[k][1].ToString().Replace("SUBZONE: ", "") + ", ";
                        }
                    }
                }
                if (groupPos[groupIndex][0].ToString() == "ZONE")
                {
                    DataRow[] foundRows_2;
                    foundRows_2 = newDataTable.Select("GroupID = 'ZONE'", "Name ASC");
                    for (int k = 0; k <= foundRows_2.GetUpperBound(0); k++)
                    {
                        ZoneId += "\"" + foundRows_2[k][2].ToString() + "\", ";
                        MAXII = ZONEIN.IndexOf("ZONE");
                        if (MAXII != 0)
                        {
                            ZONEIN += "\"" + foundRows_2[k][0].ToString() + "\", ";
                        }
                        II = ZoneName.IndexOf("ZONE: ");
                        if (II != 0)
                        {
                            ZoneName += foundRows_2[k][1].ToString() + ", ";
                        }
                        else
                        {
                            ZoneName += foundRows_2[k][1].ToString().Replace("ZONE: ", "") + ", ";
                        }
                    }
                }

                if (groupPos[groupIndex][0].ToString() == "CUSTOMERGROUP")
                {
                    colIds_1 = "";
                    DataRow[] foundRows_2;
                    foundRows_2 = newDataTable.Select("GroupID = 'CUSTOMERGROUP'", "Name ASC");
                    for (int k = 0; k <= foundRows_2.GetUpperBound(0); k++)
                    {
                        colIds_1 += "\"" + foundRows_2[k][2].ToString() + "\", ";
                        MAXII = BRANCHIN.IndexOf("CUSTOMERGROUP");
                        if (MAXII != 0)
                        {
                            BRANCHIN += "\"" + foundRows_2[k][0].ToString() + "\", ";
                        }
                        II = CustomerGroupName.IndexOf("CUSTOMERGROUP: ");
                        if (II != 0)
                        {
                            CustomerGroupName += foundRows_2[k][1].ToString() + ", ";
                        }
                        else
                        {
                            CustomerGroupName += foundRows_2[k][1].ToString().Replace("CUSTOMERGROUP: ", "") + ", ";
                        }
                    }
                }

                if (groupPos[groupIndex][0].ToString() == "LICENCETYPE")
                {
                    colIds_1 = "";
                    DataRow[] foundRows_2;
                    foundRows_2 = newDataTable.Select("GroupID = 'LICENCETYPE'", "Name ASC");
                    for (int k = 0; k <= foundRows_2.GetUpperBound(0); k++)
                    {
                        colIds_1 += "\"" + foundRows_2[k][2].ToString() + "\", ";
                        MAXII = BRANCHIN.IndexOf("LICENCETYPE");
                        if (MAXII != 0)
                        {
                            BRANCHIN += "\"" + foundRows_2[k][0].ToString() + "\", ";
                        }
                        II = LicenceTypeName.IndexOf("LICENCETYPE: ");
                        if (II != 0)
                        {
                            LicenceTypeName += foundRows_2[k][1].ToString() + ", ";
                        }
                        else
                        {
                            LicenceTypeName += foundRows_2[k][1].ToString().Replace("LICENCETYPE: ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before CUSTOMERCLASS";
                if (groupPos[groupIndex][0].ToString() == "CUSTOMERCLASS")
                {
                    colIds_1 = "";
                    DataRow[] foundRows_2;
                    foundRows_2 = newDataTable.Select("GroupID = 'CUSTOMERCLASS'", "Name ASC");
                    for (int k = 0; k <= foundRows_2.GetUpperBound(0); k++)
                    {
                        colIds_1 += "\"" + foundRows_2[k][2].ToString() + "\", ";
                        MAXII = BRANCHIN.IndexOf("CUSTOMERCLASS");
                        if (MAXII != 0)
                        {
                            BRANCHIN += "\"" + foundRows_2[k][0].ToString() + "\", ";
                        }
                        II = CustomerClassName.IndexOf("CUSTOMERCLASS: ");
                        if (II != 0)
                        {
                            CustomerClassName += foundRows_2[k][1].ToString() + ", ";
                        }
                        else
                        {
                            CustomerClassName += foundRows_2[k][1].ToString().Replace("CUSTOMERCLASS: ", "") + ", ";
                        }
                    }
                }
                Session["ErrorPosition"] = "Before CUSTOMERCLASS2";
                if (groupPos[groupIndex][0].ToString() == "CUSTOMERCLASS2")
                {
                    colIds_1 = "";
                    DataRow[] foundRows_2;
                    foundRows_2 = newDataTable.Select("GroupID = 'CUSTOMERCLASS2'", "Name ASC");
                    for (int k = 0; k <= foundRows_2.GetUpperBound(0); k++)
                    {
                        colIds_1 += "\"" + foundRows_2[k][2].ToString() + "\", ";
                        MAXII = BRANCHIN.IndexOf("CUSTOMERCLASS2");
                        if (MAXII != 0)
                        {
                            BRANCHIN += "\"" + foundRows_2[k][0].ToString() + "\", ";
                        }
                        II = CustomerClassName.IndexOf("CUSTOMERCLASS2: ");
                        if (II != 0)
                        {
                            CustomerClassName += foundRows_2[k][1].ToString() + ", ";
                        }
                        else
                        {
                            CustomerClassName += foundRows_2[k][1].ToString().Replace("CUSTOMERCLASS2: ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before DIVISION";
                // DIVISION collects only ids and a caption, with no marker check. DIVISIONIN holds
                // the id list itself, so it both signals that a division condition is needed and
                // supplies the IN values.
                if (groupPos[groupIndex][0].ToString() == "DIVISION")
                {
                    DataRow[] foundRows_2;
                    foundRows_2 = newDataTable.Select("GroupID = 'DIVISION'", "Name ASC");
                    for (int k = 0; k <= foundRows_2.GetUpperBound(0); k++)
                    {
                        DIVISIONIN += "\"" + foundRows_2[k][2].ToString() + "\", ";
                        II = DivisionName.IndexOf("DIVISION: ");
                        if (II != 0)
                        {
                            DivisionName += foundRows_2[k][1].ToString() + ", ";
                        }
                        else
                        {
                            DivisionName += foundRows_2[k][1].ToString().Replace("DIVISION: ", "") + ", ";
                        }
                    }
                }

                // DISTRIBUTOR ids later filter DISTRIBUTORITEM.DistributorID directly. Like the
                // other groups, the block adds to DistId across rows and uses DISTIN as its
                // marker.
                if (groupPos[groupIndex][0].ToString() == "DISTRIBUTOR")
                {
                    DataRow[] foundRows_2;
                    foundRows_2 = newDataTable.Select("GroupID = 'DISTRIBUTOR'", "Name ASC");
                    for (int k = 0; k <= foundRows_2.GetUpperBound(0); k++)
                    {
                        DistId += "\"" + foundRows_2[k][2].ToString() + "\", ";
                        MAXII = DISTIN.IndexOf("DISTRIBUTOR");
                        if (MAXII != 0)
                        {
                            DISTIN += "\"" + foundRows_2[k][0].ToString() + "\", ";
                        }
                        II = DistributorName.IndexOf("DISTRIBUTOR: ");
                        if (II != 0)
                        {
                            DistributorName += foundRows_2[k][1].ToString() + ", ";
                        }
                        else
                        {
                            DistributorName += foundRows_2[k][1].ToString().Replace("DISTRIBUTOR: ", "") + ", ";
                        }
                    }
                }

                if (groupPos[groupIndex][0].ToString() == "DEFAULTDISTRIBUTOR")
                {
                    DefDistId = "";
                    DataRow[] foundRows_2;
                    foundRows_2 = newDataTable.Select("GroupID = 'DEFAULTDISTRIBUTOR'", "Name ASC");
                    for (int k = 0; k <= foundRows_2.GetUpperBound(0); k++)
                    {
                        DefDistId += "\"" + foundRows_2[k][2].ToString() + "\", ";
                        MAXII = DEFDISTIN.IndexOf("DEFAULTDISTRIBUTOR");
                        if (MAXII != 0)
                        {
                            DEFDISTIN += "\"" + foundRows_2[k][0].ToString() + "\", ";
                        }
                        II = DefDistName.IndexOf("DEFAULTDISTRIBUTOR: ");
                        if (II != 0)
                        {
                            DefDistName += foundRows_2[k][1].ToString() + ", ";
                        }
                        else
                        {
                            DefDistName += foundRows_2[k][1].ToString().Replace("DEFAULTDISTRIBUTOR: ", "") + ", ";
                        }
                    }
                }
                if (groupPos[groupIndex][0].ToString() == "FIRMNAME")
                {
                    FirmNameId = "";
                    DataRow[] foundRows_2;
                    foundRows_2 = newDataTable.Select("GroupID = 'FIRMNAME'", "Name ASC");
                    for (int k = 0; k <= foundRows_2.GetUpperBound(0); k++)
                    {
                        FirmNameId += "\"" + foundRows_2[k][2].ToString() + "\", ";
                        MAXII = FIRMNAMEIN.IndexOf("FIRMNAME");
                        if (MAXII != 0)
                        {
                            FIRMNAMEIN += "\"" + foundRows_2[k][0].ToString() + "\", ";
                        }
                        II = FirmName.IndexOf("FIRMNAME: ");
                        if (II != 0)
                        {
                            FirmName += foundRows_2[k][1].ToString() + ", ";
                        }
                        else
                        {
                            FirmName += foundRows_2[k][1].ToString().Replace("FIRMNAME: ", "") + ", ";
                        }
                    }
                }

                // SALESMAN, PARTY and ITEM follow the same pattern. PARTY ids go straight into a
                // CustomerId list and ITEM ids into an itemid list, while salesman ids are
                // expanded through a user hierarchy further down.
                if (groupPos[groupIndex][0].ToString() == "SALESMAN")
                {
                    DataRow[] foundRows_2;
                    foundRows_2 = newDataTable.Select("GroupID = 'SALESMAN'", "Name ASC");
                    for (int k = 0; k <= foundRows_2.GetUpperBound(0); k++)
                    {
                        SalesmanId += "\"" + foundRows_2[k][2].ToString() + "\", ";
                        MAXII = SALESMANIN.IndexOf("SALESMAN");
                        if (MAXII != 0)
                        {
                            SALESMANIN += "\"" + foundRows_2[k][0].ToString() + "\", ";
                        }
                        II = SalesmanName.IndexOf("SALESMAN: ");
                        if (II != 0)
                        {
                            SalesmanName += foundRows_2[k][1].ToString() + ", ";
                        }
                        else
                        {
                            SalesmanName += foundRows_2[k][1].ToString().Replace("SALESMAN: ", "") + ", ";
                        }
                    }
                }

                if (groupPos[groupIndex][0].ToString() == "PARTY")
                {
                    DataRow[] foundRows_2;
                    foundRows_2 = newDataTable.Select("GroupID = 'PARTY'", "Name ASC");
                    for (int k = 0; k <= foundRows_2.GetUpperBound(0); k++)
                    {
                        PartyId += "\"" + foundRows_2[k][2].ToString() + "\", ";
                        MAXII = PARTYIN.IndexOf("PARTY");
                        if (MAXII != 0)
                        {
                            PARTYIN += "\"" + foundRows_2[k][0].ToString() + "\", ";
                        }
                        II = PartyName.IndexOf("PARTY: ");
                        if (II != 0)
                        {
                            PartyName += foundRows_2[k][1].ToString() + ", ";
                        }
                        else
                        {
                            PartyName += foundRows_2[k][1].ToString().Replace("PARTY: ", "") + ", ";
                        }
                    }
                }
                if (groupPos[groupIndex][0].ToString() == "ITEM")
                {
                    DataRow[] foundRows_2;
                    foundRows_2 = newDataTable.Select("GroupID = 'ITEM'", "Name ASC");
                    for (int k = 0; k <= foundRows_2.GetUpperBound(0); k++)
                    {
                        ItemId += "\"" + foundRows_2[k][2].ToString() + "\", ";
                        MAXII = ITEMIN.IndexOf("ITEM");
                        if (MAXII != 0)
                        {
                            ITEMIN += "\"" + foundRows_2[k][0].ToString() + "\", ";
                        }
                        II = ItemName.IndexOf("ITEM: ");
                        if (II != 0)
                        {
                            ItemName += foundRows_2[k][1].ToString() + ", ";
                        }
                        else
                        {
                            ItemName += foundRows_2[k][1].ToString().Replace("ITEM: ", "") + ", ";
                        }
                    }
                }

                Session["ErrorPosition"] = "Before ITEM";

                if (groupPos[groupIndex][0].ToString() == "OCTROIZONE")
                {
                    colIds_1 = "";
                    DataRow[] foundRows_2;
                    foundRows_2 = newDataTable.Select("GroupID = 'OCTROIZONE'", "Name ASC");
                    for (int k = 0; k <= foundRows_2.GetUpperBound(0); k++)
                    {
                        colIds_1 += "\"" + foundRows_2[k][2].ToString() + "\", ";
                        MAXII = BRANCHIN.IndexOf("OCTROIZONE");
                        if (MAXII != 0)
                        {
                            BRANCHIN += "\"" + foundRows_2[k][0].ToString() + "\", ";
                        }
                        II = CustomerGroupName.IndexOf("OCTROIZONE: ");
                        if (II != 0)
                        {
                            CustomerGroupName += foundRows_2[k][1].ToString() + ", ";
                        }
                        else
                        {
                            CustomerGroupName += foundRows_2[k][1].ToString().Replace("OCTROIZONE: ", "") + ", ";
                        }
                    }
                }

                if (BRANCHIN != "" && BRANCHIN != "FILL")
                {
                    // BRANCHARW takes the eight characters after the marker's leading quote to
                    // tell which customer-side group set it. "CUSTAREA", gives CUSTAREA, and
                    // "BRANCH", gives BRANCH", whose first six characters are BRANCH. DISTAREAARW
                    // and DISTRICTARW are derived the same way from their markers.
                    BRANCHARW = BRANCHIN.Substring(1, 8);
                }
                if (DISTAREAIN != "" && DISTAREAIN != "FILL")
                {
                    DISTAREAARW = DISTAREAIN.Substring(1, 8);
                }
                if (DISTRICTIN != "" && DISTRICTIN != "FILL")
                {
                    DISTRICTARW = DISTRICTIN.Substring(1, 8);
                }

                // A pending division takes priority. If BRANDIN is not empty, whether still
                // pending or already FILL, the division condition also requires
                // ItemDetails.SubGroupId to be in the current colIds. Otherwise only the
                // BRANCHDIVISIONITEM division test is applied. Both paths set DIVISIONIN to FILL.
                if (DIVISIONIN != "" && DIVISIONIN != "FILL")
                {
                    CategCond = " and DISTRIBUTORITEM.ItemId in (select itemid from ItemDetails where ";

                    if (BRANDIN != "")
                    {
                        CategCond = CategCond + " ItemDetails.SubGroupId in (" + colIds.Substring(0, colIds.ToString().Length - 2) + ")) and ITemid in (select itemid from BRANCHDIVISIONITEM where  BRANCHDIVISIONITEM.DivisionId in (" + DIVISIONIN.Substring(0, DIVISIONIN.ToString().Length - 2) + "))";
                        DIVISIONIN = "FILL";
                    }
                    else
                    {
                        CategCond = " and DISTRIBUTORITEM.ItemId in (select itemid from BRANCHDIVISIONITEM where BRANCHDIVISIONITEM.DivisionId in (" + DIVISIONIN.Substring(0, DIVISIONIN.ToString().Length - 2) + "))";
                        DIVISIONIN = "FILL";
                    }
                }
                else if (BRANDIN != "" && BRANDIN != "FILL")
                {
                    CategCond = CategCond + " and DISTRIBUTORITEM.ItemId in (select itemid from ItemDetails where ";
                    CategCond = CategCond + " ItemDetails.SubGroupId in (" + colIds.Substring(0, colIds.ToString().Length - 2) + "))";
                    BRANDIN = "FILL";
                }

                if (BRANCHARW == "CUSTAREA" && BRANCHIN != "FILL")
                {
                    BRANCHIN = BRANCHIN.Remove(1, 4);
                    if (BRANCHIN != "")
                    {
                        CRITERIA = CRITERIA + " and DISTRIBUTORITEMCUSTOMER.CustomerId in (select CustomerId from CustomerDetails Where ";
                        CRITERIA = CRITERIA + " CustomerDetails.SubGroupId in (" + colIds_1.Substring(0, colIds_1.ToString().Length - 2) + "))";
                        BRANCHIN = "FILL";
                    }
                }

                // A BRANCH marker filters both distributors and customers by the same subgroup
                // ids. Any other pending customer-side group filters customers only.
                if (BRANCHARW != "" && BRANCHARW.Substring(0, 6) == "BRANCH" && BRANCHIN != "FILL")
                {
                    if (BRANCHIN != "")
                    {
                        CRITERIA = CRITERIA + " and DISTRIBUTORITEM.DistributorId in (select DistributorId from DistributorDetails Where ";
                        CRITERIA = CRITERIA + " DistributorDetails.SubGroupId in (" + colIds_1.Substring(0, colIds_1.ToString().Length - 2) + "))";
                        CRITERIA = CRITERIA + " and DISTRIBUTORITEMCUSTOMER.CustomerId in (select CustomerId from CustomerDetails Where ";
                        CRITERIA = CRITERIA + " CustomerDetails.SubGroupId in (" + colIds_1.Substring(0, colIds_1.ToString().Length - 2) + "))";
                        BRANCHIN = "FILL";
                    }
                }
                else if (BRANCHIN != "" && BRANCHIN != "FILL")
                {
                    CRITERIA = CRITERIA + " and DISTRIBUTORITEMCUSTOMER.CustomerId in (select CustomerId from CustomerDetails Where ";
                    CRITERIA = CRITERIA + " CustomerDetails.SubGroupId in (" + colIds_1.Substring(0, colIds_1.ToString().Length - 2) + "))";
                    BRANCHIN = "FILL";
                }

                // DEFAULTDISTRIBUTOR and FIRMNAME restrict customers through the PCustomer columns
                // DefaultDistributorId and GroupFirmId. DefDistId and FirmNameId are reset at the
                // start of their group blocks, so each list holds only that group's ids.
                if (DEFDISTIN != "" && DEFDISTIN != "FILL")
                {
                    DEFDISTCOND = DEFDISTCOND + " and DISTRIBUTORITEMCUSTOMER.CustomerId in ( select CustomerId from PCustomer where DefaultDistributorId in (" + DefDistId.Substring(0, DefDistId.ToString().Length - 2) + "))";
                    DEFDISTIN = "FILL";
                }
                if (FIRMNAMEIN != "" && FIRMNAMEIN != "FILL")
                {
                    FIRMNAMECOND = FIRMNAMECOND + " and DISTRIBUTORITEMCUSTOMER.CustomerId in ( select CustomerId from PCustomer where GroupFirmId in (" + FirmNameId.Substring(0, FirmNameId.ToString().Length - 2) + "))";
                    FIRMNAMEIN = "FILL";
                }

                // A DISTAREA marker restricts distributors through DistributorDetails.SubGroupId
                // using the ids gathered in DistAreaId.
                if (DISTAREAARW == "DISTAREA" && DISTAREAIN != "FILL")
                {
                    DISTAREAIN = DISTAREAIN.Remove(1, 4);
                    if (DISTAREAIN != "" && DISTAREAIN != "FILL")
                    {
                        DISTAREACOND = DISTAREACOND + " and DISTRIBUTORITEM.DistributorId in (select DistributorId from DistributorDetails Where ";
                        DISTAREACOND = DISTAREACOND + " DistributorDetails.SubGroupId in (" + DistAreaId.Substring(0, DistAreaId.ToString().Length - 2) + "))";
                        DISTAREAIN = "FILL";
                    }
                }
                else if (DISTAREAIN != "" && DISTAREAIN != "FILL")
                {
                    DISTAREACOND = DISTAREACOND + " DistributorDetails.GroupId in (" + DISTAREAIN.Substring(0, DISTAREAIN.ToString().Length - 2) + ") and DistributorDetails.SubGroupId in (" + DistAreaId.Substring(0, DistAreaId.ToString().Length - 2) + "))";
                    DISTAREAIN = "FILL";
                }
                // AreaId already holds quoted codes from fnGetAreaChildren, so only the trailing
                // ," is cut here. The other levels cut the trailing comma and space from their id
                // lists.
                if (AREAIN != "" && AREAIN != "FILL")
                {
                    AREACOND = AREACOND + " and DISTRIBUTORITEMCUSTOMER.CustomerId in ( select CustomerId from vw_CustomerAreaTree where AREAID in (" + AreaId.Substring(0, AreaId.ToString().Length - 2) + "))";
                    AREAIN = "FILL";
                }
                if (CITYIN != "" && CITYIN != "FILL")
                {
                    CITYCOND = CITYCOND + " and DISTRIBUTORITEMCUSTOMER.CustomerId in ( select CustomerId from vw_CustomerAreaTree where CITYID in (" + CityId.Substring(0, CityId.ToString().Length - 2) + "))";
                    CITYIN = "FILL";
                }
                if (DISTRICTARW == "DISTRICT" && DISTRICTIN != "FILL")
                {
                    DISTRICTIN = DISTRICTIN.Remove(1, 4);
                    if (DISTRICTIN != "" && DISTRICTIN != "FILL")
                    {
                        DISTRICTCOND = DISTRICTCOND + " and DISTRIBUTORITEMCUSTOMER.CustomerId in ( select CustomerId from vw_CustomerAreaTree where DISTRICTID in (" + DistrictId.Substring(0, DistrictId.ToString().Length - 2) + "))";
                        DISTRICTIN = "FILL";
                    }
                }
                else if (DISTRICTIN != "" && DISTRICTIN != "FILL")
                {
                    DISTRICTCOND = DISTRICTCOND + " and DISTRIBUTORITEMCUSTOMER.CustomerId in ( select CustomerId from vw_CustomerAreaTree where DISTRICTID in (" + DistrictId.Substring(0, DistrictId.ToString().Length - 2) + "))";
                    DISTRICTIN = "FILL";
                }
                if (STATEIN != "" && STATEIN != "FILL")
                {
                    STATECOND = STATECOND + " and DISTRIBUTORITEMCUSTOMER.CustomerId in ( select CustomerId from vw_CustomerAreaTree where STATEID in (" + StateId.Substring(0, StateId.ToString().Length - 2) + "))";
                    STATEIN = "FILL";
                }
                if (COUNTRYIN != "" && COUNTRYIN != "FILL")
                {
                    COUNTRYCOND = COUNTRYCOND + " and DISTRIBUTORITEMCUSTOMER.CustomerId in ( select CustomerId from vw_CustomerAreaTree where COUNTRYID in (" + CountryId.Substring(0, CountryId.ToString().Length - 2) + "))";
                    COUNTRYIN = "FILL";
                }
                if (SUBZONEIN != "" && SUBZONEIN != "FILL")
                {
                    SUBZONECOND = SUBZONECOND + " and DISTRIBUTORITEMCUSTOMER.CustomerId in ( select CustomerId from vw_CustomerAreaTree where SUBZONEID in (" + SubZoneId.Substring(0, SubZoneId.ToString().Length - 2) + "))";
                    SUBZONEIN = "FILL";
                }
                if (ZONEIN != "" && ZONEIN != "FILL")
                {
                    ZONECOND = ZONECOND + " and DISTRIBUTORITEMCUSTOMER.CustomerId in ( select CustomerId from vw_CustomerAreaTree where ZONEID in (" + ZoneId.Substring(0, ZoneId.ToString().Length - 2) + "))";
                    ZONEIN = "FILL";
                }

                // ITEM, DISTRIBUTOR and PARTY compare DISTRIBUTORITEM or DISTRIBUTORITEMCUSTOMER
                // columns directly with the id lists, without a subquery.
                if (ITEMIN != "" && ITEMIN != "FILL")
                {
                    ITEMCOND = " and DISTRIBUTORITEM.itemid in (" + ItemId.Substring(0, ItemId.ToString().Length - 2) + ")";
                    ITEMIN = "FILL";
                }
                if (DISTIN != "" && DISTIN != "FILL")
                {
                    DISTCOND = " and DISTRIBUTORITEM.DistributorID in (" + DistId.Substring(0, DistId.ToString().Length - 2) + ")";
                    DISTIN = "FILL";
                }
                if (PARTYIN != "" && PARTYIN != "FILL")
                {
                    PARTYCOND = " and DISTRIBUTORITEMCUSTOMER.CustomerId in (" + PartyId.Substring(0, PartyId.ToString().Length - 2) + ")";
                    PARTYIN = "FILL";
                }

                // Each selected salesman is expanded with fnGetUserChildren. A SalesmanId such as
                // "U1", "U2", splits on commas into "U1", a space plus "U2", and a blank tail, so
                // the loops stop before the last piece. Each piece adds 'UserId in (select
                // USERCODE from fnGetUserChildren(piece)) or ', and the final ' or ' (four
                // characters) is cut off. The filter is applied twice: once to customers served by
                // those users and once to items in divisions those users handle.
                if (SALESMANIN != "" && SALESMANIN != "FILL")
                {
                    string[] chNames;
                    chNames = SalesmanId.Split(',');
                    SALESMANCOND = " and DISTRIBUTORITEMCUSTOMER.CustomerId in (select CustomerId from CustomerDivisionSalesman where ";
                    for (int mm = 0; mm < chNames.Length - 1; mm++)
                    {
                        SALESMANCOND = SALESMANCOND + "UserId in (select USERCODE from fnGetUserChildren(" + chNames[mm].ToString() + ")) or ";
                    }
                    SALESMANCOND = SALESMANCOND.Substring(0, SALESMANCOND.Length - 4) + ")";

                    SALESMANCOND = SALESMANCOND + " and DISTRIBUTORITEM.ItemId in (select ItemId from BranchDivisionItem where DivisionId in (select DivisionId from CustomerDivisionSalesman where ";
                    for (int mm = 0; mm < chNames.Length - 1; mm++)
                    {
                        SALESMANCOND = SALESMANCOND + "UserId in (select USERCODE from fnGetUserChildren(" + chNames[mm].ToString() + ")) or ";
                    }
                    SALESMANCOND = SALESMANCOND.Substring(0, SALESMANCOND.Length - 4) + "))";
                    SALESMANIN = "FILL";
                }

                // This pass's fragments are added to CRITERIA in a fixed order. CategCond through
                // SUBZONECOND are then reset so the next pass starts without them.
                CRITERIA = CRITERIA + CategCond + DISTCOND + ITEMCOND + PARTYCOND + SALESMANCOND + DISTAREACOND + DEFDISTCOND + AREACOND + CITYCOND + COUNTRYCOND + STATECOND + SUBZONECOND + ZONECOND + DISTRICTCOND + FIRMNAMECOND;

                CategCond = "";
                DISTCOND = "";
                ITEMCOND = "";
                PARTYCOND = "";
                SALESMANCOND = "";
                DISTAREACOND = "";
                DEFDISTCOND = "";
                AREACOND = "";
                CITYCOND = "";
                COUNTRYCOND = "";
                STATECOND = "";
                SUBZONECOND = "";
                ZONECOND = DISTRICTCOND;

            }//END FOR LOOP
            
            // The Session value is one more than the number of row groups. getRowsCount equals
            // lstRows.Items.Count because its IndexOf range test holds for every item in the
            // collection.
            int rowGrpCnt = getRowsCount();
            Session["rowGroupCnt"] = rowGrpCnt + 1;

            // tempRow1 and tempCol1 hold Parameter values, not display names. getRows and
            // getColumns return de-duplicated comma lists of parameters, and these are passed to
            // the procedure as the row and column groupings. getColumns also fills colGroup, which
            // the overlap check below reads.
            string tempRow1 = getRows();
            string tempCol1 = getColumns();

            string checkString = "";
            string colval = "";
            string binNameColName_2 = "";
            string binNameColName_3 = "";
            Boolean isFromDateValid = true;
            Boolean isToDateValid = true;

            // ValidateDate gets a format chosen by text length. An 11-character text, such as a
            // two-digit day with a three-letter month and a four-digit year, uses dd-MMM-yyyy.
            // Anything else, such as the unpadded day written by the month options, uses
            // d-MMM-yyyy.
            if (lblFromDt.Text.Length == 11)
            {
                isFromDateValid = Move.ValidateDate(lblFromDt.Text, "dd-MMM-yyyy");
            }
            else
            {
                isFromDateValid = Move.ValidateDate(lblFromDt.Text, "d-MMM-yyyy");
            }
            if (lblToDt.Text.Length == 11)
            {
                isToDateValid = Move.ValidateDate(lblToDt.Text, "dd-MMM-yyyy");
            }
            else
            {
                isToDateValid = Move.ValidateDate(lblToDt.Text, "d-MMM-yyyy");
            }

            if (isFromDateValid && isToDateValid != false)
            {
                // ddlInvTP index 0 bases the selection text on VoucherDate, and any other index
                // bases it on ChalanDate. checkString always filters DAILYSALES.Date on the label
                // range and then adds CRITERIA. Session WhereClause is saved before option 7 adds
                // its day-of-month condition, so only checkString and the audit text carry that
                // extra condition.
                if (ddlInvTP.SelectedIndex == 0)
                {

                    checkString = "WHERE DAILYSALES.Date>=\"" + lblFromDt.Text + "\"  and DAILYSALES.Date<= \"" + lblToDt.Text + "\" " + CRITERIA;
                    Session["WhereClause"] = checkString;
                    colval = "WHERE VoucherDate>=";
                    // colval maps each cmbOption index to a pair of brace tokens: 0 month, 1 year,
                    // 2 previous month, 3 previous year, 4 last N days with the day count inside
                    // the token, 5 week, 6 previous week. Option 7 and any later index use the
                    // literal label dates instead, and 7 adds a day-of-month limit. colval is only
                    // used in the selection text stored under the frurl key.
                    if (cmbOption.SelectedIndex == 0)
                    {
                        colval = colval + "{frmn} and VoucherDate<={tomn}";
                    }
                    else if (cmbOption.SelectedIndex == 1)
                    {
                        colval = colval + "{fryr} and VoucherDate<={toyr}";
                    }
                    else if (cmbOption.SelectedIndex == 2)
                    {
                        colval = colval + "{frpmn} and VoucherDate<={topmn}";
                    }
                    else if (cmbOption.SelectedIndex == 3)
                    {
                        colval = colval + "{frpyr} and VoucherDate<={topyr}";
                    }
                    else if (cmbOption.SelectedIndex == 4)
                    {
                        colval = colval + "{frndt,-" + txtNDays.Text + " } and VoucherDate<={tondt,0}";
                    }
                    else if (cmbOption.SelectedIndex == 5)
                    {
                        colval = colval + "{frwk} and VoucherDate<={towk}";
                    }
                    else if (cmbOption.SelectedIndex == 6)
                    {
                        colval = colval + "{frpwk} and VoucherDate<={topwk}";
                    }
                    else if (cmbOption.SelectedIndex == 7)
                    {
                        binNameColName_2 = "WHERE VoucherDate>= \"" + lblFromDt.Text + "\"";
                        binNameColName_3 = "\"" + lblToDt.Text + "\"";
                        colval = "";
                        colval = binNameColName_2 + " and VoucherDate <= " + binNameColName_3 + " and day(voucherdate)<=" + txtNDays.Text;
                        checkString = checkString + " and day(voucherdate)<=" + txtNDays.Text;
                    }
                    else
                    {
                        binNameColName_2 = "WHERE VoucherDate>= \"" + lblFromDt.Text + "\"";
                        binNameColName_3 = "\"" + lblToDt.Text + "\"";
                        colval = "";
                        colval = binNameColName_2 + " and VoucherDate <= " + binNameColName_3;
                    }
                }
                else
                {

                    checkString = "WHERE DAILYSALES.Date>=\"" + lblFromDt.Text + "\"  and DAILYSALES.Date<= \"" + lblToDt.Text + "\" " + CRITERIA;
                    Session["WhereClause"] = checkString;
                    colval = "WHERE ChalanDate>=";
                    if (cmbOption.SelectedIndex == 0)
                    {
                        colval = colval + "{frmn} and ChalanDate<={tomn}";
                    }
                    else if (cmbOption.SelectedIndex == 1)
                    {
                        colval = colval + "{fryr} and ChalanDate<={toyr}";
                    }
                    else if (cmbOption.SelectedIndex == 2)
                    {
                        colval = colval + "{frpmn} and ChalanDate<={topmn}";
                    }
                    else if (cmbOption.SelectedIndex == 3)
                    {
                        colval = colval + "{frpyr} and ChalanDate<={topyr}";
                    }
                    else if (cmbOption.SelectedIndex == 4)
                    {
                        colval = colval + "{frndt,-" + txtNDays.Text + " } and ChalanDate<={tondt,0}";
                    }
                    else if (cmbOption.SelectedIndex == 5)
                    {
                        colval = colval + "{frwk} and ChalanDate<={towk}";
                    }
                    else if (cmbOption.SelectedIndex == 6)
                    {
                        colval = colval + "{frpwk} and ChalanDate<={topwk}";
                    }
                    else if (cmbOption.SelectedIndex == 7)
                    {
                        binNameColName_2 = "WHERE ChalanDate>= \"" + lblFromDt.Text + "\"";
                        binNameColName_3 = "\"" + lblToDt.Text + "\"";
                        colval = "";
                        colval = binNameColName_2 + " and ChalanDate <= " + binNameColName_3 + " and day(voucherdate)<=" + txtNDays.Text;
                        checkString = checkString + " and day(ChalanDate)<=" + txtNDays.Text;
                    }
                    else
                    {
                        binNameColName_2 = "WHERE ChalanDate>= \"" + lblFromDt.Text + "\"";
                        binNameColName_3 = "\"" + lblToDt.Text + "\"";
                        colval = "";
                        colval = binNameColName_2 + " and ChalanDate <= " + binNameColName_3;
                    }
                }

                // The selected division is added only to checkString, quoted inside an IN list on
                // DISTRIBUTORITEM.Itemtypeid; colval does not get it.
                if (Session["SelDevision"].ToString() != "")
                {
                    checkString += " and DISTRIBUTORITEM.Itemtypeid in (\"" + Session["SelDevision"].ToString() + "\") ";
                }

                colval = colval + " " + CRITERIA;

                // binNameColName_8 stores chkOrderBy as the text 1 or 0. binNameColName_10 is the
                // invoice type value and goes into the exec string without quotes.
                string binNameColName_8 = "0";
                if (chkOrderBy.Checked)
                {
                    binNameColName_8 = "1";
                }
                string binNameColName_6 = txtHaving.Text;
                string binNameColName_7 = ddlDataClause.SelectedItem.Text;
                string binNameColName_10 = ddlInvTP.SelectedValue;
                string binNameColName0 = "";
                // ControlHead is built from the space-separated display names that getRows and
                // getColumns left in Session GetRows and GetCols, with WISE added after each list.
                if (tempRow1 != "")
                {
                    binNameColName0 = Session["GetRows"].ToString();
                    binNameColName0 = binNameColName0.Replace(",", "WISE ");
                    binNameColName0 += "WISE ";
                }

                if (tempCol1 != "")
                {
                    binNameColName0 += Session["GetCols"].ToString();
                    binNameColName0 = binNameColName0.Replace(",", "WISE ");
                    binNameColName0 += "WISE ";
                }

                string isContained = "";
                string containedControls = "";
                // Any Parameter value found in both the row and column lists blocks the report.
                // The three branches differ only in the message prefix: more column parts gives
                // Column, more row parts gives Rows, equal counts gives neither. For example, rows
                // BRAND,ITEM and columns ITEM give 'Rows Control Internally Contains ITEM '. With
                // no columns or no rows the check is skipped and isContained is NO.
                if (colGroup != "" && tempRow1 != "")
                {
                    string[] colArray = colGroup.Split(',');
                    string[] rowArray = tempRow1.Split(',');
                    int colCount = colArray.Length;
                    int rowCount = rowArray.Length;
                    if (colCount > rowCount)
                    {
                        for (int x = 0; x < colArray.Length; x++)
                        {
                            for (int y = 0; y < rowArray.Length; y++)
                            {
                                if (rowArray[y] == colArray[x])
                                {
                                    isContained = "YES";
                                    containedControls = containedControls + colArray[x] + " ";
                                    lblDateMessage.Text = "Column Control Internally Contains ";
                                }
                            }
                        }
                    }
                    else if (colCount < rowCount)
                    {
                        for (int x = 0; x < rowArray.Length; x++)
                        {
                            for (int y = 0; y < colArray.Length; y++)
                            {
                                if (rowArray[x] == colArray[y])
                                {
                                    isContained = "YES";
                                    containedControls = containedControls + rowArray[x] + " ";
                                    lblDateMessage.Text = "Rows Control Internally Contains ";
                                }
                            }
                        }
                    }
                    else if (colCount == rowCount)
                    {
                        for (int x = 0; x < rowArray.Length; x++)
                        {
                            for (int y = 0; y < colArray.Length; y++)
                            {
                                if (rowArray[x] == colArray[y])
                                {
                                    isContained = "YES";
                                    containedControls = containedControls + rowArray[x] + " ";
                                    lblDateMessage.Text = "Control Internally Contains ";
                                }
                            }
                        }
                    }
                }
                else
                {
                    isContained = "NO";
                }

                // Blank dates, and for options 4 and 7 a blank day count, override any overlap
                // result. Option 7 needs a whole number from 1 to 31, a day of the month; option 4
                // needs a whole number of at least 0. IsNumeric is tested first, so int.Parse only
                // runs on text that TryParse already accepted.
                if (lblFromDt.Text == "" || lblToDt.Text == "")
                {
                    isContained = "YES";
                    lblDateMessage.Text = "";
                    containedControls = "";
                    lblDateMessage.Text = "From Date Or To Date Cannot Be Blank";
                }
                else if (cmbOption.SelectedIndex == 4 || cmbOption.SelectedIndex == 7)
                {
                    if (txtNDays.Text == "")
                    {
                        containedControls = "";
                        isContained = "YES";
                        lblDateMessage.Text = "";
                        lblDateMessage.Text = "Days Cannot Be Blank";
                    }
                    else if (cmbOption.SelectedIndex == 7)
                    {
                        if (!IsNumeric(txtNDays.Text) || int.Parse(txtNDays.Text) <= 0 || int.Parse(txtNDays.Text) > 31)
                        {
                            containedControls = "";
                            isContained = "YES";
                            lblDateMessage.Text = "";
                            lblDateMessage.Text = "Day Cannot be greater less than 0 and greater than 31";
                        }
                    }
                    else if (cmbOption.SelectedIndex == 4 && (!IsNumeric(txtNDays.Text) || int.Parse(txtNDays.Text) < 0))
                    {
                        containedControls = "";
                        isContained = "YES";
                        lblDateMessage.Text = "";
                        lblDateMessage.Text = "Day Cannot be less than 0 ";
                    }
                }

                // isContained is empty when the overlap check ran and found nothing, and NO when
                // it was skipped; both allow generation.
                if (isContained == "NO" || isContained == "")
                {
                    DateTime now = DateTime.Now;
                    now = DateTime.Parse(now.ToString());
                    // frurl is the user id plus a stamp to the second, with a 12-hour hh and the
                    // month abbreviation, and it keys this report. The WHERE text is stored with
                    // it through InsertTimeStamp, and every fv Session entry below carries it as a
                    // suffix, so several reports in one session keep separate settings.
                    string timeStamp = Convert.ToString(now.ToString("yyyyMMMddhhmmss"));
                    string frurl = (string)Session["UserId"] + timeStamp;
                    insertStamp.InsertTimeStamp(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], frurl, checkString);

                    // The criteria caption joins every group's display string with single spaces.
                    // Groups that were not chosen leave extra spaces in the middle; Trim removes
                    // only those at the ends.
                    criteriaList = BrandName + " " + FlavourName + " " + ItemSizeName + " " + ItemClassName + " " + ItemGroupName + " " + ItemTypeName + " " + BranchName + " " + CustomerGroupName + " " + CustomerClassName + " " + DivisionName + " " + DistAreaName + " " + OtherName + " " + CustAreaName + " " + LicenceTypeName + " " + DistributorName + " " + ItemName + " " + PartyName + " " + SalesmanName + " " + CountryName + " " + StateName + " " + AreaName + " " + DistrictName + " " + SubZoneName + " " + ZoneName + " " + FirmName;

                    string tString1 = "";
                    // Without explicit order-by items the report is ordered by the first row
                    // parameter. Rows BRAND,ITEM give BRAND, and a single row parameter is used
                    // whole.
                    if (lstOrderBy.Items.Count == 0)
                    {
                        if (tempRow1 != "" && tempRow1.Contains(","))
                        {
                            finalOrderList = tempRow1.Substring(0, tempRow1.IndexOf(','));
                        }
                        else if (tempRow1 != "")
                        {
                            finalOrderList = tempRow1;
                        }
                    }
                    // A single subtotal group is moved to the front of the row list: rows
                    // BRAND,ITEM,PARTY with subtotal ITEM give ITEM,BRAND,PARTY. When the replace
                    // leaves an empty string the result ends in a comma, and the check below
                    // removes it.
                    if (lstSubTotalBy.Items.Count == 1)
                    {
                        tString1 = lstSubTotalBy.Items[0].Value;
                        string tempString;
                        tempString = "";
                        tempString = tempRow1.Replace("," + tString1, "");
                        tString1 = tString1 + "," + tempString;
                        if (tString1.Length == tString1.LastIndexOf(",") + 1)
                        {
                            tString1 = tString1.Remove(tString1.LastIndexOf(","));
                        }
                    }

                    // The arguments are positional: row groups, column groups, frurl, order flag,
                    // having text, data clause text, user id, invoice type, TextBox7 text,
                    // subtotal list, order list, and the ddlValueQty choice. The having text and
                    // TextBox7 text have single quotes doubled so each stays inside its own string
                    // literal.
                    string strSqlNew = "exec prSalesAnalysis_UsingTransTable '" + tempRow1 + "', '" + tempCol1 + "', '" + frurl + "', '" + binNameColName_8 + "', '" + binNameColName_6.Replace("'", "''") + "', '" + binNameColName_7 + "', '" + Session["UserId"].ToString() + "', " + binNameColName_10 + ", '" + TextBox7.Text.Replace("'", "''") + "', '" + tString1 + "','" + finalOrderList + "','" + ddlValueQty.SelectedValue + "'";

                    Session["ReportTitle"] = "SALES SUMMARY";
                    Session["wClause"] = title;
                    Session["ControlHead"] = binNameColName0;
                    Session["strSql"] = strSqlNew;
                    Session["Criteria"] = criteriaList.Trim();
                    Session["Top"] = topValue;
                    Session["hClause"] = havingValue;
                    Session["sort"] = sortValue;

                    // ControlId 501 and the fv entries record this report's settings under the
                    // frurl suffix. Session frurl is set to the key of the report just generated.
                    Session["ControlId" + frurl] = "501";
                    Session["fvWhere" + frurl] = "";
                    Session["fvrowGrp" + frurl] = tempRow1;
                    Session["fvcolGrp" + frurl] = tempCol1;
                    Session["fvOrderby" + frurl] = binNameColName_8;
                    Session["fvHClause" + frurl] = binNameColName_6;
                    Session["fvData" + frurl] = ddlDataClause.SelectedItem.Text;
                    Session["fvInvTp" + frurl] = binNameColName_10;
                    Session["fvTopClause" + frurl] = TextBox7.Text;
                    Session["fvValueQty" + frurl] = ddlValueQty.SelectedValue;

                    Session["selection" + frurl] = "ROW:" + tempRow1 + " COL:" + colGroup + " WHERE:" + colval + "ORDER:" + binNameColName_8 + " HAVING:" + binNameColName_6 + " DATA:" + ddlDataClause.SelectedItem.Text + " INVTP:" + binNameColName_10 + " TOPCLAUSE:" + TextBox7.Text + " SUBTOTAL:" + tString1 + " ORDERBY:" + finalOrderList + " VALUEQTY:" + ddlValueQty.SelectedValue;

                    string clientInfo  = Session.SessionID;
                    string strCreatedby = (string)Session["UserId"];
                    // The audit message uses rowGroup and colGroup, the parameter lists that
                    // getRows and getColumns collected earlier in this request.
                    string strMsg = "Sales Analysis Report Generated By Taking At Row: " + rowGroup + " At Column: " + colGroup + " WhereClause: " + checkString;

                    areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], clientInfo, strCreatedby, strMsg, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                    Session["frurl"] = frurl;
                    // Switching to view 1 raises mvSales_ActiveViewChanged, which registers the
                    // client seturl() startup script.
                    mvSales.ActiveViewIndex = 1;
                }
                else if (isContained == "YES")
                {
                    lblDateMessage.Text += containedControls;
                }
            }
            else
            {
                lblDateMessage.Text = "Invalid Date, Enter date in 'dd-MMM-yyyy' format";
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("SalesAnalysis.aspx.cs :btnGenrate_Click()", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }
    /// <summary>
    /// Looks up the Parameter of each lstRows item in reportcontrolmaster_inter, splits the results
    /// on commas and drops repeats, keeping the order in which values first appear. For example,
    /// parameters BRAND,FLAVOUR and BRAND give BRAND,FLAVOUR. It also stores the display names in
    /// Session GetRows and closes con before returning, so a caller that needs con afterwards must
    /// reopen it. An empty list returns an empty string.
    /// </summary>
    private string getRows()
    {
        if (con.State == ConnectionState.Closed)
        {
            con.Open();
        }
        string tempRow1 = "";
       
        foreach (ListItem li in lstRows.Items)
        {
            // The range test is true for every item in the collection, so each item is looked up.
            if (lstRows.Items.IndexOf(li) >= 0 && lstRows.Items.IndexOf(li) <= lstRows.Items.Count)
            {
                tempRowGroup1 = tempRowGroup1 + " " + li.Text;
                strQuery = "select Parameter from reportcontrolmaster_inter where ControlName =?";
                cmd1 = new OdbcCommand(strQuery, con);
                cmd1.Parameters.AddWithValue("@ControlName", li.Text);
                rdr = cmd1.ExecuteReader();
                while (rdr.Read())
                {
                    // tempRow1 here is local and is not returned; only rowGroup carries the
                    // result.
                    tempRow1 = tempRow1 + li.Text + ",";
                    rowGroup = rowGroup + rdr["Parameter"].ToString() + ",";
                }
                rdr.Close();
            }
            Session["GetRows"] = tempRowGroup1;
        }
        con.Close();
        if (rowGroup == null)
        {
            rowGroup = "";
        }
        else
        {
            // Removes the trailing comma added in the loop so the split does not produce an empty
            // last element.
            rowGroup = rowGroup.Substring(0, rowGroup.Length - 1);
            string[] strArray = rowGroup.Split(',');

            System.Collections.Generic.List<string> newRowGroup = new System.Collections.Generic.List<string>();

            //Loop through the items in the array
            foreach (string str in strArray)
            {
                if (!newRowGroup.Contains(str))
                {
                    newRowGroup.Add(str);
                }
            }
            rowGroup = "";
            var array = newRowGroup.ToArray();
            for (var i = 0; i < array.Length; i++)
            {
                rowGroup = rowGroup + array[i] + ",";
            }
            rowGroup = rowGroup.Substring(0, rowGroup.Length - 1);
        }

        return rowGroup;
    }
    /// <summary>
    /// Column version of getRows: same lookup, split and de-duplication. It stores names in Session
    /// GetCols and the result in the colGroup field, which btnGenrate_Click's overlap check reads
    /// afterwards.
    /// </summary>
    private string getColumns()
    {
        if (con.State == ConnectionState.Closed)
        {
            con.Open();
        }
        string tempCol1 = "";
        foreach (ListItem li in lstColumns.Items)
        {
            if (lstColumns.Items.IndexOf(li) >= 0 && lstColumns.Items.IndexOf(li) <= lstColumns.Items.Count)
            {
                tempColGroup1 = tempColGroup1 + " " + li.Text;
                strQuery = "select Parameter from reportcontrolmaster_inter where ControlName =?";
                cmd1 = new OdbcCommand(strQuery, con);
                cmd1.Parameters.AddWithValue("@ControlName", li.Text);
                rdr = cmd1.ExecuteReader();
                while (rdr.Read())
                {
                    tempCol1 = tempCol1 + li.Text + ",";
                    colGroup = colGroup + rdr["Parameter"].ToString() + ",";
                }
                rdr.Close();
            }
            Session["GetCols"] = tempColGroup1;
        }
        con.Close();
        if (colGroup == null)
        {
            colGroup = "";
        }
        else
        {
            colGroup = colGroup.Substring(0, colGroup.Length - 1);
            string[] strArray = colGroup.Split(',');

            System.Collections.Generic.List<string> newColGroup = new System.Collections.Generic.List<string>();

            foreach (string str in strArray)
            {
                if (!newColGroup.Contains(str))
                {
                    newColGroup.Add(str);
                }
            }

            colGroup = "";
            var array = newColGroup.ToArray();
            for (var i = 0; i < array.Length; i++)
            {
                colGroup = colGroup + array[i] + ",";
            }
            colGroup = colGroup.Substring(0, colGroup.Length - 1);
        }

        return colGroup;
    }
    /// <summary>
    /// Joins the lstOrderBy values, which are control ids, with commas: BRAND and ITEM give
    /// BRAND,ITEM. An empty list gives an empty string.
    /// </summary>
    private string getOrderList()
    {
        string orderBy = "";
        foreach (ListItem li in lstOrderBy.Items)
        {
            orderBy += li.Value + ",";

        }
        if (orderBy != "")
        {
            return orderBy.Remove(orderBy.Length - 1);
        }
        return orderBy;
    }
    /// <summary>
    /// Removes a filter from both grpList and lstCriteria. Rows.Find works because Name is
    /// grpList's primary key and holds exactly the list text. The list entry is removed by its text
    /// even when no row was found.
    /// </summary>
    protected void btnRemoveCriteria_Click(object sender, EventArgs e)
    {
        if (lstCriteria.SelectedIndex != -1)
        {
            dataTable = (DataTable)Session["grpList"];
            DataRow row = dataTable.Rows.Find(lstCriteria.SelectedItem.Text);
            if (row != null)
            {
                dataTable.Rows.Remove(row);
                Session["grpList"] = dataTable;
            }
            lstCriteria.Items.Remove(lstCriteria.SelectedItem.Text);
        }
    }

    private int getRowsCount()
    {
        rowGroupCnt = 0;
        foreach (ListItem li in lstRows.Items)
        {
            if (lstRows.Items.IndexOf(li) >= 0 && lstRows.Items.IndexOf(li) <= lstRows.Items.Count)
            {
                rowGroupCnt++;
            }
        }
        return rowGroupCnt;
    }
    protected void btnRowsUP_Click(object sender, EventArgs e)
    {
        // Reordering is handed to Report; true moves the selected item up and false moves it down.
        Move.reorderList(lstRows, true);
    }
    protected void btnColUp_Click(object sender, EventArgs e)
    {
        Move.reorderList(lstColumns, true);
    }
    protected void btnColDown_Click(object sender, EventArgs e)
    {
        Move.reorderList(lstColumns, false);
    }
    protected void btnRowDown_Click(object sender, EventArgs e)
    {
        Move.reorderList(lstRows, false);

    }
    /// <summary>
    /// Moves the selected column to the rows through Report.moveListData unless an ALIAS clash is
    /// found. The check compares the column list's own parameters with the selected column's text.
    /// </summary>
    private void btnColToRow_Click(object sender, EventArgs e)
    {
        string tempCol = getColumns();
        string[] Colwisegroup = null;
        Boolean isContain = false;
        if (tempCol != null)
            Colwisegroup = tempCol.Split(',');

        for (int i = 0; i < Colwisegroup.Length; i++)
        {
            if (lstColumns.SelectedIndex > -1)
            {
                if (Colwisegroup[i] + "ALIAS" == lstColumns.SelectedItem.Text || Colwisegroup[i] == lstColumns.SelectedItem.Text + "ALIAS")
                {
                    lblDateMessage.Text = lstColumns.SelectedItem.Text + " Column Control can not be moved ";
                    isContain = true;
                }
            }
        }
        if (!isContain)
        {
            Move.moveListData(lstColumns, lstRows);
        }
    }
    /// <summary>
    /// CHALAN and VOUCHER cannot become columns, the same rule as in btnAddCol_Click; for them the
    /// method returns before the ALIAS check.
    /// </summary>
    protected void btnRowToCol_Click(object sender, EventArgs e)
    {
        string tempRow2 = getRows();
        string[] Rowwisegroup = null;
        Boolean isContain = false;
        if (tempRow2 != null)
            Rowwisegroup = tempRow2.Split(',');

        if (lstRows.SelectedIndex > -1)
        {
            string tempCol = lstRows.SelectedItem.Text;
            string colControlName = lstRows.SelectedItem.Value;
            if (lstRows.SelectedItem.Value == "CHALAN" || lstRows.SelectedItem.Value == "VOUCHER")
            {
                lblDateMessage.Text = lstRows.SelectedItem.Text + " Cannot Be Selected In Column";
                return;

            }
            for (int i = 0; i < Rowwisegroup.Length; i++)
            {
                if (Rowwisegroup[i] + "ALIAS" == lstRows.SelectedItem.Text || Rowwisegroup[i] == lstRows.SelectedItem.Text + "ALIAS")
                {
                    lblDateMessage.Text = lstRows.SelectedItem.Text + " Column Control can not be moved";
                    isContain = true;
                }
            }
            if (!isContain)
            {
                Move.moveListData(lstRows, lstColumns);
            }
        }
    }
    /// <summary>
    /// Restores first-load defaults. It empties the chosen rows, columns and criteria, resets the
    /// options, sets the having text to &gt;0 and the range to the current month, rebinds lstGroup
    /// from a fresh query and clears the report Session entries. Clearing the grpList rows also
    /// drops the reporting-area filter added on first load, which is not added back here.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        lstGroup.SelectedIndex = -1;
        ddlCriteria.SelectedIndex = -1;
        ddlValue.DataSource = null;
        ddlValue.DataBind();
        ddlValue.Items.Clear();
        ddlValue.Items.Insert(0, "Select Value");

        ddlDataClause.SelectedIndex = 0;
        cmbOption.SelectedIndex = 0;
        lstRows.Items.Clear();
        lstColumns.Items.Clear();
        lstCriteria.Items.Clear();
        ddlInvTP.SelectedIndex = 0;
        chkOrderBy.Checked = false;
        txtHaving.Text = ">0";
        TextBox7.Text = "";
        txtNDays.Text = "";


        // To Set current month
        labelDate = new DateTime(t.Year, t.Month, 1);
        lblFromDt.Text = labelDate.Day.ToString() + "-" + rpt.getMonthInWords(labelDate.Month) + "-" + labelDate.Year.ToString();
        labelDate = labelDate.AddMonths(1);
        labelDate = labelDate.AddDays(-1);
        lblToDt.Text = DateTime.DaysInMonth(labelDate.Year, labelDate.Month) + "-" + rpt.getMonthInWords(labelDate.Month) + "-" + labelDate.Year.ToString();

        // Get Report Category

        query = "select ControlName,Parameter from reportcontrolmaster_inter where IsApplicable='true' order by controlname";
        ds = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "Category", query);
        DataView view = new DataView();
        view = ds.Tables["Category"].DefaultView;
        view.Sort = "ControlName";
        Session["GroupID"] = view;
        lstGroup.DataSource = ds;
        lstGroup.DataTextField = "ControlName";
        lstGroup.DataValueField = "Parameter";
        lstGroup.DataBind();
        Session["strSql"] = null;
        Session["Criteria"] = null;
        Session["Top"] = null;
        Session["hClause"] = null;
        Session["sort"] = null;

        dataTable = (DataTable)Session["grpList"];
        dataTable.Rows.Clear();
    }
    private void ddlbFromDateYear_SelectedIndexChanged(object sender, EventArgs e)
    {
    }
    private void ddlbToDateYear_SelectedIndexChanged(object sender, EventArgs e)
    {
    }
    private void ddlbFromDateMonth_SelectedIndexChanged(object sender, EventArgs e)
    {
    }
    private void ddlbFromDateDay_SelectedIndexChanged(object sender, EventArgs e)
    {
    }
    private void ddlbToDateMonth_SelectedIndexChanged(object sender, EventArgs e)
    {
    }
    private void ddlbToDateDay_SelectedIndexChanged(object sender, EventArgs e)
    {
    }


    /// <summary>
    /// Fills the date labels for the chosen period. Options 0 to 6 disable the labels and 7 and 8
    /// enable them; 4 and 7 show the day box, and every other option hides it. The year options use
    /// FirstMonth, which Page_Load has already read on this request.
    /// </summary>
    protected void cmbOption_SelectedIndexChanged(object sender, EventArgs e)
    {
        Report rpt = new Report();
        DateTime today = DateTime.Today;
		
        lblNDays.Visible = false;
        txtNDays.Visible = false;

        txtNDays.AutoPostBack = true;

        if (cmbOption.SelectedIndex == 0)
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            DateTime Now = new DateTime(today.Year, today.Month, 1);
            lblFromDt.Text = Now.Day.ToString() + "-" + rpt.getMonthInWords(Now.Month) + "-" + Now.Year.ToString();
            Now = Now.AddMonths(1);
            Now = Now.AddDays(-1);
            lblToDt.Text = DateTime.DaysInMonth(Now.Year, Now.Month) + "-" + rpt.getMonthInWords(Now.Month) + "-" + Now.Year.ToString();

            lblNDays.Visible = false;
            txtNDays.Visible = false;
        }
        // Current year starting at FirstMonth. With FirstMonth 4, a day in month 2 of year Y gives
        // 01-month 4-(Y-1) to 31-month 3-Y, and a day in month 6 of Y gives 01-month 4-Y to
        // 31-month 3-(Y+1). The end is the first of FirstMonth minus one day, whose DaysInMonth is
        // that last day. With FirstMonth 1 the end is the last day of month 12 of the current
        // year.
        if (cmbOption.SelectedIndex == 1)
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            DateTime Now = DateTime.Today;
            if (Now.Month < FirstMonth)
            {
                lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + (Now.Year - 1);
            }
            else
            {
                lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + Now.Year;
            }
            if (Now.Month < FirstMonth)
            {
                Now = new DateTime(Now.Year, FirstMonth, 1);
                TimeSpan s = new TimeSpan(24, 0, 0);
                Now = Now.Subtract(s);
                lblToDt.Text = DateTime.DaysInMonth(Now.Year, Now.Month) + "-" + rpt.getMonthInWords(Now.Month) + "-" + Now.Year.ToString(); 
            }
            else
            {
                Now = new DateTime((Now.Year + 1), FirstMonth, 1);
                TimeSpan s = new TimeSpan(24, 0, 0);
                Now = Now.Subtract(s);
                lblToDt.Text = DateTime.DaysInMonth(Now.Year, Now.Month) + "-" + rpt.getMonthInWords(Now.Month) + "-" + Now.Year.ToString(); 
            }
            lblNDays.Visible = false;
            txtNDays.Visible = false;
        }
        // Previous month: From is day 1 of the month before, with month 1 wrapping to month 12 of
        // the previous year. To is DaysInMonth of that previous month, so in month 3 of a leap
        // year it is 29 of month 2.
        if (cmbOption.SelectedIndex == 2)
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            DateTime Now = new DateTime(today.Year, today.Month, 1);
            lblFromDt.Text = Now.Day + "-" + rpt.getMonthInWords(Now.Month == 1 ? 12 : Now.Month - 1) + "-" + (Now.Month == 1 ? Convert.ToString(Now.Year - 1) : Now.Year.ToString());
            Now = Now.AddMonths(1);
            Now = Now.AddDays(-1);
            lblToDt.Text = DateTime.DaysInMonth(Now.Year, Now.Month == 1 ? 12 : Now.Month - 1) + "-" + rpt.getMonthInWords(Now.Month == 1 ? 12 : Now.Month - 1) + "-" + (Now.Month == 1 ? Convert.ToString(Now.Year - 1) : Now.Year.ToString());

            lblNDays.Visible = false;
            txtNDays.Visible = false;
        }
        // Previous year. With FirstMonth 4, a day in month 2 of year Y gives 01-month 4-(Y-2) to
        // 31-month 3-(Y-1), and a day in month 6 of Y gives 01-month 4-(Y-1) to 31-month 3-Y. The
        // end date is computed as in option 1, and only its printed year is lowered by one.
        if (cmbOption.SelectedIndex == 3)
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            DateTime Now = DateTime.Today;

            if (Now.Month < FirstMonth)
            {
                lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + ((Now.Year - 1) - 1);
            }
            else
            {
                lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + (Now.Year - 1);
            }
            if (Now.Month < FirstMonth)
            {                
                Now = new DateTime((Now.Year), FirstMonth, 1);
                TimeSpan s = new TimeSpan(24, 0, 0);
                Now = Now.Subtract(s);
                lblToDt.Text = DateTime.DaysInMonth(Now.Year, Now.Month) + "-" + rpt.getMonthInWords(Now.Month) + "-" + (Now.Year - 1).ToString(); 
            }
            else
            {
                Now = new DateTime((Now.Year + 1), FirstMonth, 1);
                TimeSpan s = new TimeSpan(24, 0, 0);
                Now = Now.Subtract(s);
                lblToDt.Text = DateTime.DaysInMonth(Now.Year, Now.Month) + "-" + rpt.getMonthInWords(Now.Month) + "-" + (Now.Year - 1).ToString(); 
            }

            lblNDays.Visible = false;
            txtNDays.Visible = false;
        }
        // Last N days leaves both labels empty until txtNDays_TextChanged fills them from the
        // entered count.
        if (cmbOption.SelectedIndex == 4)
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            lblFromDt.Text = "";
            lblToDt.Text = "";
            lblNDays.Visible = true;
            txtNDays.Visible = true;
            txtNDays.Text = "";
            lblNDays.Text = "Last N Days";
        }
        // The current week runs Sunday to Saturday because DayOfWeek counts Sunday as 0. On a
        // Wednesday (3) the range runs from three days back to three days ahead.
        if (cmbOption.SelectedIndex == 5)
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;

            DateTime Now = DateTime.Today;

            int dayofweek = (int)Now.DayOfWeek;
            int y = 6 - (int)Now.DayOfWeek;

            DateTime first = Now.Subtract(new TimeSpan(dayofweek, 0, 0, 0));
            DateTime end = Now.Add(new TimeSpan(y, 0, 0, 0));
            lblFromDt.Text = first.ToString("dd-MMM-yyyy");
            lblToDt.Text = end.ToString("dd-MMM-yyyy");

            lblNDays.Visible = false;
            txtNDays.Visible = false;
        }
        // Previous week: go back to this week's Sunday, then seven more days, and end six days
        // after that. This gives the Sunday-to-Saturday week before the current one.
        if (cmbOption.SelectedIndex == 6)
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            DateTime Now = DateTime.Today;

            int newdayofweek = (int)Now.DayOfWeek;

            DateTime news = Now.Subtract(new TimeSpan(newdayofweek, 0, 0, 0));
            DateTime first = news.Subtract(new TimeSpan(7, 0, 0, 0));
            DateTime end = first.Add(new TimeSpan(6, 0, 0, 0));
            lblFromDt.Text = first.ToString("dd-MMM-yyyy");
            lblToDt.Text = end.ToString("dd-MMM-yyyy");
            lblNDays.Visible = false;
            txtNDays.Visible = false;
        }
        // Free range: the labels are emptied for user input and the day box sets the highest day
        // of the month to include. AutoPostBack is turned off because no dates are derived from
        // the day here.
        if (cmbOption.SelectedIndex == 7)
        {
            lblFromDt.Enabled = true;
            lblToDt.Enabled = true;
            lblFromDt.Text = "";
            lblToDt.Text = "";
            lblNDays.Visible = true;
            lblNDays.Text = "Day";
            txtNDays.Visible = true;
            txtNDays.Text = "";
            txtNDays.AutoPostBack = false;
        }
        // Same range as option 1, but the labels stay editable.
        if (cmbOption.SelectedIndex == 8)
        {
            lblFromDt.Enabled = true;
            lblToDt.Enabled = true;
            DateTime Now = DateTime.Today;
            if (Now.Month < FirstMonth)
            {
                lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + (Now.Year - 1);
            }
            else
            {
                lblFromDt.Text = "01-" + rpt.getMonthInWords(FirstMonth) + "-" + Now.Year;
            }
            if (Now.Month < FirstMonth)
            {
                Now = new DateTime(Now.Year, FirstMonth, 1);
                TimeSpan s = new TimeSpan(24, 0, 0);
                Now = Now.Subtract(s);
                lblToDt.Text = DateTime.DaysInMonth(Now.Year, Now.Month) + "-" + rpt.getMonthInWords(Now.Month) + "-" + Now.Year.ToString(); 
            }
            else
            {
                Now = new DateTime((Now.Year + 1), FirstMonth, 1);
                TimeSpan s = new TimeSpan(24, 0, 0);
                Now = Now.Subtract(s);
                lblToDt.Text = DateTime.DaysInMonth(Now.Year, Now.Month) + "-" + rpt.getMonthInWords(Now.Month) + "-" + Now.Year.ToString(); 
            }
            lblNDays.Visible = false;
            txtNDays.Visible = false;
        }

    }
    /// <summary>
    /// For option 4, a valid count N sets From to today minus N days and To to today, so N of 7
    /// spans eight calendar days counting both ends. The blank and range rules are then checked and
    /// reported in lblDateMessage. errorMsg and isContain are per-request fields that are set here
    /// and read nowhere on this page; btnGenrate_Click repeats the same rules itself.
    /// </summary>
    protected void txtNDays_TextChanged(object sender, EventArgs e)
    {
        if (cmbOption.SelectedIndex == 4)
        {
            Report rpt = new Report();
            DateTime Now = DateTime.Today;

            Boolean isNumeric = IsNumeric(txtNDays.Text);
            if (!isNumeric)
            {
                lblDateMessage.Text = "Enter Valid N Days.";
            }
            else
            {
                // A negative N gives a date in the future, so From falls after To until the check
                // below reports it.
                TimeSpan ts = new TimeSpan(int.Parse(txtNDays.Text), 0, 0, 0);
                DateTime CalcDate = Now.Subtract(ts);
                lblFromDt.Text = CalcDate.ToString("dd-MMM-yyyy");
                lblToDt.Text = Now.ToString("dd-MMM-yyyy");
            }
        }

        if (txtNDays.Text == "")
        {
            errorMsg = "";
            isContain = "YES";
            lblDateMessage.Text = "";
            lblDateMessage.Text = "Days Cannot Be Blank";
            txtNDays.Focus();
            return;
        }
        if (cmbOption.SelectedIndex == 7)
        {
            if (!IsNumeric(txtNDays.Text) || int.Parse(txtNDays.Text) <= 0 || int.Parse(txtNDays.Text) > 31)
            {
                errorMsg = "";
                isContain = "YES";
                lblDateMessage.Text = "";
                lblDateMessage.Text = "Day Cannot be less than 0 and greater than 31";
                txtNDays.Focus();
                return;
            }
        }
        else if (cmbOption.SelectedIndex == 4 && IsNumeric(txtNDays.Text))
        {
            if (int.Parse(txtNDays.Text) < 0)
            {
                errorMsg = "";
                isContain = "YES";
                lblDateMessage.Text = "";
                lblDateMessage.Text = "Day Cannot be less than 0 ";
                txtNDays.Focus();
                return;
            }
        }



    }
    /// <summary>
    /// Accepts whatever Int32.TryParse accepts with its default integer style: optional white space
    /// around the number, a leading sign, no decimals or group separators, and only values within
    /// int range. A later int.Parse on accepted text therefore cannot fail.
    /// </summary>
    private Boolean IsNumeric(string NDays)
    {
        Boolean Rslt;
        int count;

        Rslt = Int32.TryParse(NDays, out count);
        return Rslt;

    }
    /// <summary>
    /// Fills ddlValue with the choices for the selected filter kind, using the tables cached in
    /// Session on first load. AREA shows the area name box and tree button instead of the list.
    /// Every source must have Name and Id columns for the binding at the end, and the category
    /// kinds narrow a shared table with a groupid row filter. Any exception is logged and not
    /// rethrown.
    /// </summary>
    protected void ddlCriteria_SelectedIndexChanged(object sender, EventArgs e)
    {

        try
        {
            if (ddlCriteria.SelectedItem.Text == "AREA")
            {
                ddlValue.Visible = false;
                txtAreaName.Visible = true;
                btnGetTree.Visible = true;
            }
            else
            {
                ddlValue.Visible = true;
                txtAreaName.Visible = false;
                btnGetTree.Visible = false;
            }
            Session["ErrorLocation"] = "Error in SalesAnalysis.aspx.cs :ddlCriteria_SelectedIndexChanged()";
            string selectedFilter = ddlCriteria.SelectedValue.ToString();
            Session["ErrorPosition"] = "Before Session[table]";
            dt = (DataTable)Session["table"];
            dtUserCust = (DataTable)Session["table1"];
            dtUserDiv = (DataTable)Session["table2"];

            Session["ErrorPosition"] = "Total Record For table ";
            exp.WriteToLog("Sales Analysis ", dt.Rows.Count.ToString());

            Session["ErrorPosition"] = "Before Session[UserMst]";
            dtUsermst = (DataTable)Session["UserMst"];
            Session["ErrorPosition"] = "Total Record For UserMst ";

            Session["ErrorPosition"] = "Before Session[UserMst]";
            dtCustomermst = (DataTable)Session["Customermst"];
            Session["ErrorPosition"] = "Total Record For UserMst ";

            exp.WriteToLog("Sales Analysis ", dtUsermst.Rows.Count.ToString());
            Session["ErrorPosition"] = "Before Session[ItemMst]";
            dtItem = (DataTable)Session["ItemMst"];
            Session["ErrorPosition"] = "Total Record For ItemMst ";
            exp.WriteToLog("Sales Analysis ", dtItem.Rows.Count.ToString());

            Session["ErrorPosition"] = "Before Session[CustAreaMst]";
            dtCustArea = (DataTable)Session["CustAreaMst"];
            Session["ErrorPosition"] = "Total Record For CustArea ";
            exp.WriteToLog("Sales Analysis ", dtCustArea.Rows.Count.ToString());

            Session["ErrorPosition"] = "Before Session[DistAreaMst]";
            dtDistArea = (DataTable)Session["DistAreaMst"];
            Session["ErrorPosition"] = "Total Record For DistArea ";
            exp.WriteToLog("Sales Analysis ", dtDistArea.Rows.Count.ToString());

            Session["ErrorPosition"] = "Before Session[DefaultDist]";
            dtDefaultDist = (DataTable)Session["DefaultDist"];
            Session["ErrorPosition"] = "Total Record For DefaultDist ";
            exp.WriteToLog("Sales Analysis ", dtDefaultDist.Rows.Count.ToString());

            Session["ErrorPosition"] = "Before Session[GroupFirmMaster]";
            dtFirmName = (DataTable)Session["GroupFirmMaster"];
            Session["ErrorPosition"] = "Total Record For DefaultDist ";
            exp.WriteToLog("Sales Analysis ", dtFirmName.Rows.Count.ToString());

            Session["ErrorPosition"] = "Before Session[Area]";
            dtArea = (DataTable)Session["Area"];
            Session["ErrorPosition"] = "Total Record For Area ";
            exp.WriteToLog("Sales Analysis ", dtArea.Rows.Count.ToString());

            Session["ErrorPosition"] = "Before Session[City]";
            dtCity = (DataTable)Session["City"];
            Session["ErrorPosition"] = "Total Record For City ";
            exp.WriteToLog("Sales Analysis ", dtCity.Rows.Count.ToString());

            Session["ErrorPosition"] = "Before Session[District]";
            dtDistrict = (DataTable)Session["District"];
            Session["ErrorPosition"] = "Total Record For District ";
            exp.WriteToLog("Sales Analysis ", dtDistrict.Rows.Count.ToString());

            Session["ErrorPosition"] = "Before Session[Country]";
            dtCountry = (DataTable)Session["Country"];
            Session["ErrorPosition"] = "Total Record For Country ";
            exp.WriteToLog("Sales Analysis ", dtCountry.Rows.Count.ToString());

            Session["ErrorPosition"] = "Before Session[State]";
            dtState = (DataTable)Session["State"];
            Session["ErrorPosition"] = "Total Record For State ";
            exp.WriteToLog("Sales Analysis ", dtState.Rows.Count.ToString());

            Session["ErrorPosition"] = "Before Session[Subzone]";
            dtSubzone = (DataTable)Session["Subzone"];
            Session["ErrorPosition"] = "Total Record For Subzone ";
            exp.WriteToLog("Sales Analysis ", dtSubzone.Rows.Count.ToString());

            Session["ErrorPosition"] = "Before Session[Zone]";
            dtZone = (DataTable)Session["Zone"];
            Session["ErrorPosition"] = "Total Record For Zone ";
            exp.WriteToLog("Sales Analysis ", dtZone.Rows.Count.ToString());


            Session["ErrorPosition"] = "Before Creating DataView Object For DT";
            DataView view = new DataView(dt);            
            DataView viewcust = new DataView(dtUserCust);
            DataView viewUserDiv = new DataView(dtUserDiv);
            Session["ErrorPosition"] = "Before Creating DataView Object For DTUsermst";
            DataView viewUsermst = new DataView(dtUsermst);
            Session["ErrorPosition"] = "Before Creating DataView Object For DTUsermst";
            DataView viewCustomer = new DataView(dtCustomermst);
            Session["ErrorPosition"] = "Before Creating DataView Object For DTItem";
            DataView viewitem = new DataView(dtItem);
            Session["ErrorPosition"] = "Before Creating DataView Object For DTCustArea";
            DataView viewCustArea = new DataView(dtCustArea);
            Session["ErrorPosition"] = "Before Creating DataView Object For DTDistArea";
            DataView viewDistArea = new DataView(dtDistArea);
            Session["ErrorPosition"] = "Before Creating DataView Object For DTDefaultDist";
            DataView viewDefaultDist = new DataView(dtDefaultDist);
            Session["ErrorPosition"] = "Before Creating DataView Object For DTDefaultDist";
            DataView viewFirmName = new DataView(dtFirmName);
            Session["ErrorPosition"] = "Before Creating DataView Object For DTArea";
            DataView viewArea = new DataView(dtArea);
            Session["ErrorPosition"] = "Before Creating DataView Object For DTCity";
            DataView viewCity = new DataView(dtCity);
            Session["ErrorPosition"] = "Before Creating DataView Object For DTDistrict";
            DataView viewDistrict = new DataView(dtDistrict);
            Session["ErrorPosition"] = "Before Creating DataView Object For DTCountry";
            DataView viewCountry = new DataView(dtCountry);
            Session["ErrorPosition"] = "Before Creating DataView Object For DTState";
            DataView viewState = new DataView(dtState);
            Session["ErrorPosition"] = "Before Creating DataView Object For DTSubzone";
            DataView viewSubzone = new DataView(dtSubzone);
            Session["ErrorPosition"] = "Before Creating DataView Object For DTZone";
            DataView viewZone = new DataView(dtZone);

            // DISTRIBUTOR and DEFAULTDISTRIBUTOR both list the DefaultDist table.
            if (ddlCriteria.SelectedValue.ToString() == "DISTRIBUTOR")
            {
                Session["ErrorPosition"] = "Before Sort IF DISTRIBUTOR";
                ddlValue.DataSource = dtDefaultDist;
                Session["ErrorPosition"] = "After Inside IF DISTRIBUTOR";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "DEFAULTDISTRIBUTOR")
            {
                ddlValue.DataSource = dtDefaultDist;
                Session["ErrorPosition"] = "After Inside IF DEFAULTDISTRIBUTOR";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "FIRMNAME")
            {
                ddlValue.DataSource = dtFirmName;
                Session["ErrorPosition"] = "After Inside IF FIRMNAME";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "AREA")
            {
                ddlValue.DataSource = dtArea;
                Session["ErrorPosition"] = "After Inside IF AREA";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "CITY")
            {
                ddlValue.DataSource = dtCity;
                Session["ErrorPosition"] = "After Inside IF CITY";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "DISTRICT")
            {
                ddlValue.DataSource = dtDistrict;
                Session["ErrorPosition"] = "After Inside IF DISTRICT";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "COUNTRY")
            {
                ddlValue.DataSource = dtCountry;
                Session["ErrorPosition"] = "After Inside IF COUNTRY";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "STATE")
            {
                ddlValue.DataSource = dtState;
                Session["ErrorPosition"] = "After Inside IF STATE";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "SUBZONE")
            {
                ddlValue.DataSource = dtSubzone;
                Session["ErrorPosition"] = "After Inside IF SUBZONE";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "ZONE")
            {
                ddlValue.DataSource = dtZone;
                Session["ErrorPosition"] = "After Inside IF ZONE";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "SALESMAN")
            {
                Session["ErrorPosition"] = "Before Sort IF SALESMAN";
                viewUsermst.Sort = "Name";
                Session["ErrorPosition"] = "Before RowFilter IF SALESMAN";
                // Only users of Type 2 are offered for SALESMAN, sorted by name.
                viewUsermst.RowFilter = "Type=2";
                Session["ErrorPosition"] = "Before DataSource IF SALESMAN";
                ddlValue.DataSource = viewUsermst;
                Session["ErrorPosition"] = "After Inside IF SALESMAN";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "PARTY")
            {
                Session["ErrorPosition"] = "Before DataSource IF PARTY";
                ddlValue.DataSource = viewCustomer;
                Session["ErrorPosition"] = "After Inside IF PARTY";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "ITEM")
            {
                Session["ErrorPosition"] = "Before Sort IF ITEM";
                viewitem.Sort = "Name";
                Session["ErrorPosition"] = "Before DataSource IF PARTY";
                ddlValue.DataSource = viewitem;
                Session["ErrorPosition"] = "After Inside IF ITEM";
            }
            else if (ddlCriteria.SelectedValue.ToString() == "DISTAREA")
            {
                Session["ErrorPosition"] = "Before Sort IF DISTAREA";
                viewDistArea.Sort = "Name";
                Session["ErrorPosition"] = "Before DataSource IF DISTAREA";
                ddlValue.DataSource = viewDistArea;
                Session["ErrorPosition"] = "After Inside IF DISTAREA";

            }
            else if (ddlCriteria.SelectedValue.ToString() == "CUSTAREA")
            {
                Session["ErrorPosition"] = "Before Sort IF CUSTAREA";
                viewCustArea.Sort = "Name";
                Session["ErrorPosition"] = "Before DataSource IF CUSTAREA";
                ddlValue.DataSource = viewCustArea;
                Session["ErrorPosition"] = "After Inside IF CUSTAREA";

            }
            else
            {
                string selectedCriteria;
                selectedCriteria = ddlCriteria.SelectedValue.ToString();
                // The six item category kinds filter the subgroup table by a groupid equal to the
                // kind. The customer-side kinds filter table1 the same way, and DIVISION filters
                // table2. The kind text goes into the row filter inside single quotes.
                if (selectedCriteria == "FLAVOUR" || selectedCriteria == "ITEMGROUP" || selectedCriteria == "BRAND" || selectedCriteria == "ITEMTYPE" || selectedCriteria == "ITEMCLASS" || selectedCriteria == "ITEMSIZE")
                {
                    Session["ErrorPosition"] = "Before Sort IF Else";
                    view.Sort = "Name";
                    Session["ErrorPosition"] = "Before RowFilter IF Else";
                    view.RowFilter = "groupid='" + ddlCriteria.SelectedValue.ToString() + "'";
                    Session["ErrorPosition"] = "Before DataSource IF Else";
                    ddlValue.DataSource = view;
                    Session["ErrorPosition"] = "Before Inside IF Else";
                    
                }

                if (selectedCriteria == "CUSTOMERCLASS" || selectedCriteria == "CUSTOMERCLASS2" || selectedCriteria == "CUSTOMERGROUP" || selectedCriteria == "LICENCETYPE" || selectedCriteria == "OCTROIZONE" || selectedCriteria == "BRANCH")
                {
                    Session["ErrorPosition"] = "Before Sort IF Else";
                    viewcust.Sort = "Name";
                    Session["ErrorPosition"] = "Before RowFilter IF Else";
                    viewcust.RowFilter = "groupid='" + ddlCriteria.SelectedValue.ToString() + "'";
                    Session["ErrorPosition"] = "Before DataSource IF Else";
                    ddlValue.DataSource = viewcust;
                    Session["ErrorPosition"] = "Before Inside IF Else";
                }
                if (selectedCriteria == "DIVISION")
                {
                    Session["ErrorPosition"] = "Before Sort IF Else";
                    viewUserDiv.Sort = "Name";
                    Session["ErrorPosition"] = "Before RowFilter IF Else";
                    viewUserDiv.RowFilter = "groupid='" + ddlCriteria.SelectedValue.ToString() + "'";
                    Session["ErrorPosition"] = "Before DataSource IF Else";
                    ddlValue.DataSource = viewUserDiv;
                    Session["ErrorPosition"] = "Before Inside IF Else";
                }

            }


            ddlValue.DataTextField = "Name";
            ddlValue.DataValueField = "Id";
            ddlValue.DataBind();
            // DEFAULTDISTRIBUTOR gets a blank first entry after binding.
            if (ddlCriteria.SelectedValue.ToString() == "DEFAULTDISTRIBUTOR")
            {
                ddlValue.Items.Insert(0, " ");
            }
            


        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesAnalysis.aspx.cs :ddlCriteria_SelectedIndexChanged()", ex.ToString());
        }
    }

    /// <summary>
    /// Adds the chosen filter to lstCriteria and grpList, using the display text 'KIND:  value' as
    /// both the list text and the grpList key. AREA takes its text and id from txtAreaName and
    /// txtAreaID; other kinds take theirs from ddlValue. Non-area filters are skipped when the same
    /// text is already listed or a placeholder is selected. A Name already in grpList would break
    /// its primary key and throw ConstraintException, which the catch logs.
    /// </summary>
    protected void btnAddCriteria_Click(object sender, EventArgs e)
    {
        try
        {
            if (ddlCriteria.SelectedItem.Text == "AREA")
            {

                if (areaViewId == "")
                {
                    dataTable = (DataTable)Session["grpList"];
                    if (!dataTable.Rows.Contains(ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text))
                    {
                        lstCriteria.Items.Add(ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text);
                        DataRow newRow;
                        newRow = dataTable.NewRow();
                        newRow["GroupID"] = ddlCriteria.SelectedValue.ToString();
                        newRow["Name"] = ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text;
                        areaViewId = txtAreaID.Text;
                        // The DataRow column lookup falls back to a case-insensitive match, so id
                        // reaches the ID column.
                        newRow["id"] = areaViewId;
                        dataTable.Rows.Add(newRow);
                        Session["grpList"] = dataTable;
                    }
                }
            }
            else if (lstCriteria.Items.FindByText(ddlCriteria.SelectedItem.Text + ":  " + ddlValue.SelectedItem.Text) == null && ddlCriteria.SelectedItem.Text != "Select Criteria" && ddlValue.SelectedItem.Text != "Select Value")

            {
                lstCriteria.Items.Add(ddlCriteria.SelectedItem.Text + ":  " + ddlValue.SelectedItem.Text);
                dataTable = (DataTable)Session["grpList"];
                DataRow newRow;
                newRow = dataTable.NewRow();
                newRow["GroupID"] = ddlCriteria.SelectedValue.ToString();
                newRow["Name"] = ddlCriteria.SelectedItem.Text + ":  " + ddlValue.SelectedItem.Text;
                newRow["id"] = ddlValue.SelectedValue.ToString();
                dataTable.Rows.Add(newRow);
                Session["grpList"] = dataTable;

            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesAnalysis.aspx.cs :btnAddCriteria_Click()", ex.ToString());
        }
    }
    /// <summary>
    /// Adds to lstOrderBy the controls whose ControlId is one of the comma parts of the selected
    /// row's value, with one ? per part bound in order. The query runs once per lstRows item with
    /// the same arguments. The IndexOf test, which compares text and value, keeps a control from
    /// being added twice. The lstRows selection is cleared at the end.
    /// </summary>
    protected void btnOrderBy_Click(object sender, EventArgs e)
    {

        string[] Ordwisegroup=null;
        string ordwiseval="";
        if (lstRows.SelectedIndex > -1)
        {
            string tempOrdBy = lstRows.SelectedValue;
            if (tempOrdBy != null)
                Ordwisegroup = tempOrdBy.Split(',');
            for (int i = 0; i < Ordwisegroup.Length; i++)
            {
                ordwiseval = ordwiseval + "?,";
            }
            
            // Page_Load's finally block closed con, so it can be opened again here.
            con.Open();
            foreach (ListItem li in lstRows.Items)
            {
                strQuery = "select controlname,controlid from reportcontrolmaster_inter where Controlid in (" + ordwiseval.Remove(ordwiseval.Length - 1) + ")";
                cmd1 = new OdbcCommand(strQuery, con);
                for (int i = 0; i < Ordwisegroup.Length; i++)
                {
                    cmd1.Parameters.AddWithValue("@ControlId" + i, Ordwisegroup[i]);
                }
                rdr = cmd1.ExecuteReader();
                while (rdr.Read())
                {
                    ListItem newItm = new ListItem(rdr["controlname"].ToString(), rdr["controlid"].ToString());
                    if (lstOrderBy.Items.IndexOf(newItm) == -1)
                    {
                        lstOrderBy.Items.Add(newItm);
                    }
                }
                rdr.Close();
            }
            con.Close();
        }
        lstRows.SelectedIndex = -1;
    }
    protected void btnOrderUp_Click(object sender, EventArgs e)
    {

        Move.reorderList(lstOrderBy, true);

    }
    protected void btnOrderDown_Click(object sender, EventArgs e)
    {

        Move.reorderList(lstOrderBy, false);

    }
    protected void btnRemoveOrderBy_Click(object sender, EventArgs e)
    {
        if (lstOrderBy.SelectedIndex != -1)
        {
            lstOrderBy.Items.Remove(lstOrderBy.SelectedItem);
        }
    }
    /// <summary>
    /// Sets the single subtotal group from a selection in lstRows or lstOrderBy, not both. Only a
    /// value without commas is accepted, and the list is cleared first, so at most one entry
    /// exists. An entry is added only when there is more than one row group, and btnGenrate_Click
    /// uses it only when exactly one entry is present.
    /// </summary>
    protected void btnSubTotalBy_Click(object sender, EventArgs e)
    {
        if (lstRows.SelectedIndex > -1 && lstOrderBy.SelectedIndex > -1)
        {
            lblDateMessage.Text = "Select Control Either from Row or Order By List";
            return;
        }
        string[] ordbywise = null;
        if (lstRows.SelectedIndex > -1)
        {
            string tempOrdBy = lstRows.SelectedItem.Value;
            if (tempOrdBy != null)
                ordbywise = tempOrdBy.Split(',');
        }
        else if (lstOrderBy.SelectedIndex > -1)
        {
            string tempOrdBy = lstOrderBy.SelectedItem.Value;
            if (tempOrdBy != null)
                ordbywise = tempOrdBy.Split(',');
        }

        if (ordbywise != null)
        {
            if (ordbywise.Length > 1)
            {
                lblDateMessage.Text = lstRows.SelectedItem.Value + " internally contains other Control";
                return;
            }
            lstSubTotalBy.Items.Clear();
            con.Open();
            string controlId = "";
            if (lstRows.SelectedIndex > -1)
            {
                strQuery = "select controlname,controlid from reportcontrolmaster_inter where Controlid = ?";
                controlId = lstRows.SelectedItem.Value;
            }
            else if (lstOrderBy.SelectedIndex > -1)
            {
                strQuery = "select controlname,controlid from reportcontrolmaster_inter where Controlid = ?";
                controlId = lstOrderBy.SelectedItem.Value;
            }
            cmd1 = new OdbcCommand(strQuery, con);
            cmd1.Parameters.AddWithValue("@ControlId", controlId);
            rdr = cmd1.ExecuteReader();
            while (rdr.Read())
            {
                ListItem newItm = new ListItem(rdr["controlname"].ToString(), rdr["controlid"].ToString());
                if (lstRows.Items.Count > 1)
                {
                    lstSubTotalBy.Items.Add(newItm);
                }
            }
            con.Close();
        }        
    }
    /// <summary>
    /// Selecting in one list clears the other, so btnSubTotalBy_Click normally sees only one source
    /// selected.
    /// </summary>
    protected void lstRows_SelectedIndexChanged(object sender, EventArgs e)
    {
        lstOrderBy.SelectedIndex = -1;
    }
    protected void lstOrderBy_SelectedIndexChanged(object sender, EventArgs e)
    {
        lstRows.SelectedIndex = -1;
    }
    protected void btnSubTotalRemove_Click(object sender, EventArgs e)
    {
        if (lstSubTotalBy.SelectedIndex != -1)
        {
            lstSubTotalBy.Items.Remove(lstSubTotalBy.SelectedItem);
        }
    }

    /// <summary>
    /// Registers seturl() on the client each time the result view becomes active.
    /// </summary>
    protected void mvSales_ActiveViewChanged(object sender, EventArgs e)
    {
        if (mvSales.ActiveViewIndex == 1)
        {
            ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "Scripturl", "seturl()", true);
        }
    }
    protected void btnBack_Click(object sender, EventArgs e)
    {
        mvSales.ActiveViewIndex = 0;
    }
    /// <summary>
    /// RETURN data sets the default having condition to &lt;0 and every other choice sets it to
    /// &gt;0. This text goes to the procedure as the having argument.
    /// </summary>
    protected void ddlDataClause_SelectedIndexChanged(object sender, EventArgs e)
    {
        if(ddlDataClause.SelectedValue.ToString() == "RETURN")
        {
            txtHaving.Text = "<0";
        }
        else
        {
            txtHaving.Text = ">0";
        }
    }
}
