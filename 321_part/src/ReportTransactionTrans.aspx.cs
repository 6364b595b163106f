/*
 * Drives a stock-and-sales report screen. The first load fills the grouping fields, the filter
 * value sources and a default month date range, and caches the lookup tables in Session so later
 * postbacks can rebind the value dropdown without querying again. The user moves grouping fields
 * into row and column lists, and adds criterion/value pairs that are kept both in lstValue and in
 * the Session "grpList" table; cmbOption rewrites the date boxes for the chosen period.
 * btnGenrate_Click turns these choices into a quoted WHERE fragment, stores it in
 * storedprocedurewhereclause under a per-run id, puts the procedure call and display texts into
 * Session, writes an audit entry and switches the MultiView to view 1. One OdbcConnection field is
 * opened and closed inside each step that opens it, and Session ErrorLocation/ErrorPosition
 * breadcrumbs are updated before risky steps.
 */
using System;
using System.Data;
using System.Data.Odbc ;
using System.Web.UI;
using System.Configuration;
using System.Web;
using System.Web.UI.WebControls;
public partial class ReportTransactionTrans : System.Web.UI.Page
{
    /// <summary>
    /// Read from AppSettings on every load and passed as-is to GenClass.ExecuteSQLStmt for the
    /// where-clause insert.
    /// </summary>
    private string connectionString;
    /// <summary>
    /// Optional WHERE text for the lookup queries. Each is empty when the matching Session value is
    /// empty; otherwise it is a subquery with one ? placeholder, and the parameter is bound only
    /// when the text is used, so placeholder and parameter counts always match.
    /// </summary>
    string strSelDivision = "";
    string strSelUserArea = "";
    string strSelUserDivision = "";
    /// <summary>
    /// Holds the Category lookup filled in Page_Load and btnReset_Click; the page object and its
    /// fields are built anew for each request.
    /// </summary>
    DataSet ds = new DataSet();
    /// <summary>
    /// Report helper used for month text, date validation and list reordering.
    /// </summary>
    Report Move = new Report();
    AreaTree areaObj = new AreaTree();
    GenClass genClass = new GenClass();
    /// <summary>
    /// Per-request copy of the division-filtered subgroup table. The copy that survives postbacks
    /// is Session "table", and ddlCriteria_SelectedIndexChanged reloads this field from there.
    /// </summary>
    DataTable dt = new DataTable();

    Export exp = new Export();

    /// <summary>
    /// Per-request copies of the customer-side and division subgroup tables, cached as Session
    /// "UserCust" and "UserDiv" on the first load.
    /// </summary>
    DataTable dtUserCust = new DataTable();
    DataTable dtUserDiv = new DataTable();

    string strLoginId;
    Report rpt = new Report();
    /// <summary>
    /// Month number where the financial year starts. It is set from the FIRSTMONTH setting on every
    /// request, postbacks included, because fields do not survive between requests and
    /// cmbOption_SelectedIndexChanged runs after Page_Load and needs it.
    /// </summary>
    int FirstMonth;

    DataSet dsCriteria;
    OdbcDataAdapter daCriteria;
    /// <summary>
    /// t is today's date, set in Page_Load. btnReset_Click relies on Page_Load having run earlier
    /// in the same request, because it builds the default month range from t.
    /// </summary>
    DateTime t;
    DateTime t1;
    /// <summary>
    /// Shared connection opened and closed in turn by Page_Load, getRows and getCols.
    /// OdbcConnection.Open throws when the connection is already open, so each of these must close
    /// it before the next one opens it.
    /// </summary>
    OdbcConnection conn;
    OdbcConnection con1;
    DataTable dtUsermst;
    DataTable dtItem;
    /// <summary>
    /// Points at the Session "grpList" table while a handler reads or edits it; the table itself
    /// persists only through Session.
    /// </summary>
    DataTable dataTable;
    DataSet dtset;

    /// <summary>
    /// Runs on every request. Lookups and defaults load only on the first request, while FIRSTMONTH
    /// is read every time. Session SelDevision and UserAreaID are dereferenced with ToString, so
    /// both must be present; a missing one throws a NullReferenceException that the OdbcException
    /// handler does not catch.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(connectionString);
        con1 = new OdbcConnection(connectionString);
        strLoginId = (string)Session["LoginId"];
        lblDateMessage.Text = "";

