/*
 * Lets a user view and edit monthly targets for one customer, for one financial year, either by
 * brand or by item. Page_Load reads the target-type setting on every request. On the first request
 * it also fills the customer-group and year lists. Picking a group fills the customer list. The
 * customer and year choices are kept in Session, and FillDataGrid reads them back to build the
 * grid query. An Edit command on a grid row opens a popup at InsertOutletTarget.aspx with the
 * row's details in the query string.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;

public partial class OutletTarget : System.Web.UI.Page
{
    /// <summary>
    /// Helper that supplies the first financial month, fills the dropdowns and loads the grid rows.
    /// </summary>
    Target test = new Target();

    /// <summary>
    /// These fields are set again on each request because the page object does not outlive one
    /// request, so values needed across postbacks are kept in Session.
    /// </summary>
    string connectionString, custId,year,BrandId,TypeId;
    string sqlQuery,strLoginId;
    string custGroupId;
    string strDivision = "";
    /// <summary>
    /// Oldds and PageCount are used only to work out Session["Pages"] in the navigator handlers.
    /// </summary>
    int Month,Oldds,PageCount;
    DataSet ds = new DataSet();
    GenClass cmGen = new GenClass();
    int firstyear, nextyear, lastyear, year1;
    /// <summary>
    /// Created anew in each Page_Load and reused by dgCustomerTarget_ItemCommand on the same
    /// request.
    /// </summary>
    OdbcConnection conn;
    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(connectionString);
        OdbcCommand cmd = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID='TARGETTYPE'", conn);
        conn.Open();
        OdbcCommand cmd0 = new OdbcCommand("select AreaId from UserMaster where id=?", conn);
        cmd0.Parameters.AddWithValue("@id", strLoginId ?? "");
        string areaid = (string)cmd0.ExecuteScalar();
        // TypeId is read on postbacks too, because FillDataGrid and the Edit URL both depend on it
        // and it is not kept between requests.
        TypeId = cmd.ExecuteScalar().ToString();
        conn.Close();
        // The lists are filled only on the first request; on later postbacks they keep their items
        // from view state.
        if (!(IsPostBack))
        {
            navigatorsetting(false);
            // The first month of the financial year; FillDataGrid later uses it to order the month
            // column headers.
            int MonthId = test.GetFirstMonth(connectionString);
            Session["FYear"] = MonthId.ToString();
            // The login id has its single quotes doubled before it goes into the SQL literal.
            sqlQuery = "select distinct CustomerGroupid as id,customergroup as ContactPerson from PCustomer,(select distinct customerid as CustId from fnGetCustomersOnly('" + (strLoginId ?? "").Replace("'", "''") + "')) as Customers where PCustomer.CustomerId = Customers.CustId order by CustomerGroup";
            ds = test.FillDropDown(connectionString, "CustomerMaster", sqlQuery);
            cmbCustomerGroup.DataSource = ds.Tables["CustomerMaster"];
            cmbCustomerGroup.DataTextField = "ContactPerson";
            cmbCustomerGroup.DataValueField = "id";
            cmbCustomerGroup.DataBind();
            // Index 0 is a placeholder prompt, not a real group id.
            cmbCustomerGroup.Items.Insert(0, "Select CustomerGroup");
            cmbCustomerGroup.SelectedIndex = 0;
            custGroupId = cmbCustomerGroup.SelectedValue.ToString();
            Month = Convert.ToInt32(System.DateTime.Now.Month.ToString(), 10);
            string year, current_year;
            year = "";
            current_year = "";
            OdbcCommand command1 = new OdbcCommand("select min(year(voucherdate)) as year from sales", conn);
            conn.Open();
            object minYear = command1.ExecuteScalar();
            // If the sales table has no rows, the current calendar year is used.
            firstyear = (minYear == null || minYear == DBNull.Value) ? DateTime.Now.Year : Convert.ToInt32(minYear.ToString());
            conn.Close();
            // Example: first sales year 2019 and last 2021 give "2019-2020", then the loop adds
            // "2020-2021" and "2021-2022", one item per year from first to last.
            year = Convert.ToString(firstyear) + "-" + Convert.ToString(firstyear + 1);
            cmbYear.Items.Add(new ListItem(year, year));
            OdbcCommand command = new OdbcCommand("select max(year(voucherdate)) as year from sales", conn);
            conn.Open();
            object maxYear = command.ExecuteScalar();
            lastyear = (maxYear == null || maxYear == DBNull.Value) ? firstyear : Convert.ToInt32(maxYear.ToString());
            conn.Close();
            nextyear = firstyear + 1;
            while (nextyear < lastyear + 1)
            {
                firstyear = nextyear;
                nextyear = nextyear + 1;
                current_year = Convert.ToString(firstyear) + "-" + Convert.ToString(nextyear);
                cmbYear.Items.Add(new ListItem(current_year, current_year));

            }

            // The newest financial year is selected by default.
            cmbYear.SelectedIndex = cmbYear.Items.Count - 1;
            this.year = cmbYear.SelectedValue;
            Session["Year"] = this.year;
            // A positive Session["RowCount"] sets the page size; zero or a missing value turns
            // paging off.
            int rowCount = Convert.ToInt32(Session["RowCount"]);
            if (rowCount > 0)
            {
                dgCustomerTarget.AllowPaging = true;
                dgCustomerTarget.PageSize = rowCount;
            }
            else
            {
                dgCustomerTarget.AllowPaging = false;
            }
        }
    }
    public void navigatorsetting(bool Value)
    {
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
    }
    void FillDataGrid()
    {
        string a = "";
        // If no customer has been chosen, the grid is left unchanged.
        custId = (string)Session["custId"];
        if (custId != null)
        {
            year = (string)Session["year"];
            string sqlCustId = custId.Replace("'", "''");
            string sqlYear = (year ?? "").Replace("'", "''");
            string mnths = (string)Session["FYear"];
            // Index 0 is empty so that month numbers 1 to 12 index the array directly.
            string[] month = { "", "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            // TypeId "0" lists brands from subgroupmaster; any other value lists items from PItem.
            if (TypeId == "0")
            {
                // Session["ItemClassificationCriteria"] must be set, or ToString fails. Its double
                // quotes become single quotes, and the text is placed in the WHERE clause as
                // given.
                if(Session["ItemClassificationCriteria"].ToString() != "") {
                    strDivision = " and SUBGROUPMASTER.id in (select brandid from pitem where " +Session["ItemClassificationCriteria"].ToString().Replace("\"","'")+ ")";}
                // The union joins brands that already have targets for this customer and year with
                // the remaining brands, which get quantity 0, so every brand shows one row.
                a = "select subgroupmaster.Name,subgroupmaster.id,OUTLETTARGET.CustomerId,OUTLETTARGET.Quantity,OUTLETTARGET.Year,OUTLETTARGET.month from subgroupmaster,OUTLETTARGET where subgroupmaster.GroupId='BRAND' and OUTLETTARGET.brandid=subgroupmaster.id  and  CustomerId='" + sqlCustId + "' and Year='" + sqlYear + "' union select Name,Id,'' as VendorId,0 as Quantity ,'' as Year,0 as Month from subgroupmaster where groupid='Brand' and id Not in (select BrandId from OUTLETTARGET where CustomerId='" + sqlCustId + "' and Year='" + sqlYear + "')"+ strDivision +" group by subgroupmaster.id,subgroupmaster.Name";
            }
            else
            {
                if (Session["ItemClassificationCriteria"].ToString() != "")
                {strDivision = " and PItem.ItemId in (select itemid from pitem where " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + ")"; }
                a = "select PItem.Item Name,PItem.ItemId id,OUTLETTARGET.CustomerId,OUTLETTARGET.Quantity,OUTLETTARGET.Year,OUTLETTARGET.month, ITEMSEQUENCE displayorder from PItem,OUTLETTARGET where OUTLETTARGET.ItemId=PItem.ItemId and CustomerId='" + sqlCustId + "' and OUTLETTARGET.Year='" + sqlYear + "' union select PItem.Item Name,ItemId Id,'' as UserId, 0 as Quantity , '' as Year, 0 as Month,ITEMSEQUENCE displayorder from PItem where ItemId Not in (select itemid from OUTLETTARGET where customerid='" + sqlCustId + "' and Year='" + sqlYear + "')"+ strDivision +" group by PItem.ItemId,PItem.Item,ITEMSEQUENCE";
            }
            // LoadFromDB is passed the starting month and the array length (13).
            dgCustomerTarget.DataSource = test.LoadFromDB(a, connectionString, mnths, month.Length);
            // The 12 month column headers rotate from the first financial month. With a start of
            // 4, columns 2 to 13 read Apr to Dec and then Jan to Mar, and the wrap at 12 restarts
            // at Jan.
            int Mnth = Convert.ToInt32(mnths, 10);
            for (int i = 1; i <= 12; i++)
            {
                if (Mnth > 12)
                {
                    Mnth = 1;
                }
                dgCustomerTarget.Columns[i + 1].HeaderText = month[Mnth];
                Mnth++;
            }
            dgCustomerTarget.DataBind();
        }
    }
    protected void cmbYear_SelectedIndexChanged(object sender, EventArgs e)
    {
        year = cmbYear.SelectedValue;
        Session["Year"] = year;
    }
    /// <summary>
    /// Removes each listed punctuation character from the customer name before it goes into the
    /// popup URL.
    /// </summary>
    public string RemoveSpecialChars(string str)
    {

        // Create  a string array and add the special characters you want to remove
        string[] chars = new string[] { ",", ".", "/", "!", "@", "#", "$", "%", "^", "&", "*", "'", "\"", ";", "-", "_", "(", ")", ":", "|", "[", "]" };
        //Iterate the number of times based on the String array length.
        for (int i = 0; i < chars.Length; i++)
        {
            if (str.Contains(chars[i]))
            {
                str = str.Replace(chars[i], "");
            }
        }
        return str;
    }
    protected void btReset_Click(object sender, EventArgs e)
    {
        // Only the controls are reset; Session["custId"] and Session["Year"] keep their values.
        cmbCustomer.SelectedIndex = 0;
        cmbYear.SelectedIndex = 0;
        dgCustomerTarget.DataSource = null;
        dgCustomerTarget.DataBind();
        navigatorsetting(false);
        btnSelectedRecord.Visible = false;
    }
    /// <summary>
    /// The command argument must be a boxed int page index. Session["Pages"] is the page count
    /// times the rows on the current page, for example 5 pages × 10 rows = 50.
    /// </summary>
    protected void DataGridNavigator2_Command(object sender, CommandEventArgs e)
    {
        dgCustomerTarget.CurrentPageIndex = (int)(e.CommandArgument);
        FillDataGrid();
        Session["CustTargetPgIndex"] = dgCustomerTarget.CurrentPageIndex;
        Session["CustTargetPgCount"] = dgCustomerTarget.PageCount;
        Session["OldDataSet"] = dgCustomerTarget.Items.Count;
        PageCount = Convert.ToInt32(Session["CustTargetPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    /// <summary>
    /// Same as DataGridNavigator2_Command.
    /// </summary>
    protected void DataGridNavigator1_Command(object sender, CommandEventArgs e)
    {
        dgCustomerTarget.CurrentPageIndex = (int)(e.CommandArgument);
        FillDataGrid();
        Session["CustTargetPgIndex"] = dgCustomerTarget.CurrentPageIndex;
        Session["CustTargetPgCount"] = dgCustomerTarget.PageCount;
        Session["OldDataSet"] = dgCustomerTarget.Items.Count;
        PageCount = Convert.ToInt32(Session["CustTargetPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    /// <summary>
    /// Same as DataGridNavigator2_Command.
    /// </summary>
    protected void DataGridNavigator3_Command(object sender, CommandEventArgs e)
    {
        dgCustomerTarget.CurrentPageIndex = (int)(e.CommandArgument);
        FillDataGrid();        
        Session["CustTargetPgIndex"] = dgCustomerTarget.CurrentPageIndex;
        Session["CustTargetPgCount"] = dgCustomerTarget.PageCount;
        Session["OldDataSet"] = dgCustomerTarget.Items.Count;
        PageCount = Convert.ToInt32(Session["CustTargetPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    protected void btnSelectedRecord_Click(object sender, EventArgs e)
    {
        // Rebinds the grid at its current page index.
        FillDataGrid();
        navigatorsetting(true);
    }
    protected void btGetTarget_Click(object sender, EventArgs e)
    {
        // The page index is reset first, so a smaller result cannot leave the grid on a page that
        // no longer exists.
        dgCustomerTarget.CurrentPageIndex = 0;
        FillDataGrid();
        navigatorsetting(true);
        btnSelectedRecord.Visible = true;
    }
    protected void dgCustomerTarget_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        // The Edit command argument is the row's brand or item id.
        if (e.CommandName == "Edit")
        {
            BrandId = (string)e.CommandArgument;
            custId = (string)(Session["custId"]);
            // Uses the connection that Page_Load created on this request.
            conn.Open();
            string strCheck;
            // Looks up the customer group of the selected customer, which is sent to the popup as
            // OutletItem.
            OdbcCommand cmd0 = new OdbcCommand("select CustomerGroupId from VW_CUSTOMERMASTER where UserId =?", conn);
            cmd0.Parameters.AddWithValue("@UserId", custId ?? "");
            string OutletItemId = (string)cmd0.ExecuteScalar();
            conn.Close();
            if (ChkGroupOutlet.Checked == true)
            { strCheck = "True"; } else { strCheck = "False"; }
            // Needs a selected customer; SelectedItem is null on an empty list.
            string UserName = cmbCustomer.SelectedItem.Text;
            string CustName = RemoveSpecialChars(UserName);
            LinkButton Btn = (LinkButton)e.Item.FindControl("Linkbutton1");
            string Brand = Btn.Text;
            if (custId != null)
            {
                // The BrandItem parameter carries the target type, and the TypeId parameter
                // carries the row's brand or item id. Each value is URL-encoded.
                string StrUrl = "InsertOutletTarget.aspx?OutletItem=" + HttpUtility.UrlEncode(OutletItemId ?? "") + "&OutletCheck=" + strCheck + "&BrandItem=" + HttpUtility.UrlEncode(TypeId ?? "") + "&TypeId=" + HttpUtility.UrlEncode(BrandId ?? "") + "&VendorId=" + HttpUtility.UrlEncode(custId) + "&BrandName=" + HttpUtility.UrlEncode(Brand ?? "") + "&Year=" + HttpUtility.UrlEncode((string)Session["Year"] ?? "") + "&DB=OutletTarget&Field=CustomerId&CustName=" + HttpUtility.UrlEncode(CustName ?? "");
                // The URL sits inside a JavaScript string literal, so it is JavaScript-encoded.
                // The written script opens, or reuses, a popup window named "insert".
                string Message = "<Script language=javascript>" + "mywin=window.open('','insert','status=no,scrollbars=1,width=550,height=300,left=260,top=220');mywin.location.href='" + HttpUtility.JavaScriptStringEncode(StrUrl) + "';mywin.focus();</script>";
                Response.Write(Message);
            }
        }
    }
    protected void cmbCustomer_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Only a real selection is stored in Session for FillDataGrid and the Edit command.
        if (cmbCustomer.SelectedIndex != -1)
        {
            custId = cmbCustomer.SelectedValue.ToString();
            Session["custId"] = custId;
        }
    }
    protected void dgCustomerTarget_PageIndexChanged(object source, DataGridPageChangedEventArgs e)
    {
        // Rebinds at the new page; paging works only while RowCount has turned it on.
        dgCustomerTarget.CurrentPageIndex = e.NewPageIndex;
        FillDataGrid();
    }
    protected void cmbCustomerGroup_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Loads the customers of the chosen group, with the group id's quotes doubled for the SQL
        // literal.
        sqlQuery = "select userid as id, name as ContactPerson  from vw_customermaster where CustomerGroupid = '" + cmbCustomerGroup.SelectedValue.ToString().Replace("'", "''") + "' order by name";
        ds = test.FillDropDown(connectionString, "CustomerMaster", sqlQuery);
        cmbCustomer.DataSource = ds.Tables["CustomerMaster"];
        cmbCustomer.DataTextField = "ContactPerson";
        cmbCustomer.DataValueField = "id";
        cmbCustomer.DataBind();
        // The first customer of the new list is selected by default and stored, so a target can be
        // fetched without choosing a customer again.
        custId = cmbCustomer.SelectedValue.ToString();
        Session["custId"] = custId;
    }
}
