/*
 * Builds a stock summary report request from a user's choice of row groupings, column groupings
 * and filter criteria. On first load, Page_Load fills the grouping list and criteria dropdown and
 * caches several lookup tables in session; ddlCriteria_SelectedIndexChanged later binds the value
 * dropdown from those cached tables. btnAddCriteria_Click and btnRemoveCriteria_Click keep
 * lstCriteria in step with the session table "grpList", keyed on the displayed text.
 * btnGenrate_Click reads grpList, turns each selected value into SQL filter fragments by group
 * type, and resolves row and column parameters through getRows and getColumns. It then records a
 * timestamp and audit entry, puts the stored procedure call and url-suffixed settings into
 * session, and switches the multiview to the report view.
 */
#region References

using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;

#endregion

public partial class StockAnalysis : System.Web.UI.Page
{
    #region Definition

    /// <summary>
    /// Holds the result of genObj.FillCombo, whose "Category" table supplies the grouping list in
    /// Page_Load and btnReset_Click.
    /// </summary>
    DataSet ds = new DataSet();
    GenClass genObj = new GenClass();
    DataTable dt = new DataTable();
    /// <summary>
    /// Report helper used for date validation in btnGenrate_Click and for reordering or moving
    /// items between the row and column lists.
    /// </summary>
    Report Move = new Report();
    AreaTree areaObj = new AreaTree();
    GenClass insertStamp = new GenClass();
    /// <summary>
    /// Filter text built in btnGenrate_Click and stored in session under "fvWhere" and inside the
    /// "selection" summary.
    /// </summary>
    string contents;
    Report rpt = new Report();
    string query;
    DataSet dsCriteria;
    OdbcDataAdapter daCriteria;
    OdbcConnection con, con1;
    DataTable dtCr;
    /// <summary>
    /// Filled by getColumns and getRows; they start as null on every request because the page
    /// object is recreated, and null there means no parameters were found.
    /// </summary>
    string colGroup;
    string rowGroup;
    DataSet dtset;
    /// <summary>
    /// dataTable holds the "grpList" criteria table taken from session; the other two hold the
    /// distributor and item lookup tables cached for the value dropdown.
    /// </summary>
    DataTable dataTable, dtUsermst, dtItem;
    /// <summary>
    /// SQL where-clause fragments chosen in Page_Load; an empty string means that lookup query runs
    /// unrestricted.
    /// </summary>
    string strSelDivision = "";
    string strSelUserArea = "";
    string strSelUserDivision = "";
    DataTable dtUserCust = new DataTable();
    DataTable dtUserDiv = new DataTable();
    /// <summary>
    /// Same connection string as con and con1, used to open a separate connection for the branch
    /// and division item lookup in btnGenrate_Click.
    /// </summary>
    string connectString;
    /// <summary>
    /// Taken from session on every request; a missing value becomes null, so queries bind it as ""
    /// through the ?? operator.
    /// </summary>
    string strLoginId;
    Export exp=new Export();
    #endregion

