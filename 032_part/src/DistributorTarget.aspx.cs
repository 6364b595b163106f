/*
 * Lets a logged-in user pick a distributor and financial year, lists each brand or item with its
 * month-by-month target, and opens a popup to edit one row's target. Page_Load reads the target
 * type from SETTINGS on every request and, on first load only, fills the distributor and year
 * lists and sets the page size. The chosen distributor and year are carried in Session, and
 * FillDataGrid and btnSelectedRecord_Click read them to build the same union query. FillDataGrid
 * binds the target grid and a one-row totals grid, naming the month columns from the financial
 * year's first month. The pager handlers record page index, page count and rows per page in
 * Session, and btnSelectedRecord_Click uses those values to rebind the grid on a page that still
 * exists; database errors are written to the log through Export.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration;

public partial class DistributorTarget : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    // To write the error log
    Export exp = new Export();
    // To get Distributor Target From TargetLib
    Target target = new Target();
    // Get DistributorId as a distid Parameter
    string distId;
    /// <summary>
    /// Division filter clause appended to the queries; it stays empty unless Session["SelDevision"]
    /// holds a value, and each query builder rebuilds it before use.
    /// </summary>
    string strDivision = "";
    // Get Connect to his Database from connection string
    string connectionString;
    // To Show the year
    string year;
    // Get BrandId as a brandId Parameter
    string BrandId;
    // Target type from the settings
    string TypeId;
    // To Execution Query
    string sqlQuery;
    /// <summary>
    /// Login id from Session, used both to find the user's area and to limit which distributors are
    /// listed.
    /// </summary>
    string strLoginId;
    /// <summary>
    /// Number of the financial year's first month as returned by GetFirstMonth; it is also kept in
    /// Session["FYear"] because page fields are rebuilt on every request.
    /// </summary>
    int setting;
    /// <summary>
    /// Row count of the page just shown; multiplied by PageCount into Session["Pages"] for the
    /// selected-record paging check.
    /// </summary>
    int Oldds;
    int PageCount;
    /// <summary>
    /// Opened only in Page_Load for two scalar lookups and closed again in its finally block.
    /// </summary>
    OdbcConnection conn;
    string strBrand;
    GenClass objGen = new GenClass();

    // Makes a value safe to place between single quotes in SQL
    private static string SqlText(string value)
    {
        // Doubles each single quote so a value can sit inside a quoted SQL literal, e.g. O'Hara
        // becomes O''Hara; null is returned as null, which string concatenation treats as an empty
        // string.
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Runs on every request: the target type is fetched each time because the query builders and
    /// the row command branch on it, while list filling and the page size happen only on the first
    /// load.
    /// </summary>
    private void Page_Load(Object sender, EventArgs e)
    {
        // A disabled button would not submit the form by itself, so the postback script is
        // appended after disabling it; the Click event still fires while a second click during the
        // round trip is blocked.
        btGetTarget.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btGetTarget, "").ToString());
        btReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btReset, "").ToString());
        strLoginId = (String)Session["LoginId"];
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        conn = new OdbcConnection(connectionString);
        try
        {
            // Target type setting: "0" makes the grid list brands, and any other value makes it
            // list items.
            OdbcCommand cmdTTarget = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID='TARGETTYPE'", conn);
            conn.Open();
            // Get the area of the user who is currently logged in
            OdbcCommand cmdUser = new OdbcCommand("select AreaId from UserMaster where id=?", conn);
            cmdUser.Parameters.AddWithValue("@id", strLoginId ?? "");
            string strUser = (String)cmdUser.ExecuteScalar();
            // ExecuteScalar returns null when no SETTINGS row matches, so ToString throws here and
            // the general catch below logs it, leaving TypeId null for this request.
            TypeId = cmdTTarget.ExecuteScalar().ToString();
            conn.Close();
            if (!IsPostBack)
            {
                // Set The Form Labels
                lblDistributor.Text = objGen.getLabelName("DISTRIBUTOR");
                strBrand = objGen.getLabelName("BRAND");
                // Drops the label's last two characters before appending " Name "; a label shorter
                // than two characters makes Substring throw, and the catch below logs it.
                dgDistributorTarget.Columns[1].HeaderText = strBrand.Substring(0, (strBrand.Length - 2)) + " Name ";
                // Call Method
                navigatorsetting(false);
                // Get Financial Year from Target Library 
                setting = target.GetFirstMonth(connectionString);
                Session["FYear"] = setting.ToString();
                // Get Distributor Id And Distributor Name
                sqlQuery = "SELECT DISTRIBUTORID AS ID,CASE WHEN isActive = 1 then DISTRIBUTOR when isActive = 0 then RTRIM(DISTRIBUTOR) + ' (CLOSED)' end as ContactPerson FROM "
                    + "PDISTRIBUTOR WHERE AREAID IN (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + SqlText(strLoginId) + "') as a where AreaParentId like ('%' + a.UserAreaId + '%')) ORDER BY DISTRIBUTOR";
                // Distributors are limited to areas whose AreaParentId contains one of the user's
                // mapped area ids; inactive distributors stay listed, with " (CLOSED)" appended to
                // their name.
                DataSet ds = target.FillDropDown(connectionString, "DistributorMaster", sqlQuery);
                cmbDistributor.DataSource = ds.Tables["DistributorMaster"];
                cmbDistributor.DataTextField = "ContactPerson";
                cmbDistributor.DataValueField = "id";
                cmbDistributor.DataBind();
                // To Avoid Null value Selected
                cmbDistributor.SelectedIndex = 0;
                // To Get The Distrbutor Id
                distId = cmbDistributor.SelectedValue.ToString();
                // The first distributor is stored in Session at once, so a fetch works even if the
                // user never changes the list.
                Session["distId"] = distId;
                String stryear = System.DateTime.Now.Year.ToString();
                String Curmonth = Convert.ToInt32(System.DateTime.Now.Month.ToString()).ToString();
                int curyear = Convert.ToInt32(stryear);
                setting = Convert.ToInt32(Session["FYear"]);
               
                // Year choices come from the pdate calendar table, one entry per distinct FYear.
                cmbYear.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct FYear from pdate order by FYear");
                cmbYear.DataTextField = "FYear";
                cmbYear.DataValueField = "FYear";
                cmbYear.DataBind();
                
                // Preselects the financial year that contains today's date in pdate;
                // Session["Year"] mirrors it so later postbacks can read it.
                cmbYear.SelectedValue = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select fyear from pdate where date = CONVERT(VARCHAR(10),GETDATE(),120)");
                year = cmbYear.SelectedValue;
                Session["Year"] = year;
               
                // To Get the row count per page from the session
                int count = Convert.ToInt32(Session["RowCount"]);
                // A stored page size above zero turns paging on with that size; zero or a missing
                // entry shows every row on one page. Example: RowCount 15 gives 15 rows per page.
                if (count > 0)
                {
                    dgDistributorTarget.AllowPaging = true;
                    dgDistributorTarget.PageSize = count;
                }
                else
                {
                    dgDistributorTarget.AllowPaging = false;
                }


            }
        }
        catch (Exception ae)
        {
            // Any failure in the block is only logged, so the page still renders with whatever
            // controls were filled before the failure.
            exp.WriteToLog("DistributorTarget.aspx.cs :Page_Load ", ae.ToString());
        }
        finally
        {
            // Covers an exception thrown between Open and Close, which would otherwise leave the
            // connection open.
            if (conn.State == ConnectionState.Open)
                conn.Close();
        }
    }

    #region Web Form Designer generated code
    override protected void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    ///		Required method for Designer support - do not modify
    ///		the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.btGetTarget.Click += new System.EventHandler(this.btGetTarget_Click_1);
        this.btReset.Click += new System.EventHandler(this.btReset_Click);
        this.cmbDistributor.SelectedIndexChanged += new System.EventHandler(this.cmbDistributor_SelectedIndexChanged);
        this.cmbYear.SelectedIndexChanged += new System.EventHandler(this.cmbYear_SelectedIndexChanged);
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.dgDistributorTarget.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgDistributorTarget_ItemCommand);
        this.dgDistributorTarget.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.dgDistributorTarget_PageIndexChanged);
        this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
        this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
        this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion
    // To Get Distributor ID When Click Particular Distributor in DropDownList
    private void cmbDistributor_SelectedIndexChanged(object sender, System.EventArgs e)
    {

        //To Avoid Null Value Selected

        if (cmbDistributor.SelectedIndex != -1)
        {
            // To Get a particular  DistributorId
            distId = cmbDistributor.SelectedValue.ToString();
            // FillDataGrid and the row command read the distributor from Session rather than from
            // the list, so this copy decides which distributor the next fetch uses.
            Session["distId"] = distId;
        }
    }
    /// <summary>
    /// Shows or hides the three pager controls together; a fetch shows them only when the current
    /// page holds rows.
    /// </summary>
    public void navigatorsetting(bool Value)
    {
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
    }
    /// <summary>
    ///To Get The Target From Distributor To Corresponding Distributor
    /// </summary>

    private void dgDistributorTarget_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        // Paging commands are skipped
        if (e.CommandName != "Page")
        {
            // The command argument carries the row's id and the command name its display name;
            // Page commands are excluded above because the grid raises them through this same
            // event.
            BrandId = (string)e.CommandArgument;
            // To Get The DistributorID
            //getting from cmbDistributor.
            distId = (String)Session["distId"];
            TableCell cell = e.Item.Cells[0];
            string DistName = (string)(cmbDistributor.SelectedItem.Text);
            string BrandName = e.CommandName;

            //Holding the BrandName
            Session["TargetBrandName"] = BrandName;


            //Give the value to InsertTarget.aspx
            string insertTargetPath = "InsertTarget.aspx?BrandItem=" + HttpUtility.UrlEncode(TypeId) + "&TypeId=" + HttpUtility.UrlEncode(BrandId) + "&VendorId=" + HttpUtility.UrlEncode(distId) + "&BrandName=" + HttpUtility.UrlEncode(BrandName) + "&Year=" + HttpUtility.UrlEncode((string)Session["Year"]) + "&TargetType=" + HttpUtility.UrlEncode(ddlType.SelectedValue) + "&DB=DistributorTarget&Field=DistributorId&CustName=" + HttpUtility.UrlEncode(DistName);
            //Send the value where we going to parse the DistributorId BrandId and Year
            string allInformation = "<Script language=javascript>mywin=window.open('','insert','status=no,scrollbars=1,width=380,height=180,left=270,top=220');mywin.location.href='" + HttpUtility.JavaScriptStringEncode(insertTargetPath) + "';mywin.focus();</script>";
            // Writes a script that opens, or reuses, the popup window named insert and points it
            // at InsertTarget.aspx; each query value is URL-encoded and the whole path
            // JavaScript-encoded so a quote cannot end the script string. The target type is sent
            // as BrandItem and the row id as TypeId.
            Response.Write(allInformation);
        }
    }

    /// <summary>
    /// Starts from page 0 and resets the stored page index, so paging after a new fetch begins
    /// fresh.
    /// </summary>
    private void btGetTarget_Click_1(object sender, System.EventArgs e)
    {
        // To Start The First Page
        dgDistributorTarget.CurrentPageIndex = 0;
        Session["DistTargetPgIndex"] = 0;
        // To Call FillDatagrid Function to fetch Distributor Bind
        FillDataGrid();
        // Items counts only rows on the current page, so any returned row makes the pagers
        // visible.
        if (dgDistributorTarget.Items.Count > 0)
        {
            navigatorsetting(true);
        }
        else
        {
            navigatorsetting(false);
        }
        //Holding only Page Size not dgdata grid
        Session["RowCount"] = dgDistributorTarget.PageSize;
        // The selected-record button becomes available only after a fetch, since its paging logic
        // relies on Session values set here and by the pagers.
        btnSelectedRecord.Visible = true;
    }

    /// <summary>
    /// Builds the target query for the distributor and year held in Session, then binds the totals
    /// grid and the paged target grid; nothing happens when no distributor is stored.
    /// </summary>
    private void FillDataGrid()
    {


        string sqlQuery_Distributor = "";
        // To Get Distributor Id 
        distId = (String)Session["distId"];
        //Check For distId Not Equal To null
        if (distId != null)
        {
            year = (string)Session["year"];
            string strFYear = (string)Session["FYear"];
            // Index 0 is blank so a month number from 1 to 12 maps straight to its short name.
            string[] strFinancialYear = { "", "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };


            // Progress markers kept in Session for error reporting; ErrorPosition changes to After
            // select query once both grids are prepared.
            Session["ErrorLocation"] = "Error in DistributorTarget.aspx.cs :FillDataGrid()";
            Session["ErrorPosition"] = "Before select query";
            try
            {
                connectionString = ConfigurationSettings.AppSettings["ConnectionString"];

                // Holding Based on the Item selection..within below 2 qurey for Distributor

                if (TypeId == "0")
                {
                    // Session["SelDevision"] must hold a value here, with an empty string meaning
                    // no division filter; in this branch the grid rows are brands from
                    // subgroupmaster.
                    if (Session["SelDevision"].ToString() != "")
                    {
                        // Keeps only brands that share at least one item in itemdetails with the
                        // chosen division.
                        strDivision = " and SUBGROUPMASTER.id in (select subgroupid from itemdetails where itemid in (select itemid from itemdetails where subgroupid='" + SqlText(Session["SelDevision"].ToString()) + "'))";
                    }
                    // To Get The BrandTarget In The DistributorTarget 
                    sqlQuery_Distributor = "select subgroupmaster.Name,subgroupmaster.id,distributortarget.distributorId,distributorTarget.Quantity,"
                                + "distributorTarget.Year,distributorTarget.month from subgroupmaster,distributortarget where distributortarget.TargetType = " + Convert.ToInt32(ddlType.SelectedValue) + " and subgroupmaster.GroupId='BRAND' "
                                + "and distributortarget.brandid=subgroupmaster.id  and  distributorId='"
                                + SqlText(distId) + "' and distributortarget.Year='" + SqlText(year) + "' union select Name,Id,'' as DistId,0 as Quantity ,'' as Year,0 as Month from subgroupmaster "
                                + "where groupid='Brand' and id Not in (select BrandId from distributorTarget where distributorId='" + SqlText(distId) + "' and Year='" + SqlText(year) + "')" + strDivision + " group by subgroupmaster.id,subgroupmaster.Name";


                }
                else
                {
                    if (Session["SelDevision"].ToString() != "")
                    {
                        // Keeps only items listed under the chosen division in itemdetails.
                        strDivision = " and ITEMMASTER.id in (select itemid from itemdetails where subgroupid='" + SqlText(Session["SelDevision"].ToString()) + "')";
                    }
                    // The first half returns items that have a target row of the chosen type for
                    // this distributor and year; the union adds every item without a target row
                    // for them as a zero row. The division clause lands in the second half's
                    // WHERE, so it filters only those zero rows, and displayorder is selected in
                    // both halves so the union columns line up. The brand query is built the same
                    // way.
                    sqlQuery_Distributor = "select ITEMMASTER.Name,ITEMMASTER.id,distributortarget.distributorId,distributortarget.Quantity,"
                                + "distributortarget.Year,distributortarget.month, displayorder from ITEMMASTER,distributortarget where distributortarget.TargetType = " + Convert.ToInt32(ddlType.SelectedValue) + " and distributortarget.ItemId=ITEMMASTER.id and "
                                + "distributorId='" + SqlText(distId) + "' and distributortarget.Year='" + SqlText(year) + "' union select Name,Id,'' as UserId, 0 as Quantity , '' as Year, 0 as Month,displayorder from itemmaster where id Not "
                                + "in (select itemid from distributorTarget where distributorId='" + SqlText(distId) + "' and Year='" + SqlText(year) + "')" + strDivision + " group by itemmaster.id,itemmaster.Name,displayorder";
                }

                
                //To Get The DataView
                DataView dvDist;
                // The table behind the returned view must hold Name, brandid and Total columns and
                // at least fifteen columns in all, since the steps below rename positions 2 to 13
                // and move Total to position 14.
                dvDist = target.LoadFromDB(sqlQuery_Distributor, connectionString, strFYear);
                DataTable tempTable = dvDist.ToTable();
                
                // Clone copies the columns but no rows, giving an empty table of the same shape
                // for the single totals row.
                DataTable dtTotalValues = tempTable.Clone();
                DataRow dtrTotal = dtTotalValues.NewRow();

                int tempCalcColumn = 0;
                //Holding Total For Target Brand Value
                foreach (DataColumn dcColumn in tempTable.Columns)
                {
                    // Every column other than Name and BrandId is summed down all rows, skipping
                    // blank cells; each non-blank cell must hold an integer, and the sum is stored
                    // back as text.
                    if(dcColumn.ToString() != "Name" && dcColumn.ToString() != "BrandId")
                    {
                        tempCalcColumn = 0;
                        foreach (DataRow drRow in tempTable.Rows)
                        {
                            if (drRow[dcColumn].ToString() != "")
                            {
                                 tempCalcColumn = tempCalcColumn + Convert.ToInt32( drRow[dcColumn].ToString());
                            }
                        }
                        dtrTotal[dcColumn.ToString()] = Convert.ToString(tempCalcColumn);
                    }
                }
                dtTotalValues.Rows.Add(dtrTotal);

                //Holding For Naming Column
                int columnIntiVal = Convert.ToInt32(strFYear, 10);
                // Renames columns 2 to 13 after the months, starting from the financial year's
                // first month and wrapping after 12. Example: FYear 4 gives Apr, May and so on
                // through Dec, then Jan, Feb, Mar.
                for (int i = 2; i <= 13; i++)
                {
                    if (columnIntiVal > 12)
                    { columnIntiVal = 1; }
                    dtTotalValues.Columns[i].ColumnName = strFinancialYear[columnIntiVal];
                    columnIntiVal = columnIntiVal + 1;
                }
                // Total goes to position 14, just after the twelve month columns.
                dtTotalValues.Columns["Total"].SetOrdinal(14);
                
                dtTotalValues.Rows[0]["Name"] = "Total Target";
                // The id column is dropped only after totalling, so the totals grid shows the
                // label, the months and Total; AcceptChanges then marks the added row as
                // unchanged.
                dtTotalValues.Columns.Remove("brandid");
                dtTotalValues.AcceptChanges();
                grdTotal.DataSource = dtTotalValues;
                grdTotal.DataBind();


                Session["ErrorPosition"] = "After select query";
                
               // DataGrid

                dgDistributorTarget.DataSource = dvDist;
                // To Evaluate Columns MonthsValues in DataGrid
                columnIntiVal = Convert.ToInt32(strFYear, 10);
                // Sets the headers of grid columns 2 to 13 with the same month rotation as the
                // totals table so both grids line up; column 1 keeps the name header set in
                // Page_Load.
                for (int i = 1; i <= 12; i++)
                {
                    if (columnIntiVal > 12)
                    { columnIntiVal = 1; }
                    dgDistributorTarget.Columns[i + 1].HeaderText = strFinancialYear[columnIntiVal];
                    columnIntiVal = columnIntiVal + 1;
                }
                // To Dispaly Data's in a DataGrid
                dgDistributorTarget.DataBind();
            }
            catch (OdbcException fillDataGrid)
            {
                // To Write Error Log 
                exp.WriteToLog("DistributorTarget.aspx.cs :FillDataGrid()", fillDataGrid.ToString());
            }
        }
    }

    /// <summary>
    /// Stores the chosen year in Session, where FillDataGrid and the record button read it; the
    /// grid is not refilled here.
    /// </summary>
    private void cmbYear_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        // To Get Selected Year From Dropdowm List
        year = cmbYear.SelectedValue;
        // To Get Year Value in Fillgrid  Function
        Session["Year"] = year;
    }


    /// <summary>
    /// Rebinding is needed after changing CurrentPageIndex because the data source is not kept
    /// between requests.
    /// </summary>
    private void dgDistributorTarget_PageIndexChanged(object source, DataGridPageChangedEventArgs e)
    {
        // To Get Current Page Index
        dgDistributorTarget.CurrentPageIndex = e.NewPageIndex;
        // To Call FillDataGrid Function
        FillDataGrid();
    }

    /// <summary>
    /// Returns both lists to their first entry and copies those values into Session so the next
    /// fetch matches the screen; the target grid is emptied and the pagers and record button are
    /// hidden.
    /// </summary>
    private void btReset_Click(object sender, System.EventArgs e)
    {
        // Clear all Entry
        cmbDistributor.SelectedIndex = 0;
        Session["distId"] = cmbDistributor.SelectedValue;
        cmbYear.SelectedIndex = 0;
        Session["Year"] = cmbYear.SelectedValue;
        dgDistributorTarget.DataSource = null;
        dgDistributorTarget.DataBind();
        navigatorsetting(false);
        btnSelectedRecord.Visible = false;
    }


    /// <summary>
    /// CommandArgument must be a boxed int page index; the grid is refilled before PageCount and
    /// Items are read, because both are known only after binding.
    /// </summary>
    private void DataGridNavigator3_Command(object sender, CommandEventArgs e)
    {
        // To Fill the Page For Previous 
        dgDistributorTarget.CurrentPageIndex = (int)(e.CommandArgument);
        FillDataGrid();
        Session["DistTargetPgIndex"] = dgDistributorTarget.CurrentPageIndex;
        Session["DistTargetPgCount"] = dgDistributorTarget.PageCount;
        Session["OldDataSet"] = dgDistributorTarget.Items.Count;

        // Find the PageCount Value
        PageCount = Convert.ToInt32(Session["DistTargetPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        // Pages is the page count times the rows on the page just shown; btnSelectedRecord_Click
        // compares it with the total row count to tell whether the last page is still full.
        // Example: 3 pages with 10 rows on the shown page gives 30.
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    // To Get PageCount in Command
    /// </summary>

    private void DataGridNavigator2_Command(object sender, CommandEventArgs e)
    {
        // Same steps as DataGridNavigator3_Command, so every pager leaves the same paging state in
        // Session.
        dgDistributorTarget.CurrentPageIndex = (int)(e.CommandArgument);
        FillDataGrid();
        Session["DistTargetPgIndex"] = dgDistributorTarget.CurrentPageIndex;
        Session["DistTargetPgCount"] = dgDistributorTarget.PageCount;
        Session["OldDataSet"] = dgDistributorTarget.Items.Count;

        // Find the PageCount Value
        PageCount = Convert.ToInt32(Session["DistTargetPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    ///  To Get PageCount in Command
    /// </summary>

    private void DataGridNavigator1_Command(object sender, CommandEventArgs e)
    {
        // Same steps as the other two pager handlers; keep all three in step when changing how
        // paging state is stored.
        dgDistributorTarget.CurrentPageIndex = (int)(e.CommandArgument);
        FillDataGrid();
        Session["DistTargetPgIndex"] = dgDistributorTarget.CurrentPageIndex;
        Session["DistTargetPgCount"] = dgDistributorTarget.PageCount;
        Session["OldDataSet"] = dgDistributorTarget.Items.Count;

        // Find The PageCount   Value  
        PageCount = Convert.ToInt32(Session["DistTargetPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;

    }



    /// <summary>
    /// Reloads the target data and rebinds the grid on a page that still exists, using this query's
    /// row count together with the paging state saved by btGetTarget_Click_1 and the pager
    /// handlers.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, EventArgs e)
    {
        DataView myDataView;
        string strdg = "";
        // To Get Distributor Id From distId
        distId = (String)Session["distId"];
        Session["ErrorLocation"] = "Error in DistributorTarget.aspx.cs :FillDataGrid()";
        Session["ErrorPosition"] = "Before select query";
        try
        {
            // With no stored distributor the query is skipped, and the page choice below falls
            // back to the row count saved by an earlier call.
            if (distId != null)
            {
                year = (string)Session["year"];
                string strFYear = (string)Session["FYear"];
                string[] strFinancialYear = { "", "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };

                connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
                if (TypeId == "0")
                {
                    if (Session["SelDevision"].ToString() != "")
                    {
                        strDivision = " and SUBGROUPMASTER.id in (select subgroupid from itemdetails where itemid in (select itemid from itemdetails where subgroupid='" + SqlText(Session["SelDevision"].ToString()) + "'))";
                    }
                    // To Get The BrandTarget In The DistributorTarget 
                    strdg = "select subgroupmaster.Name,subgroupmaster.id,distributortarget.distributorId,distributorTarget.Quantity,"
                                + "distributorTarget.Year,distributorTarget.month from subgroupmaster,distributortarget where distributortarget.TargetType = " + Convert.ToInt32(ddlType.SelectedValue) + " and subgroupmaster.GroupId='BRAND' "
                                + "and distributortarget.brandid=subgroupmaster.id  and  distributorId='"
                                + SqlText(distId) + "' and distributortarget.Year='" + SqlText(year) + "' union select Name,Id,'' as DistId,0 as Quantity ,'' as Year,0 as Month from subgroupmaster "
                                + "where groupid='Brand' and id Not in (select BrandId from distributorTarget where distributorId='" + SqlText(distId) + "' and Year='" + SqlText(year) + "')" + strDivision + " group by subgroupmaster.id,subgroupmaster.Name";

                }
                else
                {
                    if (Session["SelDevision"].ToString() != "")
                    {
                        strDivision = " and ITEMMASTER.id in (select itemid from itemdetails where subgroupid='" + SqlText(Session["SelDevision"].ToString()) + "')";
                    }
                    strdg = "select ITEMMASTER.Name,ITEMMASTER.id,distributortarget.distributorId,distributortarget.Quantity,"
                                + "distributortarget.Year,distributortarget.month, displayorder from ITEMMASTER,distributortarget where distributortarget.TargetType = " + Convert.ToInt32(ddlType.SelectedValue) + " and distributortarget.ItemId=ITEMMASTER.id and "
                                + "distributorId='" + SqlText(distId) + "' and distributortarget.Year='" + SqlText(year) + "' union select Name,Id,'' as UserId, 0 as Quantity , '' as Year, 0 as Month,displayorder from itemmaster where id Not "
                                + "in (select itemid from distributorTarget where distributorId='" + SqlText(distId) + "' and Year='" + SqlText(year) + "')" + strDivision + " group by itemmaster.id,itemmaster.Name,displayorder";
                }

                myDataView = target.LoadFromDB(strdg, connectionString, strFYear);
                dgDistributorTarget.DataSource = myDataView;

                Session["ErrorPosition"] = "After select query";
                // Get the DataView's Row Count and Write in a Session
                Session["SessiondsSELECT"] = myDataView.Table.Rows.Count;

                // Select in DataView Month Value
                int colCount = Convert.ToInt32(strFYear, 10);
                for (int i = 1; i <= 12; i++)
                {
                    if (colCount > 12)
                    { colCount = 1; }
                    // Same month rotation as FillDataGrid, so the headers match the data columns.
                    dgDistributorTarget.Columns[i + 1].HeaderText = strFinancialYear[colCount];
                    colCount = colCount + 1;
                }
            }
            // Get Row Count From the Session
            int dsSELECT = Convert.ToInt32(Session["SessiondsSELECT"]);
            // Get CurrentPage Index 
            int DistTargetPgIndex = Convert.ToInt32(Session["DistTargetPgIndex"]);
            // Get Page Size From the Session
            int RowCount = Convert.ToInt32(Session["RowCount"]);
            // Get PageCount From the Session
            int DistTargetPgCount = Convert.ToInt32(Session["DistTargetPgCount"]);
            //To Get Previous Pageindex
            int post = DistTargetPgCount - 1;
            // Get Remain In Division
            int Remain;
            // A page size of zero means paging is off, so Remain is set to 0 instead of dividing
            // by zero.
            if (RowCount == 0)
            { Remain = 0; }
            else
            {
                // Remain 0 means the rows fill whole pages exactly. Example: 30 rows with 10 per
                // page gives 0, while 25 rows gives 5.
                Remain = dsSELECT % RowCount;
            }
            // Count Total Page And SelectPage
            int Pagese = Convert.ToInt32(Session["Pages"]);
            // Condition to Get  a CurrentPage Value
            if (dsSELECT < RowCount)
            {
                // Fewer rows than one page, so only page 0 can exist.
                dgDistributorTarget.CurrentPageIndex = 0;
                dgDistributorTarget.DataBind();
            }
            else if (DistTargetPgIndex < post)
            {
                // A saved page before the last one still exists, so it is kept.
                dgDistributorTarget.CurrentPageIndex = Convert.ToInt32(Session["DistTargetPgIndex"]);
                dgDistributorTarget.DataBind();
            }
            else if (Remain == 0)
            {
                Session["ErrorPosition"] = "In Remain == 0";
                //Get PageCount Value
                int Diff = DistTargetPgIndex - 1;
                // On page 0 there is no earlier page to step back to, so the saved index is kept.
                if (Diff < 0)
                {
                    dgDistributorTarget.CurrentPageIndex = Convert.ToInt32(Session["DistTargetPgIndex"]);
                    dgDistributorTarget.DataBind();
                }
                else if (dsSELECT == Pagese)
                {
                    Session["ErrorPosition"] = "In dataset==Multiplication";
                    // The row count still equals page count times the rows on the last shown page,
                    // so that last page is still full and stays selected.
                    dgDistributorTarget.CurrentPageIndex = DistTargetPgIndex;
                    dgDistributorTarget.DataBind();
                    Session["DistTargetPgIndex"] = dgDistributorTarget.CurrentPageIndex;
                }
                else
                {
                    Session["ErrorPosition"] = "In Else part of dataset==Multiplication";
                    // The rows no longer fill the saved last page, so the grid steps back one
                    // page. Example: 10 per page, saved index 2 of 3 pages with Pages 30, now 20
                    // rows: Remain is 0, 20 differs from 30, and the index becomes 1.
                    dgDistributorTarget.CurrentPageIndex = DistTargetPgIndex - 1;
                    dgDistributorTarget.DataBind();
                    Session["DistTargetPgIndex"] = dgDistributorTarget.CurrentPageIndex;
                }
            }
            else
            {
                // The last page is partly filled and still exists, so the saved index is kept.
                dgDistributorTarget.CurrentPageIndex = Convert.ToInt32(Session["DistTargetPgIndex"]);
                dgDistributorTarget.DataBind();
            }
        }
        catch (OdbcException selectedRecord)
        {
            // To Write Error Log 
            exp.WriteToLog("DistributorTarget.aspx.cs :btnSelectedRecord_Click()", selectedRecord.ToString());
        }
    }
    
}
