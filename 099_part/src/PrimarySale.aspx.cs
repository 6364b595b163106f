/*
 * Shows one distributor's primary sale targets per brand for a chosen year in a paged grid whose
 * twelve month columns start at a configured first month. On first load the page reads that month
 * and the distributor list through the Target helper and keeps the month in Session["FYear"]. The
 * Get Target button, the three navigators and the Selected Record button then each rebuild the
 * same brand query, reload it through Target.LoadFromDB and bind it. The page object is recreated
 * on every request, so paging position, page count and row counts are carried between postbacks in
 * Session keys, which btnSelectedRecord_Click reads to choose a page after rows change. Clicking a
 * brand row writes a script that opens InsertSale.aspx in a popup with the brand, distributor and
 * year in the query string.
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
using Smile.net;

public class PrimarySale : System.Web.UI.Page
{
    /// <summary>
    /// Fields hold values only for the current request; anything needed on a later postback goes
    /// through Session instead.
    /// </summary>
    string distId;

    /// <summary>
    /// Data helper that supplies the first month, the distributor list and the data loaded into the
    /// grid.
    /// </summary>
    Target target = new Target();
    /// <summary>
    /// Used only to write caught exceptions to a log.
    /// </summary>
    Export exp = new Export ();
    string connectionString;
    string year;
    string BrandId;
    int setting;
    /// <summary>
    /// Scratch copies of the items shown on the current page and of the grid's page count, which
    /// the navigator handlers multiply into Session["Pages"].
    /// </summary>
    int Oldds, PageCount;

    protected System.Web.UI.WebControls.Button btGetTarget;
    protected System.Web.UI.WebControls.Button btReset;
    protected System.Web.UI.WebControls.DropDownList cmbDistributor;
    protected System.Web.UI.WebControls.TextBox txtYear;
    protected System.Web.UI.WebControls.Button btnSelectedRecord;
    protected System.Web.UI.WebControls.DataGrid dgDistributorTarget;
    protected Smile.net.DataGridNavigator DataGridNavigator2;
    protected Smile.net.DataGridNavigator DataGridNavigator1;
    protected Smile.net.DataGridNavigator DataGridNavigator3;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;
       
    /// <summary>
    /// Setup runs only on the first request; on postbacks the drop-down and grid keep their state
    /// from view state and the click handlers do the work.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e)
    {
        if (!IsPostBack)
        {
            navigatorsetting(false);
            //get connection string from web.config
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            // The first month is stored as a string in Session and parsed back wherever it is
            // needed, so every later query and month header uses the value read here.
            setting = target.GetFirstMonth(connectionString);
            Session["FYear"] = setting.ToString();
            //call fill dropdown method from target component
            DataSet ds1 = target.FillDropDown(connectionString, "DistributorMaster");
            cmbDistributor.DataSource = ds1.Tables["DistributorMaster"];
            cmbDistributor.DataTextField = "ContactPerson";
            cmbDistributor.DataValueField = "id";
            cmbDistributor.DataBind();
            // The first distributor becomes the default selection and is also kept in
            // Session["distId"].
            cmbDistributor.SelectedIndex = 0;
            distId = cmbDistributor.SelectedValue.ToString();
            Session["distId"] = distId;
            string strYear ;
            int iNextYear = 0, icnt, iPrevyear, j;

            DateTime caldate = DateTime.Now;
            strYear = System.Convert.ToInt32(caldate.Year).ToString();
            int curntMonth = System.Convert.ToInt32(System.DateTime.Now.Month.ToString(), 10);

            int year = System.Convert.ToInt32(strYear, 10);
            setting = System.Convert.ToInt32((string)Session["FYear"], 10);
          
            // With setting 1 the year is the calendar year; otherwise a current month before the
            // first month means the year began in the previous calendar year. For example, in
            // calendar year Y with setting 4 and current month 2, year becomes Y-1, strPrevYear is
            // "(Y-1)-Y" and strNextYear is "Y-(Y+1)"; in month 5 they would be "Y-(Y+1)" and
            // "(Y+1)-(Y+2)".
            if (setting == 1)
            {
                iPrevyear = year + 1;
                string strPrevYear, strNextYear;
                strPrevYear = year.ToString();
                strNextYear = iPrevyear.ToString();
            }
            else if (curntMonth < setting)
            {
                iPrevyear = year;
                year--;
                j = iPrevyear + 1;
                #region for getting Refrence year
                string strPrevYear, strNextYear;
                strPrevYear = year.ToString() + '-' + iPrevyear.ToString();
                strNextYear = iPrevyear.ToString() + '-' + j.ToString();
                #endregion
            }
            else
            {
                iPrevyear = year + 1;
                j = iPrevyear + 1;
                string strPrevYear, strNextYear;
                strPrevYear = year.ToString() + '-' + iPrevyear.ToString();
                strNextYear = iPrevyear.ToString() + '-' + j.ToString();
            }
            // Convert.ToInt32 turns a missing Session value into 0, so without a stored row count
            // the grid shows all rows on one page; a positive count becomes the page size used by
            // the navigators and by btnSelectedRecord_Click.
            icnt=System.Convert.ToInt32(Session["RowCount"]);
            if(icnt>0)
            {
                dgDistributorTarget.AllowPaging=true;
                dgDistributorTarget.PageSize=icnt;
            }
            else
            {
                dgDistributorTarget.AllowPaging=false;
            }
        }
    }
    /// <summary>
    /// Shows or hides all three pager controls together; they start hidden until a target list is
    /// loaded and are hidden again on reset.
    /// </summary>
    public void navigatorsetting(bool Value)
    {
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
       
    }
    #region Web Form Designer generated code
    /// <summary>
    /// InitializeComponent runs before base.OnInit so the Load and click handlers are attached
    /// before those events fire.
    /// </summary>
    override protected void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        base.OnInit(e);
        
    }
		
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {    
        this.btGetTarget.Click += new System.EventHandler(this.btGetTarget_Click);
        this.btReset.Click += new System.EventHandler(this.btReset_Click);
        this.dgDistributorTarget.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgDistributorTarget_ItemCommand);
        this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
        this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
        this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion
    /// <summary>
    /// Starts a new search at the first page, since an index kept from an earlier, longer result
    /// could lie past the end of the new one.
    /// </summary>
    private void btGetTarget_Click(object sender, System.EventArgs e)
    {
        dgDistributorTarget.CurrentPageIndex = 0;
        FillDataGrid();
        navigatorsetting(true);
        btnSelectedRecord.Visible=true;
    }

    /// <summary>
    /// Doubles single quotes so values can sit inside the quoted literals of the SQL text built
    /// below; null passes through as null.
    /// </summary>
    private static string SqlEscape(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }
  
    /// <summary>
    /// Rebuilds the brand target list for the selected distributor and the year typed in txtYear,
    /// and binds it at the grid's current page index. Session["ErrorLocation"] and
    /// Session["ErrorPosition"] record how far it got; any exception is logged and swallowed,
    /// leaving the grid unbound for this request.
    /// </summary>
    private void FillDataGrid()
    {
        Session["ErrorLocation"] = "Error in PrimarySale.aspx.cs :FillDataGrid()";
        Session["ErrorPosition"] = "Before Select Query()";
        try
        {
            Session["distId"] = cmbDistributor.SelectedValue.ToString();
            distId = (string)Session["distId"];
            if (distId != null)
            {
                year = txtYear.Text;
                //getting the first month 

                string FYear = (string)Session["FYear"];
                String[] MonthArray = { "", "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" }; //array for header part
                //Get the connection string from web.config
                connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
                // The first part returns brand rows with saved targets for the distributor and
                // year; the union adds every other brand with zero quantity, blank distributor and
                // year and month 0, so each brand appears whether or not it has targets.
                string sSQL = "select subgroupmaster.Name,subgroupmaster.id,distributorprimarytarget.distributorId,isnull(distributorprimaryTarget.SaleQuantity,0),distributorPrimaryTarget.Year,distributorPrimaryTarget.month from subgroupmaster,distributorPrimarytarget where subgroupmaster.GroupId='BRAND' and distributorprimarytarget.brandid=subgroupmaster.id  and  distributorId='" + SqlEscape(distId) + "' and year(distributorprimarytarget.date)='" + SqlEscape(year) + "' union select Name,Id,'' as DistId,0 as Quantity ,'' as Year,0 as Month from subgroupmaster where groupid='Brand' and id Not in (select BrandId from distributorprimaryTarget where distributorId='" + SqlEscape(distId) + "' and Year='" + SqlEscape(year) + "') group by subgroupmaster.id,subgroupmaster.Name";                
                // LoadFromDB receives the first month and 12, the number of month columns labelled
                // in the loop below.
                dgDistributorTarget.DataSource = target.LoadFromDB(sSQL, connectionString, FYear, 12);
                int F_Month = System.Convert.ToInt32(FYear, 10);                
                
                Session["ErrorPosition"] = "After Select Query()";
                // Labels grid columns 2 to 13 with month names starting at the first month and
                // wrapping after December; with FYear 4 the headers run Apr through Dec, then Jan,
                // Feb, Mar. MonthArray has an empty entry at index 0 so month numbers index it
                // directly.
                for (int i = 1; i <= 12; i++)
                {
                    if (F_Month > 12)
                        F_Month = 1;
                    dgDistributorTarget.Columns[i + 1].HeaderText = MonthArray[F_Month];
                    F_Month = F_Month + 1;                   
                }                
                dgDistributorTarget.DataBind();
            }
        }catch(Exception exp1)
        {
            exp.WriteToLog(" PrimarySale.aspx.cs :FillDataGrid()", exp1.ToString());
        }
    }
    /// <summary>
    /// Returns the form to its initial state: first distributor, empty year, an empty grid, and
    /// pagers and the Selected Record button hidden.
    /// </summary>
    private void btReset_Click(object sender, System.EventArgs e)
    {
        cmbDistributor.SelectedIndex = 0;
        txtYear.Text = "";
        dgDistributorTarget.DataSource = null;
        dgDistributorTarget.DataBind();
        navigatorsetting(false);
        btnSelectedRecord.Visible = false;
    }
    /// <summary>
    /// Moves to the page number carried in the command argument and reloads, then records the page
    /// index, the page count, the items shown on this page and their product in Session["Pages"];
    /// with 3 pages and 10 items on the page shown, Pages is 30. btnSelectedRecord_Click compares
    /// this product with the new row count.
    /// </summary>
    private void DataGridNavigator2_Command(object sender, CommandEventArgs e)
    {
        dgDistributorTarget.CurrentPageIndex = (int)e.CommandArgument;
        FillDataGrid();
        Session["PrimarySalePgIndex"] = dgDistributorTarget.CurrentPageIndex;
        Session["PrimarySalePgCount"] = dgDistributorTarget.PageCount;
        Session["OldDataSet"] = dgDistributorTarget.Items.Count;
        //FOR PrimarySalePgIndex
        PageCount = System.Convert.ToInt32(Session["PrimarySalePgCount"]);
        Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
        

    }
    /// <summary>
    /// Same steps as DataGridNavigator2_Command, for the first pager.
    /// </summary>
    private void DataGridNavigator1_Command(object sender, CommandEventArgs e)
    {
        dgDistributorTarget.CurrentPageIndex = (int)e.CommandArgument;
        FillDataGrid();
        Session["PrimarySalePgIndex"] = dgDistributorTarget.CurrentPageIndex;
        Session["PrimarySalePgCount"] = dgDistributorTarget.PageCount;
        Session["OldDataSet"] = dgDistributorTarget.Items.Count;
        //FOR PrimarySalePgIndex
        PageCount = System.Convert.ToInt32(Session["PrimarySalePgCount"]);
        Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    /// <summary>
    /// Same steps as DataGridNavigator2_Command, for the third pager.
    /// </summary>
    private void DataGridNavigator3_Command(object sender, CommandEventArgs e)
    {
        dgDistributorTarget.CurrentPageIndex = (int)e.CommandArgument;
        FillDataGrid();
        Session["PrimarySalePgIndex"] = dgDistributorTarget.CurrentPageIndex;
        Session["PrimarySalePgCount"] = dgDistributorTarget.PageCount;
        Session["OldDataSet"] = dgDistributorTarget.Items.Count;
        //FOR PrimarySalePgIndex
        PageCount = System.Convert.ToInt32(Session["PrimarySalePgCount"]);
        Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    private void dgDistributorTarget_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        // Paging commands are left to the navigators; any other command comes from a brand row,
        // whose CommandArgument carries the brand id and CommandName the brand name.
        if (e.CommandName != "Page")
        {
            //'accessing BrandId of perticular row from data grid
            BrandId = (string)e.CommandArgument;
            distId = cmbDistributor.SelectedValue.ToString();
            TableCell tc = e.Item.Cells[0];            
            string sCustName = this.cmbDistributor.SelectedItem.Text;
            string BrandName = e.CommandName;
            //sending variables in query string to InsertSale.aspx  page 
            string s3 = "InsertSale.aspx?BrandId=" + HttpUtility.UrlEncode(BrandId) + "&VendorId=" + HttpUtility.UrlEncode(distId) + "&BrandName=" + HttpUtility.UrlEncode(BrandName) + "&Year=" + HttpUtility.UrlEncode(txtYear.Text) + "&DB=DistributorPrimaryTarget&Field=DistributorId&CustName=" + HttpUtility.UrlEncode(sCustName);
            // The URL is JavaScript-string-encoded because it sits inside a single-quoted script
            // literal; the script opens or reuses the window named insert and points it at
            // InsertSale.aspx.
            string sc = "<Script language=javascript>mywin=window.open('','insert','status=no,scrollbars=1,width=550,height=400,left=250,top=125');mywin.location.href='" + HttpUtility.JavaScriptStringEncode(s3) + "';mywin.focus();</script>";
            
            // Response.Write during the postback emits the script ahead of the page markup, so the
            // popup opens when the response loads.
            Response.Write(sc);            
        }
    }
    //navigate to records of particular page after adding and deleting records to that page
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        // Runs the same query as FillDataGrid, then picks the page index from the new row count
        // and the paging values stored by the navigator handlers, so the view lands on a page that
        // still exists after rows were added or removed.
        Session["ErrorLocation"] = "Error in PrimarySale.aspx.cs :btnSelectedRecord_Click()";
        Session["ErrorPosition"] = "Before Select Query()";
        try
        {
            Session["distId"] = cmbDistributor.SelectedValue.ToString();
            distId = (string)Session["distId"];
            if (distId != null)
            {
                year = txtYear.Text;
                //getting the first month 

                string FYear = (string)Session["FYear"];
                String[] MonthArray = { "", "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" }; //array for header part
                //Get the connection string from web.config
                connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
                string sSQL = "select subgroupmaster.Name,subgroupmaster.id,distributorprimarytarget.distributorId,isnull(distributorprimaryTarget.SaleQuantity,0),distributorPrimaryTarget.Year,distributorPrimaryTarget.month from subgroupmaster,distributorPrimarytarget where subgroupmaster.GroupId='BRAND' and distributorprimarytarget.brandid=subgroupmaster.id  and  distributorId='" + SqlEscape(distId) + "' and year(distributorprimarytarget.date)='" + SqlEscape(year) + "' union select Name,Id,'' as DistId,0 as Quantity ,'' as Year,0 as Month from subgroupmaster where groupid='Brand' and id Not in (select BrandId from distributorprimaryTarget where distributorId='" + SqlEscape(distId) + "' and Year='" + SqlEscape(year) + "') group by subgroupmaster.id,subgroupmaster.Name";
                DataView dv = target.LoadFromDB(sSQL, connectionString, FYear, 12);
                dgDistributorTarget.DataSource = dv.Table;
                int F_Month = System.Convert.ToInt32(FYear, 10);
                for (int i = 1; i <= 12; i++)
                {
                    if (F_Month > 12)
                        F_Month = 1;
                    dgDistributorTarget.Columns[i + 1].HeaderText = MonthArray[F_Month];
                    F_Month = F_Month + 1;
                }
                // The total row count goes through Session and is read straight back as
                // iPrimarySaleCountCell.
                Session["SessiondsSELECT"] = dv.Table.Rows.Count;
                Session["ErrorPosition"] = "After Select Query()";


                int iPrimarySaleCountCell = System.Convert.ToInt32(Session["SessiondsSELECT"]);
                int iPrimarySaleIndexCell = System.Convert.ToInt32(Session["PrimarySalePgIndex"]);
                int iPrimarySaleRowCount = System.Convert.ToInt32(Session["RowCount"]);
                int iPrimarySalePgCount = System.Convert.ToInt32(Session["PrimarySalePgCount"]);
                // Index of the last page as counted when a navigator was last used.
                int icnt = iPrimarySalePgCount - 1;
                int iBooleanCell;
                // A zero row count skips the modulo, which would otherwise divide by zero;
                // iBooleanCell is 0 when the rows fill whole pages exactly.
                if (iPrimarySaleRowCount == 0)
                {
                    iBooleanCell = 0;
                }
                else
                {
                    iBooleanCell = iPrimarySaleCountCell % iPrimarySaleRowCount;
                }
                int iPages = System.Convert.ToInt32(Session["Pages"]);

                // Fewer rows than one page shows page 0; an index before the last stored page is
                // kept as it is.
                if (iPrimarySaleCountCell < iPrimarySaleRowCount)
                {
                    dgDistributorTarget.CurrentPageIndex = 0;
                    dgDistributorTarget.DataBind();
                }
                else if (iPrimarySaleIndexCell < icnt)
                {
                    dgDistributorTarget.CurrentPageIndex = System.Convert.ToInt32(Session["PrimarySalePgIndex"]);
                    dgDistributorTarget.DataBind();
                }
                else if (iBooleanCell == 0)
                {
                    // On the last page with rows filling whole pages, that page may have emptied.
                    // With page size 10, 3 stored pages, index 2 and 1 item shown (Pages 3), 20
                    // rows give ivalue 1 and differ from 3, so the grid moves back to index 1;
                    // with 2 pages, index 1 and 10 items shown (Pages 20), 20 rows match and index
                    // 1 stays.
                    int ivalue = iPrimarySaleIndexCell - 1;
                    // At index 0 there is no earlier page to fall back to, so the stored index is
                    // kept.
                    if (ivalue < 0)
                    {
                        dgDistributorTarget.CurrentPageIndex = System.Convert.ToInt32(Session["PrimarySalePgIndex"]);
                        dgDistributorTarget.DataBind();
                    }
                    else if (iPrimarySaleCountCell == iPages)
                    {
                        dgDistributorTarget.CurrentPageIndex = iPrimarySaleIndexCell;
                        dgDistributorTarget.DataBind();
                        Session["PrimarySalePgIndex"] = dgDistributorTarget.CurrentPageIndex;

                    }
                    else
                    {
                        dgDistributorTarget.CurrentPageIndex = iPrimarySaleIndexCell - 1;
                        dgDistributorTarget.DataBind();
                        Session["PrimarySalePgIndex"] = dgDistributorTarget.CurrentPageIndex;
                    }

                }
                else
                {
                    // Rows that leave a partly filled last page keep the stored index; 25 rows
                    // with page size 10 stay on index 2.
                    dgDistributorTarget.CurrentPageIndex = System.Convert.ToInt32(Session["PrimarySalePgIndex"]);
                    dgDistributorTarget.DataBind();
                }
            }
        }
        catch (Exception exp1)
        {
            // Errors are logged and swallowed, as in FillDataGrid.
            exp.WriteToLog(" PrimarySale.aspx.cs :btnSelectedRecord_Click()", exp1.ToString());
        }
    }
}