        // ErrorPosition is overwritten before each risky step, so after an exception escapes,
        // Session shows the last step that was reached.
        Session["ErrorLocation"] = "Error in ReportTransaction.aspx.cs :Page_Load()";
        Session["ErrorPosition"] = "Before select query for groupapplicability";
        try
        {
            string strSql;
            t = System.DateTime.Today;
            t1 = new DateTime(t.Year, 1, 1);
            conn.Open();
            if (!IsPostBack)
            {
                // The default range is the whole current month: day 1 through the last day, found
                // by moving to day 1 of next month and stepping back one day. For a 30-day month
                // the boxes read 1-<month>-Y and 30-<month>-Y, with the from day not zero-padded.
                t1 = new DateTime(t.Year, t.Month, 1);
                txtFromDate.Text = t1.Day + "-" + Move.getMonthInWords(t1.Month) + "-" + t1.Year;
                t1 = t1.AddMonths(1);
                t1 = t1.AddDays(-1);
                txtToDate.Text = DateTime.DaysInMonth(t1.Year, t1.Month) + "-" + Move.getMonthInWords(t1.Month) + "-" + t1.Year;
                // Grouping fields offered for the report: distinct control name and Parameter
                // pairs whose control is enabled and applicable to ITEM. Parameter serves later
                // both as the grouping code and as the Groupid value used to filter subgroup rows.
                strSql = "SELECT distinct ControlName,Parameter from reportcontrolmaster,GROUPAPPLICABILITY where GROUPAPPLICABILITY.GroupId = Reportcontrolmaster.controlid and GROUPAPPLICABILITY.Applicable = 'ITEM' and reportcontrolmaster.IsApplicable='1' order by reportcontrolmaster.controlname";
                OdbcCommand Cmd = new OdbcCommand("select AreaId from UserMaster where id=?", conn);
                // A null LoginId is sent as DBNull, so the lookup still runs and matches no row.
                Cmd.Parameters.AddWithValue("@id", (object)strLoginId ?? DBNull.Value);
                string user = (string)Cmd.ExecuteScalar();

                OdbcDataAdapter da = new OdbcDataAdapter(strSql, conn);
                // A CommandTimeout of 0 lets the lookup run with no time limit; the same setting
                // is applied to each lookup below.
                da.SelectCommand.CommandTimeout = 0;
                da.Fill(ds, "Category");
                DataView dv = new DataView();
                // The view is sorted on its first column, ControlName. This same view is the one
                // stored as Session "GroupID".
                dv = (ds.Tables["Category"].DefaultView);
                dv.Sort = ds.Tables["Category"].Columns[0].ToString();

                Session["ErrorPosition"] = "After DataView object";
                lstGroup.DataSource = dv;
                lstGroup.DataTextField = "ControlName";
                lstGroup.DataValueField = "Parameter";
                lstGroup.DataBind();

                // ddlCriteria binds the table in query order rather than through the sorted view;
                // the query already orders by control name.
                ddlCriteria.DataSource = ds.Tables["Category"];
                ddlCriteria.DataTextField = "ControlName";
                ddlCriteria.DataValueField = "Parameter";
                ddlCriteria.DataBind();

                Session["GroupID"] = dv;
                // Placeholder items sit at index 0, which is why btnAddCriteria_Click accepts only
                // SelectedIndex values above 0. Inserting a plain string gives the item the same
                // text and value.
                ddlCriteria.Items.Insert(0, "Select A Filter");
                ddlValue.Items.Insert(0, "Select Value");

                Session["ErrorPosition"] = "Before select query for subgroupmaster";

                // With a division chosen, subgroups are limited to those that share at least one
                // item with that division's subgroup.
                if (Session["SelDevision"].ToString() == "")
                {
                    strSelDivision = "";
                }
                else
                {
                    strSelDivision = "where id in (select subgroupid from itemdetails where itemid in (select itemid from itemdetails where subgroupid=?))";
                }

                strSql = "select Name,Groupid,id from subgroupmaster " + strSelDivision;
                da = new OdbcDataAdapter(strSql, conn);
                if (strSelDivision != "")
                {
                    da.SelectCommand.Parameters.AddWithValue("@SelDevision", Session["SelDevision"].ToString());
                }
                da.SelectCommand.CommandTimeout = 0;
                da.Fill(ds, "Filter");

                if (Session["SelDevision"].ToString() == "")
                {
                    strSelDivision = "";
                }
                else
                {
                    strSelDivision = "where id in (select subgroupid from itemdetails where itemid in (select itemid from itemdetails where subgroupid=?))";
                }

                strSql = "Select DISTINCT * From SUBGROUPMASTER " + strSelDivision;
                daCriteria = new OdbcDataAdapter(strSql, conn);
                if (strSelDivision != "")
                {
                    daCriteria.SelectCommand.Parameters.AddWithValue("@SelDevision", Session["SelDevision"].ToString());
                }
                dsCriteria = new DataSet();
                daCriteria.SelectCommand.CommandTimeout = 0;
                daCriteria.Fill(dsCriteria, "SUBGROUPMASTER");

                // This division-filtered subgroup list becomes the value source for flavour, item
                // group, brand, item type, item class and item size in
                // ddlCriteria_SelectedIndexChanged.
                dt = dsCriteria.Tables["SUBGROUPMASTER"];
                Session["table"] = dt;

                /// to Get customer group,customer class,
                if (Session["UserAreaID"].ToString() == "")
                {
                    strSelUserArea = "";
                }
                else
                {

                    // Customer-side subgroups: those attached to customers whose area is in the
                    // set returned by fngetareachildren for the user's area. They serve as values
                    // for customer class, customer group, licence type, octroi zone and branch.
                    strSelUserArea = "where id in (select subgroupid from customerdetails where customerid in (select id from VW_CUSTOMERMASTER where areaid in (select areacode from fngetareachildren(?))))";
                }

                strSql = "Select Distinct * From SUBGROUPMASTER " + strSelUserArea;
                daCriteria = new OdbcDataAdapter(strSql, conn);
                if (strSelUserArea != "")
                {
                    daCriteria.SelectCommand.Parameters.AddWithValue("@UserAreaID", Session["UserAreaID"].ToString());
                }
                dsCriteria = new DataSet();
                daCriteria.SelectCommand.CommandTimeout = 0;
                daCriteria.Fill(dsCriteria, "SUBGROUPMASTER1");
                dtUserCust = dsCriteria.Tables["SUBGROUPMASTER1"];
                Session["ErrorPosition"] = "Total Record For table ";
                // Only the row count is logged, under a fixed label.
                exp.WriteToLog("Stock Analysis ", dtUserCust.Rows.Count.ToString());
                Session["UserCust"] = dtUserCust;

                //To Get Divisions for the respective Branch.
                if (Session["SelDevision"].ToString() == "")
                {

                    strSelUserDivision = "";
                }
                else
                {
                    // Division values are the subgroups referenced as DivisionId in
                    // branchdivisionitem for items of the selected division. With no division
                    // selected, every subgroup is returned.
                    strSelUserDivision = " where id in (select distinct DivisionId from branchdivisionitem where itemid in (select itemid from itemdetails where subgroupid=?))";

                }

                strSql = "Select Distinct * From SUBGROUPMASTER " + strSelUserDivision;
                daCriteria = new OdbcDataAdapter(strSql, conn);
                if (strSelUserDivision != "")
                {
                    daCriteria.SelectCommand.Parameters.AddWithValue("@SelDevision", Session["SelDevision"].ToString());
                }
                dsCriteria = new DataSet();
                daCriteria.SelectCommand.CommandTimeout = 0;
                daCriteria.Fill(dsCriteria, "SUBGROUPMASTER2");
                dtUserDiv = dsCriteria.Tables["SUBGROUPMASTER2"];
                Session["ErrorPosition"] = "Total Record For table ";
                exp.WriteToLog("Stock Analysis ", dtUserDiv.Rows.Count.ToString());
                Session["UserDiv"] = dtUserDiv;

                #region Code to get the distributors as per the area of the logged in user
                // Distributors in any area whose AreaParentId contains one of the user's mapped
                // area ids as a substring (LIKE '%id%'). Inactive distributors get ' (CLOSED)'
                // appended after trailing spaces are trimmed. An isActive other than 0 or 1
                // matches neither WHEN, so NAME is NULL for that row.
                strSql = "SELECT CASE WHEN isActive = 1 then DISTRIBUTOR when isActive = 0 then RTRIM(DISTRIBUTOR) + ' (CLOSED)' end as NAME,DISTRIBUTORID AS ID FROM PDISTRIBUTOR " +
                    "WHERE AREAID IN " +
                    " (SELECT AreaId FROM AreaParentList ,(select userareaid from UserAreaMapping where UserId =?) as usermultiarea " +
                    " where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') " +
                    "ORDER BY DISTRIBUTOR";
                daCriteria = new OdbcDataAdapter(strSql, conn);
                daCriteria.SelectCommand.Parameters.AddWithValue("@UserId", (object)strLoginId ?? DBNull.Value);
                dsCriteria = new DataSet();
                daCriteria.SelectCommand.CommandTimeout = 0;
                daCriteria.Fill(dsCriteria, "USERMASTER");
                dtUsermst = dsCriteria.Tables["USERMASTER"];
                Session["UserMst"] = dtUsermst;
                #endregion

                #region Code to get the Items as per the Division of the logged in user
                // Item list, narrowed to the items of the selected division when one is set, with
                // columns aliased Id and Name for the value dropdown.
                strSelDivision = "";
                if (Session["SelDevision"].ToString() != "")
                {
                    strSelDivision = "where ItemId in (select itemid from itemdetails where subgroupid=?)";
                }

                strSql = "SELECT ItemId Id, Item Name FROM PItem "+ strSelDivision;
                daCriteria = new OdbcDataAdapter(strSql, conn);
                if (strSelDivision != "")
                {
                    daCriteria.SelectCommand.Parameters.AddWithValue("@SelDevision", Session["SelDevision"].ToString());
                }
                dsCriteria = new DataSet();
                daCriteria.SelectCommand.CommandTimeout = 0;
                daCriteria.Fill(dsCriteria, "ITEMMASTER");
                dtItem = dsCriteria.Tables["ITEMMASTER"];
                Session["ItemMst"] = dtItem;
                #endregion

                #region Created a datatable that stores the GroupId and the ID of the criteria selected
                // grpList collects the chosen criterion/value pairs across postbacks. Name, the
                // display text "Criteria:  Value", is the primary key, so btnRemoveCriteria_Click
                // can find a row by the list item's text. A second row with the same Name would
                // throw ConstraintException, which btnAddCriteria_Click avoids by checking
                // lstValue first.
                dtset = new DataSet();
                dataTable = dtset.Tables.Add("GroupList");
                dataTable.Columns.Add("GroupId", typeof(string));
                dataTable.Columns.Add("Name", typeof(string));
                dataTable.Columns.Add("ID", typeof(string));
                DataColumn[] PrimaryKeyColumns = new DataColumn[1];
                PrimaryKeyColumns[0] = dataTable.Columns[1];
                dataTable.PrimaryKey = PrimaryKeyColumns;
                Session["grpList"] = dataTable;
                #endregion
                #region Code to fill OUTPUT IN
                Session["ErrorPosition"] = "Before OdbcCommand()";
                // OUTPUTIN holds a comma-separated list. Each trimmed entry becomes an option, and
                // the panel is shown only when the setting is not empty. ExecuteScalar returns
                // null when no row exists and ToString on null throws, so the settings row must
                // exist.
                OdbcCommand OClse = new OdbcCommand("select name from settings where id='OUTPUTIN'", conn);
                string OValues = OClse.ExecuteScalar().ToString();
                if (OValues != "")
                {
                    string[] OUTPUTINArry = null;
                    OUTPUTINArry = OValues.Split(',');
                    for (int i = 0; i < OUTPUTINArry.Length; i++)
                    {
                        ddlValueQty.Items.Add(OUTPUTINArry[i].Trim());
                    }
                    PanelOutputIn.Visible = true;
                }
                #endregion
            }
            // Read outside the first-load block so FirstMonth is set on every request. int.Parse
            // throws FormatException for non-numeric text, and the OdbcException handler does not
            // catch that.
            OdbcCommand FMon = new OdbcCommand("select name from settings where id='FIRSTMONTH'", conn);
            FirstMonth = int.Parse(FMon.ExecuteScalar().ToString());

        }
        catch (OdbcException oexp)
        {
            exp.WriteToLog("  ReportTransaction.aspx.cs :Page_Load()", oexp.ToString());
        }
        finally
        {
            // The connection is closed whether or not a step failed, so handlers that open it
            // later in the same request start from a closed state.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
    /// <summary>
    /// Moves the selected grouping field from lstGroup to lstRows. A new ListItem with the same
    /// text and value is removed from lstGroup; this works because ListItem equality compares text
    /// and value. Nothing happens when no field is selected.
    /// </summary>
    protected void btnAddRows_Click(object sender, EventArgs e)//Transfer the Group's from List Box 1 to List Box 2
    {

        if (lstGroup.SelectedIndex != -1)
        {
            ListItem selItem = new ListItem(lstGroup.SelectedItem.Text, lstGroup.SelectedItem.Value);
            lstRows.Items.Add(selItem);
            lstGroup.Items.Remove(selItem);
        }
    }
    /// <summary>
    /// Same move as btnAddRows_Click, but into lstColumns.
    /// </summary>
    protected void btnAddCol_Click(object sender, EventArgs e)//Add Items from the "Group" List box to the "Columns" List box
    {
        if (lstGroup.SelectedIndex != -1)
        {
            ListItem selItem = new ListItem(lstGroup.SelectedItem.Text, lstGroup.SelectedItem.Value);
            lstColumns.Items.Add(selItem);
            lstGroup.Items.Remove(selItem);
        }
    }

    /// <summary>
    /// Moves a row field back to lstGroup, then rebinds lstGroup from a table sorted by
    /// ControlName, so the returned field takes its alphabetical place instead of staying at the
    /// end. Binding a DataTable goes through its DefaultView, which is where the sort is set.
    /// </summary>
    protected void btnRemoveRow_Click(object sender, EventArgs e)
    {
        {
            if (lstRows.SelectedIndex != -1)
            {
                ListItem selItem = new ListItem(lstRows.SelectedItem.Text, lstRows.SelectedItem.Value);
                lstRows.Items.Remove(selItem);
                lstGroup.Items.Add(selItem);
                DataTable tempdt = new DataTable();
                tempdt.Columns.Add("ControlName", typeof(string));
                tempdt.Columns.Add("Parameter", typeof(string));
                foreach (ListItem li in lstGroup.Items)
                {
                    tempdt.Rows.Add(new object[] { li.Text.ToString(), li.Value.ToString() });
                }
                tempdt.DefaultView.Sort = "ControlName";
                lstGroup.DataSource = tempdt;
                lstGroup.DataBind();
            }
        }
    }
    /// <summary>
    /// Column counterpart of btnRemoveRow_Click, with the same re-sorting of lstGroup.
    /// </summary>
    protected void btnRemoveCol_Click(object sender, EventArgs e)
    {
        if (lstColumns.SelectedIndex != -1)
        {
            ListItem selItem = new ListItem(lstColumns.SelectedItem.Text, lstColumns.SelectedItem.Value);
            lstGroup.Items.Add(selItem);
            lstColumns.Items.Remove(selItem);
            DataTable tempdt = new DataTable();
            tempdt.Columns.Add("ControlName", typeof(string));
            tempdt.Columns.Add("Parameter", typeof(string));
            foreach (ListItem li in lstGroup.Items)
            {
                tempdt.Rows.Add(new object[] { li.Text.ToString(), li.Value.ToString() });
            }
            tempdt.DefaultView.Sort = "ControlName";
            lstGroup.DataSource = tempdt;
            lstGroup.DataBind();
        }
    }
    /// <summary>
    /// Builds the report request: row and column grouping codes, a WHERE fragment from grpList and
    /// validated dates, then stores everything the report view needs in Session. The fragment is
    /// inserted into storedprocedurewhereclause, keyed by uId, before the view switch. The stored
    /// procedure call is only placed in Session "strSql" here and is not executed.
    /// </summary>
    protected void btnGenrate_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in ReportTransaction.aspx.cs :btGenerate_Click()";
        Session["ErrorPosition"] = "Before distributor_criteria";
        try
        {
            string strSql;
            // getRows and getCols each open and close conn, so they run one after the other.
            // getCols can also select the second rdoRowCol item, and that must happen before dtamt
            // is read below.
            string rowg = getRows();
            string colg = getCols();
            string strWhere = "";
            string dtamt = "0";
            // dtamt is the index of the selected rdoRowCol item, as text. The checks run in order,
            // so when more than one item is selected (getCols selects item 1 without clearing the
            // others) the last match wins. With none selected it stays "0".
            if (rdoRowCol.Items[0].Selected)
            {
                dtamt = "0";
            }
            if (rdoRowCol.Items[1].Selected)
            {
                dtamt = "1";
            }
            if (rdoRowCol.Items[2].Selected)
            {
                dtamt = "2";
            }
            string wcsub = "";
            string rowControlHead = "";
            string dis = "";
            string bri = "";
            string item = "";
            string div = "";
            string brNm = "";
            string brand = "";
            string itemSize = "";
            string itemClass = "";
            string itemGroup = "";
            string itemType = "";
            string flavour = "";
            string val;
            string uId;
            string criteria = "";
            string ctrlDis = "";
            string ctrlBri = "";
            string ctrlItem = "";
            string ctrlDiv = "";
            string ctrlBrand = "";
            string ctrlItemSize = "";
            string ctrlItemGroup = "";
            string ctrlItemClass = "";
            string ctrlItemType = "";
            string ctrlFlavour = "";
            //For unique no or screen id
            uId = (string)Session["UserId"];
            DateTime n = System.DateTime.Now;
            uId = uId + n.ToString("yyyyMMMddhhmmss");
            Session["rowGroupCnt"] = 2;
            //For Selection display
            wcsub = "FOR THE PERIOD " + txtFromDate.Text + " TO " + txtToDate.Text;
            dataTable = (DataTable)Session["grpList"];
            System.Data.DataRow[] results;
            // All rows, sorted by GroupId then Name, so the values of one criterion come together.
            // Column 0 is GroupId, column 1 is the display Name "Criteria:  Value" and column 2 is
            // the value id.
            results = dataTable.Select(null, "GroupId ASC,Name ASC");
            for (int i = 0; i <= results.GetUpperBound(0); i++)
            {
                val = string.Empty;
                // For each of the ten recognised groups: val is Name up to and including its first
                // colon (empty when there is none), the id is appended quoted as ''id'', and the
                // display list keeps the label only on its first entry. Rows whose GroupId matches
                // none of the ten pass through the loop with no effect.
                if (results[i][0].ToString() == "DISTRIBUTOR")
                {
                    val = results[i][1].ToString().Substring(0, results[i][1].ToString().IndexOf(":") + 1);
                    // The id sits inside ''…'', and that text later sits inside the quoted literal
                    // of the insert, so its quotes are quadrupled rather than doubled.
                    dis += "''" + SqlNestedText(results[i][2].ToString()) + "'',";
                    if (ctrlDis != "")
                    {
                        ctrlDis += results[i][1].ToString().Replace(val, "") + ",";
                    }
                    else
                    {
                        ctrlDis += val + results[i][1].ToString().Replace(val, "") + ",";
                    }
                }
                if (results[i][0].ToString() == "BRANCH")
                {
                    val = results[i][1].ToString().Substring(0, results[i][1].ToString().IndexOf(":") + 1);
                    bri += "''" + SqlNestedText(results[i][2].ToString()) + "'',";
                    brNm += "''" + results[i][1].ToString() + "'',";
                    if (ctrlBri != "")
                    {
                        ctrlBri += results[i][1].ToString().Replace(val, "") + ",";
                    }
                    else
                    {
                        ctrlBri += val + results[i][1].ToString().Replace(val, "") + ",";
                    }
                }
                if (results[i][0].ToString() == "ITEM")
                {
                    val = results[i][1].ToString().Substring(0, results[i][1].ToString().IndexOf(":") + 1);
                    item += "''" + SqlNestedText(results[i][2].ToString()) + "'',";
                    if (ctrlItem != "")
                    {
                        ctrlItem += results[i][1].ToString().Replace(val, "") + ",";
                    }
                    else
                    {
                        ctrlItem += val + results[i][1].ToString().Replace(val, "") + ",";
                    }
                }
                if (results[i][0].ToString() == "DIVISION")
                {
                    val = results[i][1].ToString().Substring(0, results[i][1].ToString().IndexOf(":") + 1);
                    div += "''" + SqlNestedText(results[i][2].ToString()) + "'',";
                    if (ctrlDiv != "")
                    {
                        ctrlDiv += results[i][1].ToString().Replace(val, "") + ",";
                    }
                    else
                    {
                        ctrlDiv += val + results[i][1].ToString().Replace(val, "") + ",";
                    }
                }
                // Worked example for the display list: the names "Brand:  A" then "Brand:  B" give
                // ctrlBrand "Brand:  A,  B,", because Replace removes the "Brand:" label from each
                // later name and keeps the two spaces.
                if (results[i][0].ToString() == "BRAND")
                {
                    val = results[i][1].ToString().Substring(0, results[i][1].ToString().IndexOf(":") + 1);
                    brand += "''" + SqlNestedText(results[i][2].ToString()) + "'',";
                    if (ctrlBrand != "")
                    {
                        ctrlBrand += results[i][1].ToString().Replace(val, "") + ",";
                    }
                    else
                    {
                        ctrlBrand += val + results[i][1].ToString().Replace(val, "") + ",";
                    }
                }
                if (results[i][0].ToString() == "ITEMSIZE")
                {
                    val = results[i][1].ToString().Substring(0, results[i][1].ToString().IndexOf(":") + 1);
                    itemSize += "''" + SqlNestedText(results[i][2].ToString()) + "'',";
                    if (ctrlItemSize != "")
                    {
                        ctrlItemSize += results[i][1].ToString().Replace(val, "") + ",";
                    }
                    else
                    {
                        ctrlItemSize += val + results[i][1].ToString().Replace(val, "") + ",";
                    }
                }
                if (results[i][0].ToString() == "ITEMGROUP")
                {
                    val = results[i][1].ToString().Substring(0, results[i][1].ToString().IndexOf(":") + 1);
                    itemGroup += "''" + SqlNestedText(results[i][2].ToString()) + "'',";
                    if (ctrlItemGroup != "")
                    {
                        ctrlItemGroup += results[i][1].ToString().Replace(val, "") + ",";
                    }
                    else
                    {
                        ctrlItemGroup += val + results[i][1].ToString().Replace(val, "") + ",";
                    }
                }
                if (results[i][0].ToString() == "ITEMCLASS")
                {
                    val = results[i][1].ToString().Substring(0, results[i][1].ToString().IndexOf(":") + 1);
                    itemClass += "''" + SqlNestedText(results[i][2].ToString()) + "'',";
                    if (ctrlItemClass != "")
                    {
                        ctrlItemClass += results[i][1].ToString().Replace(val, "") + ",";
                    }
                    else
                    {
                        ctrlItemClass = val + results[i][1].ToString().Replace(val, "") + ",";
                    }
                }
                if (results[i][0].ToString() == "ITEMTYPE")
                {
                    val = results[i][1].ToString().Substring(0, results[i][1].ToString().IndexOf(":") + 1);
                    itemType += "''" + SqlNestedText(results[i][2].ToString()) + "'',";
                    if (ctrlItemType != "")
                    {
                        ctrlItemType += results[i][1].ToString().Replace(val, "") + ",";
                    }
                    else
                    {
                        ctrlItemType += val + results[i][1].ToString().Replace(val, "") + ",";
                    }
                }
                if (results[i][0].ToString() == "FLAVOUR")
                {
                    val = results[i][1].ToString().Substring(0, results[i][1].ToString().IndexOf(":") + 1);
                    flavour += "''" + SqlNestedText(results[i][2].ToString()) + "'',";
                    if (ctrlFlavour != "")
                    {
                        ctrlFlavour += results[i][1].ToString().Replace(val, "") + ",";
                    }
                    else
                    {
                        ctrlFlavour += val + results[i][1].ToString().Replace(val, "") + ",";
                    }
                }
            }
            // Display lists are joined in a fixed order, each keeping its trailing comma and
            // separated by spaces; Session receives the result trimmed only at the ends.
            criteria += " " + ctrlDis + " " + ctrlBri + " " + ctrlItem + " " + ctrlDiv + " " + ctrlBrand + " " + ctrlItemClass + " " + ctrlItemType + " " + ctrlItemGroup + " " + ctrlItemSize + " " + ctrlFlavour;
            // Drops the trailing comma from each id list, so ''a'',''b'', becomes ''a'',''b''. An
            // empty list stays empty and adds no condition below.
            if (dis != "")
            {
                dis = dis.Substring(0, dis.Length - 1);
            }
            if (bri != "")
            {
                bri = bri.Substring(0, bri.Length - 1);
                brNm = brNm.Substring(0, brNm.Length - 1);
            }
            if (item != "")
            {
                item = item.Substring(0, item.Length - 1);
            }
            if (div != "")
            {
                div = div.Substring(0, div.Length - 1);
            }
            if (brand != "")
            {
                brand = brand.Substring(0, brand.Length - 1);
            }
            if (itemSize != "")
            {
                itemSize = itemSize.Substring(0, itemSize.Length - 1);
            }
            if (itemClass != "")
            {
                itemClass = itemClass.Substring(0, itemClass.Length - 1);
            }
            if (itemType != "")
            {
                itemType = itemType.Substring(0, itemType.Length - 1);
            }
            if (itemGroup != "")
            {
                itemGroup = itemGroup.Substring(0, itemGroup.Length - 1);
            }
            if (flavour != "")
            {
                flavour = flavour.Substring(0, flavour.Length - 1);
            }

            Session["ErrorPosition"] = "Before where clause for distributor";
            // The Where keyword comes only from the division condition, so without a division the
            // fragment starts directly with a condition.
            if (Session["SelDevision"].ToString() != "")
            {
                strWhere = " Where pitem.itemtypeid in (''" + SqlNestedText(Session["SelDevision"].ToString()) + "'') AND";
            }
            // Each condition is followed by and, so a non-empty strWhere ends with and (or AND
            // when only the division is set). It is stored and put in Session in that form. With
            // no filters at all, strWhere is empty.
            if (bri != "")
            {
                strWhere = strWhere + " pdistributor.BranchId in (" + bri + ")";
                strWhere += " and ";
            }
            {
                if (dis != "")
                {
                    strWhere = strWhere + " pdistributor.distributorid in (" + dis + ") and ";
                }
                if (item != "")
                {
                    strWhere = strWhere + " PITEM.itemid in (" + item + ") and ";
                }
                if (div != "")
                {
                    strWhere = strWhere + " PITEM.divisionid in (" + div + ") and ";
                }
                if (brand != "")
                {
                    strWhere = strWhere + " PITEM.brandid in (" + brand + ") and ";
                }
                if (itemSize != "")
                {
                    strWhere = strWhere + " PITEM.itemsizeid in (" + itemSize + ") and ";
                }
                if (itemClass != "")
                {
                    strWhere = strWhere + " PITEM.itemclassid in (" + itemClass + ") and ";
                }
                if (itemType != "")
                {
                    strWhere = strWhere + " PITEM.itemtypeid in (" + itemType + ") and ";
                }
                if (itemGroup != "")
                {
                    strWhere = strWhere + " PITEM.itemgroupid in (" + itemGroup + ") and ";
                }
                if (flavour != "")
                {
                    strWhere = strWhere + " PITEM.flavourid in (" + flavour + ") and ";
                }
            }

            bool fdt = true, tdt = true;


            // The text length picks the parse pattern: 11 characters is read as dd-MMM-yyyy,
            // anything else as d-MMM-yyyy. The defaults from Page_Load use an unpadded day, while
            // the week and N-day options write dd.
            if (txtFromDate.Text.Length == 11)
            {
                fdt = Move.ValidateDate(txtFromDate.Text, "dd-MMM-yyyy");
            }
            else
            {
                fdt = Move.ValidateDate(txtFromDate.Text, "d-MMM-yyyy");
            }
            if (txtToDate.Text.Length == 11)
            {
                tdt = Move.ValidateDate(txtToDate.Text, "dd-MMM-yyyy");
            }
            else
            {
                tdt = Move.ValidateDate(txtToDate.Text, "d-MMM-yyyy");
            }
            // Read as fdt && (tdt == true): both dates must validate before anything is written.
            if (fdt && tdt == true)
            {


                Session["ErrorPosition"] = "Before insert whereclause & id into storedprocedurewhereclause";
                // strWhere goes into the literal as built. The quote doubling done while the
                // fragment was assembled is what keeps the stored text valid.
                strSql = "insert into storedprocedurewhereclause values('" + SqlText(uId) + "','" + strWhere + "')";
                genClass.ExecuteSQLStmt(connectionString, strSql);

                // Arguments in order: row codes, column codes, uId, both date texts, dtamt, the
                // ddlInvTP index, the user id and the chosen output unit. String arguments get
                // their single quotes doubled.
                strSql = "exec prStockAndSales_UsingTransTable '" + SqlText(rowg) + "','" + SqlText(colg) + "','" + SqlText(uId) + "','" + SqlText(txtFromDate.Text) + "','" + SqlText(txtToDate.Text) + "'" + ",'" + dtamt + "', '" + ddlInvTP.SelectedIndex + "', '" + SqlText((string)Session["UserId"]) + "','" + SqlText(ddlValueQty.SelectedValue) + "'";
                // Heading text is the columns alone, the rows alone, or rows WISE columns: rows
                // "A,B" with columns "C" give "A,B WISE C". With neither, it stays empty.
                if (colg != "" || rowg != "")
                {
                    if (rowg == "")
                    {
                        rowControlHead = colg;
                    }
                    else
                    {
                        rowControlHead = rowg;
                        if (colg != "")
                        {
                            rowControlHead += " WISE " + colg;
                        }
                    }
                }

                Session["ErrorPosition"] = "Before exec prStockAndSales";
                string frDt = "";
                string toDt = "";
                // These tokens only go into the selection summary; the dates passed to the
                // procedure are the text box values above. For N Days the from token carries the
                // negated day count, so 7 gives {frndt,-7 }.
                if (cmbOption.SelectedIndex == 0) //M-T-D
                {
                    frDt = "{frmn}";
                    toDt = "{tomn}";

                }
                else if (cmbOption.SelectedIndex == 1) //Y-T-D
                {
                    frDt = "{fryr}";
                    toDt = "{toyr}";
                }
                else if (cmbOption.SelectedIndex == 2) //LM-T-D 
                {
                    frDt = "{frpmn}";
                    toDt = "{topmn}";
                }
                else if (cmbOption.SelectedIndex == 3) //LY-T-D
                {
                    frDt = "{frpyr}";
                    toDt = "{topyr}";
                }
                else if (cmbOption.SelectedIndex == 4) //N Days
                {
                    frDt = "{frndt,-" + txtNDays.Text + " }";
                    toDt = "{tondt,0}";
                }
                else if (cmbOption.SelectedIndex == 5) //W-T-D
                {
                    frDt = "{frwk}";
                    toDt = "{towk}";

                }
                else if (cmbOption.SelectedIndex == 6) //LW-T-D)
                {
                    frDt = "{frpwk}";
                    toDt = "{topwk}";

                }
                else //Date
                {
                    wcsub = "FOR THE PERIOD " + txtFromDate.Text + " TO " + txtToDate.Text;
                    frDt = "\"" + txtFromDate.Text + "\"";
                    toDt = "\"" + txtToDate.Text + "\"";
                }

                Session["ReportTitle"] = "Stock and Sales";
                Session["wClause"] = wcsub;
                Session["ControlHead"] = rowControlHead;
                Session["strSql"] = strSql;
                Session["Criteria"] = criteria.Trim();
                Session["Top"] = "";
                Session["hClause"] = "";
                Session["sort"] = "";
                // Entries suffixed with uId differ for each generation, because uId includes the
                // time to the second.
                Session["ControlId" + uId] = "504"; //STOCK AND SALES REPORT
                Session["fvWhere" + uId] = strWhere;
                Session["fvrowGrp" + uId] = rowg;
                Session["fvcolGrp" + uId] = colg;
                Session["fvOrderby" + uId] = "";
                Session["fvHClause" + uId] = "";
                Session["fvData" + uId] = "";
                Session["fvInvTp" + uId] = ddlInvTP.SelectedIndex;
                // One-line summary of the run. SelectedItem is the first selected rdoRowCol item.
                Session["selection" + uId] = "ROW:" + rowg + " COL:" + colg + " WHERE:" + strWhere + " FRDT:" + frDt + " TODT:" + toDt + " ROWCOL:" + rdoRowCol.SelectedItem.Value + " INVTP:" + ddlInvTP.SelectedIndex + " LOGINID:" + (string)Session["UserId"];


                string str = Session.SessionID;
                // The audit entry records the session id, the user, and the row, column and where
                // texts, with the time formatted MM/dd/yyyy HH:mm:ss.
                areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], str, (string)Session["UserId"], "Stock And Sales Report Generated By Taking At Row: " + rowg + " At Column: " + colg + " WhereClause: " + strWhere, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                Session["frurl"] = uId;
                // Switching to view 1 raises mvStnsls_ActiveViewChanged, which registers the
                // seturl script.
                mvStnsls.ActiveViewIndex = 1;
            }
            else
            {
                // Shown when either date fails validation; nothing is stored in that case.
                lblDateMessage.Text = "Invalid Date, Enter date in 'dd-MMM-yyyy' format";
            }
        }
        catch (OdbcException oexp)
        {
            // Only ODBC failures are logged; any other exception propagates to the page.
            exp.WriteToLog("  ReportShow.aspx.cs :btnExcel_Click()", oexp.ToString());
        }
    }
    /// <summary>
    /// Doubles single quotes so the value can sit inside one '...' literal: O'X becomes O''X. Null
    /// passes through unchanged.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? value : value.Replace("'", "''");
    }
    /// <summary>
    /// Quadruples quotes for values nested two literal levels deep. O'X becomes O''''X; inside
    /// ''…'' in strWhere, the insert stores it as 'O''X', which later reads as the literal O'X.
    /// </summary>
    private static string SqlNestedText(string value)
    {
        return value == null ? value : value.Replace("'", "''''");
    }
    /// <summary>
    /// Looks up the Parameter code of each lstRows entry by ControlName, in list order, and joins
    /// the codes with commas; a name with several matching rows contributes each of them. Entries
    /// with codes P1 and P2 give "P1,P2", and an empty list gives an empty string. The method opens
    /// conn itself, so conn must be closed when it is called.
    /// </summary>
    private string getRows()
    {
        /// Function for getRows.
        conn.Open();
        string rg = "";
        foreach (ListItem li in lstRows.Items)
        {
            string strCmd = "select Parameter from ReportControlMaster where ControlName =?";
            OdbcCommand cmd = new OdbcCommand(strCmd, conn);
            cmd.Parameters.AddWithValue("@ControlName", li.Text);
            OdbcDataReader dr = cmd.ExecuteReader();
            while (dr.Read())
            {
                rg = rg + dr["Parameter"].ToString() + ",";
            }
            dr.Close();
        }
        conn.Close();
        if (rg == "")
        {
            rg = "";
        }
        else
        {
            rg = rg.Substring(0, rg.Length - 1);
        }
        return rg;

    }
    /// <summary>
    /// Same lookup as getRows, for lstColumns. As a side effect, an ITEM column selects the second
    /// rdoRowCol option, which btnGenrate_Click reads after this returns.
    /// </summary>
    private string getCols()
    {
        /// Function for getCols.
        conn.Open();
        string rg = "";
        foreach (ListItem li in lstColumns.Items)
        {
            if (li.Text == "ITEM")
            {
                rdoRowCol.Items[1].Selected = true;
            }
            string strCmd = "select Parameter from ReportControlMaster where ControlName =?";
            OdbcCommand cmd = new OdbcCommand(strCmd, conn);
            cmd.Parameters.AddWithValue("@ControlName", li.Text);
            OdbcDataReader dr = cmd.ExecuteReader();
            while (dr.Read())
            {
                rg = rg + dr["Parameter"].ToString() + ",";
            }
            dr.Close();
        }
        conn.Close();
        if (rg == "")
        {
            rg = "";
        }
        else
        {
            rg = rg.Substring(0, rg.Length - 1);
        }
        return rg;
    }
    /// <summary>
    /// Rebinds ddlValue for the chosen criterion from tables cached in Session on the first load,
    /// so no query runs here. The criterion's Parameter picks the source: distributors, items, or
    /// one of three subgroup tables filtered to the rows whose groupid equals that Parameter.
    /// </summary>
    protected void ddlCriteria_SelectedIndexChanged(object sender, EventArgs e)
    {
        string test = ddlCriteria.SelectedItem.Text;
        dt = (DataTable)Session["table"];
        dtUsermst = (DataTable)Session["UserMst"];
        DataView dv = new DataView(dt);
        DataView dvUsermst = new DataView(dtUsermst);
        dtItem = (DataTable)Session["ItemMst"];
        DataView dvItem = new DataView(dtItem);

        dtUserCust = (DataTable)Session["UserCust"];
        dtUserDiv = (DataTable)Session["UserDiv"];

        DataView dv1 = new DataView(dtUserCust);
        DataView dv2 = new DataView(dtUserDiv);

        if (ddlCriteria.SelectedValue.ToString() == "DISTRIBUTOR")
        {
            dvUsermst.Sort = "Name";
            ddlValue.DataSource = dvUsermst;
        }
        else if (ddlCriteria.SelectedValue.ToString() == "ITEM")
        {
            dvItem.Sort = "Name";
            ddlValue.DataSource = dvItem;
        }
        else
        {
            string criteriaValue = ddlCriteria.SelectedValue.ToString();


            // Item attribute values come from the division-filtered subgroup table.
            if (criteriaValue == "FLAVOUR" || criteriaValue == "ITEMGROUP" || criteriaValue == "BRAND" || criteriaValue == "ITEMTYPE"
              || criteriaValue == "ITEMCLASS" || criteriaValue == "ITEMSIZE")
            {
                Session["ErrorPosition"] = "Before Sort IF Else";
                dv.Sort = "Name";
                Session["ErrorPosition"] = "Before RowFilter IF Else";
                // Keeps only the subgroups of the chosen group, sorted by Name; the same sort and
                // filter are applied to the other two subgroup views below.
                dv.RowFilter = "groupid='" + ddlCriteria.SelectedValue.ToString() + "'";
                Session["ErrorPosition"] = "Before DataSource IF Else";
                ddlValue.DataSource = dv;
                Session["ErrorPosition"] = "Before Inside IF Else";
            }
            // Customer-side criteria and BRANCH take their values from the area-filtered subgroup
            // table.
            if (criteriaValue == "CUSTOMERCLASS" || criteriaValue == "CUSTOMERGROUP" || criteriaValue == "LICENCETYPE" || criteriaValue == "OCTROIZONE" || criteriaValue == "BRANCH")
            {
                Session["ErrorPosition"] = "Before Sort IF Else";
                dv1.Sort = "Name";
                Session["ErrorPosition"] = "Before RowFilter IF Else";
                dv1.RowFilter = "groupid='" + ddlCriteria.SelectedValue.ToString() + "'";
                Session["ErrorPosition"] = "Before DataSource IF Else";
                ddlValue.DataSource = dv1;
                Session["ErrorPosition"] = "Before Inside IF Else";
            }

            // DIVISION takes its values from the table of divisions linked to the selected
            // division's items.
            if (criteriaValue == "DIVISION")
            {
                Session["ErrorPosition"] = "Before Sort IF Else";
                dv2.Sort = "Name";
                Session["ErrorPosition"] = "Before RowFilter IF Else";
                dv2.RowFilter = "groupid='" + ddlCriteria.SelectedValue.ToString() + "'";
                Session["ErrorPosition"] = "Before DataSource IF Else";
                ddlValue.DataSource = dv2;
                Session["ErrorPosition"] = "Before Inside IF Else";
            }

        }
        // DataBind replaces the existing items, so the placeholder is inserted again at index 0
        // afterwards.
        ddlValue.DataTextField = "Name";
        ddlValue.DataValueField = "Id";
        ddlValue.DataBind();
        ddlValue.Items.Insert(0, "Select Value");
    }

    /// <summary>
    /// Adds a criterion/value pair only when both dropdowns are past their placeholders. The pair
    /// is shown in lstValue as "Criteria:  Value" (two spaces) with the value id as the item value.
    /// The same text becomes the key of a new grpList row holding the criterion's Parameter and the
    /// value id. The text check skips duplicates, which also keeps the primary key unique.
    /// </summary>
    protected void btnAddCriteria_Click(object sender, EventArgs e)
    {
        if (ddlCriteria.SelectedIndex > 0 && ddlValue.SelectedIndex > 0)
        {
            if (lstValue.Items.FindByText(ddlCriteria.SelectedItem.Text.ToString() + ":  " + ddlValue.SelectedItem.Text.ToString()) == null)
            {
                lstValue.Items.Add(new ListItem(ddlCriteria.SelectedItem.Text.ToString() + ":  " + ddlValue.SelectedItem.Text.ToString(), ddlValue.SelectedValue.ToString()));
                dataTable = (DataTable)Session["grpList"];
                DataRow dr = dataTable.NewRow();
                // DataRow column lookup falls back to a case-insensitive match, so GroupID and id
                // reach the GroupId and ID columns.
                dr["GroupID"] = ddlCriteria.SelectedValue.ToString();
                dr["Name"] = ddlCriteria.SelectedItem.Text + ":  " + ddlValue.SelectedItem.Text;
                dr["id"] = ddlValue.SelectedValue.ToString();
                dataTable.Rows.Add(dr);
                Session["grpList"] = dataTable;
            }
        }
    }
    /// <summary>
    /// Removes the selected pair from grpList by primary key, which is the item text, and from
    /// lstValue. The list item is removed even when no row matches.
    /// </summary>
    protected void btnRemoveCriteria_Click(object sender, EventArgs e)
    {
        if (lstValue.SelectedIndex != -1)
        {
            dataTable = (DataTable)Session["grpList"];
            DataRow dr = dataTable.Rows.Find(lstValue.SelectedItem.Text);
            if (dr != null)
            {
                dataTable.Rows.Remove(dr);
                Session["grpList"] = dataTable;
            }
            int index = lstValue.SelectedIndex;
            lstValue.Items.RemoveAt(index);
        }
    }
    /// <summary>
    /// The reorder and move buttons delegate to the Report helper; the up handlers pass true and
    /// the down handlers pass false.
    /// </summary>
    protected void btnColDown_Click(object sender, EventArgs e)
    {
        Move.reorderList(lstColumns, false);
    }
    protected void btnRowDown_Click(object sender, EventArgs e)
    {
        Move.reorderList(lstRows, false);
    }
    protected void btnColToRow_Click(object sender, EventArgs e)
    {
        Move.moveListData(lstColumns, lstRows);
    }
    protected void btnRowToCol_Click(object sender, EventArgs e)
    {
        Move.moveListData(lstRows, lstColumns);
    }
    protected void btnRowsUP_Click(object sender, EventArgs e)
    {
        Move.reorderList(lstRows, true);
    }
    /// <summary>
    /// Clears the selections and lists, returns the period to the current month and rebinds
    /// lstGroup with every grouping field. It uses t as set by Page_Load in the same request. conn
    /// is closed at this point, so the adapter opens and closes it around Fill.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        string strSql;
        lstGroup.SelectedIndex = -1;
        ddlCriteria.SelectedIndex = -1;
        ddlValue.Items.Clear();
        ddlValue.Items.Insert(0, "Select Value");
        lstRows.Items.Clear();
        lstColumns.Items.Clear();
        lstValue.Items.Clear();
        // Index 0 is the M-T-D option, which matches the month range set below.
        cmbOption.SelectedIndex = 0;
        rdoRowCol.SelectedIndex = -1;



        txtFromDate.Text = "";
        txtToDate.Text = "";
        txtNDays.Text = "";
        txtFromDate.Enabled = false;
        txtToDate.Enabled = false;

        t1 = new DateTime(t.Year, t.Month, 1);
        txtFromDate.Text = t1.Day + "-" + Move.getMonthInWords(t1.Month) + "-" + t1.Year;
        t1 = t1.AddMonths(1);
        t1 = t1.AddDays(-1);
        txtToDate.Text = DateTime.DaysInMonth(t1.Year, t1.Month) + "-" + Move.getMonthInWords(t1.Month) + "-" + t1.Year;
        strSql = "SELECT distinct ControlName,Parameter from reportcontrolmaster,GROUPAPPLICABILITY where GROUPAPPLICABILITY.GroupId = Reportcontrolmaster.controlid and GROUPAPPLICABILITY.Applicable = 'ITEM' and reportcontrolmaster.IsApplicable='1' order by reportcontrolmaster.controlname";
        OdbcDataAdapter da = new OdbcDataAdapter(strSql, conn);
        da.SelectCommand.CommandTimeout = 0;
        da.Fill(ds, "Category");
        DataView dv = new DataView();
        dv = (ds.Tables["Category"].DefaultView);
        dv.Sort = ds.Tables["Category"].Columns[0].ToString();
        Session["ErrorPosition"] = "After DataView object";
        lstGroup.DataSource = dv;
        lstGroup.DataTextField = "ControlName";
        lstGroup.DataValueField = "Parameter";
        lstGroup.DataBind();
    }
    /// <summary>
    /// Rewrites the date boxes for the chosen period; the boxes are editable only for option 7
    /// (Date). Options 1, 3 and 7 use FirstMonth as the start of the financial year, and it must be
    /// between 1 and 12 or the DateTime constructor throws.
    /// </summary>
    protected void cmbOption_SelectedIndexChanged(object sender, EventArgs e)
    {
        Report dc = new Report();
        DateTime tDate = System.DateTime.Today;
        //Select Top To Date
        if (cmbOption.SelectedIndex == 0)  //M-T-D
        {
            txtFromDate.Enabled = false;
            txtToDate.Enabled = false;
            // M-T-D gives the same whole-month range as the first-load default.
            DateTime frDate = new DateTime(tDate.Year, tDate.Month, 1);
            txtFromDate.Text = frDate.Day + "-" + dc.getMonthInWords(frDate.Month) + "-" + frDate.Year;
            frDate = frDate.AddMonths(1);
            frDate = frDate.AddDays(-1);
            txtToDate.Text = DateTime.DaysInMonth(frDate.Year, frDate.Month) + "-" + dc.getMonthInWords(frDate.Month) + "-" + frDate.Year;
            lblNDays.Visible = false;
            txtNDays.Visible = false;

        }
        if (cmbOption.SelectedIndex == 1)  //Y-T-D
        {
            txtFromDate.Enabled = false;
            txtToDate.Enabled = false;
            DateTime toDate = System.DateTime.Today;
            // Before the start month, the financial year began in the previous calendar year. With
            // FirstMonth 4, in month 2 of year Y the range is 01-<month 4>-(Y-1) to 31-<month
            // 3>-Y; in month 5 it is 01-<month 4>-Y to 31-<month 3>-(Y+1).
            if (toDate.Month < FirstMonth)
            {
                txtFromDate.Text = "01-" + dc.getMonthInWords(FirstMonth) + "-" + (toDate.Year - 1);
            }
            else
            {
                txtFromDate.Text = "01-" + dc.getMonthInWords(FirstMonth) + "-" + (toDate.Year);
            }
            //### Calculate last date
            if (toDate.Month < FirstMonth)
            {
                // The end date is the day before the next start of the year, found by subtracting
                // 24 hours from day 1 of FirstMonth.
                DateTime lDatef = new DateTime(toDate.Year, FirstMonth, 1);
                TimeSpan tsf = new TimeSpan(24, 0, 0);
                DateTime toDtf = lDatef.Subtract(tsf);
                txtToDate.Text = toDtf.Day + "-" + dc.getMonthInWords(toDtf.Month) + "-" + toDtf.Year;
            }
            else
            {
                DateTime lDatef = new DateTime(toDate.Year + 1, FirstMonth, 1);
                TimeSpan tsf = new TimeSpan(24, 0, 0);
                DateTime toDtf = lDatef.Subtract(tsf);
                txtToDate.Text = toDtf.Day + "-" + dc.getMonthInWords(toDtf.Month) + "-" + toDtf.Year;
            }
            lblNDays.Visible = false;
            txtNDays.Visible = false;

        }
        if (cmbOption.SelectedIndex == 2)  //LM-T-D
        {
            txtFromDate.Enabled = false;
            txtToDate.Enabled = false;
            DateTime frDate = new DateTime(tDate.Year, tDate.Month, 1);
            // Previous month, wrapping January to December of the previous year. frDate is moved
            // to the last day of the current month, but only its year and the previous month
            // number are used, so in month 3 the to date is DaysInMonth(Y, 2)-<month 2>-Y.
            txtFromDate.Text = frDate.Day + "-" + dc.getMonthInWords(frDate.Month==1?12:frDate.Month - 1) + "-" + ((frDate.Month==1)?System.Convert.ToString(frDate.Year-1):frDate.Year.ToString());
            frDate = frDate.AddMonths(1);
            frDate = frDate.AddDays(-1);
            txtToDate.Text = DateTime.DaysInMonth(frDate.Year, frDate.Month==1?12:frDate.Month - 1) + "-" + dc.getMonthInWords(frDate.Month==1?12:frDate.Month - 1) + "-" + (frDate.Month==1?System.Convert.ToString(frDate.Year-1):frDate.Year.ToString());
            lblNDays.Visible = false;
            txtNDays.Visible = false;
        }
        if (cmbOption.SelectedIndex == 3)  //LY-T-D

        {
            txtFromDate.Enabled = false;
            txtToDate.Enabled = false;
            DateTime toDate = System.DateTime.Today;
            // The Y-T-D range shifted back one year at both ends. With FirstMonth 4, in month 5 of
            // Y it gives 01-<month 4>-(Y-1) to 31-<month 3>-Y.
            if (toDate.Month < FirstMonth)
            {
                txtFromDate.Text = "01-" + dc.getMonthInWords(FirstMonth) + "-" + (toDate.Year - 1 - 1);
            }
            else
            {
                txtFromDate.Text = "01-" + dc.getMonthInWords(FirstMonth) + "-" + (toDate.Year - 1);
            }
            //### Calculate last date
            if (toDate.Month < FirstMonth)
            {
                DateTime lDatef = new DateTime(toDate.Year, FirstMonth, 1);
                TimeSpan tsf = new TimeSpan(24, 0, 0);
                DateTime toDtf = lDatef.Subtract(tsf);
                txtToDate.Text = toDtf.Day + "-" + dc.getMonthInWords(toDtf.Month) + "-" + (toDtf.Year - 1);
            }
            else
            {
                DateTime lDatef = new DateTime(toDate.Year + 1, FirstMonth, 1);
                TimeSpan tsf = new TimeSpan(24, 0, 0);
                DateTime toDtf = lDatef.Subtract(tsf);
                txtToDate.Text = toDtf.Day + "-" + dc.getMonthInWords(toDtf.Month) + "-" + (toDtf.Year - 1);
            }
            lblNDays.Visible = false;
            txtNDays.Visible = false;

        }
        // Clears the boxes and shows txtNDays; txtNDays_TextChanged fills in the dates once a
        // count is entered.
        if (cmbOption.SelectedIndex == 4)  //N Days
        {
            txtFromDate.Enabled = false;
            txtToDate.Enabled = false;
            txtFromDate.Text = "";
            txtToDate.Text = "";
            lblNDays.Visible = true;
            txtNDays.Visible = true;

        }
        if (cmbOption.SelectedIndex == 5)  //W-T-D
        {
            txtFromDate.Enabled = false;
            txtToDate.Enabled = false;
            DateTime frDate = System.DateTime.Today;
            // DayOfWeek counts Sunday as 0, so the range is the Sunday-to-Saturday week containing
            // today. On a Wednesday (3) it starts 3 days back and ends 3 days ahead.
            int xDay = (int)frDate.DayOfWeek;
            int ixDay = 6 - (int)frDate.DayOfWeek;
            DateTime weekBegin = frDate.Subtract(new TimeSpan(xDay, 0, 0, 0));
            DateTime weekFinish = frDate.Add(new TimeSpan(ixDay, 0, 0, 0));
            txtFromDate.Text = weekBegin.ToString("dd-MMM-yyyy");
            txtToDate.Text = weekFinish.ToString("dd-MMM-yyyy");
            lblNDays.Visible = false;
            txtNDays.Visible = false;

        }
        if (cmbOption.SelectedIndex == 6)  //LW-T-D)
        {
            txtFromDate.Enabled = false;
            txtToDate.Enabled = false;
            DateTime cDate = DateTime.Today;
            int currentDay = (int)cDate.DayOfWeek;
            int currentDay1 = (int)cDate.DayOfWeek;
            // Last week: the Sunday before this week's Sunday, through the Saturday six days
            // later.
            DateTime weekBegin = cDate.Subtract(new TimeSpan(currentDay, 0, 0, 0));
            DateTime sDate = weekBegin.Subtract(new TimeSpan(7, 0, 0, 0));
            DateTime eDate = sDate.Add(new TimeSpan(6, 0, 0, 0));
            txtFromDate.Text = sDate.ToString("dd-MMM-yyyy");
            txtToDate.Text = eDate.ToString("dd-MMM-yyyy");
            lblNDays.Visible = false;
            txtNDays.Visible = false;
        }
        // Prefills the financial-year range the same way as Y-T-D, enables the boxes and registers
        // a startup call to popupCalender.
        if (cmbOption.SelectedIndex == 7)  //Date
        {
            txtFromDate.Enabled = true;
            txtToDate.Enabled = true;
            DateTime toDate = System.DateTime.Today;
            if (toDate.Month < FirstMonth)
            {
                txtFromDate.Text = "01-" + dc.getMonthInWords(FirstMonth) + "-" + (toDate.Year - 1);
            }
            else
            {
                txtFromDate.Text = "01-" + dc.getMonthInWords(FirstMonth) + "-" + (toDate.Year);
            }
            //### Calculate last date
            if (toDate.Month < FirstMonth)
            {
                DateTime lDatef = new DateTime(toDate.Year, FirstMonth, 1);
                TimeSpan tsf = new TimeSpan(24, 0, 0);
                DateTime toDtf = lDatef.Subtract(tsf);
                txtToDate.Text = toDtf.Day + "-" + dc.getMonthInWords(toDtf.Month) + "-" + toDtf.Year;
            }
            else
            {
                DateTime lDatef = new DateTime(toDate.Year + 1, FirstMonth, 1);
                TimeSpan tsf = new TimeSpan(24, 0, 0);
                DateTime toDtf = lDatef.Subtract(tsf);
                txtToDate.Text = toDtf.Day + "-" + dc.getMonthInWords(toDtf.Month) + "-" + toDtf.Year;
            }
            lblNDays.Visible = false;
            txtNDays.Visible = false;
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "PopupCalender", "popupCalender();", true);
        }



    }
    /// <summary>
    /// Sets the range to the last N days ending today in dd-MMM-yyyy, so N = 7 gives today minus 7
    /// days through today. Text that is not an integer shows a red message and leaves the boxes as
    /// they were.
    /// </summary>
    protected void txtNDays_TextChanged(object sender, EventArgs e)
    {
        Report dc = new Report();
        DateTime toDate = System.DateTime.Today;
        bool result = IsNumeric(txtNDays.Text);
        if (!result)
        {
            lblDateMessage.ForeColor = System.Drawing.Color.Red;
            lblDateMessage.Text = "Enter Valid N Days.";
            return;
        }
        TimeSpan tsf = new TimeSpan(int.Parse(txtNDays.Text), 0, 0, 0);
        DateTime fDate = toDate.Subtract(tsf);
        txtFromDate.Text = fDate.ToString("dd-MMM-yyyy");
        txtToDate.Text = toDate.ToString("dd-MMM-yyyy");
    }
    /// <summary>
    /// True when the text parses as an Int32, so a sign and surrounding spaces are accepted, while
    /// decimals and values outside the Int32 range are rejected.
    /// </summary>
    bool IsNumeric(string NDays)
    {
        bool result;
        int intValue;
        result = int.TryParse(NDays, out intValue);
        return result;
    }
    protected void btnColUp_Click(object sender, EventArgs e)
    {
        Move.reorderList(lstColumns, true);
    }
    /// <summary>
    /// Returns to view 0, the selection view.
    /// </summary>
    protected void btnBack_Click(object sender, EventArgs e)
    {
        mvStnsls.ActiveViewIndex = 0;
    }
    /// <summary>
    /// Registers the client seturl call only when view 1, the view set by btnGenrate_Click, becomes
    /// active.
    /// </summary>
    protected void mvStnsls_ActiveViewChanged(object sender, EventArgs e)
    {
        if (mvStnsls.ActiveViewIndex == 1)
        {
            ScriptManager.RegisterStartupScript(this.Page, GetType(), "Scripturl", "seturl()", true);
        }

    }
}
