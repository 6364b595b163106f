/*
 * Code-behind for a page that shows monthly sales targets for one customer and one year, either
 * per brand or per item. Page_Load reads the target type, financial-year start month, year list
 * and page size on each request. The Get Target, page-change, navigator and selected-record events
 * all rebuild the grid through FillDataGrid. FillDataGrid takes the year and start month from
 * session state and the customer from a hidden field, then binds both the detail grid and a
 * one-row totals grid. Clicking a row's Edit command opens a popup that passes the row and
 * customer in its query string.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Net.NetworkInformation;
using AjaxControlToolkit;
using Smile.net;

public partial class CustomerTarget : System.Web.UI.Page
{
    /// <summary>
    /// Supplies the first month of the financial year and loads the target rows for the grids.
    /// </summary>
    Target test = new Target();
    private string connectionString;
    private string custId;
    private string year;
    private string BrandId;
    private string TypeId;
    /// <summary>
    /// Division filter appended to the grid queries; it starts empty on every request and is set
    /// only when a division is held in session.
    /// </summary>
    string strDivision = "";
    private string strLoginId;
    /// <summary>
    /// Oldds and PageCount are set only by the navigator handlers, from values they have just
    /// stored in session.
    /// </summary>
    private int Oldds;
    private int PageCount;
    GenClass objGen = new GenClass();
    private void Page_Load(object sender, System.EventArgs e)
    {
        lblError.Text = "";

        // The button is disabled as soon as it is clicked, to stop a double submit. A disabled
        // button is not posted with the form, so the postback script is appended to raise the
        // Click event explicitly.
        btGetTarget.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btGetTarget, "").ToString());
        btReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btReset, "").ToString());

        strLoginId = (string)Session["LoginId"];

        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];

        string AreaID = (string)Session["UserAreaID"];
        // Page fields are rebuilt on every request, so TypeId is read on postbacks too;
        // FillDataGrid treats "0" as brand targets and any other value as item targets.
        TypeId = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT NAME FROM SETTINGS WHERE ID='TARGETTYPE'");

        string strCustomer = objGen.getLabelName("PARTY");
        // Substring drops the last two characters of the label, so a 10-character label shows its
        // first 8; a label shorter than two characters would make Substring throw.
        TextBoxWatermarkExtender1.WatermarkText = "Enter " + strCustomer.Substring(0, strCustomer.Length - 2) + " Name(minimum 3 character)";
        if (!IsPostBack)
        {
            lblCustomer.Text = objGen.getLabelName("PARTY");

            navigatorsetting(false);
            // The start month is kept in session because FillDataGrid needs it to rotate the month
            // headers on later postbacks.
            int month = test.GetFirstMonth(connectionString);
            Session["FYear"] = month.ToString();

            cmbYear.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct FYear from pdate order by FYear");
            cmbYear.DataTextField = "FYear";
            cmbYear.DataValueField = "FYear";
            cmbYear.DataBind();
            // Style 120 formats today as yyyy-mm-dd, so this selects the financial year whose
            // pdate row has today's date.
            cmbYear.SelectedValue = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select fyear from pdate where date = CONVERT(VARCHAR(10),GETDATE(),120)");
            year = cmbYear.SelectedValue;
            Session["Year"] = year;
            // A missing session value converts to 0, which turns paging off and shows every row on
            // one page.
            int RowCount = Convert.ToInt32(Session["RowCount"]);
            if (RowCount > 0)
            {
                dgCustomerTarget.AllowPaging = true;
                dgCustomerTarget.PageSize = RowCount;
            }
            else
            {
                dgCustomerTarget.AllowPaging = false;
            }
        }
    }
    protected override void OnInit(EventArgs e)
    {
        // Handlers are wired before base.OnInit, so they are attached before the Load event and
        // the postback events fire.
        InitializeComponent();
        base.OnInit(e);
    }


    private void InitializeComponent()
    {
        this.btGetTarget.Click += new EventHandler(this.btGetTarget_Click_1);
        this.btReset.Click += new EventHandler(this.btReset_Click);
        this.cmbYear.SelectedIndexChanged += new EventHandler(this.cmbYear_SelectedIndexChanged);
        this.btnSelectedRecord.Click += new EventHandler(this.btnSelectedRecord_Click);
        this.dgCustomerTarget.ItemCommand += new DataGridCommandEventHandler(this.dgCustomerTarget_ItemCommand_1);
        this.dgCustomerTarget.PageIndexChanged += new DataGridPageChangedEventHandler(this.dgCustomerTarget_PageIndexChanged);
        this.DataGridNavigator2.Command += new CommandEventHandler(this.DataGridNavigator2_Command);
        this.DataGridNavigator1.Command += new CommandEventHandler(this.DataGridNavigator1_Command);
        this.DataGridNavigator3.Command += new CommandEventHandler(this.DataGridNavigator3_Command);
        this.Load += new EventHandler(this.Page_Load);

    }

    /// <summary>
    /// Shows or hides all three pager controls together.
    /// </summary>
    public void navigatorsetting(bool Value)
    {
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
    }

    /// <summary>
    /// Doubles each single quote so the value stays inside a quoted SQL literal, e.g. O'Brien
    /// becomes O''Brien; null is returned unchanged.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    private void FillDataGrid()
    {
        string strSelect = "";

        // An empty hidden field means no customer was picked, and only the error message is set.
        custId = hdfCustomerid.Value.ToString();
        if (custId != "")
        {
            year = (string)Session["year"];
            string fMonth = (string)Session["FYear"];
            string[] MonthName = { "", "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            string TagetLoableName = "";
            if (TypeId == "0")
            {
                TagetLoableName = objGen.getLabelName("BRAND");
                if (Session["SelDevision"].ToString() != "")
                {
                    // Narrows the brand list to subgroups that share an item with the selected
                    // division.
                    strDivision = " and SUBGROUPMASTER.id in (select subgroupid from itemdetails where itemid in (select itemid from itemdetails where subgroupid='" + EscapeSql(Session["SelDevision"].ToString()) + "'))";
                }
                // The union adds every brand that has no target for this customer, year and type,
                // with zeroed values. This lets the grid list every brand, not only the ones already
                // set.
                strSelect = "select subgroupmaster.Name,subgroupmaster.id,customertarget.CustomerId,CustomerTarget.Quantity,CustomerTarget.Year,customerTarget.month from subgroupmaster,customertarget"
+ " where customertarget.TargetType = " + Convert.ToInt32(ddlType.SelectedValue) + " and subgroupmaster.GroupId='BRAND' and customertarget.brandid=subgroupmaster.id  and  CustomerId='" + EscapeSql(custId) + "' and Year='" + EscapeSql(year) + "' union "
 + "select Name,Id,'' as VendorId,0 as Quantity ,'' as Year,0 as Month from subgroupmaster"
 + " where groupid='Brand' and id Not in (select BrandId from customerTarget where CustomerId='" + EscapeSql(custId) + "' and Year='" + EscapeSql(year) + "' and TargetType = " + Convert.ToInt32(ddlType.SelectedValue) + ")" + strDivision + " group by subgroupmaster.id,subgroupmaster.Name";


            }
            else
            {
                TagetLoableName = objGen.getLabelName("ITEM");
                if (Session["SelDevision"].ToString() != "")
                {
                    strDivision = " and ITEMMASTER.id in (select itemid from itemdetails where subgroupid='" + EscapeSql(Session["SelDevision"].ToString()) + "')";

                }
                
                // Works like the brand query, but on items, and carries displayorder through both
                // halves of the union and the group by.
                strSelect = "select ITEMMASTER.Name,ITEMMASTER.id,customertarget.CustomerId,customertarget.Quantity,customertarget.Year,customertarget.month, displayorder from ITEMMASTER,customertarget"
               + " where customertarget.TargetType = " + Convert.ToInt32(ddlType.SelectedValue) + " and customertarget.ItemId=ITEMMASTER.id and CustomerId='" + EscapeSql(custId) + "' and customertarget.Year='" + EscapeSql(year) + "' union "
               + "select Name,Id,'' as UserId, 0 as Quantity , '' as Year, 0 as Month,displayorder from itemmaster"
               + " where id Not in (select itemid from customertarget where customerid='" + EscapeSql(custId) + "' and Year='" + EscapeSql(year) + "' and TargetType = " + Convert.ToInt32(ddlType.SelectedValue) + ")" + strDivision + " group by itemmaster.id,itemmaster.Name,displayorder";
            }
            DataView MyDataView = test.LoadFromDB(strSelect, connectionString, fMonth);


            DataTable Dt = new DataTable();
            DataTable ResultTable = new DataTable();

            Dt = MyDataView.ToTable();
            // Clone copies the columns without rows, so ResultTable ends up with a single summary
            // row.
            ResultTable = Dt.Clone();
            DataRow dr = ResultTable.NewRow();
            int Total = 0;

            foreach (DataColumn col in Dt.Columns)
            {

                // Every column other than Name and BrandId is summed over all rows, skipping empty
                // cells; a non-empty cell that is not a whole number makes Convert.ToInt32 throw.
                if (col.ToString() != "Name" && col.ToString() != "BrandId")
                {
                    Total = 0;
                    foreach (DataRow row in Dt.Rows)
                    {
                        if (row[col].ToString() != "")
                        {
                            Total = Total + Convert.ToInt32(row[col].ToString());
                        }
                    }
                    dr[col.ToString()] = Convert.ToString(Total);

                }
            }
            ResultTable.Rows.Add(dr);
            // Columns 2 to 13 are renamed from the start month onward and wrap after December.
            // With a start month of 4, column 2 becomes Apr, column 10 Dec, column 11 Jan and
            // column 13 Mar.
            int j = Convert.ToInt32(fMonth, 10);
            for (int i = 2; i <= 13; i++)
            {

                if (j > 12)
                {
                    j = 1;
                }
                ResultTable.Columns[i].ColumnName = MonthName[j];
                j++;
            }
            // Moves Total to ordinal 14, right after the twelve month columns.
            ResultTable.Columns["Total"].SetOrdinal(14);
            ResultTable.Rows[0]["Name"] = "Total Target";
            // The id column is dropped only from the totals table, so it does not appear in the
            // summary grid.
            ResultTable.Columns.Remove("brandid");
            ResultTable.AcceptChanges();
            grdTotal.DataSource = ResultTable;
            grdTotal.DataBind();
            // Records in session how far the load got.
            Session["ErrorPosition"] = "After select query";
            dgCustomerTarget.DataSource = MyDataView;
            j = Convert.ToInt32(fMonth, 10);
            // Uses the same rotation for the detail grid, whose month columns are at indexes 2 to
            // 13.
            for (int i = 1; i <= 12; i++)
            {
                if (j > 12)
                {
                    j = 1;
                }
                dgCustomerTarget.Columns[i + 1].HeaderText = MonthName[j];
                j++;
            }
            // The name column header is built from the brand or item label, which also loses its
            // last two characters.
            dgCustomerTarget.Columns[1].HeaderText = TagetLoableName.Substring(0, TagetLoableName.Length - 2) + " Name";
            dgCustomerTarget.DataBind();


        }
        else
            lblError.Text = "Please Select " + lblCustomer.Text.Substring(0, lblCustomer.Text.Length - 2) + ".";
    }
    private void dgCustomerTarget_PageIndexChanged(object source, DataGridPageChangedEventArgs e)
    {
        // The DataGrid does not keep its data across postbacks, so every page change reloads and
        // rebinds it.
        dgCustomerTarget.CurrentPageIndex = e.NewPageIndex;
        FillDataGrid();
    }
    private void cmbYear_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        // Changing the year only stores it; the grid stays as it is until it is reloaded.
        year = cmbYear.SelectedValue;
        Session["Year"] = year;
    }
    private void btGetTarget_Click_1(object sender, EventArgs e)
    {
        // Resets to the first page, because a new result may have fewer pages than the old page
        // index and the DataGrid rejects an index past its page count.
        dgCustomerTarget.CurrentPageIndex = 0;
        FillDataGrid();
        // The pagers are shown only when the current page has at least one row.
        if (dgCustomerTarget.Items.Count > 0)
        {
            navigatorsetting(true);
        }
        else
        {
            navigatorsetting(false);
        }
        btnSelectedRecord.Visible = true;
    }

    /// <summary>
    /// Strips each listed punctuation character, so "A.B &amp; Co." becomes "AB  Co" with the two
    /// spaces kept.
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

    private void dgCustomerTarget_ItemCommand_1(object source, DataGridCommandEventArgs e)
    {
        if (e.CommandName == "Edit")
        {
            // The command argument carries the row's brand or item id, which goes out as the
            // TypeId parameter, while the page's TypeId goes out as BrandItem.
            BrandId = ((string)e.CommandArgument);
            custId = hdfCustomerid.Value.ToString();
            string customer = txtCustomerCode.Text;
            string Customer1 = RemoveSpecialChars(customer);
            LinkButton link = (LinkButton)e.Item.FindControl("Linkbutton1");
            string Name = link.Text;
            if (custId != null)
            {
                Session["TargetBrandName"] = Name;
                // Every value is URL-encoded, and the customer name has already had its special
                // characters removed.
                string url = "InsertTarget.aspx?BrandItem=" + HttpUtility.UrlEncode(TypeId) + "&TypeId=" + HttpUtility.UrlEncode(BrandId) + "&VendorId=" + HttpUtility.UrlEncode(custId) + "&BrandName=" + HttpUtility.UrlEncode(Name) + "&Year=" + HttpUtility.UrlEncode((string)Session["Year"]) + "&TargetType=" + HttpUtility.UrlEncode(ddlType.SelectedValue) + "&DB=CustomerTarget&Field=CustomerId&CustName=" + HttpUtility.UrlEncode(Customer1);
                // The URL is JavaScript-encoded because it sits inside a single-quoted script
                // string; Response.Write sends the script ahead of the page markup.
                string strcript = "<Script language=javascript>mywin=window.open('','insert','status=no,scrollbars=1,width=380,height=180,left=260,top=220');mywin.location.href='" + HttpUtility.JavaScriptStringEncode(url) + "';mywin.focus();</script>";
                Response.Write(strcript);
            }
        }
    }
    private void btReset_Click(object sender, EventArgs e)
    {
        txtCustomerCode.Text = "";
        // Selects the first year in the list and stores it in session, so the next load uses that
        // year.
        cmbYear.SelectedIndex = 0;
        Session["Year"] = cmbYear.SelectedValue;
        // Binding to null empties the grid until targets are requested again.
        dgCustomerTarget.DataSource = null;
        dgCustomerTarget.DataBind();
        navigatorsetting(false);
        btnSelectedRecord.Visible = false;
    }
    private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // Moves to the requested page and rebinds, then stores the page index, page count and row
        // count in session.
        dgCustomerTarget.CurrentPageIndex = ((int)e.CommandArgument);
        FillDataGrid();
        Session["CustTargetPgIndex"] = dgCustomerTarget.CurrentPageIndex;
        Session["CustTargetPgCount"] = dgCustomerTarget.PageCount;
        Session["OldDataSet"] = dgCustomerTarget.Items.Count;
        PageCount = Convert.ToInt32(Session["CustTargetPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        // Multiplies the page count by the rows on the current page. For example, 3 pages with 7
        // rows on the page just shown gives 21.
        Session["Pages"] = PageCount * Oldds;
    }
    private void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // Does the same as the first navigator, so any of the three pager controls behaves the
        // same way.
        dgCustomerTarget.CurrentPageIndex = ((int)e.CommandArgument);
        FillDataGrid();
        Session["CustTargetPgIndex"] = dgCustomerTarget.CurrentPageIndex;
        Session["CustTargetPgCount"] = dgCustomerTarget.PageCount;
        Session["OldDataSet"] = dgCustomerTarget.Items.Count;
        PageCount = Convert.ToInt32(Session["CustTargetPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    private void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // Same paging and session bookkeeping as the other two navigators.
        dgCustomerTarget.CurrentPageIndex = ((int)e.CommandArgument);
        FillDataGrid();
        Session["CustTargetPgIndex"] = dgCustomerTarget.CurrentPageIndex;
        Session["CustTargetPgCount"] = dgCustomerTarget.PageCount;
        Session["OldDataSet"] = dgCustomerTarget.Items.Count;
        PageCount = Convert.ToInt32(Session["CustTargetPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    private void btnSelectedRecord_Click(object sender, EventArgs e)
    {
        // Reloads the grid at its current page index and shows the pagers whether or not any rows
        // came back.
        FillDataGrid();
        navigatorsetting(true);
    }

}
