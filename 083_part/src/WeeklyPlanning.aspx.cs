/*
 * Lets a user plan four weekly quantities for one salesman, brand, month and year, and browse that
 * salesman's active customers with their projections. The dropdowns are filled on first load, and
 * a change to any of them reloads the stored week values through fetchRecords. btnSave_Click
 * inserts or updates the one row for those four keys and then locks the form, while Edit and
 * Cancel unlock it or restore it from values kept in session. Fetch loads the customer grid and
 * keeps its DataSet in Session["ds"], which the three navigator handlers rebind from when the page
 * changes. A grid row command opens a pop-up for that customer, passing the current selection and
 * plan date in the query string.
 */
using System;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class WeeklyPlanning : System.Web.UI.Page
{
    /// <summary>
    /// Shared helper that every query and combo fill on this page goes through, always with the
    /// ConnectionString app setting.
    /// </summary>
    GenClass genObj = new GenClass();
    /// <summary>
    /// Used only to log exceptions caught in the handlers.
    /// </summary>
    Export exp = new Export();  
    /// <summary>
    /// Plan date text; a new page instance serves each request, so it starts empty unless
    /// PlanDate() fills it during that request.
    /// </summary>
    string Date = "";
    /// <summary>
    /// Rows shown on the current grid page, read back from session in the navigator handlers.
    /// </summary>
    int Oldds;
    #region Default Profile for the Application
    /// <summary>
    /// Typed access to the request's profile, done by casting Context.Profile.
    /// </summary>
    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }
    #endregion
    #region Default Application for the Application
    /// <summary>
    /// Hides the base property so the application instance comes back as the site's global_asax
    /// type.
    /// </summary>
    protected new ASP.global_asax ApplicationInstance
    {
        get
        {
            return ((ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }
    #endregion
    /// <summary>
    /// Page count of the grid, read back from session by the navigator handlers.
    /// </summary>
    int PageCount;
    /// <summary>
    /// Scratch SQL text that each handler overwrites before running its own query.
    /// </summary>
    string query = "";

    /// <summary>
    /// Doubles each single quote so the value stays inside a quoted SQL literal; for example O'Neil
    /// becomes O''Neil, and null becomes an empty string.
    /// </summary>
    private static string SqlText(object value)
    {
        return value == null ? "" : value.ToString().Replace("'", "''");
    }

    /// <summary>
    /// Turns user-typed week text into an invariant-culture number: " 1,234.50 " gives "1234.50".
    /// Empty or non-numeric text throws, and btnSave_Click catches that and shows its error
    /// message.
    /// </summary>
    private static string SqlNumber(string text)
    {
        return decimal.Parse(text.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
    }

    protected void Page_Load(object sender, EventArgs e)
    {

        // Dropdowns are filled only on the first request; on postbacks they keep their items and
        // selections through view state.
        if (!Page.IsPostBack)
        {
            lblBrand.Text = genObj.getLabelName("BRAND");
            lblTSE.Text = genObj.getLabelName("SALESMAN");
            try
            {
                query = "";
                // Lists the salesmen whose parent-id list contains the logged-in user's id, found
                // by substring position.
                query = "select distinct userid,salesman from customerdivisionsalesman where charindex('" + SqlText(Session["LoginId"]) + "',CUSTOMERDIVISIONSALESMAN.PARENTIDLIST) > 0 order by salesman";

                ddlTSE.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlTSE.DataTextField = "salesman";
                ddlTSE.DataValueField = "userid";
                ddlTSE.DataBind();
                // The prompt reuses the label text without its last two characters; a label
                // shorter than two characters throws here and is logged by the catch below.
                ddlTSE.Items.Insert(0, "Select " + lblTSE.Text.Substring(0, lblTSE.Text.Length - 2));

                query = "";
                query = "select distinct month,monthName,MonthNameOrder from pdate order by MonthNameOrder";
                ddlMonth.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlMonth.DataTextField = "monthName";
                ddlMonth.DataValueField = "month";
                ddlMonth.DataBind();
                ddlMonth.Items.Insert(0, "Select Month");
                // Preselects the current month; if pdate has no such month, setting SelectedValue
                // throws and the steps after it are skipped.
                ddlMonth.SelectedValue = System.DateTime.Now.Month.ToString();

                query = "";
                query = "select distinct year from pdate order by year";
                ddlYear.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlYear.DataTextField = "year";
                ddlYear.DataValueField = "year";
                ddlYear.DataBind();
                ddlYear.Items.Insert(0, "Select Year");
                ddlYear.SelectedValue = System.DateTime.Now.Year.ToString();

                // Navigator controls stay hidden until Fetch returns rows.
                navigatorSetting(false);

                // A missing or zero RowCount in session turns paging off, so the grid then shows
                // every row.
                int PageSzGrd = Convert.ToInt32(Session["RowCount"]);
                if (PageSzGrd > 0)
                {
                    dgProjection.AllowPaging = true;
                    dgProjection.PageSize = PageSzGrd;
                }
                else
                {
                    dgProjection.AllowPaging = false;
                }
            }
            catch (Exception ex)
            {

                exp.WriteToLog(" WeeklyPlanning.aspx.cs :Page_Load", ex.ToString());
            }

        }
    }


    protected override void OnInit(EventArgs e)
    {
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.dgProjection.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgProjection_ItemCommand);
        this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
        this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
        this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);
    }

    private void dgProjection_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        // CommandArgument must be a string here, or the cast throws.
        string Id = (string)e.CommandArgument;
        string Name = e.CommandName;
        
        // The plan date of the chosen year and month is passed on so the pop-up writes the
        // projection against it, as the save works it out.
        if (ddlYear.SelectedIndex != 0 && ddlMonth.SelectedIndex != 0)
        {
            // Without both year and month chosen, Date stays empty and the pop-up gets an empty
            // Date parameter.
            Date = PlanDate();
        }
        // Each value is URL-encoded on its own so names with & or spaces survive in the query
        // string.
        string URL = "InsertCustomerProjection.aspx?id=" + HttpUtility.UrlEncode(Id) + "&Name=" + HttpUtility.UrlEncode(Name) + "&Brand=" + HttpUtility.UrlEncode(ddlBrand.SelectedValue) + "&TSE=" + HttpUtility.UrlEncode(ddlTSE.SelectedValue) + "&Year=" + HttpUtility.UrlEncode(ddlYear.SelectedValue) + "&Month=" + HttpUtility.UrlEncode(ddlMonth.SelectedValue) + "&Date= " + HttpUtility.UrlEncode(Date);
        // The URL is then escaped as a JavaScript string because it is placed inside single quotes
        // in the script.
        string MyScriptString = "<Script language=javascript>mywin=window.open('','insert','status=no,width=700,height=250,left=70,top=250');mywin.location.href='" + HttpUtility.JavaScriptStringEncode(URL) + "';mywin.focus();</script>";
        // Written straight to the response, so the script goes out ahead of the rendered page and
        // opens the pop-up when the browser reads it.
        Response.Write(MyScriptString);

    }

    private void BindGrid()
    {

        // Rebinds from the DataSet that btnFetch_Click stored; paging rebinds without running the
        // query again.
        dgProjection.DataSource = (DataSet)Session["ds"];
        dgProjection.DataBind();
    }

    /// <summary>
    /// Moves the grid to the page number carried as a boxed int in CommandArgument; the other two
    /// navigator handlers do the same steps.
    /// </summary>
    private void dgLeftNav_Command(System.Object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        this.dgProjection.CurrentPageIndex = (int)e.CommandArgument;
        this.BindGrid();
        // Index and page count are read after BindGrid, since PageCount is only known once the
        // grid is bound.
        Session["CustMasterPgIndex"] = dgProjection.CurrentPageIndex;
        Session["CustMasterPgCount"] = dgProjection.PageCount;

        Session["OldDataSet"] = dgProjection.Items.Count;

        PageCount = Convert.ToInt32(Session["CustMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        // Page count times rows on the current page, e.g. 3 pages with 10 rows shown gives 30; on
        // a last page holding 4 rows it gives 12.
        Session["Pages"] = PageCount * Oldds;

    }

    // Internal Pages Navigation
    private void dgCenterNav_Command(System.Object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        this.dgProjection.CurrentPageIndex = (int)e.CommandArgument;
        this.BindGrid();
        Session["CustMasterPgIndex"] = dgProjection.CurrentPageIndex;
        Session["CustMasterPgCount"] = dgProjection.PageCount;

        Session["OldDataSet"] = dgProjection.Items.Count;

        PageCount = Convert.ToInt32(Session["CustMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }


    private void dgRightNav_Command(System.Object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        this.dgProjection.CurrentPageIndex = (int)e.CommandArgument;
        this.BindGrid();
        Session["CustMasterPgIndex"] = dgProjection.CurrentPageIndex;
        Session["CustMasterPgCount"] = dgProjection.PageCount;

        Session["OldDataSet"] = dgProjection.Items.Count;

        PageCount = Convert.ToInt32(Session["CustMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Shows or hides all three navigator controls together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;

    }

    /// <summary>The plan date of the chosen year and month, as a new plan is saved with it.</summary>
    private string PlanDate()
    {
        int nDays = 0;
        // A TARGETDAY setting, when present and non-zero, fixes the day of the month used in every
        // plan date.
        string Days = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT Name FROM SETTINGS WHERE ID='TARGETDAY'");
        if (Days != "")
        {
            // int.Parse throws on non-numeric setting text; callers only catch this in
            // btnSave_Click.
            nDays = int.Parse(Days);
        }
        if (nDays == 0)
        {
            // With no usable setting the day is the month's last, e.g. month 2 of a non-leap year
            // gives 28.
            nDays = DateTime.DaysInMonth(int.Parse(ddlYear.SelectedValue), int.Parse(ddlMonth.SelectedValue));
        }
        // Builds year-month-day text with the month padded to two digits and the day unpadded, so
        // a setting of 5 in month 3 gives "<year>-03-5".
        return ddlYear.SelectedValue.ToString() + @"-" + ddlMonth.SelectedValue.PadLeft(2, '0') + @"-" + nDays;
    }

    protected void btnSave_Click(object sender, System.EventArgs e)
    {       
        string cnt = "0";
        try
        {


            // All four dropdowns must be past their prompt item before anything is read or
            // written.
            if (ddlBrand.SelectedIndex != 0 && ddlTSE.SelectedIndex != 0 && ddlYear.SelectedIndex != 0 && ddlMonth.SelectedIndex != 0)
            {
                query = "select count(*) from BrandMonthWeekProjection where userid ='" + SqlText(ddlTSE.SelectedValue) + "' and brandid='" + SqlText(ddlBrand.SelectedValue) + "' and year='" + SqlText(ddlYear.SelectedValue) + "' and month ='" + SqlText(ddlMonth.SelectedValue) + "'";
                cnt = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
                // ReturnScaler gives the count as text, so the check is against the string "0";
                // any other count takes the update branch.
                if (cnt == "0")
                {
                    Date = PlanDate();
                    // Kept in session; the customer pop-up link works the same date out from the
                    // chosen year and month, as this session value is set only on an insert.
                    Session["DateProj"] = Date;

                    // Values go in positionally in the table's column order: user, brand, year,
                    // month, plan date, then the four weeks.
                    query = "insert into BrandMonthWeekProjection values('" + SqlText(ddlTSE.SelectedValue) + "','" + SqlText(ddlBrand.SelectedValue) + "','" + SqlText(ddlYear.SelectedValue) + "','" + SqlText(ddlMonth.SelectedValue) + "','" + SqlText(Date)
                     + "'," + SqlNumber(txtWeek1.Text) + "," + SqlNumber(txtWeek2.Text) + "," + SqlNumber(txtWeek3.Text) + "," + SqlNumber(txtWeek4.Text) + ")";
                    genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);
                }
                else
                {
                    // An update leaves the stored plan date unchanged and rewrites only the four
                    // weeks.
                    query = "update BrandMonthWeekProjection set week1=" + SqlNumber(txtWeek1.Text) + ",week2=" + SqlNumber(txtWeek2.Text) + ",week3=" + SqlNumber(txtWeek3.Text) + ",week4=" + SqlNumber(txtWeek4.Text) + " where userid='" + SqlText(ddlTSE.SelectedValue) + "' and brandid='" + SqlText(ddlBrand.SelectedValue) + "' and year='" + SqlText(ddlYear.SelectedValue) + "' and month='" + SqlText(ddlMonth.SelectedValue) + "'";
                    genObj.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);
                }
                // After a successful save the form switches to read-only mode: keys and weeks
                // locked, Edit and Fetch shown, Save and Cancel hidden.
                btnFetch.Visible = true;
                btnSave.Visible = false;
                btnEdit.Visible = true;
                ddlMonth.Enabled = false;
                ddlYear.Enabled = false;
                ddlTSE.Enabled = false;
                ddlBrand.Enabled = false;
                txtWeek1.Enabled = false;
                txtWeek2.Enabled = false;
                txtWeek3.Enabled = false;
                txtWeek4.Enabled = false;
                btnCancel.Visible = false;
            }
            else
            {
                // Built from the brand and salesman label texts with their last two characters
                // removed, the same trimming used for the dropdown prompts.
                lblErrorMessage.Text = lblBrand.Text.Substring(0, lblBrand.Text.Length - 2) + ","+ lblTSE.Text.Substring(0, lblTSE.Text.Length - 2) +",Month or Year are not selected ";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog(" WeeklyPlanning.aspx.cs : btnSave_Click", ex.ToString());
            lblErrorMessage.Text = "The plan could not be saved. Please check the week values and try again.";
        }
    }

    protected void btnEdit_Click(object sender, System.EventArgs e)
    {
        // Keeps the values as they were before editing so btnCancel_Click can put them back.
        Session["week1"] = txtWeek1.Text;
        Session["week2"] = txtWeek2.Text;
        Session["week3"] = txtWeek3.Text;
        Session["week4"] = txtWeek4.Text;

        btnFetch.Visible = false;
        btnSave.Visible = true;
        btnEdit.Visible = false;
        ddlMonth.Enabled = true;
        ddlYear.Enabled = true;
        ddlTSE.Enabled = true;
        ddlBrand.Enabled = true;
        txtWeek1.Enabled = true;
        txtWeek2.Enabled = true;
        txtWeek3.Enabled = true;
        txtWeek4.Enabled = true;
        // From here on Save writes over the existing row, so the button is labelled Update.
        btnSave.Text = "Update";
        btnCancel.Visible = true;
    }

    protected void btnFetch_Click(object sender, System.EventArgs e)
    {
        try
        {

            // Starts from the active customers that fnGetCustomersOnly returns for the chosen
            // salesman, exposed as Id and Name for the grid.
            query = "select A.*,isnull(quantity,0) as Projection from (select customerid as Id, party as Name from pcustomer inner join (select distinct customerid as CustId from fnGetCustomersOnly('" + SqlText(ddlTSE.SelectedValue) + "')) as Customers ";
            query += " on PCustomer.CustomerId = Customers.CustId and pcustomer.isactive=1) as A ";
            // Left join keeps customers without a matching target row; their Projection shows as 0
            // through isnull. Only targets of type '3' for the chosen brand, year and month are
            // joined.
            query += "  left join customertarget on A.id = customertarget.customerid and brandid ='" + SqlText(ddlBrand.SelectedValue) + "' and year ='" + SqlText(ddlYear.SelectedValue) + "' and month ='" + SqlText(ddlMonth.SelectedValue) + "' and targetType='3'";

            // Reset to the first page so an index left from an earlier, longer result does not
            // point past the new one.
            dgProjection.CurrentPageIndex = 0;
            dgProjection.DataSource = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], query);
            dgProjection.DataBind();
            if (dgProjection.Items.Count != 0)
            {
                navigatorSetting(true);
            }
            else
            {
                navigatorSetting(false);
            }
            // Stored for BindGrid, which casts it back to DataSet when the user pages.
            Session["ds"] = dgProjection.DataSource;
        }
        catch (Exception ex)
        {
            exp.WriteToLog(" WeeklyPlanning.aspx.cs : btnSave_Click", ex.ToString());
        }
    }

    protected void btnCancel_Click(object sender, System.EventArgs e)
    {
        // Puts back the values saved by btnEdit_Click; if Edit was never pressed these session
        // entries are null and the boxes end up empty.
        txtWeek1.Text = (string)Session["week1"];
        txtWeek2.Text = (string)Session["week2"];
        txtWeek3.Text = (string)Session["week3"];
        txtWeek4.Text = (string)Session["week4"];

        btnFetch.Visible = true;
        btnSave.Visible = false;
        btnEdit.Visible = true;
        ddlMonth.Enabled = false;
        ddlYear.Enabled = false;
        ddlTSE.Enabled = false;
        ddlBrand.Enabled = false;
        txtWeek1.Enabled = false;
        txtWeek2.Enabled = false;
        txtWeek3.Enabled = false;
        txtWeek4.Enabled = false;
        btnCancel.Visible = false;
    }
    
    /// <summary>
    /// Month, year and brand changes all just reload the week values for the new combination.
    /// </summary>
    protected void ddlBrand_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        fetchRecords();
    }

    protected void ddlTSE_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        query = "";
        // An empty division selection in session means brands from all of the salesman's customer
        // divisions; otherwise only brands of that item type.
        if (Session["SelDevision"].ToString() == "")
        {
            query = "select distinct brandid,brand,brandsequence from pitem,(select distinct DivisionId as DivId from fnGetCustomersOfUser('" + SqlText(ddlTSE.SelectedValue) + "')) as Divisions where pitem.DIVISIONID = Divisions.DivId order by brandsequence";
        }
        else
        {
            query = "select distinct brandid,brand,brandsequence from pitem,(select distinct DivisionId as DivId from fnGetCustomersOfUser('" + SqlText(ddlTSE.SelectedValue) + "')) as Divisions where pitem.DIVISIONID = Divisions.DivId and itemtypeid ='" + SqlText(Session["SelDevision"]) + "' order by brandsequence";
        }
        ddlBrand.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
        ddlBrand.DataTextField = "brand";
        ddlBrand.DataValueField = "brandid";
        ddlBrand.DataBind();
        ddlBrand.Items.Insert(0, "Select " + lblBrand.Text.Substring(0, lblBrand.Text.Length - 2));

        // Brand list is rebuilt first so the reload reads the refreshed brand dropdown.
        fetchRecords();
    }

    protected void ddlMonth_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        fetchRecords();
    }

    protected void ddlYear_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        fetchRecords();
    }

    public void fetchRecords()
    {
        // Cleared first so a combination with no stored row shows empty week boxes.
        txtWeek1.Text = "";
        txtWeek2.Text = "";
        txtWeek3.Text = "";
        txtWeek4.Text = "";
        DataSet ds = new DataSet();
        if (ddlBrand.SelectedIndex != 0 && ddlTSE.SelectedIndex != 0 && ddlYear.SelectedIndex != 0 && ddlMonth.SelectedIndex != 0)
        {
            query = "select week1,week2,week3,week4 from BrandMonthWeekProjection where userid ='" + SqlText(ddlTSE.SelectedValue) + "' and brandid='" + SqlText(ddlBrand.SelectedValue) + "' and year='" + SqlText(ddlYear.SelectedValue) + "' and month ='" + SqlText(ddlMonth.SelectedValue) + "'";
            ds = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], query);
            // Only the first matching row is read; columns come back in the order week1 to week4.
            if (ds.Tables[0].Rows.Count != 0)
            {
                txtWeek1.Text = ds.Tables[0].Rows[0][0].ToString();
                txtWeek2.Text = ds.Tables[0].Rows[0][1].ToString();
                txtWeek3.Text = ds.Tables[0].Rows[0][2].ToString();
                txtWeek4.Text = ds.Tables[0].Rows[0][3].ToString();
                // A stored row exists, so a later save will update it.
                btnSave.Text = "Update";
                btnFetch.Visible = true;
            }
        }
    }
}
