/*
 * Shows and edits monthly outlet targets per brand or per item for a chosen customer and year
 * range. Page_Load runs on every request and reads the TARGETTYPE setting into TypeId, which
 * decides whether FillDataGrid queries brands ("0") or items. On first load it also fills the
 * customer group and year lists, stores the starting month in Session["FYear"] and sets grid
 * paging from Session["RowCount"]. Instance fields are rebuilt on each request, so the chosen
 * customer and year travel between postbacks in session under custId and Year. An Edit command in
 * the grid opens InsertOutletTarget.aspx in a popup with the selection in its query string.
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
using System.Web.SessionState;

public partial class OutletTarget : System.Web.UI.Page
{
    string connectionString;
    /// <summary>
    /// These hold values only for the current request; anything needed on a later postback is read
    /// back from session.
    /// </summary>
    string custId, year, BrandId, TypeId, sqlQuery, strLoginId, custGroupId;
    int Month, Oldds, PageCount;
    Target test = new Target();
    DataSet ds;

    string strDivision = "";
    GenClass cmGen = new GenClass();

    int firstyear, nextyear, lastyear, year1;
    /// <summary>
    /// Created in Page_Load and reused by dgCustomerTarget_ItemCommand, which is opened and closed
    /// around each use.
    /// </summary>
    OdbcConnection conn = null;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Null when the session has no LoginId; the parameter below then sends an empty string.
        strLoginId = (string)Session["LoginId"];
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(connectionString);
        OdbcCommand cmdTargetType = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID='TARGETTYPE'", conn);

        conn.Open();
        OdbcCommand cmdAreaId = new OdbcCommand("select AreaId from UserMaster where id=?", conn);
        cmdAreaId.Parameters.AddWithValue("@id", (object)strLoginId ?? string.Empty);

        string iType = (string)cmdAreaId.ExecuteScalar();
        // TypeId is refreshed on every request because FillDataGrid, called from postback
        // handlers, branches on it; a missing setting row makes ToString throw.
        TypeId = cmdTargetType.ExecuteScalar().ToString();

        conn.Close();

        if (!IsPostBack)
        {

            // Navigators stay hidden until a target list is requested.
            navigatorsetting(false);
            int iFirstMonth = test.GetFirstMonth(connectionString);

            // Stored as text; FillDataGrid reads it back to order the grid's month headers.
            Session["FYear"] = iFirstMonth.ToString();
            // First We Need to Get Allocated Customers for the Login And Not All Customers.
            sqlQuery = "select distinct CustomerGroupid as id,customergroup as ContactPerson from PCustomer,(select distinct customerid as CustId from fnGetCustomersOnly('" + EscapeSql(strLoginId) + "')) as Customers where PCustomer.CustomerId = Customers.CustId order by CustomerGroup";
            ds = test.FillDropDown(connectionString, "CustomerMaster", sqlQuery);
            cmbCustomerGroup.DataSource = ds.Tables["CustomerMaster"];
            cmbCustomerGroup.DataTextField = "ContactPerson";
            cmbCustomerGroup.DataValueField = "id";
            cmbCustomerGroup.DataBind();
            // Insert(int, string) gives the placeholder the same text and value, so custGroupId
            // holds "Select CustomerGroup" until a real group is chosen.
            cmbCustomerGroup.Items.Insert(0, "Select CustomerGroup");
            cmbCustomerGroup.SelectedIndex = 0;
            custGroupId = cmbCustomerGroup.SelectedValue.ToString();


            int FirstDisplayMonth, FinancialYear, year1, LastYear;


            string firstYearRange, lastYearRange, financialRange;

            DateTime systemDate = DateTime.Now;
            int iYear = systemDate.Year;
            string strYear = iYear.ToString();
            Month = Convert.ToInt32(DateTime.Now.Month.ToString(), 10);


            FinancialYear = Convert.ToInt32(strYear, 10);
            financialRange = "";
            lastYearRange = "";

            //added on april 1st 2006
            OdbcCommand firstyear1 = new OdbcCommand("select min(year(voucherdate)) as year from sales", conn);

            conn.Open();
            object minYear = firstyear1.ExecuteScalar();
            // An empty sales table gives DBNull, so the current year is used instead.
            firstyear = (minYear == null || minYear == DBNull.Value) ? iYear : Convert.ToInt32(minYear.ToString());
            conn.Close();
            firstYearRange = Convert.ToString(firstyear) + "-" + Convert.ToString(firstyear + 1);
            // Each entry is "start-end". For sales from 2019 to 2022, the list becomes 2019-2020,
            // 2020-2021, 2021-2022, 2022-2023.
            cmbYear.Items.Add(new ListItem(firstYearRange, firstYearRange));
            //till here

            OdbcCommand lastyear1 = new OdbcCommand("select max(year(voucherdate)) as year from sales", conn);

            conn.Open();
            object maxYear = lastyear1.ExecuteScalar();
            // With no sales, lastyear equals firstyear and the loop below adds nothing, leaving
            // one entry.
            lastyear = (maxYear == null || maxYear == DBNull.Value) ? firstyear : Convert.ToInt32(maxYear.ToString());
            conn.Close();
            nextyear = firstyear + 1;
            while (nextyear < (lastyear + 1))
            {
                int intfirstyear = nextyear;
                nextyear = nextyear + 1;
                lastYearRange = Convert.ToString(intfirstyear) + "-" + Convert.ToString(nextyear);
                cmbYear.Items.Add(new ListItem(lastYearRange, lastYearRange));
            }


            // Start month 1 gives a span from the current year to the next year. Otherwise, with
            // start month 4 in March 2024, the span is 2023-2024, and from April it is 2024-2025.
            if (iFirstMonth == 1)
            {
                year1 = FinancialYear + 1;
                string strFrm = FinancialYear.ToString();
                string strTo = (year1).ToString();
            }
            else if (Month < iFirstMonth)
            {
                year1 = FinancialYear;
                FinancialYear = FinancialYear - 1;
                string strFrm = FinancialYear.ToString();
                string strTo = (year1).ToString();
            }
            else
            {
                year1 = FinancialYear + 1;
                string strFrm = FinancialYear.ToString();
                string strTo = (year1).ToString();
                int strCurrent = year1 + 1;
            }
            // Selects the last entry, which starts in the latest sales year, and stores it under
            // Year for FillDataGrid and the edit popup.
            cmbYear.SelectedIndex = cmbYear.Items.Count - 1;
            year = cmbYear.SelectedValue;
            Session["Year"] = year;

            // Reflect the number of row from XmlFile
            int iPageSize = Convert.ToInt32(Session["RowCount"]);
            // A missing RowCount converts to 0, which turns paging off.
            if (iPageSize > 0)
            {
                dgCustomerTarget.AllowPaging = true;
                dgCustomerTarget.PageSize = iPageSize;
            }
            else
            {
                dgCustomerTarget.AllowPaging = false;
            }
        }
    }

    /// <summary>
    /// Doubles single quotes so the value stays inside a quoted SQL literal; null passes through.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Shows or hides all three navigators together.
    /// </summary>
    public void navigatorsetting(bool Value)
    {
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
    }

    void FillDataGrid()
    {
        string sqlQuery = "";
        custId = (string)Session["custId"];

        // Does nothing until a customer has been picked and stored in session.
        if (custId != null)
        {
            year = (string)Session["year"];
            string iMonth = (string)Session["FYear"];

            // Index 0 is blank so month numbers 1–12 index the array directly.
            string[] monthNames = { "", "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };

            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            if (TypeId == "0")
            {
                // The session entry must exist, because ToString on a missing value throws. Its
                // double quotes become single quotes and it is added as an extra WHERE clause.
                if (Session["ItemClassificationCriteria"].ToString() != "")
                {
                    strDivision = " and SUBGROUPMASTER.id in (select brandid from pitem where " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + ")";
                }

                // The union lists brands that already have a target for this customer and year,
                // plus every other brand with zero quantity, so each brand appears once.
                sqlQuery = "select subgroupmaster.Name,subgroupmaster.id,OUTLETTARGET.CustomerId,OUTLETTARGET.Quantity,OUTLETTARGET.Year,OUTLETTARGET.month from subgroupmaster,OUTLETTARGET where subgroupmaster.GroupId='BRAND' and OUTLETTARGET.brandid=subgroupmaster.id  and  CustomerId='" + EscapeSql(custId) + "' and Year='" + EscapeSql(year) + "' union select Name,Id,'' as VendorId,0 as Quantity ,'' as Year,0 as Month from subgroupmaster where groupid='Brand' and id Not in (select BrandId from OUTLETTARGET where CustomerId='" + EscapeSql(custId) + "' and Year='" + EscapeSql(year) + "')" + strDivision + " group by subgroupmaster.id,subgroupmaster.Name";
            }
            else
            {
                //Item definition

                if (Session["ItemClassificationCriteria"].ToString() != "")
                {
                    strDivision = " and PItem.ItemId in (select itemid from pitem where " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + ")";
                }
                // Same shape for items: saved targets plus zero rows for items without a target,
                // each carrying ITEMSEQUENCE as displayorder.
                sqlQuery = "select PItem.Item Name,PItem.ItemId id,OUTLETTARGET.CustomerId,OUTLETTARGET.Quantity,OUTLETTARGET.Year,OUTLETTARGET.month, ITEMSEQUENCE displayorder from PItem,OUTLETTARGET where OUTLETTARGET.ItemId=PItem.ItemId and CustomerId='" + EscapeSql(custId) + "' and OUTLETTARGET.Year='" + EscapeSql(year) + "' union select PItem.Item Name,ItemId Id,'' as UserId, 0 as Quantity , '' as Year, 0 as Month,ITEMSEQUENCE displayorder from PItem where ItemId Not in (select itemid from OUTLETTARGET where customerid='" + EscapeSql(custId) + "' and Year='" + EscapeSql(year) + "')" + strDivision + " group by PItem.ItemId,PItem.Item,ITEMSEQUENCE";

            }

            // Passes the starting month and the array length, 13, along with the query.
            dgCustomerTarget.DataSource = test.LoadFromDB(sqlQuery, connectionString, iMonth, monthNames.Length);
            int iStart = Convert.ToInt32(iMonth, 10);

            // Columns 2 to 13 get month names, starting at FYear and wrapping after Dec; with
            // FYear 4 the headers run Apr…Dec, Jan, Feb, Mar.
            for (int i = 1; i <= 12; i++)
            {
                if (iStart > 12)
                {
                    iStart = 1;
                }
                dgCustomerTarget.Columns[i + 1].HeaderText = monthNames[iStart];
                iStart += 1;
            }

            dgCustomerTarget.DataBind();
        }
    }

    protected void cmbYear_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Only saves the year; the grid shows it on the next Get Target or paging postback.
        year = cmbYear.SelectedValue;
        Session["Year"] = year;
    }

    /// <summary>
    /// Strips each listed punctuation character; "A.B &amp; Co." becomes "AB  Co". A null argument
    /// throws.
    /// </summary>
    public string RemoveSpecialChars(string str)
    {
        string[] chars = new string[] { ",", ".", "/", "!", "@", "#", "$", "%", "^", "&", "*", "'", "\"", ";", "-", "_", "(", ")", ":", "|", "[", "]" };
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
        cmbCustomer.SelectedIndex = 0;
        cmbYear.SelectedIndex = 0;
        // Binding to null empties the grid; the button that rebinds the current page is hidden as
        // well.
        dgCustomerTarget.DataSource = null;
        dgCustomerTarget.DataBind();
        navigatorsetting(false);
        btnSelectedRecord.Visible = false;
    }

    /// <summary>
    /// Moves to the requested page, rebinds, then stores page index, page count, rows on this page
    /// and their product in session; 5 pages of 20 rows gives Pages = 100.
    /// </summary>
    protected void DataGridNavigator2_Command(object sender, CommandEventArgs e)
    {
        dgCustomerTarget.CurrentPageIndex = (int)e.CommandArgument;
        FillDataGrid();
        Session["CustTargetPgIndex"] = dgCustomerTarget.CurrentPageIndex;
        Session["CustTargetPgCount"] = dgCustomerTarget.PageCount;
        Session["OldDataSet"] = dgCustomerTarget.Items.Count;
        PageCount = Convert.ToInt32(Session["CustTargetPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Same steps as DataGridNavigator2_Command for the second navigator.
    /// </summary>
    protected void DataGridNavigator1_Command(object sender, CommandEventArgs e)
    {
        dgCustomerTarget.CurrentPageIndex = (int)e.CommandArgument;
        FillDataGrid();
        Session["CustTargetPgIndex"] = dgCustomerTarget.CurrentPageIndex;
        Session["CustTargetPgCount"] = dgCustomerTarget.PageCount;
        Session["OldDataSet"] = dgCustomerTarget.Items.Count;
        PageCount = Convert.ToInt32(Session["CustTargetPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Same steps as DataGridNavigator2_Command for the third navigator.
    /// </summary>
    protected void DataGridNavigator3_Command(object sender, CommandEventArgs e)
    {
        dgCustomerTarget.CurrentPageIndex = (int)e.CommandArgument;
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
        // Rebinds at the current page index without resetting it.
        FillDataGrid();
        navigatorsetting(true);
    }

    protected void btGetTarget_Click(object sender, EventArgs e)
    {
        // Starts a new request for targets at the first page.
        dgCustomerTarget.CurrentPageIndex = 0;
        FillDataGrid();
        navigatorsetting(true);
        btnSelectedRecord.Visible = true;
    }

    protected void dgCustomerTarget_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        if (e.CommandName == "Edit")
        {
            BrandId = (string)e.CommandArgument;
            custId = (string)Session["custId"];
            // Uses the connection created in this request's Page_Load.
            conn.Open();

            bool CheckValue;
            // Looks up the customer group of the stored customer; the result goes into the
            // OutletItem value.
            OdbcCommand cmd = new OdbcCommand("select CustomerGroupId from VW_CUSTOMERMASTER where UserId =?", conn);
            cmd.Parameters.AddWithValue("@UserId", (object)custId ?? string.Empty);
            string value = (string)cmd.ExecuteScalar();
            conn.Close();

            if (ChkGroupOutlet.Checked == true)
            {
                CheckValue = true;
            }
            else
            {
                CheckValue = false;
            }

            string CustName = cmbCustomer.SelectedItem.Text;

            string NewCustName = RemoveSpecialChars(CustName);

            // Finds the row's Linkbutton1 control; its text is sent as the brand or item name.
            LinkButton lnkCustomerId = (LinkButton)e.Item.FindControl("Linkbutton1");

            string strBrand = lnkCustomerId.Text;

            if (custId != null)
            {
                // Names and values are paired as written: BrandItem carries TypeId, and TypeId
                // carries the row's CommandArgument.
                string strUrl = "InsertOutletTarget.aspx?OutletItem=" + HttpUtility.UrlEncode(value) + "&OutletCheck=" + CheckValue + "&BrandItem="
                                + HttpUtility.UrlEncode(TypeId) + "&TypeId=" + HttpUtility.UrlEncode(BrandId) + "&VendorId=" + HttpUtility.UrlEncode(custId) +
                                "&BrandName=" + HttpUtility.UrlEncode(strBrand) + "&Year=" + HttpUtility.UrlEncode((string)Session["Year"]) + "&DB=OutletTarget&Field=CustomerId&CustName=" + HttpUtility.UrlEncode(NewCustName);
                // The URL is JavaScript-string-encoded because it sits inside a quoted script
                // literal; the script opens or reuses a window named "insert".
                string s = ("<Script language=javascript>mywin=window.open('','insert','status=no,scrollbars=1,width=550,height=300,left=260,top=220');mywin.location.href='" + HttpUtility.JavaScriptStringEncode(strUrl) + "';mywin.focus();</script>");
                Response.Write(s);
            }
        }
    }

    protected void cmbCustomer_SelectedIndexChanged(object sender, EventArgs e)
    {
        // SelectedIndex is -1 when the list has no items, and then nothing is stored.
        if (cmbCustomer.SelectedIndex != -1)
        {
            custId = cmbCustomer.SelectedValue.ToString();
            Session["custId"] = custId;
        }
    }

    protected void dgCustomerTarget_PageIndexChanged(object source, DataGridPageChangedEventArgs e)
    {
        // Set CurrentPageIndex to the page the user clicked.
        dgCustomerTarget.CurrentPageIndex = e.NewPageIndex;
        // Reload the DataGrid with the new page.
        FillDataGrid();
    }

    protected void cmbCustomerGroup_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Reloads the customers for the chosen group; EscapeSql keeps the group id inside the
        // quoted literal.
        sqlQuery = "select userid as id, name as ContactPerson  from vw_customermaster where CustomerGroupid = '" + EscapeSql(cmbCustomerGroup.SelectedValue.ToString()) + "' order by name";
        ds = test.FillDropDown(connectionString, "CustomerMaster", sqlQuery);
        cmbCustomer.DataSource = ds.Tables["CustomerMaster"];
        cmbCustomer.DataTextField = "ContactPerson";
        cmbCustomer.DataValueField = "id";
        cmbCustomer.DataBind();
        // After binding, the first customer is selected by default and stored, so FillDataGrid can
        // run without a further pick; an empty list gives an empty string.
        custId = cmbCustomer.SelectedValue.ToString();
        Session["custId"] = custId;
    }
}
