/*
 * Records four weekly values per salesman, brand, month and year in BrandMonthWeekProjection, and
 * lists the selected salesman's active customers with their projection quantity from
 * customertarget. The first load fills the salesman, month and year lists and sets grid paging
 * from Session["RowCount"]. Choosing a salesman rebuilds the brand list, and each list change
 * reloads the saved weeks through fetchRecords. Save inserts or updates the row and locks the
 * form; Edit copies the week values into Session and unlocks it; Cancel restores that copy. Fetch
 * binds the grid and keeps its DataSet in Session["ds"], which the three pager commands rebind
 * from.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using Smile.net;

public partial class WeeklyPlanning : System.Web.UI.Page
{
    GenClass genObj = new GenClass();
    Export exp = new Export();
    /// <summary>
    /// Oldds and PageCount are filled only inside the pager handlers and are not carried to the
    /// next request.
    /// </summary>
    private int Oldds;
    private int PageCount;
    /// <summary>
    /// Built by btnSave_Click on insert and passed to the popup through Session["DateProj"].
    /// </summary>
    string Date = "";
    string query;
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            lblBrand.Text = genObj.getLabelName("BRAND");
            lblTSE.Text = genObj.getLabelName("SALESMAN");

            try
            {
                query = "";
                // Lists the salesmen whose PARENTIDLIST contains the login id anywhere (charindex
                // > 0).
                query = "select distinct userid,salesman from customerdivisionsalesman where charindex('"+SqlText((string)Session["LoginId"])+"',CUSTOMERDIVISIONSALESMAN.PARENTIDLIST) > 0 order by salesman";
                ddlTSE.DataSource = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlTSE.DataTextField = "salesman";
                ddlTSE.DataValueField = "userid";
                ddlTSE.DataBind();
                // Index 0 is a placeholder, and every handler treats SelectedIndex 0 as nothing
                // chosen. The label text loses its last two characters here and in the other
                // messages built from labels.
                ddlTSE.Items.Insert(0, "Select " + lblTSE.Text.Substring(0, lblTSE.Text.Length - 2));

                query = "";
                query = "select distinct month,monthName,MonthNameOrder from pdate order by MonthNameOrder";
                ddlMonth.DataSource = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlMonth.DataTextField = "monthName";
                ddlMonth.DataValueField = "month";
                ddlMonth.DataBind();
                ddlMonth.Items.Insert(0, "Select Month");
                // Setting SelectedValue to a value not in the bound list throws. The catch below
                // then logs it and the rest of this setup is skipped.
                ddlMonth.SelectedValue = DateTime.Now.Month.ToString();

                query = "";
                query = "select distinct year from pdate order by year";
                ddlYear.DataSource = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlYear.DataTextField = "year";
                ddlYear.DataValueField = "year";
                ddlYear.DataBind();
                ddlYear.Items.Insert(0, "Select Year");
                ddlYear.SelectedValue = DateTime.Now.Year.ToString();

                // The pager stays hidden until a fetch returns rows.
                navigatorSetting(false);

                // A missing Session["RowCount"] converts to 0, which turns paging off. Any
                // positive value becomes the page size.
                int RowCount = Convert.ToInt32(Session["RowCount"]);
                if (RowCount > 0)
                {
                    dgProjection.AllowPaging = true;
                    dgProjection.PageSize = RowCount;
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
        this.dgProjection.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgProjection_ItemCommand);
        this.dgLeftNav.Command += new CommandEventHandler(dgLeftNav_Command);
        this.dgCenterNav.Command += new CommandEventHandler(dgCenterNav_Command);
        this.dgRightNav.Command += new CommandEventHandler(dgRightNav_Command);
    }
    #endregion

    private static string SqlText(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }

    /// <summary>
    /// Parses with invariant culture, allowing sign, thousands separators and surrounding spaces.
    /// "1,250.5" becomes 1250.5, while an empty or non-numeric value becomes the unquoted literal
    /// NULL.
    /// </summary>
    private static string SqlNumber(string value)
    {
        decimal number;
        if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out number))
        {
            return number.ToString(CultureInfo.InvariantCulture);
        }
        return "NULL";
    }

    /// <summary>
    /// CommandArgument carries the customer id and CommandName the customer name.
    /// Session["DateProj"] is set only by an insert in btnSave_Click, so before that the Date
    /// parameter is empty.
    /// </summary>
    private void dgProjection_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        string custId = (string)e.CommandArgument;
        string custname = e.CommandName;
        Date = (string)Session["DateProj"];
        string strUrlm = "InsertCustomerProjection.aspx?id=" + HttpUtility.UrlEncode(custId) + "&Name=" + HttpUtility.UrlEncode(custname) + "&Brand=" + HttpUtility.UrlEncode(ddlBrand.SelectedValue) + "&TSE=" + HttpUtility.UrlEncode(ddlTSE.SelectedValue) + "&Year=" + HttpUtility.UrlEncode(ddlYear.SelectedValue) + "&Month=" + HttpUtility.UrlEncode(ddlMonth.SelectedValue) + "&Date= " + HttpUtility.UrlEncode(Date);
        // JavaScriptStringEncode escapes the URL so it fits in the single-quoted script string of
        // the popup window named insert.
        string strScriptss = "<Script language=javascript>mywin=window.open('','insert','status=no,width=700,height=250,left=70,top=250');mywin.location.href='" + HttpUtility.JavaScriptStringEncode(strUrlm) + "';mywin.focus();</script>";
        Response.Write(strScriptss);

    }

    /// <summary>
    /// Rebinds from the session copy saved by btnFetch_Click, so paging across postbacks needs no
    /// new query.
    /// </summary>
    private void BindGrid()
    {
        dgProjection.DataSource = (DataSet)Session["ds"];
        dgProjection.DataBind();
    }

    /// <summary>
    /// CommandArgument must be a boxed int page index. After binding, Pages is the page count times
    /// the rows on this page; for example 5 pages with 10 rows gives 50.
    /// </summary>
    private void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        dgProjection.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["CustMasterPgIndex"] = dgProjection.CurrentPageIndex;
        Session["CustMasterPgCount"] = dgProjection.PageCount;
        Session["OldDataSet"] = dgProjection.Items.Count;
        PageCount = Convert.ToInt32(Session["CustMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (PageCount * Oldds);

    }

    /// <summary>
    /// Same steps as dgLeftNav_Command.
    /// </summary>
    private void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        dgProjection.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["CustMasterPgIndex"] = dgProjection.CurrentPageIndex;
        Session["CustMasterPgCount"] = dgProjection.PageCount;
        Session["OldDataSet"] = dgProjection.Items.Count;
        PageCount = Convert.ToInt32(Session["CustMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (PageCount * Oldds);

    }

    /// <summary>
    /// Same steps as dgLeftNav_Command.
    /// </summary>
    private void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgProjection.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["CustMasterPgIndex"] = dgProjection.CurrentPageIndex;
        Session["CustMasterPgCount"] = dgProjection.PageCount;
        Session["OldDataSet"] = dgProjection.Items.Count;
        PageCount = Convert.ToInt32(Session["CustMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (PageCount * Oldds);
    }

    /// <summary>
    /// Shows or hides the three pager controls together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    protected void btnSave_Click(object sender, EventArgs e)
    {
        int Days = 0;
        string isExist = "0";
        try
        {
            if (ddlBrand.SelectedIndex != 0 && ddlTSE.SelectedIndex != 0 && ddlYear.SelectedIndex != 0 && ddlMonth.SelectedIndex != 0)
            {
                // The count comes back as a string, and only an exact "0" takes the insert path.
                query = "select count(*) from BrandMonthWeekProjection where userid ='" + SqlText(ddlTSE.SelectedValue) + "' and brandid='" + SqlText(ddlBrand.SelectedValue) + "' and year='" + SqlText(ddlYear.SelectedValue) + "' and month ='" + SqlText(ddlMonth.SelectedValue) + "'";
                isExist = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], query);
                if (isExist == "0")
                {
                    DataSet dsSettings = genObj.ExecuteSQL(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT * FROM SETTINGS WHERE ID='TARGETDAY'");
                    if (dsSettings.Tables.Count != 0 && dsSettings.Tables[0].Rows.Count != 0)
                    {
                        // Uses the first column of the TARGETDAY row that parses as an integer,
                        // whichever column that is.
                        foreach (object Cnt in dsSettings.Tables[0].Rows[0].ItemArray)
                        {
                            int settingDay;
                            if (Int32.TryParse(Convert.ToString(Cnt), out settingDay))
                            {
                                Days = settingDay;
                                break;
                            }
                        }
                    }
                    // With no setting, or a setting of 0, the day is the month's last day; for
                    // example month 4 gives 30.
                    if (Days == 0)
                    {
                        Days = DateTime.DaysInMonth(Int32.Parse(ddlYear.SelectedValue), Int32.Parse(ddlMonth.SelectedValue));
                    }
                    // The month is padded to two digits but the day is not. Month 4 with Days 30
                    // gives "<year>-04-30", while a setting of 5 gives "-5".
                    Date = ddlYear.SelectedValue.ToString() + "-" + ddlMonth.SelectedValue.PadLeft(2, '0') + "-" + Days;
                    Session["DateProj"] = Date;
                    // The insert lists no columns, so the values must match the table's column
                    // order: userid, brandid, year, month, date, then week1 to week4.
                    query = "insert into BrandMonthWeekProjection values('" + SqlText(ddlTSE.SelectedValue) + "','" + SqlText(ddlBrand.SelectedValue) + "','" + SqlText(ddlYear.SelectedValue) + "','" + SqlText(ddlMonth.SelectedValue) + "','" + SqlText(Date) + "'," + SqlNumber(txtWeek1.Text) + "," + SqlNumber(txtWeek2.Text) + "," + SqlNumber(txtWeek3.Text) + "," + SqlNumber(txtWeek4.Text) + ")";
                    genObj.ExecuteSQLStmt(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], query);
                }
                else
                {
                    // The update leaves the stored date as it is and does not refresh
                    // Session["DateProj"].
                    query = "update BrandMonthWeekProjection set week1=" + SqlNumber(txtWeek1.Text) + ",week2=" + SqlNumber(txtWeek2.Text) + ",week3=" + SqlNumber(txtWeek3.Text) + ",week4=" + SqlNumber(txtWeek4.Text) + " where userid='" + SqlText(ddlTSE.SelectedValue) + "' and brandid='" + SqlText(ddlBrand.SelectedValue) + "' and year='" + SqlText(ddlYear.SelectedValue) + "' and month='" + SqlText(ddlMonth.SelectedValue) + "'";
                    genObj.ExecuteSQLStmt(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], query);
                }
                // After a save the selections and week boxes are locked until Edit is pressed.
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
                // Shown when any of the four lists is still on its placeholder, and nothing is
                // written.
                lblErrorMessage.Text = lblBrand.Text.Substring(0, lblBrand.Text.Length - 2) + "," + lblTSE.Text.Substring(0, lblTSE.Text.Length - 2) + ",Month or Year are not selected ";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog(" WeeklyPlanning.aspx.cs : btnSave_Click", ex.ToString());
            // On any failure the form stays editable, so the user can correct the values and save
            // again.
            lblErrorMessage.Text = "The plan could not be saved. Please check the week values and try again.";
        }
    }

    /// <summary>
    /// Keeps the current week values in Session so Cancel can put them back.
    /// </summary>
    protected void btnEdit_Click(object sender, EventArgs e)
    {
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
        btnSave.Text = "Update";
        btnCancel.Visible =true;
    }

    protected void btnFetch_Click(object sender, EventArgs e)
    {
        try
        {
            // Takes the customers returned by fnGetCustomersOnly for the selected salesman, keeps
            // only active ones, and left-joins their targetType '3' rows for the chosen brand,
            // year and month. A customer without such a row shows Projection 0.
            query = "select A.*,isnull(quantity,0) as Projection from (select customerid as Id, party as Name from pcustomer inner join (select distinct customerid as CustId from fnGetCustomersOnly('" + SqlText(ddlTSE.SelectedValue) + "')) as Customers ";
            query += " on PCustomer.CustomerId = Customers.CustId and pcustomer.isactive=1) as A ";
            query += "  left join customertarget on A.id = customertarget.customerid and brandid ='" + SqlText(ddlBrand.SelectedValue) + "' and year ='" + SqlText(ddlYear.SelectedValue) + "' and month ='" + SqlText(ddlMonth.SelectedValue) + "' and targetType='3'";
            // Resets to the first page so that a page index from an earlier, longer result cannot
            // exceed the new page count.
            dgProjection.CurrentPageIndex = 0;
            dgProjection.DataSource = genObj.ExecuteSQL(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], query);
            dgProjection.DataBind();

            if (dgProjection.Items.Count != 0)
            {
                navigatorSetting(true);
            }
            else
            {
                navigatorSetting(false);
            }
            // BindGrid later casts this value back to DataSet.
            Session["ds"] = dgProjection.DataSource;
        }
        catch (Exception ex)
        {
            exp.WriteToLog(" WeeklyPlanning.aspx.cs : btnSave_Click", ex.ToString());
        }
    }

    /// <summary>
    /// Restores the values saved by btnEdit_Click and locks the form again, as after a save.
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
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


    protected void ddlBrand_SelectedIndexChanged(object sender, EventArgs e)
    {
        fetchRecords();
    }

    protected void ddlTSE_SelectedIndexChanged(object sender, EventArgs e)
    {
        query = "";
        // Session["SelDevision"] must be set before this runs. An empty value means no item-type
        // filter on the brands.
        if (Session["SelDevision"].ToString()=="")
        {
            query = "select distinct brandid,brand,brandsequence from pitem,(select distinct DivisionId as DivId from fnGetCustomersOfUser('" + SqlText(ddlTSE.SelectedValue) + "')) as Divisions where pitem.DIVISIONID = Divisions.DivId order by brandsequence";
        }
        else
        {
            query = "select distinct brandid,brand,brandsequence from pitem,(select distinct DivisionId as DivId from fnGetCustomersOfUser('" + SqlText(ddlTSE.SelectedValue) + "')) as Divisions where pitem.DIVISIONID = Divisions.DivId and itemtypeid ='" + SqlText(Session["SelDevision"].ToString()) + "' order by brandsequence";
        }
        ddlBrand.DataSource = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
        ddlBrand.DataTextField = "brand";
        ddlBrand.DataValueField = "brandid";
        ddlBrand.DataBind();
        // Rebinding leaves the new placeholder selected, so fetchRecords below sees SelectedIndex
        // 0 for brand and only clears the week boxes.
        ddlBrand.Items.Insert(0, "Select " + lblBrand.Text.Substring(0, lblBrand.Text.Length - 2));
        fetchRecords();
    }

    protected void ddlMonth_SelectedIndexChanged(object sender, EventArgs e)
    {
        fetchRecords();
    }

    protected void ddlYear_SelectedIndexChanged(object sender, EventArgs e)
    {
        fetchRecords();
    }

    /// <summary>
    /// Clears the week boxes first so stale values never stay on screen. It loads saved values only
    /// when all four lists have a real choice, and reads the first row's four columns in order
    /// week1 to week4.
    /// </summary>
    public void fetchRecords()
    {
        txtWeek1.Text = "";
        txtWeek2.Text = "";
        txtWeek3.Text = "";
        txtWeek4.Text = "";
        DataSet ds = new DataSet();
        if (ddlBrand.SelectedIndex != 0 && ddlTSE.SelectedIndex != 0 && ddlYear.SelectedIndex != 0 && ddlMonth.SelectedIndex != 0)
        {
            query = "select week1,week2,week3,week4 from BrandMonthWeekProjection where userid ='" + SqlText(ddlTSE.SelectedValue) + "' and brandid='" + SqlText(ddlBrand.SelectedValue) + "' and year='" + SqlText(ddlYear.SelectedValue) + "' and month ='" + SqlText(ddlMonth.SelectedValue) + "'";
            ds = genObj.ExecuteSQL(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], query);
            if (ds.Tables[0].Rows.Count != 0)
            {
                txtWeek1.Text = ds.Tables[0].Rows[0][0].ToString();
                txtWeek2.Text = ds.Tables[0].Rows[0][1].ToString();
                txtWeek3.Text = ds.Tables[0].Rows[0][2].ToString();
                txtWeek4.Text = ds.Tables[0].Rows[0][3].ToString();
                // An existing row switches the save button to "Update"; with no row, the button
                // text is left unchanged.
                btnSave.Text = "Update";
                btnFetch.Visible = true;
            }
        }
    }
}
