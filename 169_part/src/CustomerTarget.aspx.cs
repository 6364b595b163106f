/*
 * Shows one customer's monthly targets for a financial year, by brand or by item, and opens a
 * popup to edit a single row. Page_Load reads the target mode from the SETTINGS table on every
 * request. On the first load only, it stores the financial year's start month and the current year
 * in session. FillDataGrid builds a query from the hidden customer id, Session["Year"], the type
 * dropdown and Session["SelDevision"], then loads the rows through Target.LoadFromDB. It binds
 * those rows to dgCustomerTarget, binds a computed total row to grdTotal, and renames the month
 * columns so they begin at the stored month. The buttons, the grid's page change and the three
 * navigators each set or reset the page index and then call FillDataGrid.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Configuration;

public class CustomerTarget : System.Web.UI.Page
{
    /// <summary>
    /// objGen supplies scalar lookups, caption text and dropdown data; test supplies the first
    /// month of the year and the grid rows.
    /// </summary>
    private GenClass objGen = new GenClass();
    Target test = new Target();
    /// <summary>
    /// A division filter added only to the second half of the union query; it stays empty when
    /// Session["SelDevision"] is an empty string.
    /// </summary>
    private string strDivision = "";
    private string connectionString;

    /// <summary>
    /// A new page object is built for each request, so these fields last only for the current
    /// request; custId and year are read again from the hidden field and session before use.
    /// </summary>
    private string custId;
    private string year;
    /// <summary>
    /// Set from the Edit row's command argument and passed to the popup as its TypeId query value.
    /// </summary>
    private string BrandId;
    /// <summary>
    /// Loaded again in every Page_Load; FillDataGrid treats "0" as brand mode and any other value
    /// as item mode.
    /// </summary>
    private string TypeId;
    private string strLoginId;
    /// <summary>
    /// Written only by the navigator handlers, which use them to compute Session["Pages"].
    /// </summary>
    private int Oldds;
    private int PageCount;

    protected HtmlHead Head1;
    protected ScriptManager Scriptmanager1;
    protected Label lblCustomer;
    protected TextBox txtCustomerCode;
    protected AjaxControlToolkit.AutoCompleteExtender aceCname;
    protected HiddenField hdfCustomerid;
    protected AjaxControlToolkit.TextBoxWatermarkExtender TextBoxWatermarkExtender1;
    protected Label Label1;
    protected DropDownList ddlType;
    protected Label lblFinancialYear;
    protected DropDownList cmbYear;
    protected Label lblError;
    protected Button btGetTarget;
    protected Button btReset;
    protected Button btnSelectedRecord;
    protected GridView grdTotal;
    protected DataGrid dgCustomerTarget;
    protected HtmlGenericControl DIV1;
    protected Smile.net.DataGridNavigator DataGridNavigator2;
    protected Smile.net.DataGridNavigator DataGridNavigator1;
    protected Smile.net.DataGridNavigator DataGridNavigator3;
    protected HtmlForm Form1;

    private void Page_Load(object sender, System.EventArgs e)
    {
        // Cleared on every request so a message set by FillDataGrid shows only on the postback
        // that caused it.
        lblError.Text = "";

        // Disables the button on click to stop repeat submits, then posts back through the event
        // reference, because a disabled submit button does not submit the form itself.
        btGetTarget.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btGetTarget, "").ToString());
        btReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btReset, "").ToString());

        strLoginId = (string)(Session["LoginId"]);
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        string strUserDivision = (string)Session["UserAreaID"];

        // Read on postbacks as well, because FillDataGrid and the Edit popup both depend on it and
        // fields do not survive between requests.
        TypeId = objGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT NAME FROM SETTINGS WHERE ID='TARGETTYPE'");

        string strlblCustomer = objGen.getLabelName("PARTY");
        // Drops the last two characters of the caption before adding text; a caption shorter than
        // two characters makes Substring throw. The grid header and the error message trim the
        // same way.
        TextBoxWatermarkExtender1.WatermarkText = "Enter " + strlblCustomer.Substring(0, strlblCustomer.Length - 2) + " Name" + "(minimum 3 character)";


        if (!IsPostBack)
        {
            lblCustomer.Text = objGen.getLabelName("PARTY");

            navigatorsetting(false);
            // The start month is stored as text; FillDataGrid parses it to rotate the month names.
            int startmonth = test.GetFirstMonth(connectionString);
            Session["FYear"] = startmonth.ToString();

            cmbYear.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct FYear from pdate order by FYear");
            cmbYear.DataTextField = "FYear";
            cmbYear.DataValueField = "FYear";
            cmbYear.DataBind();
            // Selects the FYear whose pdate row matches today's date, formatted as yyyy-mm-dd by
            // CONVERT style 120.
            cmbYear.SelectedValue = objGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select fyear from pdate where date = CONVERT(VARCHAR(10),GETDATE(),120)");
            year = cmbYear.SelectedValue;
            Session["Year"] = year;

            // Convert.ToInt32 turns a missing session value into 0, so a missing or zero RowCount
            // turns paging off; a positive value becomes the page size.
            int ccmRowCount = Convert.ToInt32(Session["RowCount"]);
            if (ccmRowCount > 0)
            {
                dgCustomerTarget.AllowPaging = true;
                dgCustomerTarget.PageSize = ccmRowCount;
            }
            else
            {
                dgCustomerTarget.AllowPaging = false;
            }
        }
    }


    #region Web Form Designer generated code
    override protected void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        // The handlers are attached before base.OnInit, so the Load handler is in place before the
        // Load event fires.
        base.OnInit(e);
    }

    ///		Required method for Designer support - do not modify
    ///		the contents of this method with the code editor.
    private void InitializeComponent()
    {
        btGetTarget.Click += new System.EventHandler(btGetTarget_Click_1);
        btReset.Click += new System.EventHandler(btReset_Click);
        cmbYear.SelectedIndexChanged += new System.EventHandler(cmbYear_SelectedIndexChanged);
        btnSelectedRecord.Click += new System.EventHandler(btnSelectedRecord_Click);
        dgCustomerTarget.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(dgCustomerTarget_ItemCommand_1);
        dgCustomerTarget.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(dgCustomerTarget_PageIndexChanged);
        DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(DataGridNavigator2_Command);
        DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(DataGridNavigator1_Command);
        DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(DataGridNavigator3_Command);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion
    /// <summary>
    /// Shows or hides all three navigators together.
    /// </summary>
    public void navigatorsetting(bool Value)
    {
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
    }

    private void FillDataGrid()
    {
        string Query = "";

        // An empty hidden field means no customer was chosen, which leads to the else branch and
        // its error text.
        custId = hdfCustomerid.Value.ToString();
        if (custId != "")
        {
            // Session keys are not case-sensitive, so this reads the value stored as "Year"; a
            // null year becomes an empty string, and single quotes are doubled before the values
            // go into the SQL text.
            year = (string)(Session["year"]);
            string sqlCustId = custId.Replace("'", "''");
            string sqlYear = (year ?? "").Replace("'", "''");

            string startmonth = (string)Session["FYear"];
            // Index 0 is left blank so month numbers 1 to 12 can index the array directly.
            string[] Month = { "", "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            string LblName;
            if (TypeId == "0")
            {
                LblName = objGen.getLabelName("BRAND");
                if (Session["SelDevision"].ToString() != "")
                {
                    strDivision = " and SUBGROUPMASTER.id in (select subgroupid from itemdetails where itemid in (select itemid from itemdetails where subgroupid='" + Session["SelDevision"].ToString().Replace("'", "''") + "'))";
                }
                // The second half of the union lists brands that have no target for this customer,
                // year and type, with zero values, so every brand appears. The division filter applies
                // only to that half.
                Query = "select subgroupmaster.Name,subgroupmaster.id,customertarget.CustomerId,CustomerTarget.Quantity,CustomerTarget.Year,customerTarget.month from subgroupmaster,customertarget where customertarget.TargetType = " + Convert.ToInt32(ddlType.SelectedValue) + " and subgroupmaster.GroupId='BRAND' and customertarget.brandid=subgroupmaster.id  and  CustomerId='" + sqlCustId + "' and Year='" + sqlYear + "' union select Name,Id,'' as VendorId,0 as Quantity ,'' as Year,0 as Month from subgroupmaster where groupid='Brand' and id Not in (select BrandId from customerTarget where CustomerId='" + sqlCustId + "' and Year='" + sqlYear + "' and TargetType = " + Convert.ToInt32(ddlType.SelectedValue) + ")" + strDivision + " group by subgroupmaster.id,subgroupmaster.Name";

            }
            else
            {
                LblName = objGen.getLabelName("ITEM");
                if (Session["SelDevision"].ToString() != "")
                {
                    strDivision = " and ITEMMASTER.id in (select itemid from itemdetails where subgroupid='" + Session["SelDevision"].ToString().Replace("'", "''") + "')";
                }
                // Uses the same union pattern as brand mode, keyed on item id and carrying
                // displayorder; here too the division filter applies only to the second half.
                Query = "select ITEMMASTER.Name,ITEMMASTER.id,customertarget.CustomerId,customertarget.Quantity,customertarget.Year,customertarget.month, displayorder from ITEMMASTER,customertarget where customertarget.TargetType = " + Convert.ToInt32(ddlType.SelectedValue) + " and customertarget.ItemId=ITEMMASTER.id and CustomerId='" + sqlCustId + "' and customertarget.Year='" + sqlYear + "' union select Name,Id,'' as UserId, 0 as Quantity , '' as Year, 0 as Month,displayorder from itemmaster where id Not in (select itemid from customertarget where customerid='" + sqlCustId + "' and Year='" + sqlYear + "' and TargetType = " + Convert.ToInt32(ddlType.SelectedValue) + ")" + strDivision + " group by itemmaster.id,itemmaster.Name,displayorder";
            }


            // The view is bound to the grid as it is; a separate copy made with ToTable feeds the
            // total.
            DataView dv = test.LoadFromDB(Query, connectionString, startmonth);

            DataTable dtTotal = dv.ToTable();
            // Clone copies only the schema, so dt ends up holding a single row, the total.
            DataTable dt = dtTotal.Clone();
            DataRow totalrow = dt.NewRow();
            int sum = 0;
            // Every column other than Name and BrandId is summed as integers, and empty cells are
            // skipped. For example, cells "10", "" and "5" give "15". A non-numeric value makes
            // Convert.ToInt32 throw.
            foreach (DataColumn col in dtTotal.Columns)
            {
                if (col.ToString() != "Name" && col.ToString() != "BrandId")
                {
                    sum = 0;
                    foreach (DataRow MyRow1 in dtTotal.Rows)
                    {
                        if (MyRow1[col].ToString() != "")
                        {
                            sum = sum + Convert.ToInt32(MyRow1[col].ToString());
                        }
                    }
                    totalrow[col.ToString()] = Convert.ToString(sum);
                }
            }
            dt.Rows.Add(totalrow);

            // Renames columns 2 to 13 starting from the stored month and wraps from 12 back to 1.
            // For example, a start month of "4" gives Apr through Dec, then Jan, Feb and Mar.
            int nMonth = Convert.ToInt32(startmonth, 10);
            for (int j = 2; j <= 13; j++)
            {
                if (nMonth > 12)
                {
                    nMonth = 1;
                }
                dt.Columns[j].ColumnName = Month[nMonth];
                nMonth = nMonth + 1;
            }
            // Moves Total to position 14, just after the twelve month columns.
            dt.Columns["Total"].SetOrdinal(14);
            dt.Rows[0]["Name"] = "Total Target";
            // When there is no exact match, DataColumnCollection finds the name regardless of
            // case, so "brandid" removes a column named "BrandId".
            dt.Columns.Remove("brandid");
            dt.AcceptChanges();
            grdTotal.DataSource = dt;
            grdTotal.DataBind();

            // Records in session how far the method got.
            Session["ErrorPosition"] = "After select query";
            dgCustomerTarget.DataSource = dv;
            // Applies the same rotation to the DataGrid headers through i + 1, so grid columns 2
            // to 13 show the months in financial-year order.
            nMonth = Convert.ToInt32(startmonth, 10);
            for (int i = 1; i <= 12; i++)
            {
                if (nMonth > 12)
                {
                    nMonth = 1;
                }
                dgCustomerTarget.Columns[i + 1].HeaderText = Month[nMonth];
                nMonth = nMonth + 1;
            }

            // Column 1 takes the brand or item caption, trimmed by two characters like the
            // watermark.
            dgCustomerTarget.Columns[1].HeaderText = LblName.Substring(0, LblName.Length - 2) + " Name";
            dgCustomerTarget.DataBind();
        }
        else
        {
            lblError.Text = "Please Select " + lblCustomer.Text.Substring(0, lblCustomer.Text.Length - 2) + ".";
        }
    }

    private void dgCustomerTarget_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
    {
        // DataGrid does not rebind by itself, so the rows are loaded again for the new page.
        dgCustomerTarget.CurrentPageIndex = e.NewPageIndex;
        FillDataGrid();
    }

    private void cmbYear_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        // Only records the choice; the grid keeps its old rows until a later rebind reads
        // Session["Year"].
        year = cmbYear.SelectedValue;
        Session["Year"] = year;
    }

    private void btGetTarget_Click_1(object sender, System.EventArgs e)
    {
        // Returns to the first page so a new customer with fewer rows is not bound at a page index
        // past the end, which DataGrid rejects.
        dgCustomerTarget.CurrentPageIndex = 0;
        FillDataGrid();


        // Items.Count counts the rows on the current page, so the navigators appear only when that
        // page has rows.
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
    //finction to remove special chars
    public string RemoveSpecialChars(string str)
    {
        // The Contains checks only guard the Replace calls and do not change the result. For
        // example, "A&B (Pvt.) Ltd." becomes "AB Pvt Ltd", with spaces kept. A null input throws.
        if (str.Contains(","))
        {
            str = str.Replace(",", "");
        }
        if (str.Contains("."))
        {
            str = str.Replace(".", "");
        }
        if (str.Contains("/"))
        {
            str = str.Replace("/", "");
        }
        if (str.Contains("!"))
        {
            str = str.Replace("!", "");
        }
        if (str.Contains("@"))
        {
            str = str.Replace("@", "");
        }
        if (str.Contains("#"))
        {
            str = str.Replace("#", "");
        }
        if (str.Contains("$"))
        {
            str = str.Replace("$", "");
        }
        if (str.Contains("%"))
        {
            str = str.Replace("%", "");
        }
        if (str.Contains("^"))
        {
            str = str.Replace("^", "");
        }
        if (str.Contains("&"))
        {
            str = str.Replace("&", "");
        }
        if (str.Contains("*"))
        {
            str = str.Replace("*", "");
        }
        if (str.Contains("'"))
        {
            str = str.Replace("'", "");
        }
        if (str.Contains("\""))
        {
            str = str.Replace("\"", "");
        }
        if (str.Contains(";"))
        {
            str = str.Replace(";", "");
        }
        if (str.Contains("-"))
        {
            str = str.Replace("-", "");
        }
        if (str.Contains("_"))
        {
            str = str.Replace("_", "");
        }
        if (str.Contains("("))
        {
            str = str.Replace("(", "");
        }

        if (str.Contains(")"))
        {
            str = str.Replace(")", "");
        }
        if (str.Contains(":"))
        {
            str = str.Replace(":", "");
        }
        if (str.Contains("|"))
        {
            str = str.Replace("|", "");
        }
        if (str.Contains("["))
        {
            str = str.Replace("[", "");
        }
        if (str.Contains("]"))
        {
            str = str.Replace("]", "");
        }
        return str;
    }
    private void dgCustomerTarget_ItemCommand_1(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        if (e.CommandName == "Edit")
        {

            // The command argument is the row's brand or item id and is cast directly to string.
            BrandId = (string)e.CommandArgument;

            custId = hdfCustomerid.Value.ToString();
            string inptValue = txtCustomerCode.Text;
            // The typed customer text is stripped of punctuation before it goes into the CustName
            // query value.
            string CustomerName = RemoveSpecialChars(inptValue);

            LinkButton lnb;
            // The row's display name comes from the text of its Linkbutton1, and is kept both in
            // session and in the URL.
            lnb = ((LinkButton)e.Item.FindControl("Linkbutton1"));
            string brandName = lnb.Text;
            if (custId != null)
            {
                Session["TargetBrandName"] = brandName;
                // The query keys are the ones InsertTargetBRINELIN.aspx reads: BrandItem carries the brand
                // or item mode, TypeId carries the row id and VendorId carries the customer.
                string targetUrl = "InsertTargetBRINELIN.aspx?" +
                       "BrandItem=" + HttpUtility.UrlEncode(TypeId) +
                       "&TypeId=" + HttpUtility.UrlEncode(BrandId) +
                       "&VendorId=" + HttpUtility.UrlEncode(custId) +
                       "&BrandName=" + HttpUtility.UrlEncode(brandName) +
                       "&Year=" + HttpUtility.UrlEncode((string)(Session["Year"])) +
                       "&TargetType=" + HttpUtility.UrlEncode(ddlType.SelectedValue) +
                       "&DB=" + "CustomerTarget" +
                       "&Field=" + "CustomerId" +
                       "&CustName=" + HttpUtility.UrlEncode(CustomerName);
                // JavaScriptStringEncode lets the URL sit safely inside the single-quoted script
                // literal. The window is opened blank under the name "insert" and then navigated,
                // so later edits reuse the same named window.
                string NewWin = "<Script language=javascript>" +
                     "mywin=window.open('','insert','status=no,scrollbars=1,width=380,height=180,left=260,top=220');" +
                     "mywin.location.href='" + HttpUtility.JavaScriptStringEncode(targetUrl) + "';" +
                       "mywin.focus();" +
                       "</script>";

                // Writes the script directly into the response at this point in the page
                // lifecycle.
                Response.Write(NewWin);
            }
        }
    }

    private void btReset_Click(object sender, System.EventArgs e)
    {
        txtCustomerCode.Text = "";
        hdfCustomerid.Value = "";
        // Index 0 is the earliest FYear, since the list is ordered by year; it is stored so the
        // next query uses it.
        cmbYear.SelectedIndex = 0;
        Session["Year"] = cmbYear.SelectedValue;
        // Binding null empties the target grid.
        dgCustomerTarget.DataSource = null;
        dgCustomerTarget.DataBind();
        navigatorsetting(false);
        btnSelectedRecord.Visible = false;
    }

    private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // The command argument must be a boxed int, because the cast unboxes it. After rebinding,
        // Session["Pages"] is the page count times the rows on this page; for example, 5 pages
        // with 20 rows on the current page give 100.
        dgCustomerTarget.CurrentPageIndex = (int)e.CommandArgument;
        this.FillDataGrid();

        Session["CustTargetPgIndex"] = dgCustomerTarget.CurrentPageIndex;
        Session["CustTargetPgCount"] = dgCustomerTarget.PageCount;
        Session["OldDataSet"] = dgCustomerTarget.Items.Count;
        PageCount = Convert.ToInt32(Session["CustTargetPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    private void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // Does the same as DataGridNavigator1_Command, for the third navigator.
        dgCustomerTarget.CurrentPageIndex = (int)e.CommandArgument;
        this.FillDataGrid();

        Session["CustTargetPgIndex"] = dgCustomerTarget.CurrentPageIndex;
        Session["CustTargetPgCount"] = dgCustomerTarget.PageCount;
        Session["OldDataSet"] = dgCustomerTarget.Items.Count;
        PageCount = Convert.ToInt32(Session["CustTargetPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    private void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // Does the same as DataGridNavigator1_Command, for the second navigator.
        dgCustomerTarget.CurrentPageIndex = (int)e.CommandArgument;
        this.FillDataGrid();

        Session["CustTargetPgIndex"] = dgCustomerTarget.CurrentPageIndex;
        Session["CustTargetPgCount"] = dgCustomerTarget.PageCount;
        Session["OldDataSet"] = dgCustomerTarget.Items.Count;
        PageCount = Convert.ToInt32(Session["CustTargetPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        // Rebinds at the current page index and shows the navigators, whether or not the grid has
        // rows.
        FillDataGrid();
        navigatorsetting(true);
    }
}