    # region User defined Functions
    /// <summary>
    /// Runs on every request but only loads data on the first one; postbacks rely on view state for
    /// the list controls and on session for the cached lookup tables.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e)
    {
        // Both connections are created on every request so that getRows, getColumns and the
        // finally blocks in btnGenrate_Click always have a non-null connection to test and close.
        con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        con1 = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        connectString=ConfigurationSettings.AppSettings["ConnectionString"];
        strLoginId=((string)Session["LoginId"]);
        // Cleared on every request so a date validation message from an earlier postback does not
        // remain on screen.
        lblDateMessage.Text = "";

        if (!Page.IsPostBack)
        {

            // The heading is looked up by the page's file name taken from the request path.
            lblHeading.Text = genObj.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0);
            query = "";
            // Grouping choices are report controls marked IsApplicable and mapped to the ITEM
            // applicability; ControlName is shown and Parameter is the value.
            query = "SELECT distinct ControlName,Parameter from reportcontrolmaster,GROUPAPPLICABILITY where GROUPAPPLICABILITY.GroupId = Reportcontrolmaster.controlid and GROUPAPPLICABILITY.Applicable = 'ITEM' and reportcontrolmaster.IsApplicable='1' order by reportcontrolmaster.controlname";
                                
            ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],"Category", query);

            DataView _dataView = new DataView();
            _dataView = ds.Tables["Category"].DefaultView;
            // Sorts by the first selected column, which is ControlName.
            _dataView.Sort = ds.Tables["Category"].Columns[0].ToString();

            lstGroup.DataSource = _dataView;
            lstGroup.DataTextField = "ControlName";
            lstGroup.DataValueField = "Parameter";
            lstGroup.DataBind();

            Session["GroupID"] = _dataView;

            // Replaces the connection created at the top of Page_Load; the finally block below
            // closes this one.
            con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            con.Open();
            string Qry;
            // The ODBC provider binds parameters by position to each ? placeholder, so the "@id"
            // name has no effect and only the order of AddWithValue calls matters.
            Qry = "select AreaId from UserMaster where id=?";
            OdbcCommand cmdUserArea = new OdbcCommand(Qry, con);
            cmdUserArea.Parameters.AddWithValue("@id", strLoginId ?? "");
            string UserArea = (string)cmdUserArea.ExecuteScalar();
            // These session values record which step was running, and they are updated as later
            // steps proceed.
            Session["ErrorLocation"] = "Error in PurchaseAnalysis.aspx.cs :Page_Load()";
            Session["ErrorPosition"] = "Before Select Query";
            try
            {

                // Same source as the grouping list, but filtered on IsCriteria, so it gives the
                // controls that can be used as filters.
                query = "SELECT distinct ControlName,Parameter from reportcontrolmaster,GROUPAPPLICABILITY where GROUPAPPLICABILITY.GroupId = Reportcontrolmaster.controlid and GROUPAPPLICABILITY.Applicable = 'ITEM' and reportcontrolmaster.IsCriteria='1' order by reportcontrolmaster.controlname";
                daCriteria = new OdbcDataAdapter(query, con);             
                dsCriteria = new DataSet();
                // A CommandTimeout of 0 removes the time limit, so long lookups wait instead of
                // failing.
                daCriteria.SelectCommand.CommandTimeout = 0;
                daCriteria.Fill(dsCriteria, "myGroup");
                dtCr = dsCriteria.Tables["myGroup"];
                // btnGenrate_Click reads this table back from session under "dtCra".
                Session["dtCra"] = dtCr;
                DataView _dtCriteria = new DataView();
                // The table was filled as "myGroup"; DataSet table lookup falls back to a
                // case-insensitive match, so "MyGroup" finds the same table.
                _dtCriteria = dsCriteria.Tables["MyGroup"].DefaultView;
                _dtCriteria.Sort = dsCriteria.Tables["MyGroup"].Columns[0].ToString();

                ddlCriteria.DataSource = _dtCriteria;
                ddlCriteria.DataTextField = "ControlName";
                ddlCriteria.DataValueField = "Parameter";

                ddlCriteria.DataBind();
                // Placeholder items are inserted after DataBind so they stay at index 0;
                // btnAddCriteria_Click rejects a selection while either placeholder text is still
                // chosen.
                ddlCriteria.Items.Insert(0, "Select Filter");
                ddlValue.Items.Insert(0, "Select Value");

                //#### Divisions
                if (Session["SelDevision"].ToString() == "")
                {
                    strSelDivision = "";
                }
                else
                {
                    strSelDivision = "where id in (select subgroupid from itemdetails where itemid in (select itemid from itemdetails where subgroupid=?))";
                }
                query = "Select DISTINCT * From SUBGROUPMASTER " + strSelDivision + "";

                daCriteria = new OdbcDataAdapter(query, con);
                // The parameter is added only when the where clause with its ? is present, because
                // the number of bound values must match the number of placeholders.
                if (strSelDivision != "")
                    daCriteria.SelectCommand.Parameters.AddWithValue("@SelDevision", Session["SelDevision"].ToString());
                dsCriteria = new DataSet();
                daCriteria.SelectCommand.CommandTimeout = 0;
                daCriteria.Fill(dsCriteria, "SUBGROUPMASTER");
                dt = dsCriteria.Tables["SUBGROUPMASTER"];
                // Cached as "table"; ddlCriteria_SelectedIndexChanged filters it by groupid for
                // the item attribute criteria such as BRAND or FLAVOUR.
                Session["table"] = dt;

                //#### Area
                if (Session["UserAreaID"].ToString() == "")
                {
                    strSelUserArea = "";
                }
                else
                {
                    strSelUserArea = "where id in (select subgroupid from customerdetails where customerid in (select CustomerId from PCustomer,(select areaid from AreaParentList,(select userareaid from UserAreaMapping where UserId =?) as a where AreaParentId like  '%' + a.UserAreaId + '%') as usermultiarea where PCustomer.AREAID = usermultiarea.Areaid))";
                }
                query = "Select DISTINCT * From SUBGROUPMASTER " + strSelUserArea + "";

                daCriteria = new OdbcDataAdapter(query, con);
                if (strSelUserArea != "")
                    daCriteria.SelectCommand.Parameters.AddWithValue("@UserId", strLoginId ?? "");
                dsCriteria = new DataSet();
                daCriteria.SelectCommand.CommandTimeout = 0;
                daCriteria.Fill(dsCriteria, "SUBGROUPMASTER1");
                dtUserCust = dsCriteria.Tables["SUBGROUPMASTER1"];

                Session["ErrorPosition"] = "Total Record For table ";
                // The row count of the user-area subgroup table is written to the log.
                exp.WriteToLog("Stock Analysis ", dtUserCust.Rows.Count.ToString());
                            
                // Cached as "UserCust"; the value dropdown uses it for customer class, customer
                // group, licence type, octroi zone and branch criteria.
                Session["UserCust"] = dtUserCust;


                //#### USERDIVISON
                if (Session["SelDevision"].ToString() == "")
                {
                    strSelUserDivision = "";
                }
                else
                {
                    // With a selected subgroup, only divisions that carry items of that subgroup
                    // in branchdivisionitem are kept.
                    strSelUserDivision = " where id in (select distinct DivisionId from branchdivisionitem where itemid in (select itemid from itemdetails where subgroupid=?))";
                }
                query = "Select DISTINCT * From SUBGROUPMASTER " + strSelUserDivision + "";
                daCriteria = new OdbcDataAdapter(query, con);
                if (strSelUserDivision != "")
                    daCriteria.SelectCommand.Parameters.AddWithValue("@SelDevision", Session["SelDevision"].ToString());
                dsCriteria = new DataSet();
                daCriteria.SelectCommand.CommandTimeout = 0;
                daCriteria.Fill(dsCriteria, "SUBGROUPMASTER2");
                dtUserDiv = dsCriteria.Tables["SUBGROUPMASTER2"];
                Session["ErrorPosition"] = "Total Record For table ";
                exp.WriteToLog("Stock Analysis ", dtUserDiv.Rows.Count.ToString());

                // Cached as "UserDiv"; the value dropdown uses it only for the DIVISION criterion.
                Session["UserDiv"] = dtUserDiv;


                //### Dsitributor

                query = "SELECT CASE WHEN isActive = 1 then DISTRIBUTOR when isActive = 0 then RTRIM(DISTRIBUTOR) + ' (CLOSED)' end as Name,DISTRIBUTORID AS ID FROM PDISTRIBUTOR WHERE AREAID IN (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId =?) as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') ORDER BY DISTRIBUTOR";
                // Distributors are limited to areas under the login's mapped areas. Inactive ones
                // get " (CLOSED)" appended to the name, and a row whose isActive is neither 1 nor
                // 0 gets a null Name.
                daCriteria = new OdbcDataAdapter(query, con);
                daCriteria.SelectCommand.Parameters.AddWithValue("@UserId", strLoginId ?? "");
                dsCriteria = new DataSet();
                daCriteria.SelectCommand.CommandTimeout = 0;
                daCriteria.Fill(dsCriteria, "USERMASTER");
                dtUsermst = dsCriteria.Tables["USERMASTER"];

                Session["UserMst"] = dtUsermst;

                // strSelDivision is reused here for the item query, so it is reset before the
                // SelDevision check.
                strSelDivision = "";
                if (Session["SelDevision"].ToString() != "")
                {
                    strSelDivision = "where ItemId in (select itemid from itemdetails where subgroupid=?)";
                }


                // The columns are aliased to Id and Name so the value dropdown can bind every
                // lookup table with the same DataTextField and DataValueField.
                query = "SELECT ItemId Id, Item Name FROM PItem " + strSelDivision + "";

                daCriteria = new OdbcDataAdapter(query, con);
                if (strSelDivision != "")
                    daCriteria.SelectCommand.Parameters.AddWithValue("@SelDevision", Session["SelDevision"].ToString());
                dsCriteria = new DataSet();
                daCriteria.SelectCommand.CommandTimeout = 0;
                daCriteria.Fill(dsCriteria, "ITEMMASTER");
                dtItem = dsCriteria.Tables["ITEMMASTER"];

                Session["ItemMst"] = dtItem;

                // This empty criteria table starts each session's selection. Its primary key is
                // Name, the text shown in lstCriteria, so btnRemoveCriteria_Click can find a row
                // by that text, and adding a second row with the same Name raises a constraint
                // error.
                dtset = new DataSet();
                dataTable = dtset.Tables.Add("GroupList");
                dataTable.Columns.Add("GroupId", typeof(string));
                dataTable.Columns.Add("Name", typeof(string));
                dataTable.Columns.Add("ID", typeof(string));
                DataColumn[] keys = new DataColumn[1];
                keys[0] = dataTable.Columns[1];
                dataTable.PrimaryKey = keys;
                Session["grpList"] = dataTable;
                // Closed here once loading succeeds; the finally block covers the exception path.
                con.Close();
                DateTime serverDate = DateTime.Today;
                // The default date is built as a two-digit day, the month text from
                // rpt.getMonthInWords, and the year, joined by hyphens; day 5 becomes "05".
                txtFromDate.Text = serverDate.Day.ToString().PadLeft(2,'0') + "-" + rpt.getMonthInWords(serverDate.Month) + "-" + serverDate.Year.ToString();



            }
            catch (OdbcException oe)
            {
                exp.WriteToLog(" PrimaryTarget.aspx.cs :Page_Lode()", oe.ToString());
            }
            finally
            {
                if (con.State == ConnectionState.Open)
                    con.Close();
            }
        }
    }

    protected void btnAddRows_Click(object sender, System.EventArgs e)
    {
        if (lstGroup.SelectedIndex != -1)
        {
            // A new ListItem equal in text and value to the selection is built because
            // ListItemCollection.Remove(ListItem) removes the item that compares equal on both
            // Text and Value.
            ListItem item = new ListItem(lstGroup.SelectedItem.Text, lstGroup.SelectedItem.Value);
            lstRows.Items.Add(item);
            lstGroup.Items.Remove(item);

        }
    }

    /// <summary>
    /// Same as btnAddRows_Click, but the selected grouping goes to the column list.
    /// </summary>
    protected void btnAddCol_Click(object sender, System.EventArgs e)
    {
        if (lstGroup.SelectedIndex != -1)
        {
            ListItem item = new ListItem(lstGroup.SelectedItem.Text, lstGroup.SelectedItem.Value);
            lstColumns.Items.Add(item);
            lstGroup.Items.Remove(item);

        }
    }

    /// <summary>
    /// Returns the selected row grouping to lstGroup, then rebinds lstGroup from a rebuilt table so
    /// the returned item takes its sorted place and does not stay at the end.
    /// </summary>
    protected void btnRemoveRow_Click(object sender, System.EventArgs e)
    {
        if (lstRows.SelectedIndex != -1)
        {
            ListItem item = new ListItem(lstRows.SelectedItem.Text, lstRows.SelectedItem.Value);
            lstRows.Items.Remove(item);
            lstGroup.Items.Add(item);
            DataTable dt = new DataTable();
            dt.Columns.Add("ControlName", typeof(string));
            dt.Columns.Add("Parameter", typeof(string));

            foreach (ListItem lt in lstGroup.Items)
            {
                dt.Rows.Add(lt.Text.ToString(), lt.Value.ToString());
            }
            // A DataTable bound to a list control supplies its DefaultView, so this sort applies.
            // DataTextField and DataValueField stay set from the first binding through view state,
            // which is why the columns reuse the names ControlName and Parameter.
            dt.DefaultView.Sort = "ControlName";
            lstGroup.DataSource = dt;
            lstGroup.DataBind();

        }
    }

    /// <summary>
    /// Mirror of btnRemoveRow_Click for the column list.
    /// </summary>
    protected void btnRemoveCol_Click(object sender, System.EventArgs e)
    {
        if (lstColumns.SelectedIndex != -1)
        {
            ListItem item = new ListItem(lstColumns.SelectedItem.Text, lstColumns.SelectedItem.Value);
            lstGroup.Items.Add(item);
            lstColumns.Items.Remove(item);
            DataTable dt = new DataTable();
            dt.Columns.Add("ControlName", typeof(string));
            dt.Columns.Add("Parameter", typeof(string));

            foreach (ListItem lt in lstGroup.Items)
            {
                dt.Rows.Add(lt.Text.ToString(), lt.Value.ToString());
            }
            dt.DefaultView.Sort = "ControlName";
            lstGroup.DataSource = dt;
            lstGroup.DataBind();

        }
    }

    /// <summary>
    /// Turns the criteria in grpList and the chosen row and column groupings into filter text and a
    /// stored procedure call. It puts these into session and shows the report view; if the date
    /// fails validation, nothing is stored and a message is shown instead.
    /// </summary>
    protected void btnGenrate_Click(object sender, System.EventArgs e)
    {

        string itemIds = "";
        string distributorId = "";
        string selectionOfItems = "";
        string criteria1 = "";
        string frDate = "";
        // Caption text kept in session as "wClause" for the report page.
        frDate = "Stock as on Date " + txtFromDate.Text;
        string itemFilter = "";
        // grpList rows carry GroupId at index 0, Name (display text) at index 1 and the selected
        // ID at index 2, which is how dr[i][0], [1] and [2] are read below.
        dataTable = (DataTable)Session["grpList"];
        dtCr = (DataTable)Session["dtCra"];
        string itemGroups = "";
        string Brandids = "";
        string Divisionids = "";
        string Itemids = "";
        string itemGroup = "";
        string distributorGroup = "";
        string Brandnames = "";
        string Flavournames = "";
        string Itemsizenames = "";
        string ItemTypenames = "";
        string ItemClassnames = "";
        string ItemGroupnames = "";
        string Itemnames = "";
        string Branchnames = "";
        string Divisionnames = "";
        string Distributornames = "";
        string Distributorids = "";
        string Branchids = "";
        string branchGroup = "";
        string branchFilter = "";
        List<string> branchIdList = new List<string>();
        List<string> divisionIdList = new List<string>();

        dtCr.Select(null);
        Session["ErrorLocation"] = "Error in PurchaseAnalysis.aspx.cs :btnGenrate_Click()";
        Session["ErrorPosition"] = "Before Select()";
        try
        {


            // Sorting by GroupId and then Name keeps every group's rows together and gives each
            // name list a stable order.
            DataRow[] dr = dataTable.Select(null, "GroupId ASC,Name ASC");

            for (int i = 0; i <= dr.GetUpperBound(0); i++)
            {
                // Each id is quoted by QuoteId and appended with a trailing ", ". Two BRAND rows
                // with ids 7 and 9 give "\"7\", \"9\", ", and the last two characters are cut off
                // later.
                if (dr[i][0].ToString() == "BRAND")
                {
                    Brandids = Brandids + QuoteId(dr[i][2].ToString()) + ", ";
                    // The group name is added unless it already sits at index 0. With BRAND as the
                    // first group, the first row appends "\"BRAND\", " and the second finds it at
                    // 0 and skips.
                    int j = itemGroups.IndexOf("\"BRAND\"");
                    if (j != 0)
                    {
                        itemGroups = itemGroups + "\"" + dr[i][0].ToString() + "\", ";
                    }
                    // Once the list starts with "BRAND: ", later names have that prefix removed.
                    // Names "BRAND:  A" and "BRAND:  B" give "BRAND:  A,  B, ".
                    int k = Brandnames.IndexOf("BRAND: ");
                    if (k != 0)
                    {
                        Brandnames = Brandnames + dr[i][1].ToString() + ", ";
                    }
                    else
                    {
                        Brandnames = Brandnames + dr[i][1].ToString().Replace("BRAND: ", "") + ", ";
                    }
                }

                // FLAVOUR, ITEMSIZE, ITEMCLASS, ITEMTYPE and ITEMGROUP all add to Brandids and
                // itemGroups like BRAND, so they end up in the same ItemDetails GroupId and
                // SubGroupId filter.
                if (dr[i][0].ToString() == "FLAVOUR")
                {
                    Brandids = Brandids + QuoteId(dr[i][2].ToString()) + ", ";
                    int j = itemGroups.IndexOf("\"FLAVOUR\"");
                    if (j != 0)
                    {
                        itemGroups = itemGroups + "\"" + dr[i][0].ToString() + "\", ";
                    }
                    int k = Flavournames.IndexOf("FLAVOUR: ");
                    if (k != 0)
                    {
                        Flavournames = Flavournames + dr[i][1].ToString() + ", ";
                    }
                    else
                    {
                        Flavournames = Flavournames + dr[i][1].ToString().Replace("FLAVOUR: ", "") + ", ";
                    }
                }

                if (dr[i][0].ToString() == "ITEMSIZE")
                {
                    Brandids = Brandids + QuoteId(dr[i][2].ToString()) + ", ";
                    int j = itemGroups.IndexOf("ITEMSIZE");
                    if (j != 0)
                    {
                        itemGroups = itemGroups + "\"" + dr[i][0].ToString() + "\", ";
                    }
                    int k = Itemsizenames.IndexOf("ITEMSIZE: ");
                    if (k != 0)
                    {
                        Itemsizenames = Itemsizenames + dr[i][1].ToString() + ", ";
                    }
                    else
                    {
                        Itemsizenames = Itemsizenames + dr[i][1].ToString().Replace("ITEMSIZE: ", "") + ", ";
                    }
                }

                if (dr[i][0].ToString() == "ITEMCLASS")
                {
                    Brandids = Brandids + QuoteId(dr[i][2].ToString()) + ", ";
                    int j = itemGroups.IndexOf("ITEMCLASS");
                    if (j != 0)
                    {
                        itemGroups = itemGroups + "\"" + dr[i][0].ToString() + "\", ";
                    }
                    int k = ItemClassnames.IndexOf("ITEMCLASS: ");
                    if (k != 0)
                    {
                        ItemClassnames = ItemClassnames + dr[i][1].ToString() + ", ";
                    }
                    else
                    {
                        ItemClassnames = ItemClassnames + dr[i][1].ToString().Replace("ITEMCLASS: ", "") + ", ";
                    }
                }

                if (dr[i][0].ToString() == "ITEMTYPE")
                {
                    Brandids = Brandids + QuoteId(dr[i][2].ToString()) + ", ";
                    int j = itemGroups.IndexOf("ITEMTYPE");
                    if (j != 0)
                    {
                        itemGroups = itemGroups + "\"" + dr[i][0].ToString() + "\", ";
                    }
                    int k = ItemTypenames.IndexOf("ITEMTYPE: ");
                    if (k != 0)
                    {
                        ItemTypenames = ItemTypenames + dr[i][1].ToString() + ", ";
                    }
                    else
                    {
                        ItemTypenames = ItemTypenames + dr[i][1].ToString().Replace("ITEMTYPE: ", "") + ", ";
                    }
                }

                if (dr[i][0].ToString() == "ITEMGROUP")
                {
                    Brandids = Brandids + QuoteId(dr[i][2].ToString()) + ", ";
                    int j = itemGroups.IndexOf("ITEMGROUP");
                    if (j != 0)
                    {
                        itemGroups = itemGroups + "\"" + dr[i][0].ToString() + "\", ";
                    }
                    int k = ItemGroupnames.IndexOf("ITEMGROUP: ");
                    if (k != 0)
                    {
                        ItemGroupnames = ItemGroupnames + dr[i][1].ToString() + ", ";
                    }
                    else
                    {
                        ItemGroupnames = ItemGroupnames + dr[i][1].ToString().Replace("ITEMGROUP: ", "") + ", ";
                    }
                }

                // Branch ids are kept twice: quoted in Branchids for the distributor filter text,
                // and raw in branchIdList for the parameterised branchdivisionitem query.
                if (dr[i][0].ToString() == "BRANCH")
                {
                    Branchids = Branchids + QuoteId(dr[i][2].ToString()) + ", ";
                    branchIdList.Add(dr[i][2].ToString());
                    int j = branchGroup.IndexOf("BRANCH");
                    if (j != 0)
                    {
                        branchGroup = branchGroup + "\"" + dr[i][0].ToString() + "\", ";
                    }
                    int k = Branchnames.IndexOf("BRANCH: ");
                    if (k != 0)
                    {
                        Branchnames = Branchnames + dr[i][1].ToString() + ", ";
                    }
                    else
                    {
                        Branchnames = Branchnames + dr[i][1].ToString().Replace("BRANCH: ", "") + ", ";
                    }
                }

                // Division ids also go to both a quoted string and a raw list. Divisions have no
                // group-name string because their filter uses BRANCHDIVISIONITEM directly.
                if (dr[i][0].ToString() == "DIVISION")
                {
                    Divisionids = Divisionids + QuoteId(dr[i][2].ToString()) + ", ";
                    divisionIdList.Add(dr[i][2].ToString());
                    int k = Divisionnames.IndexOf("DIVISION: ");
                    if (k != 0)
                    {
                        Divisionnames = Divisionnames + dr[i][1].ToString() + ", ";
                    }
                    else
                    {
                        Divisionnames = Divisionnames + dr[i][1].ToString().Replace("DIVISION: ", "") + ", ";
                    }
                }

                // Individually chosen items build a separate itemid list rather than going through
                // ItemDetails.
                if (dr[i][0].ToString() == "ITEM")
                {
                    Itemids = Itemids + QuoteId(dr[i][2].ToString()) + ", ";
                    int j = itemGroup.IndexOf("ITEM");
                    if (j != 0)
                    {
                        itemGroup = itemGroup + "\"" + dr[i][0].ToString() + "\", ";
                    }
                    int k = Itemnames.IndexOf("ITEM: ");
                    if (k != 0)
                    {
                        Itemnames = Itemnames + dr[i][1].ToString() + ", ";
                    }
                    else
                    {
                        Itemnames = Itemnames + dr[i][1].ToString().Replace("ITEM: ", "") + ", ";
                    }
                }

                // Distributor ids feed the DistributorID filter.
                if (dr[i][0].ToString() == "DISTRIBUTOR")
                {
                    Distributorids = Distributorids + QuoteId(dr[i][2].ToString()) + ", ";
                    int j = distributorGroup.IndexOf("DISTRIBUTOR");
                    if (j != 0)
                    {
                        distributorGroup = distributorGroup + "\"" + dr[i][0].ToString() + "\", ";
                    }

                    int k = Distributornames.IndexOf("DISTRIBUTOR: ");
                    if (k != 0)
                    {
                        Distributornames = Distributornames + dr[i][1].ToString() + ", ";
                    }
                    else
                    {
                        Distributornames = Distributornames + dr[i][1].ToString().Replace("DISTRIBUTOR: ", "") + ", ";
                    }
                }

            }
            // Dropping the last two characters removes the trailing ", ". For example "\"7\",
            // \"9\", " becomes "itemid in (\"7\", \"9\") and ".
            if (Itemids != "")
            {
                itemIds = "itemid in (" + Itemids.Substring(0, Itemids.ToString().Length - 2) + ") and ";
            }
            if (distributorGroup != "")
            {
                distributorId = " DistributorID in (" + Distributorids.Substring(0, Distributorids.ToString().Length - 2) + ") and ";
            }
            if (Branchids != "")
            {
                // Branches filter distributors through distributordetails, not items directly.
                branchFilter = " distributorid in ( select distinct distributorid from distributordetails where subgroupid in (" + Branchids.Substring(0, Branchids.ToString().Length - 2) + ")) and ";
            }


            //Get Item Ids

            if (Branchids != "" || Divisionids != "")
            {
                string ItmId = "select distinct itemid from branchdivisionitem ";
                List<string> itmParams = new List<string>();
                if (Branchids != "")
                {
                    ItmId += "where branchid in (" + GetPlaceholders(branchIdList.Count) + ")";
                    itmParams.AddRange(branchIdList);

                    if (Divisionids != "")
                    {
                        ItmId += "and divisionid in (" + GetPlaceholders(divisionIdList.Count) + ")";
                        itmParams.AddRange(divisionIdList);
                    }
                }
                else if (Divisionids != "")
                {
                    ItmId += "where divisionid in (" + GetPlaceholders(divisionIdList.Count) + ")";
                    itmParams.AddRange(divisionIdList);

                }


                OdbcConnection ConItem;
                // A separate connection is opened for this lookup and closed below, independent of
                // con.
                ConItem = new OdbcConnection(connectString);

                ConItem.Open();

                OdbcCommand cmdDoRpt = new OdbcCommand(ItmId, ConItem);
                foreach (string itmParam in itmParams)
                {
                    cmdDoRpt.Parameters.AddWithValue("@id", itmParam);
                }
                OdbcDataReader drDoItem = cmdDoRpt.ExecuteReader();


                if (selectionOfItems != "")
                {

                    selectionOfItems = selectionOfItems.Substring(0, selectionOfItems.Length - 1);

                }

                drDoItem.Close();
                cmdDoRpt.Dispose();
                ConItem.Close();
            }

            if (Itemids != "")
            {

                if (selectionOfItems != "")
                {
                    itemIds = itemIds + selectionOfItems + " And ";
                }

            }
            else
            {

                if (selectionOfItems != "")
                {
                    itemIds = itemIds + selectionOfItems + " And ";
                }

            }

            // Starts the ItemDetails subquery; the branches below either complete it or replace
            // it.
            itemFilter = " ITemid in (select itemid from ItemDetails where ";

            // With divisions selected, item attributes produce an ItemDetails condition followed
            // by a BRANCHDIVISIONITEM division condition. Without attributes, only the division
            // condition is kept.
            if (Divisionids != "")
            {
                if (itemGroups != "")
                {

                    // itemGroups is only extended in branches that also extend Brandids, so
                    // Brandids has at least one entry whenever itemGroups is non-empty.
                    itemFilter = itemFilter + " ItemDetails.GroupId in (" + itemGroups.Substring(0, itemGroups.ToString().Length - 2) + ") and ItemDetails.SubGroupId in ("
                        + Brandids.Substring(0, Brandids.ToString().Length - 2) + ")) and ITemid in (select itemid from BRANCHDIVISIONITEM where BRANCHDIVISIONITEM.DivisionId in ("
                        + Divisionids.Substring(0, Divisionids.ToString().Length - 2) + ")) AND ";

                }
                else
                {

                    // The open ItemDetails prefix is discarded because there is no attribute
                    // condition to close it.
                    itemFilter = "";

                    itemFilter = itemFilter + " ITemid in (select itemid from BRANCHDIVISIONITEM where BRANCHDIVISIONITEM.DivisionId in ("
                        + Divisionids.Substring(0, Divisionids.ToString().Length - 2) + ")) AND ";

                }

            }
            else
            {
                if (itemGroups != "")
                {

                    itemFilter = itemFilter + " ItemDetails.GroupId in (" + itemGroups.Substring(0, itemGroups.ToString().Length - 2) + ") and ItemDetails.SubGroupId in ("
                        + Brandids.Substring(0, Brandids.ToString().Length - 2) + ")) AND ";
                }

                else
                {
                    // With neither divisions nor attributes, the unfinished ItemDetails prefix is
                    // cleared so it does not reach the final filter.
                    itemFilter = "";
                }
            }

            // The combined filter is in the order item ids, distributors, item attribute or
            // division filter, then branch filter; each part ends with "and" or "AND".
            itemFilter = itemIds + distributorId + itemFilter + branchFilter;


            // Both helpers open and close con themselves and return a single space when nothing
            // resolved; that single space is what the checks below test against.
            string rgrp = getRows();
            string cgrp = getColumns();
            string criteria = "";
            contents = "";
            contents = contents + " " + itemFilter;

            // A selected subgroup adds an item-type restriction that ends in AND, so itemFilter
            // can follow it directly.
            if (Session["SelDevision"].ToString() != "")
            {
                criteria = " Where Itemid in (select ItemId from ItemDetails where ItemDetails.groupid=\"itemtype\" and itemdetails.subgroupid in (select subgroupmaster.id from subgroupmaster where groupid=\"itemtype\" and id in (\"" + Session["SelDevision"].ToString() + "\"))) AND";
            }

            if (itemFilter != "")
                criteria = criteria + itemFilter;

            string RowsColumns_Names = "";

            // Commas become "WISE " and a final "WISE " is appended. Row parameters "A,B" give
            // "AWISE BWISE ", and column parameter "C" then adds "CWISE ".
            if (rgrp != " ")
            {
                RowsColumns_Names = rgrp;
                RowsColumns_Names = RowsColumns_Names.Replace(",", "WISE ");
                RowsColumns_Names = RowsColumns_Names + "WISE ";
            }
            if (cgrp != " ")
            {
                RowsColumns_Names = RowsColumns_Names + cgrp;
                RowsColumns_Names = RowsColumns_Names.Replace(",", "WISE ");
                RowsColumns_Names = RowsColumns_Names + "WISE ";
            }

            bool chkDatefld = true;
            // An 11-character date such as "05-Mar-yyyy" is checked as dd-MMM-yyyy; any other
            // length is checked as d-MMM-yyyy, which accepts a one-digit day.
            if (txtFromDate.Text.Length == 11)
            { 
                chkDatefld = Move.ValidateDate(txtFromDate.Text, "dd-MMM-yyyy");
            }
            else
            {
                chkDatefld = Move.ValidateDate(txtFromDate.Text, "d-MMM-yyyy");
            }
            if (chkDatefld == true)
            {

                var currentTime = System.DateTime.Now;
                // The timestamp uses a 12-hour clock (hh). Appended to UserId, it forms the url
                // key that suffixes the session entries below and is recorded with the criteria by
                // InsertTimeStamp.
                string Time = System.Convert.ToString(currentTime.ToString("yyyyMMMddhhmmss"));
                string url = Session["UserId"] + Time;
                insertStamp.InsertTimeStamp(ConfigurationSettings.AppSettings["ConnectionString"], url, criteria);

                // The human-readable criteria summary joins every group's name list, empty ones
                // included, and is trimmed before it is stored.
                criteria1 = Brandnames + " " + Flavournames + " " + Itemsizenames + " " + ItemClassnames + " " + ItemGroupnames + " " + ItemTypenames + " " + Divisionnames + " " + Itemnames + " " + Distributornames + " " + Branchnames;
                Int32 cnt = getRowsCount();
                // The stored count is one more than the number of row groupings.
                Session["rowGroupCnt"] = cnt + 1;
                // The call text is only stored in session here, not executed. Single quotes in the
                // date are doubled so it stays inside its literal.
                string strSql = query = "exec prStockAnalysis '" + rgrp + "','" + cgrp + "','" + url + "','" + txtFromDate.Text.Replace("'", "''") + "', '" + Session["UserId"].ToString() + "'";
                Session["ReportTitle"] = "STOCK SUMMARY";
                Session["wClause"] = frDate;
                Session["ControlHead"] = RowsColumns_Names;
                Session["strSql"] = strSql;
                Session["Criteria"] = criteria1.Trim();
                Session["Top"] = "";
                Session["hClause"] = "";
                Session["sort"] = "";

                // These url-suffixed keys keep this report's settings apart from other reports
                // generated in the same session.
                Session["ControlId" + url] = "503";
                Session["fvWhere" + url] = contents;
                Session["fvrowGrp" + url] = rgrp;
                Session["fvcolGrp" + url] = cgrp;
                Session["fvOrderby" + url] = "";
                Session["fvHClause" + url] = "";
                Session["fvData" + url] = "";
                Session["fvInvTp" + url] = "";
                Session["selection" + url] = "ROW:" + rgrp + " COL:" + cgrp + " WHERE:" + contents + " FRDT:\"" + txtFromDate.Text + "\"";
                var sessionID = Session.SessionID;
                // rowGroup and colGroup hold the values getRows and getColumns set during this
                // request.
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], sessionID, (string)Session["UserId"], "Stock Analysis Report Generated By Taking At Row: " + rowGroup + " At Column: " + colGroup + " WhereClause: " + criteria, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

               Session["frurl"] = url;
                // Setting view index 1 raises mvStock_ActiveViewChanged, which registers the
                // seturl client script.
                mvStock.ActiveViewIndex = 1;

            }

            else
            {
                lblDateMessage.Text = "Invalid Date, Enter date in 'dd-MMM-yyyy' format";
            }
        }
        catch (OdbcException oe)
        {
            exp.WriteToLog(" PrimaryTarget.aspx.cs :btnGenrate_Click()", oe.ToString());
        }
        finally
        {
            // Closes con or con1 if an exception left either open, for example partway through
            // getRows.
            if (con.State == ConnectionState.Open)
                con.Close();
            if (con1.State == ConnectionState.Open)
                con1.Close();
        }
    }

    /// <summary>
    /// Wraps a value in double quotes and doubles any embedded double quote, so ab"c becomes
    /// "ab""c".
    /// </summary>
    private static string QuoteId(string value)
    {
        return "\"" + value.Replace("\"", "\"\"") + "\"";
    }

    /// <summary>
    /// Returns count question marks joined by commas: 3 gives "?,?,?" and 0 gives an empty string.
    /// </summary>
    private static string GetPlaceholders(int count)
    {
        string[] marks = new string[count];
        for (int i = 0; i < count; i++)
        {
            marks[i] = "?";
        }
        return string.Join(",", marks);
    }

    /// <summary>
    /// Looks up the Parameter for each row grouping by its display text and joins the results with
    /// commas; items with no match add nothing. Two items mapping to P1 and P2 give "P1,P2", and no
    /// matches give " ".
    /// </summary>
    protected string getRows()
    {
        con.Open();
        foreach (ListItem li in lstRows.Items)
        {
            if (lstRows.Items.IndexOf(li) >= 0)
            {
                if (lstRows.Items.IndexOf(li) <= lstRows.Items.Count)
                {
                    string selQuery = "select Parameter from ReportControlMaster where ControlName =?";
                    OdbcCommand cmdselQuery = new OdbcCommand(selQuery, con);
                    cmdselQuery.Parameters.AddWithValue("@ControlName", li.Text);
                    OdbcDataReader rsselQuery = cmdselQuery.ExecuteReader();
                    while (rsselQuery.Read())
                    {
                        rowGroup = rowGroup + rsselQuery["Parameter"].ToString() + ",";
                    }

                }
            }
        }
        con.Close();
        if (rowGroup == null)
        {
            rowGroup = " ";
        }
        else
        {
            // Removes the comma left after the last appended parameter.
            rowGroup = rowGroup.Substring(0, rowGroup.Length - 1);
        }
        return rowGroup;
    }

    /// <summary>
    /// Same as getRows but for lstColumns, building colGroup.
    /// </summary>
    protected string getColumns()
    {
        con.Open();
        foreach (ListItem li in lstColumns.Items)
        {
            if (lstColumns.Items.IndexOf(li) >= 0)
            {
                if (lstColumns.Items.IndexOf(li) <= lstColumns.Items.Count)
                {
                    string selQuery = "select Parameter from ReportControlMaster where ControlName =?";
                    OdbcCommand cmdselQuery = new OdbcCommand(selQuery, con);
                    cmdselQuery.Parameters.AddWithValue("@ControlName", li.Text);
                    OdbcDataReader rsselQuery = cmdselQuery.ExecuteReader();
                    while (rsselQuery.Read())
                    {
                        colGroup = colGroup + rsselQuery["Parameter"].ToString() + ",";
                    }
                }
            }
        }
        con.Close();
        if (colGroup == null)
        {
            colGroup = " ";
        }
        else
        {
            colGroup = colGroup.Substring(0, colGroup.Length - 1);
        }
        return colGroup;
    }

    /// <summary>
    /// The list text and the grpList Name use the same "Criteria:  Value" form with two spaces.
    /// That shared form lets FindByText reject duplicates and lets btnRemoveCriteria_Click find the
    /// row by key.
    /// </summary>
    protected void btnAddCriteria_Click(object sender, System.EventArgs e)
    {
        if (lstCriteria.Items.FindByText(ddlCriteria.SelectedItem.Text + ":  " + ddlValue.SelectedItem.Text) == null &&
            ddlCriteria.SelectedItem.Text != "Select Filter" && ddlValue.SelectedItem.Text != "Select Value")
        {
            lstCriteria.Items.Add(ddlCriteria.SelectedItem.Text + ":  " + ddlValue.SelectedItem.Text);
            dataTable = (DataTable)Session["grpList"];
            DataRow dr;
            dr = dataTable.NewRow();
            // GroupID stores the criterion's Parameter (such as BRAND), which btnGenrate_Click
            // matches against its group names; id stores the chosen value's Id.
            dr["GroupID"] = ddlCriteria.SelectedValue.ToString();
            dr["Name"] = ddlCriteria.SelectedItem.Text + ":  " + ddlValue.SelectedItem.Text;
            dr["id"] = ddlValue.SelectedValue.ToString();
            dataTable.Rows.Add(dr);
            Session["grpList"] = dataTable;
        }
    }

    /// <summary>
    /// Removes the criterion from grpList by its primary key, the displayed text, and then from
    /// lstCriteria by the same text.
    /// </summary>
    protected void btnRemoveCriteria_Click(object sender, System.EventArgs e)
    {
        if (lstCriteria.SelectedIndex != -1)
        {
            dataTable = (DataTable)Session["grpList"];
            DataRow dr = dataTable.Rows.Find(lstCriteria.SelectedItem.Text);
            dataTable.Rows.Remove(dr);
            Session["grpList"] = dataTable;
            lstCriteria.Items.Remove(lstCriteria.SelectedItem.Text);
        }
    }

    /// <summary>
    /// Rebinds the value dropdown from the session tables cached in Page_Load, chosen by the
    /// criterion's Parameter. Every source exposes Name and Id columns, so the same binding works
    /// for all of them.
    /// </summary>
    protected void ddlCriteria_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        string val = ddlCriteria.SelectedItem.Text;
        dt = (DataTable)Session["table"];
        dtUsermst = (DataTable)Session["UserMst"];
        DataView dvtable = new DataView(dt);
        DataView dvUsermst = new DataView(dtUsermst);

        dtItem = (DataTable)Session["ItemMst"];
        DataView dvItem = new DataView(dtItem);

        dtUserCust = (DataTable)Session["UserCust"];

         dtUserDiv = (DataTable)Session["UserDiv"];

        DataView dvUserCust = new DataView(dtUserCust);
        DataView dvUserDiv = new DataView(dtUserDiv);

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
                string criteria = ddlCriteria.SelectedValue.ToString();
                if (criteria == "FLAVOUR" || criteria == "ITEMGROUP" || criteria == "BRAND" || criteria == "ITEMTYPE" ||
                        criteria == "ITEMCLASS" || criteria == "ITEMSIZE")
                {
                    Session["ErrorPosition"] = "Before Sort IF Else";
                    dvtable.Sort = "Name";
                    Session["ErrorPosition"] = "Before RowFilter IF Else";
                    // The groupid filter keeps only subgroups belonging to the chosen attribute;
                    // for example BRAND shows only BRAND subgroups.
                    dvtable.RowFilter = "groupid='" + ddlCriteria.SelectedValue.ToString() + "'";
                    Session["ErrorPosition"] = "Before DataSource IF Else";
                    ddlValue.DataSource = dvtable;
                    Session["ErrorPosition"] = "Before Inside IF Else";

                }


                if (criteria == "CUSTOMERCLASS" || criteria == "CUSTOMERGROUP" || criteria == "LICENCETYPE" ||
                        criteria == "OCTROIZONE" || criteria == "BRANCH")
                    {
                        Session["ErrorPosition"] = "Before Sort IF Else";
                        dvUserCust.Sort = "Name";
                        Session["ErrorPosition"] = "Before RowFilter IF Else";
                        dvUserCust.RowFilter = "groupid='" + ddlCriteria.SelectedValue.ToString() + "'";
                        Session["ErrorPosition"] = "Before DataSource IF Else";
                        ddlValue.DataSource = dvUserCust;
                        Session["ErrorPosition"] = "Before Inside IF Else";

                    }

                if (criteria == "DIVISION")
                    {
                        Session["ErrorPosition"] = "Before Sort IF Else";
                        dvUserDiv.Sort = "Name";
                        Session["ErrorPosition"] = "Before RowFilter IF Else";
                        dvUserDiv.RowFilter = "groupid='" + ddlCriteria.SelectedValue.ToString() + "'";
                        Session["ErrorPosition"] = "Before DataSource IF Else";
                        ddlValue.DataSource = dvUserDiv;
                        Session["ErrorPosition"] = "Before Inside IF Else";

                    }
               
                
            }
        

        ddlValue.DataTextField = "Name";
        ddlValue.DataValueField = "Id";
        ddlValue.DataBind();
    }

    /// <summary>
    /// Counts the items in lstRows; btnGenrate_Click stores this count plus one.
    /// </summary>
    protected int getRowsCount()
    {
        int cnt = 0;
        foreach (ListItem li in lstRows.Items)
        {

            if (lstRows.Items.IndexOf(li) >= 0)
            {
                if (lstRows.Items.IndexOf(li) <= lstRows.Items.Count)
                {
                    cnt++;
                }
            }
        }
        return cnt;
    }

    /// <summary>
    /// Passing true moves the selected row grouping up; the down buttons pass false.
    /// </summary>
    protected void btnRowsUP_Click(object sender, EventArgs e)
    {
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
    /// Moves list data from the column list to the row list through the Report helper.
    /// </summary>
    protected void btnColToRow_Click(object sender, EventArgs e)
    {
        Move.moveListData(lstColumns, lstRows);
    }

    protected void btnRowToCol_Click(object sender, EventArgs e)
    {
        Move.moveListData(lstRows, lstColumns);
    }

    /// <summary>
    /// Clears every selection, restores today's date and rebinds the full grouping list. It also
    /// empties grpList, so lstCriteria and the session criteria table stay in step.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        lstGroup.SelectedIndex = -1;
        ddlCriteria.SelectedIndex = -1;
        ddlValue.DataSource = null;
        ddlValue.DataBind();
        ddlValue.Items.Clear();
        ddlValue.Items.Insert(0, "Select Value");
        lstRows.Items.Clear();
        lstColumns.Items.Clear();
        lstCriteria.Items.Clear();

        txtFromDate.Text = "";


        DateTime serverDate = DateTime.Today;
        txtFromDate.Text = serverDate.Day.ToString().PadLeft(2, '0') + "-" + rpt.getMonthInWords(serverDate.Month) + "-" + serverDate.Year.ToString();


        query = "SELECT distinct ControlName,Parameter from reportcontrolmaster,GROUPAPPLICABILITY where GROUPAPPLICABILITY.GroupId = Reportcontrolmaster.controlid and GROUPAPPLICABILITY.Applicable = 'ITEM' and reportcontrolmaster.IsApplicable='1' order by reportcontrolmaster.controlname";
        ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"],"Category", query);

        DataView _dataView = new DataView();
        _dataView = ds.Tables["Category"].DefaultView;
        _dataView.Sort = ds.Tables["Category"].Columns[0].ToString();

        lstGroup.DataSource = _dataView;
        lstGroup.DataTextField = "ControlName";
        lstGroup.DataValueField = "Parameter";
        lstGroup.DataBind();
        // The rows are cleared on the table object held in session, so the next btnGenrate_Click
        // sees no criteria.
        dataTable = (DataTable)Session["grpList"];
        if (dataTable.Rows.Count > 0)
        {
            dataTable.Rows.Clear();
        }
    }

    protected void btnBack_Click(object sender, EventArgs e)
    {
        mvStock.ActiveViewIndex = 0;
    }

    /// <summary>
    /// Only the switch to the report view registers the startup call to the client function seturl.
    /// </summary>
    protected void mvStock_ActiveViewChanged(object sender, EventArgs e)
    {
        if (mvStock.ActiveViewIndex == 1)
        {
            ScriptManager.RegisterStartupScript(this.Page, GetType(), "Scripturl", "seturl()", true);
        }
    }
    #endregion
}
