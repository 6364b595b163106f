/*
 * Lets a user pick a distributor and a financial year, then shows one grid row per brand with
 * twelve monthly target columns that open a popup for editing. The first load fills both dropdowns
 * and stores the distributor, year and first financial month in session. Later handlers read those
 * session values back, because instance fields are rebuilt on every request. FillDataGrid and
 * btnSelectedRecord_Click run the same union query and rotate the month headers. The three
 * navigators save the page index, page count and page item count to session, and
 * btnSelectedRecord_Click uses them to choose which page to show after a reload.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Configuration;
using System.Data.SqlClient;
using System.Net.NetworkInformation;

public partial class PrimaryTarget : System.Web.UI.Page
{
    protected System.Web.UI.WebControls.Button btGetTarget;
    protected System.Web.UI.WebControls.Button btReset;
    protected System.Web.UI.WebControls.DropDownList cmbDistributor; 
    protected System.Web.UI.WebControls.DropDownList cmbYear;
    protected System.Web.UI.WebControls.Button btnSelectedRecord;
    protected System.Web.UI.WebControls.DataGrid dgDistributorTarget;
    protected Smile.net.DataGridNavigator DataGridNavigator2;
    protected Smile.net.DataGridNavigator DataGridNavigator1;
    protected Smile.net.DataGridNavigator DataGridNavigator3;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;

    /// <summary>
    /// Each postback gets a new page instance, so these fields start empty on every request and
    /// only session values carry across postbacks.
    /// </summary>
    Target target = new Target();
    Export exp = new Export();
    string distId;
    string connectionString;
    string year;
    string BrandId;
    int setting;
    int Oldds;
    int PageCount;

    /// <summary>
    /// Doubles each single quote so a value can sit inside a quoted SQL literal, and passes null
    /// through unchanged.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    private void Page_Load(object sender, System.EventArgs e)
    {
        // Runs only on the first request; on postbacks the dropdowns keep their items and
        // selections through view state.
        if (!IsPostBack)
        {
            navigatorsetting(false);
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            // The first month of the financial year, where 1 means a January to December year; it
            // is saved to session as a string because later handlers parse it from there.
            setting = target.GetFirstMonth(connectionString);

           Session["FYear"] = setting.ToString();

            DataSet ds = target.FillDropDown(connectionString, "DistributorMaster");
            cmbDistributor.DataSource = ds.Tables["DistributorMaster"];
            cmbDistributor.DataTextField = "ContactPerson";
            cmbDistributor.DataValueField = "id";
            // Selecting index 0 makes the first distributor the default, so the session holds a
            // distributor id before the user changes anything.
            cmbDistributor.DataBind(); cmbDistributor.SelectedIndex = 0;
            distId = cmbDistributor.SelectedValue.ToString();
            Session["distId"] = distId;

            int number,j,i;
            string year;
            string searchstringYearAdd;
            string searchstringYearSub;
            
            System.DateTime now = System.DateTime.Now;
             number = now.Year;
             year = number.ToString();
            int currentMonth;
            currentMonth = Convert.ToInt32(System.DateTime.Now.Month.ToString(), 10);
            int intNumber;
            intNumber = Convert.ToInt32(year, 10);
            setting = Convert.ToInt32((string)Session["FYear"], 10);

            // Builds the two year choices. With setting 1 in 2024 they are "2024" and "2025". With
            // setting 4, a current month of 2 gives "2023-2024" and "2024-2025", while month 4 or
            // later gives "2024-2025" and "2025-2026".
            if (setting == 1)
            {
                //Jan - Dec
                i = intNumber + 1;
                searchstringYearAdd = intNumber.ToString();
                searchstringYearSub = i.ToString();
            }
            else
                if (currentMonth < setting)
            {
                i = intNumber;
                intNumber--;
                j = i + 1;

                searchstringYearAdd = (intNumber).ToString() + "-" + i.ToString();
                searchstringYearSub = i.ToString() + "-" + j.ToString();

            }

            else
            {
                i = intNumber + 1;
                j = i + 1;
                searchstringYearAdd = intNumber.ToString() + "-" + i.ToString();
                searchstringYearSub = i.ToString() + "-" + j.ToString();
            }

            cmbYear.Items.Add(new ListItem(searchstringYearAdd, searchstringYearAdd));
            cmbYear.Items.Add(new ListItem(searchstringYearSub, searchstringYearSub));

            // SelectedValue is the first added item here, so the earlier of the two years is the
            // default stored in session.
            year = cmbYear.SelectedValue; Session["Year"] = year;
            // Convert.ToInt32 turns a missing session value into 0, which turns paging off. Any
            // positive value becomes the grid page size.
            int rstregno = Convert.ToInt32(Session["RowCount"]);
            if (rstregno > 0)
            {
                dgDistributorTarget.AllowPaging = true;
                dgDistributorTarget.PageSize = rstregno;
            }
            else
            {
                dgDistributorTarget.AllowPaging = false;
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
        // InitializeComponent runs before base.OnInit, so every handler, including Page_Load, is
        // attached before the Load event fires.
        base.OnInit(e);
    }
    
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {    
        this.btGetTarget.Click += new System.EventHandler(this.btGetTarget_Click_1);
        this.btReset.Click += new System.EventHandler(this.btReset_Click);
        this.dgDistributorTarget.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgDistributorTarget_ItemCommand);
        this.DataGridNavigator2.Command += new CommandEventHandler(this.DataGridNavigator2_Command);
        this.DataGridNavigator1.Command += new CommandEventHandler(this.DataGridNavigator1_Command);
        this.DataGridNavigator3.Command += new CommandEventHandler(this.DataGridNavigator3_Command);
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.cmbDistributor.SelectedIndexChanged += new System.EventHandler(this.cmbDistributor_SelectedIndexChanged);
        this.cmbYear.SelectedIndexChanged += new System.EventHandler(this.cmbYear_SelectedIndexChanged);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion
    private void cmbDistributor_SelectedIndexChanged(object sender, System.EventArgs e)
    {
       
        // A guard for an empty list, where SelectedIndex is -1 and there is no value to store.
        if (cmbDistributor.SelectedIndex != -1)
        {
            distId = cmbDistributor.SelectedValue.ToString();
            Session["distId"] = distId;
        } 

    }
    public void navigatorsetting (bool Value)
    {
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible= Value;
        DataGridNavigator3.Visible= Value;

    }
    private void dgDistributorTarget_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        // Paging commands are left to the grid. Any other command is a brand cell, whose
        // CommandArgument carries the brand id and whose CommandName carries the brand name.
        if (e.CommandName != "Page")
        {

            BrandId = (string)e.CommandArgument;

            distId = cmbDistributor.SelectedValue.ToString();

            DataGridItem item = e.Item;
            TableCell cell = item.Cells[0];
            string CustName = cmbDistributor.SelectedItem.Text;
            string BrandName = e.CommandName;

            // Each user-supplied value is URL-encoded so that names containing & or = cannot split
            // the query string passed to InsertTarget.aspx.
            string insert = "InsertTarget.aspx?BrandId=" + HttpUtility.UrlEncode(BrandId) + "&VendorId=" + HttpUtility.UrlEncode(distId) + "&BrandName=" + HttpUtility.UrlEncode(BrandName) + "&Year=" + HttpUtility.UrlEncode((string)Session["Year"]) + "&DB=DistributorPrimaryTarget&Field=DistributorId&CustName=" + HttpUtility.UrlEncode(CustName) + "";
            // The URL is JavaScript-string-encoded because it sits inside a single-quoted script
            // literal. The script opens or reuses a popup window named "insert" and loads the URL
            // in it.
            string script = "<Script language=javascript>mywin=window.open('','insert','status=no,scrollbars=1,width=550,height=400,left=250,top=125');" + "mywin.location.href='" + HttpUtility.JavaScriptStringEncode(insert) + "';mywin.focus();</script>";
            Response.Write(script);
        }
    }
    private void btGetTarget_Click_1(object sender, System.EventArgs e)
    {

        // Resets to the first page so a new search never asks for a page index beyond the new
        // result's page count.
        dgDistributorTarget.CurrentPageIndex = 0;
        FillDataGrid();
        navigatorsetting(true);
        btnSelectedRecord.Visible = true;

    }
  
    /// <summary>
    /// Rebuilds the grid data for the selected distributor and year, with the error location
    /// written to session before and after the query.
    /// </summary>
    private void FillDataGrid()
    {

        Session["ErrorLocation"] = "Error in PrimaryTarget.aspx.cs :FillDataGrid()";
        Session["ErrorPosition"] = "Before Select Query()";
        try
        {
            distId = cmbDistributor.SelectedValue.ToString();
            if (distId != null)
            {
                year = (string)Session["year"];
                string month = (string)Session["FYear"];
                string[] MonthString = new string[13] { "", "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
                connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
                // The first half of the union returns brands that have target rows for this
                // distributor and year. The second half adds every other brand with an empty
                // distributor, zero quantity and month 0, so each brand appears once even with no
                // targets yet.
                string searchstring = "select subgroupmaster.Name,subgroupmaster.id," +
                    "distributorprimarytarget.distributorId,distributorprimaryTarget.Quantity," +
                    "distributorPrimaryTarget.Year,distributorPrimaryTarget.month from " +
                    "subgroupmaster,distributorPrimarytarget where subgroupmaster.GroupId='BRAND' " +
                    "and distributorprimarytarget.brandid=subgroupmaster.id  and  distributorId='"
                    + EscapeSql(distId) + "' and distributorprimarytarget.Year='" + EscapeSql(year) +

                    "' union select Name,Id,'' as DistId,0 as Quantity ,'' as Year,0 as Month from subgroupmaster where groupid='Brand' and id Not in (select BrandId from distributorprimaryTarget where " +
                    "distributorId='" + EscapeSql(distId) + "' and Year='" + EscapeSql(year) + "') group by subgroupmaster.id,subgroupmaster.Name";

                // The first financial month and 12 go to LoadFromDB along with the SQL, and its
                // result is bound directly.
                dgDistributorTarget.DataSource = target.LoadFromDB(searchstring, connectionString, month, 12);

                Session["ErrorPosition"] = "After Select Query()";
                int intMonth;
                intMonth = Convert.ToInt32(month, 10);
                // Labels the twelve month columns, which start at column index 2, beginning with
                // the first financial month and wrapping after December. With month 4 they read
                // Apr through Dec, then Jan, Feb, Mar.
                for (int Ctr = 1; Ctr <= 12; Ctr++)
                {
                    if (intMonth > 12)
                    {
                        intMonth = 1;
                    }
                    dgDistributorTarget.Columns[Ctr + 1].HeaderText = MonthString[intMonth];
                    intMonth++;
                }
                dgDistributorTarget.DataBind();

            }

        }
        catch (OdbcException ex)
        {

            exp.WriteToLog(" PrimaryTarget.aspx.cs :FillDataGrid()", ex.ToString());

        }
    }
    private void cmbYear_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      
        // Only the session copy outlasts this request; the data query reads the year from session.
        year = cmbYear.SelectedValue; Session["Year"] = year;
    }
   

    private void dgDistributorTarget_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
    {
        // Keeps the grid on the requested page and rebinds, since a DataGrid needs its data source
        // again after changing page.
        dgDistributorTarget.CurrentPageIndex = e.NewPageIndex; FillDataGrid();
    }
    private void btReset_Click(object sender, System.EventArgs e)
    {
        // Clears the grid by binding a null source and hides the paging controls until the next
        // search.
        cmbDistributor.SelectedIndex = 0;
        cmbYear.SelectedIndex = 0;
        dgDistributorTarget.DataSource = null;
        dgDistributorTarget.DataBind();
        navigatorsetting(false);
        btnSelectedRecord.Visible = false;
    }
    private void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {

        // The navigator's CommandArgument holds the target page index as a boxed int.
        dgDistributorTarget.CurrentPageIndex = (int)e.CommandArgument;
        FillDataGrid();

        // Records where the user is so btnSelectedRecord_Click can return to this page after a
        // reload.
        Session["PrimaryTargetPgIndex"] = dgDistributorTarget.CurrentPageIndex;
        Session["PrimaryTargetPageCount"] = dgDistributorTarget.PageCount;
        Session["OldDataSet"] = dgDistributorTarget.Items.Count;

        PageCount = Convert.ToInt32(Session["PrimaryTargetPageCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);

        // Pages is the page count times the rows on the current page. For example, 3 pages showing
        // 10 rows each gives 30, which is later compared with the reloaded row count.
        Session["Pages"] = PageCount * Oldds;
    }

    private void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {

        // Same page handling as DataGridNavigator3_Command; the three navigators share one routine
        // so any of them leaves the same session state.
        dgDistributorTarget.CurrentPageIndex = (int)e.CommandArgument;
        FillDataGrid();

        Session["PrimaryTargetPgIndex"] = dgDistributorTarget.CurrentPageIndex;
        Session["PrimaryTargetPageCount"] = dgDistributorTarget.PageCount;
        Session["OldDataSet"] = dgDistributorTarget.Items.Count;

        PageCount = Convert.ToInt32(Session["PrimaryTargetPageCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);

        Session["Pages"] = PageCount * Oldds;

    }
    private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {

        // Same page handling as the other two navigators, for the third paging control.
        dgDistributorTarget.CurrentPageIndex = (int)e.CommandArgument;
        FillDataGrid();

        Session["PrimaryTargetPgIndex"] = dgDistributorTarget.CurrentPageIndex;
        Session["PrimaryTargetPageCount"] = dgDistributorTarget.PageCount;
        Session["OldDataSet"] = dgDistributorTarget.Items.Count;

        PageCount = Convert.ToInt32(Session["PrimaryTargetPageCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);

        Session["Pages"] = PageCount * Oldds;



    }
    /// <summary>
    /// Reloads the same query as FillDataGrid, then picks a page index from the saved session
    /// paging values so the grid stays near where the user was.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {


        Session["ErrorLocation"] = "Error in PrimaryTarget.aspx.cs :btnSelectedRecord_Click()";
        Session["ErrorPosition"] = "Before Select Query()";

        try
        {
            distId = cmbDistributor.SelectedValue.ToString();
            if (distId != null)
            {
                year = (string)Session["year"];
                string month = (string)Session["FYear"];
                string[] MonthString = new string[13] { "", "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
                connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
                string searchstring = "select subgroupmaster.Name,subgroupmaster.id,distributorprimarytarget.distributorId,distributorprimaryTarget.Quantity,distributorPrimaryTarget.Year,distributorPrimaryTarget.month from subgroupmaster,distributorPrimarytarget where subgroupmaster.GroupId='BRAND' and distributorprimarytarget.brandid=subgroupmaster.id  and  distributorId='"
                    + EscapeSql(distId) + "' and distributorprimarytarget.Year='" + EscapeSql(year) + "' union select Name,Id,'' as DistId,0 as Quantity ,'' as Year,0 as Month from subgroupmaster where groupid='Brand' and id Not in (select BrandId from distributorprimaryTarget where distributorId='" + EscapeSql(distId) + "' and Year='" + EscapeSql(year) + "') group by subgroupmaster.id,subgroupmaster.Name";

                DataView ds = target.LoadFromDB(searchstring, connectionString, month, 12);

                Session["ErrorPosition"] = "After Select Query()";
                // Binds the view's underlying table, and its row count is what the page choice
                // below is based on.
                dgDistributorTarget.DataSource = ds.Table;
                int intMonth;
                intMonth = Convert.ToInt32(month, 10);
                for (int Ctr = 1; Ctr <= 12; Ctr++)
                {
                    if (intMonth > 12)
                    {
                        intMonth = 1;
                    }
                    dgDistributorTarget.Columns[Ctr + 1].HeaderText = MonthString[intMonth];
                    intMonth++;
                }

                Session["SessiondsSELECT"] = ds.Table.Rows.Count;

                int sessionPgIndex;
                int SessiondsSELECT;
                int RowCount;
                int DistilleryPgCount;
                int DistilleryP;
                int Remain;
                int Multiply;
                int pages;
                int k;      //minus number of pages

                SessiondsSELECT = Convert.ToInt32(Session["SessiondsSELECT"]);
                sessionPgIndex = Convert.ToInt32(Session["PrimaryTargetPgIndex"]);
                RowCount = Convert.ToInt32(Session["RowCount"]);
                DistilleryPgCount = Convert.ToInt32(Session["DistilleryMasterPageCount"]);
                // DistilleryP is the last page index under the page count read from
                // Session["DistilleryMasterPageCount"].
                DistilleryP = DistilleryPgCount - 1;

                // With no page size set there is no remainder to compute, and dividing by zero
                // would throw.
                if (RowCount == 0)
                    Remain = 0;
                else
                    Remain = SessiondsSELECT % RowCount;

                Multiply = Convert.ToInt32(Session["Pages"]);
                // When fewer rows than a page remain, only page 0 exists.
                if (SessiondsSELECT < RowCount)
                {
                    dgDistributorTarget.CurrentPageIndex = 0;
                    dgDistributorTarget.DataBind();

                }
                else if (sessionPgIndex < DistilleryP)
                {
                    dgDistributorTarget.CurrentPageIndex = Convert.ToInt32(Session["PrimaryTargetPgIndex"]);
                    dgDistributorTarget.DataBind();

                }
                else if (Remain == 0)
                {
                    Session["ErrorPosition"] = "in  Remain == 0";

                    k = sessionPgIndex - 1;

                    // A stored index of 0 cannot step back, so it is kept.
                    if (k < 0)
                    {
                        dgDistributorTarget.CurrentPageIndex = Convert.ToInt32(Session["PrimaryTargetPgIndex"]);
                        dgDistributorTarget.DataBind();

                    }
                    else
                    {
                        // An unchanged total means the stored page still exists, so it is kept and
                        // saved again.
                        if (SessiondsSELECT == Multiply)
                        {
                            Session["ErrorPosition"] = "in  dataset==Multiplication";
                            dgDistributorTarget.CurrentPageIndex = sessionPgIndex;
                            dgDistributorTarget.DataBind();
                            Session["PrimaryTargetPgIndex"] = dgDistributorTarget.CurrentPageIndex;
                        }
                        else
                        {
                            dgDistributorTarget.CurrentPageIndex = sessionPgIndex - 1;

                            dgDistributorTarget.DataBind();
                            Session["PrimaryTargetPgIndex"] = dgDistributorTarget.CurrentPageIndex;
                        }
                    }

                }
                else
                {
                    dgDistributorTarget.CurrentPageIndex = Convert.ToInt32(Session["PrimaryTargetPgIndex"]);
                    dgDistributorTarget.DataBind();

                }

            }

        }







        catch (OdbcException ex)
        {

            // Only ODBC errors are caught and logged here; other exceptions leave this method.
            exp.WriteToLog(" PrimaryTarget.aspx.cs :btnSelectedRecord_Click()", ex.ToString());

        }

    }
}
