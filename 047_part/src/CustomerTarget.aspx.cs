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
using System.Xml.Linq;
using System.Data.OleDb;
using System.Net.Mail;
public partial class CustomerTarget : System.Web.UI.Page
{
    #region Data_Members
    Target test = new Target();
    GenClass objGen = new GenClass();
    string connectionString, custId, year, strDivision = "", BrandId, TypeId, strLoginId;
    int Oldds, PageCount;
    #endregion

    #region Events
    private void Page_Load(object sender, EventArgs e)
    {
        lblError.Text = "";
        // Disables the button on the client, then fires the postback by script, because a disabled
        // button would no longer submit itself.
        btGetTarget.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btGetTarget, "").ToString());
        btReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btReset, "").ToString());
        strLoginId = (string)Session["LoginId"];
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        string UserAreaId = (string)Session["UserAreaID"];

        //get target type, from settings table
        TypeId = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT NAME FROM SETTINGS WHERE ID='TARGETTYPE'");

        //set WaterMarkText based on label name
        string lblName = objGen.getLabelName("PARTY");//get party label name
        // Same two-character trim as the other labels. A label under 2 characters throws.
        TextBoxWatermarkExtender1.WatermarkText = "Enter " + lblName.Substring(0, lblName.Length - 2) + " Name(minimum 3 character)";//set party autocomplete watermark text

        if (!IsPostBack)
        {
            //get customer label
            lblCustomer.Text = objGen.getLabelName("PARTY");

            navigatorsetting(false);

            // The financial year's first month (1 to 12) is kept in session. FillDataGrid uses it
            // to order the month headers.
            int a = test.GetFirstMonth(connectionString);//to set Fyear
            Session["FYear"] = a.ToString();//

            //fill year combo in search section
            cmbYear.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct FYear" + " from pdate order by FYear");
            cmbYear.DataTextField = "FYear";
            cmbYear.DataValueField = "FYear";//
            cmbYear.DataBind();//

            //select current year on year combo in search section
            cmbYear.SelectedValue = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select fyear from pdate where date = CONVERT(VARCHAR(10),GETDATE(),120)");

            //get selected year
            year = cmbYear.SelectedValue;
            // The insert/edit window reads the year from session, not from this page.
            Session["Year"] = year;//to pass it via session to insert/edit page

            // A RowCount of zero or less, or none at all, turns paging off.
            int PageSize = Convert.ToInt32(Session["RowCount"]);
            if (PageSize > 0)
            {
                dgCustomerTarget.AllowPaging = true;
                dgCustomerTarget.PageSize = PageSize;
            }
            else
            {
                dgCustomerTarget.AllowPaging = false;//grid paging off by default
            }
        }
    }

    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        btGetTarget.Click += new EventHandler(btGetTarget_Click_1);
        btReset.Click += new EventHandler(btReset_Click);
        cmbYear.SelectedIndexChanged += new EventHandler(cmbYear_SelectedIndexChanged);
        btnSelectedRecord.Click += new EventHandler(btnSelectedRecord_Click);
        dgCustomerTarget.ItemCommand += new DataGridCommandEventHandler(dgCustomerTarget_ItemCommand_1);
        dgCustomerTarget.PageIndexChanged += new DataGridPageChangedEventHandler(dgCustomerTarget_PageIndexChanged);
        DataGridNavigator2.Command += new CommandEventHandler(DataGridNavigator2_Command);
        DataGridNavigator1.Command += new CommandEventHandler(DataGridNavigator1_Command);
        DataGridNavigator3.Command += new CommandEventHandler(DataGridNavigator3_Command);
        this.Load += new EventHandler(Page_Load);
    }

    private static string SqlText(string value)
    {
        // Doubles single quotes so a value can sit inside a quoted SQL literal. null passes
        // through as null.
        return value == null ? null : value.Replace("'", "''");
    }

    private void FillDataGrid()
    {
        string CmdString = "";

        custId = hdfCustomerid.Value.ToString();//get customer id

        if (custId != "")
        {
            //get year and first month
            year = (string)Session["year"];
            string firstMonth = (string)Session["FYear"];
            string brandToDisplay;
            string[] MonthArray = { "", "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };

            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];

            if (TypeId == "0")//if type is brandwise
            {
                 brandToDisplay=objGen.getLabelName("BRAND");//set name of label to header of Name column acc to settings

                // Session["SelDevision"] must already be set, or ToString throws. An empty value
                // means no division filter is added.
                if (Session["SelDevision"].ToString() != "")//if location is not all
                {
                    // strDivision is a field that is only assigned inside this branch. It stays as
                    // "" when no division is selected.
                    strDivision = " and SUBGROUPMASTER.id in (select subgroupid from itemdetails where itemid in (select itemid from itemdetails where subgroupid='" + SqlText(Session["SelDevision"].ToString()) + "'))";//generate substring for query
                }

                // The union adds every brand that has no target row for this customer, year and type,
                // with a quantity of 0, so that all brands show up.
                CmdString = "select subgroupmaster.Name,subgroupmaster.id,customertarget.CustomerId,CustomerTarget.Quantity,CustomerTarget.Year,customerTarget.month from subgroupmaster,customertarget where customertarget.TargetType = " + Convert.ToInt32(ddlType.SelectedValue) + " and subgroupmaster.GroupId='BRAND' and customertarget.brandid=subgroupmaster.id" +
                            "  and  CustomerId='" + SqlText(custId) + "' and Year='" + SqlText(year) + "' " +
                            "union select Name,Id,'' as VendorId,0 as Quantity ,'' as Year,0 as Month from subgroupmaster where groupid='Brand' and id Not in " +
                            "(select BrandId from customerTarget where CustomerId='" + SqlText(custId) + "' and Year='" + SqlText(year) + "' and TargetType = " + Convert.ToInt32(ddlType.SelectedValue) + ")" + strDivision + " group by subgroupmaster.id,subgroupmaster.Name";//compose query
            }
            else//if type is itemwise
            {
                brandToDisplay = objGen.getLabelName("ITEM");//set name of label to header of Name column acc to settings

                if (Session["SelDevision"].ToString() != "")//if location is not all
                {
                    strDivision = " and ITEMMASTER.id in (select itemid from itemdetails where subgroupid='" + SqlText(Session["SelDevision"].ToString()) + "')";//generate substring for query
                }

                // This is the item version of the same union. Items with no target for this
                // customer, year and type show up with zero quantity. displayorder is carried through
                // for ordering.
                CmdString = "select ITEMMASTER.Name,ITEMMASTER.id,customertarget.CustomerId,customertarget.Quantity,customertarget.Year,customertarget.month, displayorder from ITEMMASTER,customertarget where customertarget.TargetType = " + Convert.ToInt32(ddlType.SelectedValue) + " and customertarget.ItemId=ITEMMASTER.id and CustomerId='" + SqlText(custId) + "' and customertarget.Year='" + SqlText(year) + "' " +
                            "union select Name,Id,'' as UserId, 0 as Quantity , '' as Year, 0 as Month,displayorder from itemmaster where id Not in " +
                            "(select itemid from customertarget where customerid='" + SqlText(custId) + "' and Year='" + SqlText(year) + "' and TargetType = " + Convert.ToInt32(ddlType.SelectedValue) + ")" + strDivision + " group by itemmaster.id,itemmaster.Name,displayorder";//compose query

            }

            DataView myview = test.LoadFromDB(CmdString, connectionString, firstMonth);
            DataTable targettotal_dt = myview.ToTable();//generate datatable for query result
            // Clone copies only the schema, so target_dt ends up holding the single totals row.
            // That is why Rows[0] is the total below.
            DataTable target_dt = targettotal_dt.Clone();//copy structure to another datatable
            DataRow totalrow = target_dt.NewRow();
            int TotTargetValue = 0;
            //calculate total for each month (to use it in last row)
            foreach (DataColumn dc in targettotal_dt.Columns)
            {
                // Every column except Name and BrandId is summed, so a total is also built for the
                // id and year columns. A non-empty value that is not an integer makes
                // Convert.ToInt32 throw here.
                if (dc.ToString() != "Name" && dc.ToString() != "BrandId")
                {
                    TotTargetValue = 0;
                    foreach (DataRow dr in targettotal_dt.Rows)
                    {
                        // Empty cells are skipped so that the union rows, which carry '' in text
                        // columns, don't break the sum.
                        if(dr[dc].ToString()!="")
                        TotTargetValue = TotTargetValue + Convert.ToInt32(dr[dc].ToString());
                    }
                    totalrow[dc.ToString()] = Convert.ToString(TotTargetValue);
                }
            }

            target_dt.Rows.Add(totalrow);//add last row

            int a = Convert.ToInt32(firstMonth, 10);
            //set column name as month name
            for (int i = 2; i <= 13; i++)
            {
                if (a > 12)//if month 13
                    a = 1;//set it to jan

                target_dt.Columns[i].ColumnName = MonthArray[a];//set column name as month name
                // Walks the month number from the financial year's first month, wrapping 13 back
                // to 1. With a first month of 4, the columns at ordinals 2 to 13 become Apr..Dec,
                // Jan, Feb, Mar.
                a = a + 1;
            }

            // SetOrdinal runs after the month renames because those renames go by position 2 to
            // 13. Moving Total first would shift which columns get month names.
            target_dt.Columns["Total"].SetOrdinal(14);//move Total column to the end
            
            target_dt.Rows[0]["Name"] = "Total Target";//set Name column in last row
            // The column is removed only after the totals loop has skipped it. Its lookup here is
            // case-insensitive against the "BrandId" name checked above.
            target_dt.Columns.Remove("brandid");//remove brandid column
            target_dt.AcceptChanges();
            grdTotal.DataSource = target_dt;//bind to grid
            grdTotal.DataBind();

            Session["ErrorPosition"] = "After select query";
            dgCustomerTarget.DataSource = myview;//bind query result to grid

            //set column name as month name
            a = Convert.ToInt32(firstMonth, 10);
            for (int i = 1; i <= 12; i++)
            {
                if (a > 12)//if month 13
                    a = 1;//set it to jan

                // The grid's month columns start at index 2 and line up with the same
                // financial-year order used for the totals table. Index 1 is the name column.
                dgCustomerTarget.Columns[i + 1].HeaderText = MonthArray[a];//set column name as month name
                a = a + 1;
            }           

            // The label text is assumed to end in two characters that get trimmed off. A label
            // shorter than 2 characters makes Substring throw.
            dgCustomerTarget.Columns[1].HeaderText=brandToDisplay.Substring(0, brandToDisplay.Length-2) + " Name";//set name as per setting

            dgCustomerTarget.DataBind();
        }
        else
        {
            // The same two-character trim as the other labels. It relies on lblCustomer having
            // been set on the first load.
            lblError.Text = "Please Select " + lblCustomer.Text.Substring(0, lblCustomer.Text.Length - 2) + ".";
        }
    }

    private void dgCustomerTarget_PageIndexChanged(object source, DataGridPageChangedEventArgs e)
    {
        dgCustomerTarget.CurrentPageIndex = e.NewPageIndex;
        FillDataGrid();
    }

    private void cmbYear_SelectedIndexChanged(object sender, EventArgs e)
    {
        //store year in session to pass it to insert/update window
        year = cmbYear.SelectedValue;
        Session["Year"] = year;
    }

    private void btGetTarget_Click_1(object sender, EventArgs e)
    {
        dgCustomerTarget.CurrentPageIndex = 0;

        FillDataGrid();

        // The navigators are shown only when the grid has rows.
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

    public string RemoveSpecialChars(string str)
    {
        // Create  a string array and add the special characters you want to remove
        string[] chars = new string[] { ",", ".", "/", "!", "@", "#", "$", "%", "^", "&", "*", "'", "\"", ";", "-", "_", "(", ")", ":", "|", "[", "]" };
        //Iterate the number of times based on the String array length.
        for (int i = 0; i < chars.Length; i++)
        {
            // Each listed character is removed from the customer name before it goes into the
            // query string of the edit window.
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
            BrandId = (string)e.CommandArgument;
            custId = hdfCustomerid.Value.ToString();
            string custName = txtCustomerCode.Text;
            string custName1 = RemoveSpecialChars(custName);

            LinkButton Name1 = (LinkButton)e.Item.FindControl("Linkbutton1");
            string brandName = Name1.Text;

            // hdfCustomerid.Value.ToString() never returns null here, so this branch always runs.
            if (custId != null)
            {
                Session["TargetBrandName"] = brandName;
                string url = "InsertTarget.aspx?BrandItem=" + HttpUtility.UrlEncode(TypeId) + "&TypeId=" + HttpUtility.UrlEncode(BrandId) + "&VendorId=" + HttpUtility.UrlEncode(custId) + "&BrandName=" + HttpUtility.UrlEncode(brandName) + "&Year=" + HttpUtility.UrlEncode((string)Session["Year"]) + "&TargetType=" + HttpUtility.UrlEncode(ddlType.SelectedValue) + "&DB=CustomerTarget&Field=CustomerId" + "&CustName=" + HttpUtility.UrlEncode(custName1);

                // Opens the edit window by script that is written straight into the response. The
                // URL is encoded for a JavaScript string literal.
                String sScript = "<Script language=javascript>mywin=window.open('','insert','status=no,scrollbars=1,width=380,height=180,left=260,top=220');mywin.location.href='" + HttpUtility.JavaScriptStringEncode(url) + "';mywin.focus();</script>";
                Response.Write(sScript);
            }
        }
    }

    private void btReset_Click(object sender, EventArgs e)
    {
        txtCustomerCode.Text = "";
        // Resets the year selection to the first entry and stores it in session for the
        // insert/update window.
        cmbYear.SelectedIndex = 0;
        Session["Year"] = cmbYear.SelectedValue;
        dgCustomerTarget.DataSource = null;
        dgCustomerTarget.DataBind();
        navigatorsetting(false);

        btnSelectedRecord.Visible = false;
    }

    private void DataGridNavigator1_Command(object sender, CommandEventArgs e)
    {
        // All three navigators share this logic. They store the page index, the page count, and
        // the row count of the current page in session.
        dgCustomerTarget.CurrentPageIndex = (int)e.CommandArgument;
        this.FillDataGrid();
        Session["CustTargetPgIndex"] = dgCustomerTarget.CurrentPageIndex;
        Session["CustTargetPgCount"] = dgCustomerTarget.PageCount;
        Session["OldDataSet"] = dgCustomerTarget.Items.Count;
        PageCount = Convert.ToInt32(Session["CustTargetPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        // This is pages times the rows on the current page, so it is only the exact row total when
        // the current page is full.
        Session["Pages"] = PageCount * Oldds;
    }

    private void DataGridNavigator3_Command(object sender, CommandEventArgs e)
    {
        dgCustomerTarget.CurrentPageIndex = (int)e.CommandArgument;
        this.FillDataGrid();
        Session["CustTargetPgIndex"] = dgCustomerTarget.CurrentPageIndex;
        Session["CustTargetPgCount"] = dgCustomerTarget.PageCount;
        Session["OldDataSet"] = dgCustomerTarget.Items.Count;
        PageCount = Convert.ToInt32(Session["CustTargetPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    private void DataGridNavigator2_Command(object sender, CommandEventArgs e)
    {
        dgCustomerTarget.CurrentPageIndex = (int)e.CommandArgument;
        this.FillDataGrid();
        Session["CustTargetPgIndex"] = dgCustomerTarget.CurrentPageIndex;
        Session["CustTargetPgCount"] = dgCustomerTarget.PageCount;
        Session["OldDataSet"] = dgCustomerTarget.Items.Count;
        PageCount = Convert.ToInt32(Session["CustTargetPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    public void navigatorsetting(bool Value)
    {
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
    }

    private void btnSelectedRecord_Click(object sender, EventArgs e)
    {
        FillDataGrid();
        navigatorsetting(true);
    }
    #endregion
}
