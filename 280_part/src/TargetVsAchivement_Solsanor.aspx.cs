/*
 * Drives a target-versus-achievement report setup page. The first load fills the group list, the
 * filter dropdowns and several lookup tables from the database over ODBC, and caches those tables
 * in Session for later postbacks; every request also reads the first month of the financial year
 * from settings. The user moves group items into row and column lists, adds filter criteria that
 * are kept in a Session table keyed by display text, and picks a date-range option that fills the
 * from and to labels. Generate checks the target type against the criteria and turns the criteria
 * into SQL filter fragments. It then builds a stored-procedure call string and a set of Session
 * values keyed by user id plus a timestamp, and switches the MultiView to its second view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;


public partial class TargetVsAchivement_Solsanor : System.Web.UI.Page
{
    public TargetVsAchivement_Solsanor()
    {
    }

    string contents;
    string query;
    int TargetFromDay;
    int year;
    int Remain;
    int month;
    int ToDateYear;
    int ToDateRemain;
    int ToDateMonth;
    /// <summary>
    /// Shared by every lookup in Page_Load, which builds a fresh adapter and DataSet for each
    /// query. Only the Session copies of the resulting tables outlive the request.
    /// </summary>
    DataSet dsCriteria;
    OdbcDataAdapter daCriteria;
    /// <summary>
    /// Opened and closed around each block of database work. getRows and getColumns call Open
    /// themselves, so the connection has to be closed when they run.
    /// </summary>
    OdbcConnection con;
    DataTable dtCr;
    /// <summary>
    /// Set by getRowsCount. btnGenrate declares a local of the same name, which hides this field
    /// there.
    /// </summary>
    int rowGroupCnt;
    /// <summary>
    /// Month number that starts the financial year, read from settings id FIRSTMONTH on every
    /// request. It is used in the DateTime constructors in cmbOption_SelectedIndexChanged, which
    /// need a value from 1 to 12.
    /// </summary>
    int FirstMonth;
    /// <summary>
    /// colGroup and rowGroup collect comma-separated Parameter codes. A new page object is created
    /// per request, so both start null, and getRows and getColumns rely on that null to detect an
    /// empty list.
    /// </summary>
    string colGroup;
    string rowGroup;
    string strLoginId;
    /// <summary>
    /// dtset only hosts the GroupList table. Handlers read that table back from Session["grpList"],
    /// because field values do not survive between requests.
    /// </summary>
    DataSet dtset;
    DataTable dataTable;
    DataTable dtUsermst;
    DataTable dtItem;
    DataTable dtDistributor;
    DataTable dtSalesman;
    /// <summary>
    /// t is today's date at the start of the request, and t1 is scratch space for working out month
    /// boundaries.
    /// </summary>
    DateTime t;
    DateTime t1;

    /// <summary>
    /// Receives the group-list lookup from GenClass.FillCombo on first load and on reset.
    /// </summary>
    DataSet ds = new DataSet();
    GenClass genObj = new GenClass();
    DataTable dt = new DataTable();
    /// <summary>
    /// WHERE fragments chosen from Session settings. An empty string means no filter is added to
    /// the SUBGROUPMASTER query.
    /// </summary>
    string strSelDivision = "";
    string strSelUserArea = "";
    string strSelUserDivision = "";
    DataTable dtUserCust = new DataTable();
    DataTable dtUserDiv = new DataTable();
    /// <summary>
    /// Report helper used for month words, date validation and moving or reordering list items.
    /// </summary>
    Report Move = new Report();
    /// <summary>
    /// Used only for writing log entries.
    /// </summary>
    Export exp = new Export();
    GenClass insertStamp = new GenClass();

    /// <summary>
    /// Builds the connection and today's date on every request, fills the controls and Session
    /// caches only on the first load, and reads FirstMonth on every request.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e)
    {
        // These breadcrumb values are overwritten as the work proceeds, so the last one written
        // names the step that was reached.
        Session["ErrorLocation"] = "TargetVsAchievement ASPX.CS, Page_Load Event";
        Session["ErrorPosition"] = "Before OdbcConnection";
        con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        t = DateTime.Today;
        // Overwritten with the first of the current month on first load; on postbacks it stays the
        // first of January.
        t1 = new DateTime(t.Year, 1, 1);

        lblDateMessage.Text = "";

        if (this.Page.IsPostBack == false)
        {

            // The heading is looked up by the page's file name taken from the request path.
            lblHeading.Text = genObj.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0);

            // Only the display texts come from GenClass. btnGenrate compares SelectedValue against
            // CUSTOMER, DISTRIBUTOR and SALESMAN.
            rdoTarget.Items[0].Text = genObj.getLabelName("PARTY");
            rdoTarget.Items[1].Text = genObj.getLabelName("DISTRIBUTOR");
            rdoTarget.Items[2].Text = genObj.getLabelName("SALESMAN");



            // The default range is the current calendar month. The from label uses t1.Day, which
            // is 1 with no leading zero, so it is 10 characters long and btnGenrate validates it
            // with the d-MMM-yyyy format.
            t1 = new DateTime(t.Year, t.Month, 1);
            lblFromDt.Text = t1.Day + "-" + Move.getMonthInWords(t1.Month) + "-" + t1.Year;
            t1 = t1.AddMonths(1);
            // Adding a month and stepping back a day gives the last day of the current month, e.g.
            // 30 for a 30-day month; DaysInMonth below yields the same number.
            t1 = t1.AddDays(-1);
            lblToDt.Text = DateTime.DaysInMonth(t1.Year, t1.Month) + "-" + Move.getMonthInWords(t1.Month) + "-" + t1.Year.ToString();

            query = "";
            // Unlike the criteria query further down, the group list also offers the period
            // controls MONTH, QUARTER, HALFYEAR and YEAR as row or column groups.
            query = "SELECT distinct ControlName,Parameter from reportcontrolmaster where Reportcontrolmaster.controlid in ('DISTRIBUTOR','BRANCH','DIVISION','BRAND','MONTH','QUARTER','HALFYEAR','YEAR','SALESMAN','CUSTOMER') and reportcontrolmaster.IsApplicable='1' order by reportcontrolmaster.controlname";
            ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Category", query);
            DataView dv = new DataView();
            dv = ds.Tables["Category"].DefaultView;
            // Sorts by the first column of the result, which is ControlName.
            dv.Sort = ds.Tables["Category"].Columns[0].ToString();
            lstGroup.DataSource = dv;
            lstGroup.DataTextField = "ControlName";
            lstGroup.DataValueField = "Parameter";
            lstGroup.DataBind();

            Session["GroupID"] = dv;
            con.Open();

            strLoginId = (string)Session["LoginId"];

            OdbcCommand cmdAreaId;
            // ODBC binds '?' markers by position, so the parameter name is not used. A missing
            // LoginId is sent as an empty string.
            cmdAreaId = new OdbcCommand("select AreaId from UserMaster where id=?", con);
            cmdAreaId.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
            string strUserAreavalue = (string)cmdAreaId.ExecuteScalar();

            query = "SELECT distinct ControlName,Parameter from reportcontrolmaster where Reportcontrolmaster.controlid in ('DISTRIBUTOR','BRANCH','DIVISION','BRAND','SALESMAN','CUSTOMER') and reportcontrolmaster.IsApplicable='1' order by reportcontrolmaster.controlname";
            daCriteria = new OdbcDataAdapter(query, con);
            dsCriteria = new DataSet();
            // A CommandTimeout of 0 removes the time limit, so the fill waits until the query
            // finishes.
            daCriteria.SelectCommand.CommandTimeout = 0;
            daCriteria.Fill(dsCriteria, "myGroup");
            dtCr = dsCriteria.Tables["myGroup"];



            // btnGenrate reads this table back from Session.
            Session["dtCra"] = dtCr;

            ddlCriteria.DataSource = dsCriteria.Tables["myGroup"];
            ddlCriteria.DataTextField = "ControlName";
            ddlCriteria.DataValueField = "Parameter";
            ddlCriteria.DataBind();

            // Index 0 holds a placeholder. btnAddCriteria skips adding a criterion while the value
            // list still shows "Select Value".
            ddlCriteria.Items.Insert(0, "Select Filter");
            ddlValue.Items.Insert(0, "Select Value");

            // With no selected division, every SUBGROUPMASTER row is loaded. Otherwise only
            // subgroups that share an item with the selected subgroup are loaded.
            if (Session["SelDevision"].ToString() == "")
                strSelDivision = "";
            else
                strSelDivision = "where id in (select subgroupid from itemdetails where itemid in (select itemid from itemdetails where subgroupid=?))";

            query = "Select DISTINCT * From SUBGROUPMASTER " + strSelDivision + "";
            daCriteria = new OdbcDataAdapter(query, con);
            if (strSelDivision != "")
                daCriteria.SelectCommand.Parameters.AddWithValue("@SelDivision", Session["SelDevision"].ToString());
            dsCriteria = new DataSet();
            daCriteria.SelectCommand.CommandTimeout = 0;
            daCriteria.Fill(dsCriteria, "SUBGROUPMASTER");
            dt = dsCriteria.Tables["SUBGROUPMASTER"];
            // Session["table"] is the source ddlCriteria_SelectedIndexChanged uses for the
            // item-related groups FLAVOUR, ITEMGROUP, BRAND, ITEMTYPE, ITEMCLASS and ITEMSIZE.
            Session["table"] = dt;

            if (Session["UserAreaID"].ToString() == "")
                strSelUserArea = "";
            else
            {
                // Keeps subgroups linked to customers whose area falls under one of the user's
                // mapped areas. An area matches when its AreaParentId text contains the mapped
                // area id, through LIKE '%id%'.
                strSelUserArea = "where id in (select subgroupid from customerdetails where customerid in (select CustomerId from PCustomer,(select areaid from AreaParentList,(select userareaid from UserAreaMapping where UserId =?) as a where AreaParentId like  '%' + a.UserAreaId + '%') as usermultiarea where PCustomer.AREAID = usermultiarea.Areaid))";

            }

            query = "Select DISTINCT * From SUBGROUPMASTER " + strSelUserArea + "";
            daCriteria = new OdbcDataAdapter(query, con);
            if (strSelUserArea != "")
                daCriteria.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
            dsCriteria = new DataSet();
            daCriteria.SelectCommand.CommandTimeout = 0;
            daCriteria.Fill(dsCriteria, "SUBGROUPMASTER1");
            dtUserCust = dsCriteria.Tables["SUBGROUPMASTER1"];
            Session["ErrorPosition"] = "Total Record For table "; exp.WriteToLog("Stock Analysis ", dtUserCust.Rows.Count.ToString());
            // UserCust is the source for CUSTOMERCLASS, CUSTOMERGROUP, LICENCETYPE, OCTROIZONE and
            // BRANCH values.
            Session["UserCust"] = dtUserCust;

            //--------------- Division

            if (Session["SelDevision"].ToString() == "")
                strSelUserDivision = "";
            else
                strSelUserDivision = " where id in (select distinct DivisionId from branchdivisionitem where itemid in (select itemid from itemdetails where subgroupid=?))";

            // The division variant keeps SUBGROUPMASTER ids that appear as DivisionId in
            // BRANCHDIVISIONITEM for items of the selected subgroup. Its rows feed the DIVISION
            // values.
            query = "Select DISTINCT * From SUBGROUPMASTER " + strSelUserDivision + "";
            daCriteria = new OdbcDataAdapter(query, con);
            if (strSelUserDivision != "")
                daCriteria.SelectCommand.Parameters.AddWithValue("@SelDivision", Session["SelDevision"].ToString());
            dsCriteria = new DataSet();
            daCriteria.SelectCommand.CommandTimeout = 0;
            daCriteria.Fill(dsCriteria, "SUBGROUPMASTER2");
            dtUserDiv = dsCriteria.Tables["SUBGROUPMASTER2"];
            Session["ErrorPosition"] = "Total Record For table "; exp.WriteToLog("Stock Analysis ", dtUserDiv.Rows.Count.ToString());
            Session["UserDiv"] = dtUserDiv;


            // Users of type 2 to 5. ddlCriteria_SelectedIndexChanged filters this table to Type=4
            // for CUSTOMER and Type=5 for SUPPLIER.
            query = "Select * from usermaster where type > 1 and type<6 ";
            daCriteria = new OdbcDataAdapter(query, con);
            dsCriteria = new DataSet();
            daCriteria.SelectCommand.CommandTimeout = 0;
            daCriteria.Fill(dsCriteria, "USERMASTER");
            dtUsermst = dsCriteria.Tables["USERMASTER"];
            Session["UserMst"] = dtUsermst;

            //--------------------------Fill Item datatable with item, and items Alias---------------------------------
            query = "SELECT Id, Alias AS Name FROM ITEMMASTER ";
            daCriteria = new OdbcDataAdapter(query, con);
            dsCriteria = new DataSet();
            daCriteria.SelectCommand.CommandTimeout = 0;
            daCriteria.Fill(dsCriteria, "ITEMMASTER");
            dtItem = dsCriteria.Tables["ITEMMASTER"];
            Session["ItemMst"] = dtItem;

            // Distributors in the login's mapped areas. An inactive one gets " (CLOSED)" after its
            // trimmed name. Because the CASE has no ELSE, any isActive value other than 0 or 1
            // gives a NULL name.
            query = "SELECT CASE WHEN isActive = 1 then DISTRIBUTOR when isActive = 0 then RTRIM(DISTRIBUTOR) + ' (CLOSED)' end as Name,DISTRIBUTORID AS ID FROM PDISTRIBUTOR WHERE AREAID IN (SELECT AreaId FROM AreaParentList ,(select userareaid from UserAreaMapping where UserId =?) as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%')  ORDER BY DISTRIBUTOR";
            daCriteria = new OdbcDataAdapter(query, con);
            daCriteria.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
            dsCriteria = new DataSet();
            daCriteria.SelectCommand.CommandTimeout = 0;
            daCriteria.Fill(dsCriteria, "Distributor");
            dtDistributor = dsCriteria.Tables["Distributor"];
            Session["ErrorPosition"] = "Total Record For Distributor "; exp.WriteToLog("Tareget Vs Achievement ", dtDistributor.Rows.Count.ToString());
            Session["Distributor"] = dtDistributor;

            // Salesmen are type 2 users found among the children that fnGetUserChildren returns
            // for the login.
            query = "Select * from usermaster where type = 2 and id in (select usercode from fnGetUserChildren (?))";
            daCriteria = new OdbcDataAdapter(query, con);
            daCriteria.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
            dsCriteria = new DataSet();
            daCriteria.SelectCommand.CommandTimeout = 0;
            daCriteria.Fill(dsCriteria, "Salesman");
            dtSalesman = dsCriteria.Tables["Salesman"];
            Session["ErrorPosition"] = "Total Record For Salesman "; exp.WriteToLog("Tareget Vs Achievement ", dtSalesman.Rows.Count.ToString());
            Session["Salesman"] = dtSalesman;


            // The criteria table stored as grpList. Its columns are GroupId (the filter's
            // Parameter), Name (the display text) and ID (the chosen value's id).
            dtset = new DataSet();
            dataTable = dtset.Tables.Add("GroupList");
            dataTable.Columns.Add("GroupId", typeof(string));
            dataTable.Columns.Add("Name", typeof(string));
            dataTable.Columns.Add("ID", typeof(string));

            // Name is the primary key, so btnRemoveCriteria can find a row by its list text and a
            // second row with the same text is refused.
            DataColumn[] PrimaryKeyColumns = new DataColumn[1];
            PrimaryKeyColumns[0] = dataTable.Columns[1];
            dataTable.PrimaryKey = PrimaryKeyColumns;

            Session["grpList"] = dataTable;

            con.Close();
        }

        // Runs on every request, because FirstMonth is a field and is lost between requests. An
        // OdbcException is only logged and leaves FirstMonth at 0.
        try
        {
            con.Open();
            Session["ErrorPosition"] = "After OdbcConnection";
            OdbcCommand cmdMonth = new OdbcCommand("select name from settings where id='FIRSTMONTH'", con);
            // Only OdbcException is caught, so a settings value that is not numeric makes
            // int.Parse throw out of Page_Load.
            FirstMonth = int.Parse(cmdMonth.ExecuteScalar().ToString());
            
            con.Close();
            Session["ErrorPosition"] = "After ExecuteNonQuery";
        }
        catch (OdbcException er)
        {
            exp.WriteToLog("TargetVsAchievement ASPX.CS, Page_Load Event", er.ToString());
        }

    }

    /// <summary>
    /// Moves the selected group from the available list to the row list.
    /// </summary>
    protected void btnAddRows_Click(object sender, System.EventArgs e)
    {
        if (lstGroup.SelectedIndex != -1)
        {
            ListItem itm = new ListItem(lstGroup.SelectedItem.Text, lstGroup.SelectedItem.Value);
            lstRows.Items.Add(itm);
            // ListItem equality compares Text and Value, so removing a newly built item with the
            // same text and value removes the selected item.
            lstGroup.Items.Remove(itm);
        }

    }

    protected void btnAddCol_Click(object sender, System.EventArgs e)
    {
        if (lstGroup.SelectedIndex != -1)
        {
            ListItem itm = new ListItem(lstGroup.SelectedItem.Text, lstGroup.SelectedItem.Value);

            // CHALAN and VOUCHER may be placed as rows but are refused as columns, with a message.
            if (lstGroup.SelectedItem.Value == "CHALAN" || lstGroup.SelectedItem.Value == "VOUCHER")
            {
                lblDateMessage.Text = lstGroup.SelectedItem.Text + " Cannot Be Selected In Column";
                return;
            }


            lstColumns.Items.Add(itm);
            lstGroup.Items.Remove(itm);
        }
    }

    /// <summary>
    /// Returns the selected row group to the available list and rebinds that list in alphabetical
    /// order.
    /// </summary>
    protected void btnRemoveRow_Click(object sender, System.EventArgs e)
    {
        if (lstRows.SelectedIndex != -1)
        {
            ListItem itm = new ListItem(lstRows.SelectedItem.Text, lstRows.SelectedItem.Value);
            lstRows.Items.Remove(itm);
            lstGroup.Items.Add(itm);


            DataTable dt = new DataTable();

            dt.Columns.Add("ControlName", typeof(string));
            dt.Columns.Add("Parameter", typeof(string));

            foreach (ListItem li in lstGroup.Items)
            {
                dt.Rows.Add(li.Text.ToString(), li.Value.ToString());
            }

            // The sort takes effect because binding a DataTable enumerates its default view. The
            // text and value field names set on first load stay on lstGroup.
            dt.DefaultView.Sort = "ControlName";

            lstGroup.DataSource = dt;
            lstGroup.DataBind();


        }
    }

    /// <summary>
    /// Same as btnRemoveRow_Click, but for the column list.
    /// </summary>
    protected void btnRemoveCol_Click(object sender, System.EventArgs e)
    {
        if (lstColumns.SelectedIndex != -1)
        {
            ListItem itm = new ListItem(lstColumns.SelectedItem.Text, lstColumns.SelectedItem.Value);
            lstGroup.Items.Add(itm);
            lstColumns.Items.Remove(itm);

            DataTable dt = new DataTable();

            dt.Columns.Add("ControlName", typeof(string));
            dt.Columns.Add("Parameter", typeof(string));

            foreach (ListItem li in lstGroup.Items)
            {
                dt.Rows.Add(li.Text.ToString(), li.Value.ToString());
            }

            dt.DefaultView.Sort = "ControlName";

            lstGroup.DataSource = dt;
            lstGroup.DataBind();
        }
    }

    /// <summary>
    /// Checks the target against the criteria, builds the filter and date clauses, validates the
    /// dates, then stores everything the report view needs in Session and switches to view 1.
    /// </summary>
    protected void btnGenrate_Click(object sender, System.EventArgs e)
    {
        string target = "";

        string header = "";


        string fromDate, toDate;

        toDate = lblToDt.Text;
        fromDate = lblFromDt.Text;
        header = "FOR THE PERIOD " + fromDate + " TO " + toDate + "";

        dataTable = (DataTable)Session["grpList"];
        dtCr = (DataTable)Session["dtCra"];
        string grpId = "";
        string strBrandIN = "";
        string strSubgrpId = "";
        string strSubgrp = "";
        string strDistributorIN = "";
        string strCustomerIN = "";
        string strBrandStr = "";
        string strBranchIN = "";
        string strBranchStr = "";
        string strBranchItem = "";
        string strDivisionIN = "";
        string strDivisionStr = "";
        string strDistributorStr = "";
        string strCustomerStr = "";
        string strCustomerName = "";
        string strSalesmanIN = "";
        string strSalesmanStr = "";
        string strSalesmanName = "";
        string strDistID = "";
        string strCusID = "";
        string strLocIN = "";
        string strLocStr = "";
        string strUserIN = "";
        string strSupplierId = "";
        string strSupplier = "";
        string strSubGrp = "";
        DataRow[] foundRows;
        dtCr.Select(null);

        // A customer target may not be combined with salesman or distributor criteria. The two
        // checks that follow apply the same rule to the other two targets, and each conflict stops
        // with a message.
        if (rdoTarget.SelectedValue == "CUSTOMER")
        {
            if (dataTable.Select("GroupId = 'SALESMAN' or GroupId = 'DISTRIBUTOR'").Length > 0)
            {
                lblDateMessage.Text = "Select Criteria As " + rdoTarget.SelectedItem.Text + " Target Of " + rdoTarget.SelectedItem.Text;
                return;
            }
        }

        if (rdoTarget.SelectedValue == "DISTRIBUTOR")
        {
            if (dataTable.Select("GroupId = 'SALESMAN' or GroupId = 'CUSTOMER'").Length > 0)
            {
                lblDateMessage.Text = "Select Criteria As " + rdoTarget.SelectedItem.Text + " Target Of " + rdoTarget.SelectedItem.Text;
                return;
            }
        }

        if (rdoTarget.SelectedValue == "SALESMAN")
        {
            if (dataTable.Select("GroupId = 'DISTRIBUTOR' or GroupId = 'CUSTOMER'").Length > 0)
            {
                lblDateMessage.Text = "Select Criteria As " + rdoTarget.SelectedItem.Text + " Target Of " + rdoTarget.SelectedItem.Text;
                return;
            }
        }

        // Sorting by GroupId then Name keeps values of the same kind together. Column 0 is
        // GroupId, 1 is Name and 2 is ID.
        foundRows = dataTable.Select(null, "GroupId ASC,Name ASC");
        int i;
        for (i = 0; i <= foundRows.GetUpperBound(0); i++)
        {
            if (foundRows[i][0].ToString() == "BRAND")
            {
                // Each id is wrapped in double quotes, with any inner double quote doubled, and
                // followed by ", ". For example, ids 7 and 9 give "\"7\", \"9\", ".
                strSubgrpId = strSubgrpId + "\"" + foundRows[i][2].ToString().Replace("\"", "\"\"") + "\", ";
                // grpId receives "\"BRAND\", " only once. After the first append the string starts
                // with that token, so IndexOf returns 0 and the append is skipped.
                int x = grpId.IndexOf("\"BRAND\"");
                if (x != 0)
                    grpId = grpId + "\"" + foundRows[i][0].ToString() + "\", ";
                int y = strSubgrp.IndexOf("BRAND: ");
                if (y != 0)
                    strSubgrp = strSubgrp + foundRows[i][1].ToString() + ", ";
                else
                    strSubgrp = strSubgrp + foundRows[i][1].ToString().Replace("BRAND: ", "") + ", ";
            }

            if (foundRows[i][0].ToString() == "BRANCH")
            {
                // Branch ids go to strBranchIN, while branch display names are gathered in
                // strDistributorStr for the criteria text.
                strBranchIN = strBranchIN + "\"" + foundRows[i][2].ToString().Replace("\"", "\"\"") + "\", ";
                int x = strBranchStr.IndexOf("BRANCH");
                if (x != 0)
                    strBranchStr = strBranchStr + "\"" + foundRows[i][0].ToString() + "\", ";
                int y = strDistributorStr.IndexOf("BRANCH: ");
                if (y != 0)
                    strDistributorStr = strDistributorStr + foundRows[i][1].ToString() + ", ";
                else
                    strDistributorStr = strDistributorStr + foundRows[i][1].ToString().Replace("BRANCH: ", "") + ", ";
            }

            if (foundRows[i][0].ToString() == "DIVISION")
            {
                strDivisionIN = strDivisionIN + "\"" + foundRows[i][2].ToString().Replace("\"", "\"\"") + "\", ";
                int y = strDivisionStr.IndexOf("DIVISION: ");
                if (y != 0)
                    strDivisionStr = strDivisionStr + foundRows[i][1].ToString() + ", ";
                else
                    strDivisionStr = strDivisionStr + foundRows[i][1].ToString().Replace("DIVISION: ", "") + ", ";
            }

            if (foundRows[i][0].ToString() == "DISTRIBUTOR")
            {
                // Distributor ids go to strLocIN. strDistributorIN only records that at least one
                // distributor was chosen.
                strLocIN = strLocIN + "\"" + foundRows[i][2].ToString().Replace("\"", "\"\"") + "\", ";
                int x = strDistributorIN.IndexOf("DISTRIBUTOR");
                if (x != 0)
                    strDistributorIN = strDistributorIN + "\"" + foundRows[i][0].ToString() + "\", ";
                int y = strLocStr.IndexOf("DISTRIBUTOR: ");
                if (y != 0)
                    strLocStr = strLocStr + foundRows[i][1].ToString() + ", ";
                else
                    strLocStr = strLocStr + foundRows[i][1].ToString().Replace("DISTRIBUTOR: ", "") + ", ";
            }

            if (foundRows[i][0].ToString() == "CUSTOMER")
            {
                strCustomerIN = strCustomerIN + "\"" + foundRows[i][2].ToString().Replace("\"", "\"\"") + "\", ";
                int x = strCustomerStr.IndexOf("CUSTOMER");
                if (x != 0)
                    strCustomerStr = strCustomerStr + "\"" + foundRows[i][0].ToString() + "\", ";
                int y = strCustomerName.IndexOf("CUSTOMER: ");
                if (y != 0)
                    strCustomerName = strCustomerName + foundRows[i][1].ToString() + ", ";
                else
                    strCustomerName = strCustomerName + foundRows[i][1].ToString().Replace("CUSTOMER: ", "") + ", ";
            }

            if (foundRows[i][0].ToString() == "SALESMAN")
            {
                strSalesmanIN = strSalesmanIN + "\"" + foundRows[i][2].ToString().Replace("\"", "\"\"") + "\", ";
                int x = strSalesmanStr.IndexOf("SALESMAN");
                if (x != 0)
                    strSalesmanStr = strSalesmanStr + "\"" + foundRows[i][0].ToString() + "\", ";
                int y = strSalesmanName.IndexOf("SALESMAN: ");
                if (y != 0)
                    strSalesmanName = strSalesmanName + foundRows[i][1].ToString() + ", ";
                else
                    strSalesmanName = strSalesmanName + foundRows[i][1].ToString().Replace("SALESMAN: ", "") + ", ";
            }
        }

        if (strDistributorIN != "")
        {
            // The Substring drops the trailing ", ", so "\"7\", \"9\", " becomes "\"7\", \"9\""
            // inside the IN list.
            strDistID = " DistributorID in (" + strLocIN.Substring(0, strLocIN.ToString().Length - 2) + ")";
        }


        if (strCustomerStr != "")
        {
            // Customer criteria hold user ids, which are mapped to CUSTOMERMASTER ids through its
            // Userid column.
            strCusID = " CustomerID in (select ID from CUSTOMERMASTER where Userid in (" + strCustomerIN.Substring(0, strCustomerIN.ToString().Length - 2) + "))";
        }


        if (strBranchIN != "")
        {
            // Branch criteria restrict items to those listed for the chosen branches in
            // BRANCHDIVISIONITEM.
            strBranchItem = " itemid in (select itemid from BRANCHDIVISIONITEM where BRANCHDIVISIONITEM.BranchId in  (" + strBranchIN.Substring(0, strBranchIN.ToString().Length - 2) + ")) ";
        }


        if (strSalesmanStr != "")
           strUserIN = " UserId in (select ID from UserMaster where id in (" + strSalesmanIN.Substring(0, strSalesmanIN.ToString().Length - 2) + "))";

        strSupplier = " and SupplierId in (select SupplierId from SupplierDetails Where ";
        strSubGrp = " itemid in (select itemid from ItemDetails where ";
        string wSSupplier;

        // Division plus brand keeps items in the chosen brand subgroups that are also in the
        // chosen divisions. Division alone uses only the division test, brand alone only the
        // subgroup test, and with neither the item filter is empty.
        if (strDivisionIN != "")
        {
            if (grpId != "")
                strSubGrp = strSubGrp + " ItemDetails.GroupId in (" + grpId.Substring(0, grpId.ToString().Length - 2) + ") and ItemDetails.SubGroupId in (" + strSubgrpId.Substring(0, strSubgrpId.ToString().Length - 2) + ")) and ITemid in (select itemid from BRANCHDIVISIONITEM where  BRANCHDIVISIONITEM.DivisionId in (" + strDivisionIN.Substring(0, strDivisionIN.ToString().Length - 2) + "))";
            else
                strSubGrp = " ITemid in (select itemid from BRANCHDIVISIONITEM where BRANCHDIVISIONITEM.DivisionId in (" + strDivisionIN.Substring(0, strDivisionIN.ToString().Length - 2) + "))";
        }
        else if (grpId != "")
            strSubGrp = strSubGrp + " ItemDetails.subGroupId in (" + strSubgrpId.Substring(0, strSubgrpId.ToString().Length - 2) + "))";
        else
            strSubGrp = "";

        if (strBrandIN != "")
            strSupplier = strSupplier + " SupplierDetails.GroupId in (" + strBrandIN.Substring(0, strBrandIN.ToString().Length - 2) + ") and SupplierDetails.SubGroupId in (" + strBrandStr.Substring(0, strBrandStr.ToString().Length - 2) + "))";
        else
            strSupplier = "";



        // Each non-empty fragment is joined onto the filter with " and ", in the order
        // distributor, branch, supplier, item group, salesman, customer. For example, a
        // distributor and a salesman criterion give " DistributorID in (...) and  UserId in
        // (...)".
        wSSupplier = strSupplierId;

        if (wSSupplier == "")
            wSSupplier = strDistID;
        else if (strDistID != "")
            wSSupplier = wSSupplier + " and " + strDistID; 

        if (wSSupplier == "")
            wSSupplier = strBranchItem;
        else if (strBranchItem != "")
            wSSupplier = wSSupplier + " and " + strBranchItem;

        if (wSSupplier =="")
            wSSupplier = strSupplier;
        else if (strSupplier != "")
            wSSupplier = wSSupplier + " and " + strSupplier;

        if (wSSupplier == "")
            wSSupplier = strSubGrp;
        else if (strSubGrp != "")
            wSSupplier = wSSupplier + " and " + strSubGrp;

        if (wSSupplier == "")
            wSSupplier = strUserIN;
        else if (strUserIN != "")
            wSSupplier = wSSupplier + " and " + strUserIN;

        if (wSSupplier == "")
            wSSupplier = strCusID;
        else if (strCusID != "")
            wSSupplier = wSSupplier + " and " + strCusID;


        int rowGroupCnt = getRowsCount();
        // Stores the row count plus one.
        Session["rowGroupCnt"] = rowGroupCnt + 1;

        // Both helpers return " " when their list is empty and open the connection themselves.
        string rowGrp = getRows();
        string colGrp = getColumns();

        string cmbValue = rdoTarget.SelectedValue;
        // The combined filter gets a leading "WHERE " for every target except SALESMAN, where it
        // is stored bare.
        if (cmbValue != "SALESMAN")
        {
            wSSupplier = "WHERE " + wSSupplier;
        }


        bool tf = true, vf = true;

        // A length of 11 matches a two-digit day, a three-letter month and a four-digit year, e.g.
        // "dd-MMM-yyyy". The 10-character "1-..." form that Page_Load writes is checked with
        // d-MMM-yyyy instead.
        if (lblFromDt.Text.Length == 11)
        {
            tf = Move.ValidateDate(lblFromDt.Text, "dd-MMM-yyyy");
        }
        else
        {
            tf = Move.ValidateDate(lblFromDt.Text, "d-MMM-yyyy");
        }
        if (lblToDt.Text.Length == 11)
        {
            vf = Move.ValidateDate(lblToDt.Text, "dd-MMM-yyyy");
        }
        else
        {
            vf = Move.ValidateDate(lblToDt.Text, "d-MMM-yyyy");
        }
        string dtClause;
        if (tf == true)
        {
            if (vf == true)
            {
                dtClause = "WHERE VoucherDate>=";

                // Options 0 to 6 store brace-delimited tokens in place of literal dates. Only the
                // last branch embeds the label texts.
                if (cmbOption.SelectedIndex == 0)  //with in this month
                {
                    dtClause += "{frmn} and VoucherDate<={tomn}";
                }

                else if (cmbOption.SelectedIndex == 1)  //With in this year
                {
                    dtClause += "{fryr} and VoucherDate<={toyr}";
                }

                else if (cmbOption.SelectedIndex == 2) //with in past month
                {
                    dtClause += "{frpmn} and VoucherDate<={topmn}";
                }

                else if (cmbOption.SelectedIndex == 3) //with in past year
                {
                    dtClause += "{frpyr} and VoucherDate<={topyr}";
                }

                else if (cmbOption.SelectedIndex == 4) //with in past N Days
                {
                    int nDays;
                    if (!int.TryParse(txtNDays.Text, out nDays))
                    {
                        lblDateMessage.ForeColor = System.Drawing.Color.Red;
                        lblDateMessage.Text = "Enter Valid N Days.";
                        return;
                    }
                    // The day count is embedded as a negative number, so N=30 gives "{frndt,-30 }
                    // and VoucherDate<={tondt,0}".
                    dtClause = dtClause + "{frndt,-" + nDays + " } and VoucherDate<={tondt,0}";
                }

                else if (cmbOption.SelectedIndex == 5) //with in current week
                {
                    dtClause += "{frwk} and VoucherDate<={towk}";
                }

                else if (cmbOption.SelectedIndex == 6) //with in past week
                {
                    dtClause += "{frpwk} and VoucherDate<={topwk}";
                }
                else  //any date range
                {
                    // For a custom range, both label texts are embedded in double quotes.
                    dtClause += "\"" + lblFromDt.Text + "\"  and VoucherDate <= \"" + lblToDt.Text + "\"";

                }

                dtClause = dtClause + " " + strSupplier;

                //Generating header
                string controlHead = "";

                // Turns commas into "WISE ". Rows "A,B" with columns "C" give "AWISE BWISE CWISE
                // ". A list that is " " (empty) adds nothing.
                if (rowGrp != " ")
                {
                    controlHead = rowGrp;
                    controlHead = controlHead.Replace(",", "WISE ");
                    controlHead = controlHead + "WISE ";
                }

                if (colGrp != " ")
                {
                    controlHead = controlHead + colGrp;
                    controlHead = controlHead.Replace(",", "WISE ");
                    controlHead = controlHead + "WISE ";
                }


                DateTime yearNow = System.DateTime.Now;
                DateTime ti = DateTime.Parse(yearNow.ToString());
                string time = Convert.ToString(ti.ToString("yyyyMMMddhhmmss"));
                // The key is the user id plus the current time in yyyyMMMddhhmmss format. It is
                // appended to the Session keys below so that separate report requests keep
                // separate values.
                string sessvalue = (string)Session["UserId"] + time;
                // Passes the key and the combined filter to GenClass.InsertTimeStamp.
                insertStamp.InsertTimeStamp(ConfigurationSettings.AppSettings["ConnectionString"], sessvalue, wSSupplier);

                Session["ReportTitle"] = "Target Vs Achievement";
                Session["wClause"] = header;
                Session["ControlHead"] = controlHead;

                // Joins the display-name accumulators into the criteria text shown with the
                // report.
                target = strSubgrp + " " + strDistributorStr + " " + strDivisionStr + " " + strLocStr + strSalesmanName + strCustomerName;

                // SqlLiteral doubles single quotes in each quoted argument. The rdoRowCol value
                // goes in unquoted, in the numeric argument position. The string is only stored in
                // Session, not executed here.
                string strSql = "exec prTargetVsAchievement_error '" + SqlLiteral(rowGrp) + "', '" + SqlLiteral(colGrp) + "', '" + SqlLiteral(sessvalue) + "', '" + SqlLiteral(lblFromDt.Text) + "', '" + SqlLiteral(lblToDt.Text) + "'," + rdoRowCol.SelectedItem.Value + ", '" + SqlLiteral(rdoTarget.SelectedItem.Text) + "', '" + SqlLiteral(rbTargetSelect.SelectedValue) + "','" + SqlLiteral(ddlTarget_Forecast.SelectedValue.ToString()) + "'";
                Session["strSql"] = strSql;



                Session["Criteria"] = target.Trim();
                Session["Top"] = "";
                Session["hClause"] = "";
                Session["sort"] = "";

                Session["ControlId" + sessvalue] = "505";
                Session["fvWhere" + sessvalue] = dtClause;
                Session["fvrowGrp" + sessvalue] = rowGrp;
                Session["fvcolGrp" + sessvalue] = colGrp;
                Session["fvOrderby" + sessvalue] = "";
                Session["fvHClause" + sessvalue] = "";
                Session["fvData" + sessvalue] = "";
                Session["fvInvTp" + sessvalue] = "";
                // One string that summarises the row groups, column groups, WHERE clause, dates,
                // row/column choice and target type.
                Session["selection" + sessvalue] = "ROW:" + rowGrp + " COL:" + colGrp + " WHERE:" + dtClause + " FRDT:\"" + lblFromDt.Text + "\" TODT:\"" + lblToDt.Text + "\" ROWCOL:" + rdoRowCol.SelectedItem.Value + " TARGETON:" + rdoTarget.SelectedItem.Text;
                Session["frurl"] = sessvalue;
                // Switching views raises mvTrVsAc_ActiveViewChanged, which registers the seturl
                // script for view 1.
                mvTrVsAc.ActiveViewIndex = 1;
                return;
            }

        }
        // Reached when either date label fails validation.
        lblDateMessage.Text = "Invalid Date, Enter date in 'dd-MMM-yyyy' format";

    }

    /// <summary>
    /// For each row item, looks up the Parameter code by its display text and appends it with a
    /// comma. A text that matches several ReportControlMaster rows adds each code. The trailing
    /// comma is then dropped, so two items give "P1,P2", and an empty list gives " ".
    /// </summary>
    private string getRows()
    {
        con.Open();
        foreach (ListItem itm in lstRows.Items)
        {
            if (lstRows.Items.IndexOf(itm) >= 0 && lstRows.Items.IndexOf(itm) <= lstRows.Items.Count)
            {
                string query1 = "select Parameter from ReportControlMaster where ControlName =?";
                OdbcCommand cmd = new OdbcCommand(query1, con);
                cmd.Parameters.AddWithValue("@ControlName", itm.Text);
                OdbcDataReader dbReader = cmd.ExecuteReader();
                while (dbReader.Read())
                {
                    rowGroup = rowGroup + dbReader["Parameter"].ToString() + ",";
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
            rowGroup = rowGroup.Substring(0, rowGroup.Length - 1);
        }
        return rowGroup;

    }



    /// <summary>
    /// Same as getRows, over the column list, and built into colGroup.
    /// </summary>
    private string getColumns()
    {
        con.Open();
        foreach (ListItem itm in lstColumns.Items)
        {
            if (lstColumns.Items.IndexOf(itm) >= 0 && lstColumns.Items.IndexOf(itm) <= lstColumns.Items.Count)
            {
                string query1 = "select Parameter from ReportControlMaster where ControlName =?";
                OdbcCommand cmd = new OdbcCommand(query1, con);
                cmd.Parameters.AddWithValue("@ControlName", itm.Text);
                OdbcDataReader dbReader = cmd.ExecuteReader();
                while (dbReader.Read())
                {
                    colGroup = colGroup + dbReader["Parameter"].ToString() + ",";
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
    /// Adds a criterion as "Criteria:  Value" (with two spaces), both to the visible list and to
    /// the grpList table in Session. The FindByText check stops a duplicate text that the table's
    /// primary key would otherwise reject.
    /// </summary>
    protected void btnAddCriteria_Click(object sender, System.EventArgs e)
    {
        if (lstCriteria.Items.FindByText(ddlCriteria.SelectedItem.Text + ":  " + ddlValue.SelectedItem.Text) == null)
        {
            if (ddlCriteria.SelectedItem.Text != "Select Criteria" && ddlValue.SelectedItem.Text != "Select Value")
            {
                lstCriteria.Items.Add(ddlCriteria.SelectedItem.Text + ":  " + ddlValue.SelectedItem.Text);
                dataTable = (DataTable)Session["grpList"];

                DataRow myRow = dataTable.NewRow();
                myRow["GroupID"] = ddlCriteria.SelectedValue.ToString();
                myRow["Name"] = ddlCriteria.SelectedItem.Text + ":  " + ddlValue.SelectedItem.Text;
                myRow["id"] = ddlValue.SelectedValue.ToString();
                dataTable.Rows.Add(myRow);
                Session["grpList"] = dataTable;
            }
        }
    }
    /// <summary>
    /// Finds the grpList row by its Name key, which is the list text, then removes both the row and
    /// the list entry.
    /// </summary>
    protected void btnRemoveCriteria_Click(object sender, System.EventArgs e)
    {
        if (lstCriteria.SelectedIndex != -1)
        {
            dataTable = (DataTable)Session["grpList"];

            DataRow myRow = dataTable.Rows.Find(lstCriteria.SelectedItem.Text);
            dataTable.Rows.Remove(myRow);
            Session["grpList"] = dataTable;
            lstCriteria.Items.Remove(lstCriteria.SelectedItem.Text);
        }
    }

    /// <summary>
    /// Chooses the value source from the selected criterion's Parameter and rebinds ddlValue from
    /// the tables cached in Session on first load.
    /// </summary>
    protected void ddlCriteria_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        string items = ddlCriteria.SelectedItem.Text;
        dt = (DataTable)Session["table"];
        dtUsermst = (DataTable)Session["UserMst"];
        dtItem = (DataTable)Session["ItemMst"];
        DataView dv = new DataView(dt);
        DataView dv1 = new DataView(dtUsermst);
        DataView dv2 = new DataView(dtItem);

        dtDistributor = (DataTable)Session["Distributor"];
        dtSalesman = (DataTable)Session["Salesman"];
        dtUserCust = (DataTable)Session["UserCust"];
        dtUserDiv = (DataTable)Session["UserDiv"];
        DataView dv3 = new DataView(dtUserCust);
        DataView dv4 = new DataView(dtUserDiv);
        DataView dv5 = new DataView(dtDistributor);
        DataView dv6 = new DataView(dtSalesman);

        if (ddlCriteria.SelectedValue.ToString() == "DISTRIBUTOR")
        {
            dv5.Sort = "Name";            
            ddlValue.DataSource = dv5;

        }
        else if (ddlCriteria.SelectedValue.ToString() == "SALESMAN")
        {
            dv6.Sort = "Name";
            ddlValue.DataSource = dv6;
        }
        else if (ddlCriteria.SelectedValue.ToString() == "CUSTOMER")
        {
            dv1.Sort = "Name";
            // The usermaster cache holds types 2 to 5. Customers are Type=4 and suppliers Type=5.
            dv1.RowFilter = ("Type=4");
            ddlValue.DataSource = dv1;
        }
        else if (ddlCriteria.SelectedValue.ToString() == "SUPPLIER")
        {
            dv1.Sort = "Name";
            dv1.RowFilter = ("Type=5");
            ddlValue.DataSource = dv1;
        }
        else if (ddlCriteria.SelectedValue.ToString() == "ITEM")
        {
            ddlValue.DataSource = dv2;
        }

        else
        {
            string data = ddlCriteria.SelectedValue.ToString();



            if (data == "FLAVOUR" || data == "ITEMGROUP" || data == "BRAND" || data == "ITEMTYPE" || data == "ITEMCLASS" || data == "ITEMSIZE")
            {
                Session["ErrorPosition"] = "Before Sort IF Else"; dv.Sort = "Name";
                // Item-related groups are filtered to SUBGROUPMASTER rows whose groupid equals the
                // selected Parameter.
                Session["ErrorPosition"] = "Before RowFilter IF Else"; dv.RowFilter = ("groupid='" + ddlCriteria.SelectedValue.ToString() + "'");
                Session["ErrorPosition"] = "Before DataSource IF Else"; ddlValue.DataSource = dv;
                Session["ErrorPosition"] = "Before Inside IF Else";
            }

            if (data == "CUSTOMERCLASS" || data == "CUSTOMERGROUP" || data == "LICENCETYPE" || data == "OCTROIZONE" || data == "BRANCH")
            {
                Session["ErrorPosition"] = "Before Sort IF Else"; dv3.Sort = "Name";
                Session["ErrorPosition"] = "Before RowFilter IF Else"; dv3.RowFilter = ("groupid='" + ddlCriteria.SelectedValue.ToString() + "'");
                Session["ErrorPosition"] = "Before DataSource IF Else"; ddlValue.DataSource = dv3;
                Session["ErrorPosition"] = "Before Inside IF Else";
            }

            if (data == "DIVISION")
            {
                Session["ErrorPosition"] = "Before Sort IF Else"; dv4.Sort = "Name";
                Session["ErrorPosition"] = "Before RowFilter IF Else"; dv4.RowFilter = ("groupid='" + ddlCriteria.SelectedValue.ToString() + "'");
                Session["ErrorPosition"] = "Before DataSource IF Else"; ddlValue.DataSource = dv4;
                Session["ErrorPosition"] = "Before Inside IF Else";
            }

        }

        // Every source exposes a Name column and an Id or ID column. The item table uses Alias as
        // its Name.
        ddlValue.DataTextField = "Name";
        ddlValue.DataValueField = "Id";
        ddlValue.DataBind();
        // DataBind replaces the items, so the placeholder is inserted again afterwards.
        ddlValue.Items.Insert(0, "Select Value");

    }
    /// <summary>
    /// Shows the target selection only while the selected target's display text is "SALESMAN".
    /// </summary>
    protected void rdoTarget_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        if (rdoTarget.SelectedItem.Text == "SALESMAN")
        {
            rbTargetSelect.Visible = true;
        }
        else
        {
            rbTargetSelect.Visible = false;
        }
    }
    /// <summary>
    /// Counts the items in the row list.
    /// </summary>
    protected int getRowsCount()
    {
        rowGroupCnt = 0;
        foreach (ListItem itm in lstRows.Items)
        {
            if (lstRows.Items.IndexOf(itm) >= 0 && lstRows.Items.IndexOf(itm) <= lstRows.Items.Count)
            {
                rowGroupCnt = rowGroupCnt + 1;
            }
        }
        return rowGroupCnt;
    }




    /// <summary>
    /// The up and down buttons call Report.reorderList, passing true for up and false for down.
    /// </summary>
    protected void btnRowsUP_Click(object sender, System.EventArgs e)
    {
        Move.reorderList(lstRows, true);
    }

    protected void btnColUp_Click(object sender, System.EventArgs e)
    {
        Move.reorderList(lstColumns, true);
    }

    protected void btnColDown_Click(object sender, System.EventArgs e)
    {
        Move.reorderList(lstColumns, false);
    }

    protected void btnRowDown_Click(object sender, System.EventArgs e)
    {
        Move.reorderList(lstRows, false);
    }




    /// <summary>
    /// Report.moveListData moves items from the first list given to the second.
    /// </summary>
    protected void btnColToRow_Click(object sender, System.EventArgs e)
    {
        Move.moveListData(lstColumns, lstRows);
    }

    protected void btnRowToCol_Click(object sender, System.EventArgs e)
    {
        Move.moveListData(lstRows, lstColumns);
    }


    /// <summary>
    /// Clears the lists and inputs, restores the current-month range and default radio choices, and
    /// reloads the available groups from the database.
    /// </summary>
    protected void btnReset_Click(object sender, System.EventArgs e)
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
        lblFromDt.Text = "";
        lblToDt.Text = "";
        txtNDays.Text = "";
        rdoTarget.SelectedIndex = 0;
        // Index 1 is the default row/column choice, as on first load.
        rdoRowCol.SelectedIndex = 1;
        t1 = new DateTime(t.Year, t.Month, 1);
        lblFromDt.Text = t1.Day + "-" + Move.getMonthInWords(t1.Month) + "-" + t1.Year;
        t1 = t1.AddMonths(1);
        t1 = t1.AddDays(-1);
        lblToDt.Text = DateTime.DaysInMonth(t1.Year, t1.Month) + "-" + Move.getMonthInWords(t1.Month) + "-" + t1.Year.ToString();


        query = "SELECT distinct ControlName,Parameter from reportcontrolmaster where Reportcontrolmaster.controlid in ('DISTRIBUTOR','BRANCH','DIVISION','BRAND','MONTH','QUARTER','HALFYEAR','YEAR','SALESMAN','CUSTOMER') and reportcontrolmaster.IsApplicable='1' order by reportcontrolmaster.controlname";
        ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Category", query);
        DataView dv = new DataView();
        dv = ds.Tables["Category"].DefaultView;
        dv.Sort = ds.Tables["Category"].Columns[0].ToString();
        lstGroup.DataSource = dv;
        lstGroup.DataTextField = "ControlName";
        lstGroup.DataValueField = "Parameter";
        lstGroup.DataBind();

    }
    /// <summary>
    /// Fills the from and to labels for the chosen range option. The labels are editable only for
    /// option 7, and the N-days box is shown only for option 4.
    /// </summary>
    protected void cmbOption_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        Report Dt = new Report();
        DateTime t = System.DateTime.Today;
        lblNDays.Visible = false;
        txtNDays.Visible = false;



        if (cmbOption.SelectedIndex == 0)
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            DateTime fDt = new DateTime(t.Year, t.Month, 1);
            lblFromDt.Text = fDt.Day + "-" + Dt.getMonthInWords(fDt.Month) + "-" + fDt.Year;
            fDt = fDt.AddMonths(1);
            fDt = fDt.AddDays(-1);
            lblToDt.Text = DateTime.DaysInMonth(fDt.Year, fDt.Month) + "-" + Dt.getMonthInWords(fDt.Month) + "-" + fDt.Year.ToString();
            lblNDays.Visible = false;
            txtNDays.Visible = false;
        }

        if (cmbOption.SelectedIndex == 1)
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            t = System.DateTime.Today;
            // Financial year: with FirstMonth 4 and a current month of 2, the year began in April
            // of last year. It ends the day before 1 April of this year, which is 31 March.
            if (t.Month < FirstMonth)
                lblFromDt.Text = "01-" + Dt.getMonthInWords(FirstMonth) + "-" + (t.Year - 1);
            else
                lblFromDt.Text = "01-" + Dt.getMonthInWords(FirstMonth) + "-" + t.Year;

            if (t.Month < FirstMonth)
            {
                DateTime tDt = new DateTime(t.Year, FirstMonth, 1);
                System.TimeSpan day = new System.TimeSpan(24, 0, 0);
                tDt = tDt.Subtract(day);
                lblToDt.Text = tDt.Day + "-" + Dt.getMonthInWords(tDt.Month) + "-" + tDt.Year;
            }
            else
            {
                DateTime tDt = new DateTime(t.Year + 1, FirstMonth, 1);
                System.TimeSpan day = new System.TimeSpan(24, 0, 0);
                tDt = tDt.Subtract(day);
                lblToDt.Text = tDt.Day + "-" + Dt.getMonthInWords(tDt.Month) + "-" + tDt.Year;
            }

            lblNDays.Visible = false;
            txtNDays.Visible = false;
        }

        if (cmbOption.SelectedIndex == 2)
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            DateTime fDt = new DateTime(t.Year, t.Month, 1);
            // Previous month: in January the month wraps to 12 and the year drops by one. The
            // to-date uses DaysInMonth of that previous month.
            lblFromDt.Text = fDt.Day.ToString() + "-" + Dt.getMonthInWords(fDt.Month ==1 ? 12 : fDt.Month -1) + "-" + (fDt.Month ==1 ? Convert.ToString(fDt.Year - 1) : fDt.Year.ToString()) + "";
            fDt = fDt.AddMonths(1);
            fDt = fDt.AddDays(-1);
            lblToDt.Text = DateTime.DaysInMonth(fDt.Year, fDt.Month == 1 ? 12 : fDt.Month - 1) + "-" + Dt.getMonthInWords(fDt.Month == 1 ?12 : fDt.Month -1) + "-" + (fDt.Month == 1 ? Convert.ToString(fDt.Year - 1) : fDt.Year.ToString());
            lblNDays.Visible = false;
            txtNDays.Visible = false;
        }

        if (cmbOption.SelectedIndex == 3)
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            t = System.DateTime.Today;
            // Previous financial year: the same dates as option 1, each moved back one year.
            if (t.Month < FirstMonth)
                lblFromDt.Text = "01-" + Dt.getMonthInWords(FirstMonth) + "-" + (t.Year - 1 - 1);
            else
                lblFromDt.Text = "01-" + Dt.getMonthInWords(FirstMonth) + "-" + ((t.Year - 1));

            if (t.Month < FirstMonth)
            {
                DateTime tDt = new DateTime(t.Year, FirstMonth, 1);
                System.TimeSpan day = new System.TimeSpan(24, 0, 0);
                tDt = tDt.Subtract(day);
                lblToDt.Text = tDt.Day + "-" + Dt.getMonthInWords(tDt.Month) + "-" + (tDt.Year - 1);
            }
            else
            {
                DateTime tDt = new DateTime(t.Year + 1, FirstMonth, 1);
                System.TimeSpan day = new System.TimeSpan(24, 0, 0);
                tDt = tDt.Subtract(day);
                lblToDt.Text = tDt.Day + "-" + Dt.getMonthInWords(tDt.Month) + "-" + (tDt.Year - 1);
            }
            lblNDays.Visible = false;
            txtNDays.Visible = false;
        }


        if (cmbOption.SelectedIndex == 4)  //with in past n days
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            lblFromDt.Text = "";
            lblToDt.Text = "";
            lblNDays.Visible = true;
            txtNDays.Visible = true;
        }
        if (cmbOption.SelectedIndex == 5)  //with in current week
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            DateTime toDt;
            DateTime FromDt;
            DateTime t1 = System.DateTime.Today;
            // DayOfWeek counts Sunday as 0, so on a Wednesday (3) the range runs from 3 days back
            // (Sunday) to 3 days ahead (Saturday).
            int ddd = (int)t1.DayOfWeek;
            int sss = 6 - (int)t1.DayOfWeek;
            FromDt = t1.Subtract(new System.TimeSpan(ddd, 0, 0, 0));
            toDt = t1.Add(new System.TimeSpan(sss, 0, 0, 0));
            lblFromDt.Text = FromDt.ToString("dd-MMM-yyyy");
            lblToDt.Text = toDt.ToString("dd-MMM-yyyy");
            lblNDays.Visible = false;
            txtNDays.Visible = false;

        }

        if (cmbOption.SelectedIndex == 6)  //with in past week
        {
            lblFromDt.Enabled = false;
            lblToDt.Enabled = false;
            DateTime toDt1;
            DateTime fromDt1;
            DateTime toDtPW;
            int ddd = (int)DateTime.Today.DayOfWeek;
            var sss = 6 - (int)DateTime.Today.DayOfWeek;
            // This week's Sunday minus 7 days gives last Sunday, and adding 6 days gives last
            // Saturday.
            toDt1 = DateTime.Today.Subtract(new System.TimeSpan(ddd, 0, 0, 0));
            fromDt1 = toDt1.Subtract(new System.TimeSpan(7, 0, 0, 0));
            toDtPW = fromDt1.Add(new System.TimeSpan(6, 0, 0, 0));
            lblFromDt.Text = fromDt1.ToString("dd-MMM-yyyy");
            lblToDt.Text = toDtPW.ToString("dd-MMM-yyyy");
            lblNDays.Visible = false;
            txtNDays.Visible = false;

        }

        if (cmbOption.SelectedIndex == 7)  //any date range
        {
            lblFromDt.Enabled = true;
            lblToDt.Enabled = true;
            // Registers the client-side popupCalender call. The range is preset to the current
            // financial year, as in option 1.
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "PopupCalender", "popupCalender();", true);

            DateTime t3 = System.DateTime.Today;
            if (t3.Month < FirstMonth)
                lblFromDt.Text = "01-" + Dt.getMonthInWords(FirstMonth) + "-" + (t3.Year - 1);
            else
                lblFromDt.Text = "01-" + Dt.getMonthInWords(FirstMonth) + "-" + t3.Year;

            if (t3.Month < FirstMonth)
            {
                DateTime tDt = new DateTime(t3.Year, FirstMonth, 1);
                System.TimeSpan day = new System.TimeSpan(24, 0, 0);
                tDt = tDt.Subtract(day);
                lblToDt.Text = tDt.Day + "-" + Dt.getMonthInWords(tDt.Month) + "-" + tDt.Year;
            }
            else
            {
                DateTime tDt = new DateTime(t3.Year + 1, FirstMonth, 1);
                System.TimeSpan day = new System.TimeSpan(24, 0, 0);
                tDt = tDt.Subtract(day);
                lblToDt.Text = tDt.Day + "-" + Dt.getMonthInWords(tDt.Month) + "-" + tDt.Year;
            }
            lblNDays.Visible = false;
            txtNDays.Visible = false;

        }

    }
    /// <summary>
    /// Sets the range to the last N days ending today, e.g. N=7 runs from seven days before today
    /// up to today.
    /// </summary>
    protected void txtNDays_TextChanged(object sender, System.EventArgs e)
    {
        Report Dt = new Report();
        DateTime t = System.DateTime.Today;

        bool res = IsNumeric(txtNDays.Text);
        if (res == false)
        {
            lblDateMessage.ForeColor = System.Drawing.Color.Red;
            lblDateMessage.Text = "Enter Valid N Days.";
            return;
        }
        //Effective Date Generating
        TimeSpan t1 = new TimeSpan(int.Parse(txtNDays.Text), 0, 0, 0);
        DateTime dt = t.Subtract(t1);
        lblFromDt.Text = dt.ToString("dd-MMM-yyyy");
        lblToDt.Text = t.ToString("dd-MMM-yyyy");
    }


    /// <summary>
    /// Doubles single quotes, so O'Neil becomes O''Neil, and returns an empty string for null.
    /// </summary>
    private static string SqlLiteral(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }

    /// <summary>
    /// True only for text that parses as an Int32. For example, "1.5" and "" both give false.
    /// </summary>
    private bool IsNumeric(string NDays)
    {
        bool objBool;
        int iNum;
        objBool = int.TryParse(NDays, out iNum);
        return (objBool);
    }

    /// <summary>
    /// Registers the seturl startup script when the report view (index 1) becomes active.
    /// </summary>
    protected void mvTrVsAc_ActiveViewChanged(object sender, EventArgs e)
    {
        if (mvTrVsAc.ActiveViewIndex == 1)
        {
            ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "Scripturl", "seturl()", true);
        }
    }
    protected void btnBack_Click(object sender, EventArgs e)
    {
        // Returns to the setup view. The controls keep their view-state values.
        mvTrVsAc.ActiveViewIndex = 0;
    }
}
