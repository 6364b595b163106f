/*
 * Shows a salesman's monthly targets per brand or item for a fiscal year, with a totals row, and
 * opens a popup window on InsertTarget.aspx for a clicked row. Page_Load reads the TARGETTYPE
 * setting on every request. On first load it also fills the salesman and year dropdowns and stores
 * the selections and the fiscal year's first month in Session. FillDataGrid and
 * btnSelectedRecord_Click build the same union query from those Session values, load it through
 * smTarget.LoadFromDB, and relabel grid columns 2 to 13 as month names starting at that first
 * month. The navigator handlers save the page index, page count and rows on the page in Session,
 * so btnSelectedRecord_Click can pick a page after the data changes. Page fields are rebuilt on
 * each request, so anything needed across postbacks lives in Session.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Smile.net;
using Excel = Microsoft.Office.Interop.Excel;
using System.Data.Odbc;

public partial class SalesmanTarget : System.Web.UI.Page
{
    /// <summary>
    /// Loads the target rows, the fiscal year's first month and the salesman dropdown data; like
    /// every field here, it is recreated on each request.
    /// </summary>
    Target smTarget = new Target();
    /// <summary>
    /// Writes caught exceptions to the log, keyed by file and method name.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Supplies label captions and the year dropdown data, and runs the scalar query for the
    /// current fiscal year.
    /// </summary>
    GenClass objGen = new GenClass();
    /// <summary>
    /// Read from AppSettings in Page_Load, FillDataGrid and btnSelectedRecord_Click; AppSettings
    /// keys are case-insensitive, so "ConnectionString" and "connectionstring" read the same entry.
    /// </summary>
    string connectionString = null;
    /// <summary>
    /// Lasts only one request, so handlers reread the selected salesman from Session["smId"].
    /// </summary>
    string smId = "";
    string year = "";
    /// <summary>
    /// Id of the brand or item whose row was clicked; it is passed to the popup URL.
    /// </summary>
    string BrandId = "";
    /// <summary>
    /// Set from the TARGETTYPE setting on every Page_Load; "0" makes the grid list brands, any
    /// other value lists items.
    /// </summary>
    string TypeId = "";
    string strLoginId = "";
    string strBrand = "";
    string strItem = "";
    string strDivision=""; 
    int Month;
    /// <summary>
    /// setting holds the first fiscal month from GetFirstMonth; Oldds and PageCount are multiplied
    /// into Session["Pages"] by the navigator handlers.
    /// </summary>
    int setting, Oldds, PageCount;
    /// <summary>
    /// Opened only briefly in Page_Load for the TARGETTYPE lookup and closed again in its finally
    /// block.
    /// </summary>
    OdbcConnection conn;

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Disables the button in the browser on click and then posts back through the
            // generated postback reference, so a second click has no effect while the request
            // runs.
            btGetTarget.Attributes.Add("onclick", "this.disabled=true;" + 
            this.ClientScript.GetPostBackEventReference(this.btGetTarget, "").ToString());
            btnReset.Attributes.Add("onclick", "this.disabled=true;" +
            this.ClientScript.GetPostBackEventReference(this.btnReset, "").ToString());  
            strLoginId = (string)Session["LoginId"];
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            conn = new OdbcConnection(connectionString);
            // Runs on postbacks too, because TypeId is a field and must be set before any click
            // handler builds its query.
            OdbcCommand Cmd1 = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID='TARGETTYPE'", conn);
            conn.Open();
            TypeId = Cmd1.ExecuteScalar().ToString();
            conn.Close();
            // First request only; the dropdown items set below survive postbacks through view
            // state, while Session carries the selections to the handlers.
            if (!IsPostBack)
            {
                lblSalsman.Text=objGen.getLabelName("SALESMAN");
                strBrand = objGen.getLabelName("BRAND");
                strItem = objGen.getLabelName("ITEM");
                // Builds column 1's header as "<brand>/<item> Name" by trimming the last two
                // characters of each caption; a caption shorter than two characters would throw
                // and be logged by the catch.
                this.dgSalesmanTarget.Columns[1].HeaderText =strBrand.Substring (0,strBrand.Length-2)+"/"+ strItem.Substring(0,strItem.Length-2)+" Name";                

                navigatorSetting(false);
                // The first fiscal month is stored as a string and later seeds the month-name
                // rotation in FillDataGrid and btnSelectedRecord_Click.
                setting = smTarget.GetFirstMonth(connectionString);
                Session["FYear"] = setting.ToString();
                // Lists only users who are not a parent anywhere in organizationtree and whose
                // PARENTIDLIST contains the login id, found with charindex, ordered by salesman
                // name.
                ddlSalesMan.DataSource = smTarget.FillDropDown(connectionString, "UserMaster", "select distinct userid as id,salesman as name from customerdivisionsalesman where userid not in (select distinct parentid from organizationtree) and charindex('" + SqlQuote((string)Session["LoginId"]) + "',CUSTOMERDIVISIONSALESMAN.PARENTIDLIST) > 0 order by salesman");
                ddlSalesMan.DataTextField = "Name";
                ddlSalesMan.DataValueField = "id";
                ddlSalesMan.DataBind();
                // Preselects the first salesman and stores it, so a target query can run without
                // any dropdown change.
                ddlSalesMan.SelectedIndex = 0;
                smId = ddlSalesMan.SelectedValue.ToString();
                Session["smId"] = smId;
               
                Month = Convert.ToInt32(DateTime.Now.Month.ToString(), 10);

                ddlYear.DataSource = objGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct FYear from pdate order by FYear");
                ddlYear.DataTextField = "FYear";
                ddlYear.DataValueField = "FYear";
                ddlYear.DataBind();
                // Selects the fiscal year whose pdate row matches today's date, formatted as
                // yyyy-mm-dd by style 120.
                ddlYear.SelectedValue = objGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select fyear from pdate where date = CONVERT(VARCHAR(10),GETDATE(),120)");

                year = ddlYear.SelectedValue;
                Session["Year"] = year;

                // Session["RowCount"] sets the page size; when it is missing, Convert.ToInt32
                // yields 0 and paging is switched off.
                int RowCount = Convert.ToInt32(Session["RowCount"]);
                if (RowCount > 0)
                {
                    dgSalesmanTarget.AllowPaging = true;
                    dgSalesmanTarget.PageSize = RowCount;
                }
                else
                {
                    dgSalesmanTarget.AllowPaging = false;
                }
            }
        }
        catch (Exception ep)
        {
            // Any failure above is logged rather than shown, including a missing TARGETTYPE row,
            // where ExecuteScalar returns null and ToString throws.
            exp.WriteToLog("SalesmanTarget.aspx.cs :Page_Load ",ep.ToString());
        }
        finally
        {
            // Closes the connection when an exception skipped the Close call after ExecuteScalar.
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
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
        this.btGetTarget.Click += new System.EventHandler(this.btGetTarget_Click);
        this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
        this.ddlSalesMan.SelectedIndexChanged += new System.EventHandler(this.ddlSalesMan_SelectedIndexChanged);
        this.ddlYear.SelectedIndexChanged += new System.EventHandler(this.ddlYear_SelectedIndexChanged);
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.dgSalesmanTarget.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgSalesmanTarget_ItemCommand);
        this.dgSalesmanTarget.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.dgSalesmanTarget_PageIndexChanged);
        this.dgSalesmanTarget.SelectedIndexChanged += new System.EventHandler(this.dgSalesmanTarget_SelectedIndexChanged);
        this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
        this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
        this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion

    /// <summary>
    /// Leaves the last valid salesman in Session when the selection is cleared to -1.
    /// </summary>
    protected void ddlSalesMan_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (ddlSalesMan.SelectedIndex != -1)
        {
            smId = ddlSalesMan.SelectedValue.ToString();
            Session["smId"] = smId;
        }
    }
    /// <summary>
    /// Stored as Session["Year"]; FillDataGrid reads Session["year"], which is the same entry
    /// because session keys are case-insensitive.
    /// </summary>
    protected void ddlYear_SelectedIndexChanged(object sender, EventArgs e)
    {
        year = ddlYear.SelectedValue;
        Session["Year"] = year;
    }
    protected void dgSalesmanTarget_PageIndexChanged(object source, DataGridPageChangedEventArgs e)
    {

        // Requeries and rebinds, since the grid's data source is not kept between requests.
        dgSalesmanTarget.CurrentPageIndex = e.NewPageIndex;
        FillDataGrid();
    }

    protected void btGetTarget_Click(object sender, EventArgs e)
    {
        // Every new query starts at page 0, and that index is recorded for
        // btnSelectedRecord_Click.
        dgSalesmanTarget.CurrentPageIndex = 0;
        Session["SalesmanTargetPgIndex"] = 0;
        FillDataGrid();
        // Navigator links appear only when the bound page has rows.
        if (dgSalesmanTarget.Items.Count > 0)
        {
            navigatorSetting(true);
        }
        else
        {
            navigatorSetting(false);
        }
        btnSelectedRecord.Visible = true;
    }

    /************************************************************
        ' Description   :This function is used to fill a datagrid.
        * Input Params  : NA
        * Return Value  : NA
        ************************************************************/
    private void FillDataGrid()
    {
        // Takes the selections from Session rather than the dropdowns, so Page_Load or the
        // SelectedIndexChanged handlers must have stored them first.
        smId = (string)Session["smId"];
        year = (string)Session["year"];
        string FYear = (string)Session["FYear"];
        string[] MonthNo;
        // Index 0 is left empty so that month numbers 1 to 12 index their names directly.
        MonthNo = new string[13] { "", "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
        string sql = "";
        connectionString = ConfigurationSettings.AppSettings["connectionstring"];
        Session["ErrorLocation"] = "Error in SalesmanTarget.aspx.cs :FillDataGrid()";
        Session["ErrorPosition"] = "Before select query";
        try
        {            
             // Brand mode. The first half of the union returns stored targets for this salesman,
             // year and target type, on items in the divisions of the salesman's customers. The
             // second half adds a zero-quantity row for each item in those divisions that has no
             // such target.
             if (TypeId == "0")
            {
                sql = "select Brand as Name,pitem.BrandId as Id,SALESMANTARGET.UserId,SALESMANTARGET.Quantity,SALESMANTARGET.Year," +
                       " SALESMANTARGET.month,BRANDSEQUENCE" +
                       " from  pitem,SALESMANTARGET, " +
                       " (select distinct divisionid from fnGetCustomersOfUser('" + SqlQuote(smId) + "')) as A " +
                       " where a.DivisionId = pitem.DIVISIONID and SALESMANTARGET.TargetType = " + Convert.ToInt32(ddlType.SelectedValue) + " and SALESMANTARGET.ItemId=pitem.itemid " +
                       " and  UserId='" + SqlQuote(smId) + "' and Year='" + SqlQuote(year) + "'" +
                       (Session["SelDevision"].ToString() != "" ? " and pitem.itemtypeid='" + SqlQuote(Session["SelDevision"].ToString()) + "'" : "") +
                       " union " +
                       " select Brand as Name,pitem.BrandId as Id,'' as UserId, 0 as Quantity , '' as Year," +
                       " 0 as Month,BRANDSEQUENCE   from pitem,(select distinct divisionid from fnGetCustomersOfUser('" + SqlQuote(smId) + "')) as A  where pitem.divisionid = A.divisionid " +
                       " and itemid not in (select itemid from SALESMANTARGET where UserId='" + SqlQuote(smId) + "' and Year='" + SqlQuote(year) + "' and TargetType = " + Convert.ToInt32(ddlType.SelectedValue) + " ) ";   
            
            // The division filter from Session["SelDevision"] is added to the second half here,
            // after being added inline to the first. The order by is added only when a division is
            // selected, so otherwise the row order is not fixed.
            if (Session["SelDevision"].ToString()!= "" )  { sql = sql + "and itemtypeid='" + SqlQuote(Session["SelDevision"].ToString()) + "'" ; }
            if (Session["SelDevision"].ToString()!= "" ) { sql= sql + " order by BRANDSEQUENCE"; }
            
            }
            else
            {
                // Item mode: the same two-part union, keyed by item id and ordered by
                // itemsequence.
                sql = "select item as Name,pitem.itemid as Id,SALESMANTARGET.UserId,SALESMANTARGET.Quantity,SALESMANTARGET.Year," +
                      " SALESMANTARGET.month,itemsequence" + 
                      " from  pitem,SALESMANTARGET, " +
                      " (select distinct divisionid from fnGetCustomersOfUser('" + SqlQuote(smId) + "')) as A " +
                       " where a.DivisionId = pitem.DIVISIONID and SALESMANTARGET.TargetType = " + Convert.ToInt32(ddlType.SelectedValue) + " and SALESMANTARGET.ItemId=pitem.itemid " +
                       " and  UserId='" + SqlQuote(smId) + "' and Year='" + SqlQuote(year) + "'  " +
                       (Session["SelDevision"].ToString() != "" ? " and pitem.itemtypeid='" + SqlQuote(Session["SelDevision"].ToString()) + "'" : "") +
                       " union select item as Name,pitem.itemid as Id,'' as UserId, 0 as Quantity , '' as Year," +
                       " 0 as Month,itemsequence   from pitem,(select distinct divisionid from fnGetCustomersOfUser('" + SqlQuote(smId) + "')) as A  where pitem.divisionid = A.divisionid" +
                       " and itemid not in (select itemid from SALESMANTARGET where UserId='" + SqlQuote(smId) + "' and Year='" + SqlQuote(year) + "' and TargetType = " + Convert.ToInt32(ddlType.SelectedValue) + " ) ";
                if (Session["SelDevision"].ToString() != "") { sql = sql + "and itemtypeid='" + SqlQuote(Session["SelDevision"].ToString()) + "'"; }
                if (Session["SelDevision"].ToString() != "") { sql = sql + " order by itemsequence"; }
            }
            Session["ErrorPosition"] = "After select query";
            // The code below expects the returned table to have Name and BrandId columns, twelve
            // month columns at ordinals 2 to 13, and a Total column.
            DataView ds = smTarget.LoadFromDB(sql, connectionString, FYear);
            DataTable dt = ds.ToTable();
            // Clone copies only the schema, so dt2 holds nothing but the totals row built below.
            DataTable dt2 = dt.Clone();
            DataRow dr1 = dt2.NewRow();
            int qty = 0;
            foreach (DataColumn dc in dt.Columns)
            {
                // Each column except Name and BrandId is summed over all rows, skipping empty
                // cells, and the sum is stored as text; a non-integer value throws
                // FormatException, which the OdbcException catch does not handle.
                if (dc.ToString() != "Name" && dc.ToString() != "BrandId")
                {
                    qty = 0;
                    foreach (DataRow dr in dt.Rows)
                    {
                        if (dr[dc].ToString() != "")
                        {
                            qty = qty + Convert.ToInt32(dr[dc].ToString());
                        }
                    }
                    dr1[dc.ToString()] = Convert.ToString(qty);
                }
            }
            dt2.Rows.Add(dr1);
            int i;
            // Rotates month names from the first fiscal month: with FYear "4", columns 2 to 13
            // become Apr through Dec, then Jan, Feb, Mar, as i wraps from 13 back to 1.
            i = Convert.ToInt32(FYear, 10);
            for (int j = 2; j <= 13; j++)
            {
                if (i > 12)
                    i = 1;
                dt2.Columns[j].ColumnName = MonthNo[i];
                i = i + 1;
            }
            // Moves Total after the twelve months, labels the single row, and drops brandid before
            // the totals grid is bound.
            dt2.Columns["Total"].SetOrdinal(14);
            dt2.Rows[0]["Name"] = "Total Target";
            dt2.Columns.Remove("brandid");
            dt2.AcceptChanges();

            grdTotal.DataSource = dt2;
            grdTotal.DataBind();

            // The main grid binds the DataView itself; its header texts, not the column names, get
            // the same month rotation.
            dgSalesmanTarget.DataSource = ds;
            i = Convert.ToInt32(FYear, 10);
            for (int j = 2; j <= 13; j++)
            {
                if (i > 12)
                    i = 1;
                dgSalesmanTarget.Columns[j].HeaderText = MonthNo[i];
                i = i + 1;
            }
            // DataBind uses whatever CurrentPageIndex the caller set, so handlers must set the
            // page before calling this method.
            dgSalesmanTarget.DataBind();
        }
        catch (OdbcException e)
        {
            // Only ODBC errors are caught and logged; other exceptions propagate.
            exp.WriteToLog("SalesmanTarget.aspx.cs :FillDataGrid()", e.ToString());
        }

    }

    protected void dgSalesmanTarget_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        // The clicked row's id comes from CommandArgument and its display name from CommandName.
        BrandId = e.CommandArgument.ToString();
        smId = (string)Session["smId"];        
        System.Web.UI.WebControls.TableCell tc = (System.Web.UI.WebControls.TableCell)e.Item.Cells[0];
        string BrandName = e.CommandName.ToString();
        Session["TargetBrandName"] = BrandName;
        // BrandItem carries the TARGETTYPE setting (the TypeId field) and TypeId carries the
        // clicked brand or item id; each value is URL-encoded.
        string WindowPath = "InsertTarget.aspx?"+ 
                           "BrandItem=" + HttpUtility.UrlEncode(TypeId) + 
                           "&TypeId=" + HttpUtility.UrlEncode(BrandId) + 
                            "&VendorId=" + HttpUtility.UrlEncode(smId) +  
                            "&BrandName=" + HttpUtility.UrlEncode(BrandName) + 
                            "&Year=" + HttpUtility.UrlEncode((string)Session["Year"]) + 
                            "&TargetType=" + HttpUtility.UrlEncode(ddlType.SelectedValue) +
                            "&DB=" + "SALESMANTARGET" +
                            "&Field=" + "UserId";
        // The path is JavaScript-string encoded because it sits inside a single-quoted script
        // literal; the window opens blank and is then pointed at InsertTarget.aspx.
        string Script = "<Script language=javascript>" +
                        "mywin=window.open('','insert'," +
                        "'status=no,scrollbars=1,width=380,height=180,left=260,top=220');" +
                        "mywin.location.href='" + HttpUtility.JavaScriptStringEncode(WindowPath) + "';" +
                        "mywin.focus();</script>";
        // Written during event handling, so the script lands in the response ahead of the page's
        // rendered markup.
        Response.Write(Script);
    }

    /// <summary>
    /// Moves to the page named in CommandArgument, requeries, then saves the index, page count and
    /// rows on this page. Session["Pages"] is page count times rows shown: for example, 3 pages
    /// with 10 rows shown gives 30.
    /// </summary>
    private void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        dgSalesmanTarget.CurrentPageIndex =Convert.ToInt32 (e.CommandArgument);
        FillDataGrid();
        Session["SalesmanTargetPgIndex"] = dgSalesmanTarget.CurrentPageIndex;
        Session["SalesmanTargetPgCount"] = dgSalesmanTarget.PageCount;
        Session["OldDataSet"] = dgSalesmanTarget.Items.Count;
        PageCount = Convert.ToInt32(Session["SalesmanTargetPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    /// <summary>
    /// Same steps as dgLeftNav_Command.
    /// </summary>
    private void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        dgSalesmanTarget.CurrentPageIndex = Convert.ToInt32(e.CommandArgument);
        FillDataGrid();
        Session["SalesmanTargetPgIndex"] = dgSalesmanTarget.CurrentPageIndex;
        Session["SalesmanTargetPgCount"] = dgSalesmanTarget.PageCount;
        Session["OldDataSet"] = dgSalesmanTarget.Items.Count;
        PageCount = Convert.ToInt32(Session["SalesmanTargetPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    /// <summary>
    /// Same steps as dgLeftNav_Command.
    /// </summary>
    private void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgSalesmanTarget.CurrentPageIndex = Convert.ToInt32(e.CommandArgument);
        FillDataGrid();
        Session["SalesmanTargetPgIndex"] = dgSalesmanTarget.CurrentPageIndex;
        Session["SalesmanTargetPgCount"] = dgSalesmanTarget.PageCount;
        Session["OldDataSet"] = dgSalesmanTarget.Items.Count;
        PageCount = Convert.ToInt32(Session["SalesmanTargetPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Shows or hides the three navigator controls together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {

        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    private static string SqlQuote(string value)
    {
        // Doubles each single quote so the value can sit inside a quoted SQL literal; null stays
        // null and then concatenates as an empty string.
        return value == null ? null : value.Replace("'", "''");
    }

    protected void dgSalesmanTarget_SelectedIndexChanged(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Clears the grid and both dropdown selections, but leaves the Session salesman and year as
    /// they were, so a later query uses the last stored values.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        navigatorSetting(false);
        dgSalesmanTarget.DataSource = null;
        dgSalesmanTarget.DataBind();
        ddlSalesMan.SelectedIndex = -1;
        ddlYear.SelectedIndex = -1;
        btnSelectedRecord.Visible = false;
    }
    /************************************************************
        ' Description   :This function is used for select page.
        * Input Params  : NA
        * Return Value  : NA
        ************************************************************/
    private void btnSelectedRecord_Click(object sender, EventArgs e)
    {
        // Runs the same query as FillDataGrid, without the totals grid, and then chooses which
        // page to show.
        smId = (string)Session["smId"];
        year = (string)Session["year"];
        string FYear = (string)Session["FYear"];
        string sql = "";
        string[] MonthNo;
        MonthNo = new string[13] { "", "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
        connectionString = ConfigurationSettings.AppSettings["connectionstring"];

        Session["ErrorLocation"] = "Error in SalesmanTarget.aspx.cs :btnSelectedRecord_Click()";
        Session["ErrorPosition"] = "Before select query";
        try
        {
            if (TypeId == "0")
            {
                sql = "select Brand as Name,pitem.BrandId as Id,SALESMANTARGET.UserId,SALESMANTARGET.Quantity,SALESMANTARGET.Year," +
                        " SALESMANTARGET.month,BRANDSEQUENCE" +
                       " from  pitem,SALESMANTARGET, " +
                       " (select distinct divisionid from fnGetCustomersOfUser('" + SqlQuote(smId) + "')) as A " +
                       " where a.DivisionId = pitem.DIVISIONID and SALESMANTARGET.TargetType = " + Convert.ToInt32(ddlType.SelectedValue) + " and SALESMANTARGET.ItemId=pitem.itemid " +
                       " and  UserId='" + SqlQuote(smId) + "' and Year='" + SqlQuote(year) + "'" +
                       (Session["SelDevision"].ToString() != "" ? " and pitem.itemtypeid='" + SqlQuote(Session["SelDevision"].ToString()) + "'" : "") +
                       " union " +
                       " select Brand as Name,pitem.BrandId as Id,'' as UserId, 0 as Quantity , '' as Year," +
                       " 0 as Month,BRANDSEQUENCE   from pitem,(select distinct divisionid from fnGetCustomersOfUser('" + SqlQuote(smId) + "')) as A  where pitem.divisionid = A.divisionid" +
                       " and itemid not in (select itemid from SALESMANTARGET where UserId='" + SqlQuote(smId) + "' and Year='" + SqlQuote(year) + "' and TargetType = " + Convert.ToInt32(ddlType.SelectedValue) + " ) ";
                if (Session["SelDevision"].ToString() != "") { sql = sql + "and itemtypeid='" + SqlQuote(Session["SelDevision"].ToString()) + "'"; }
                if (Session["SelDevision"].ToString() != "") { sql = sql + " order by BRANDSEQUENCE"; }
                    
            }
            else
            {
                sql = "select item as Name,pitem.itemid as Id,SALESMANTARGET.UserId,SALESMANTARGET.Quantity,SALESMANTARGET.Year," +
                      " SALESMANTARGET.month,itemsequence" +
                       " from  pitem,SALESMANTARGET, " +
                        " (select distinct divisionid from fnGetCustomersOfUser('" + SqlQuote(smId) + "')) as A " +
                        "where a.DivisionId = pitem.DIVISIONID and SALESMANTARGET.TargetType = " + Convert.ToInt32(ddlType.SelectedValue) + " and SALESMANTARGET.ItemId=pitem.itemid " +
                       " and  UserId='" + SqlQuote(smId) + "' and Year='" + SqlQuote(year) + "'  " +
                       (Session["SelDevision"].ToString() != "" ? " and pitem.itemtypeid='" + SqlQuote(Session["SelDevision"].ToString()) + "'" : "") +
                       " union select item as Name,pitem.itemid as Id,'' as UserId, 0 as Quantity , '' as Year," +
                       " 0 as Month,itemsequence   from pitem,(select distinct divisionid from fnGetCustomersOfUser('" + SqlQuote(smId) + "')) as A  where pitem.divisionid = A.divisionid" +
                       " and itemid not in (select itemid from SALESMANTARGET where UserId='" + SqlQuote(smId) + "' and Year='" + SqlQuote(year) + "' and TargetType = " + Convert.ToInt32(ddlType.SelectedValue) + " ) ";
                if (Session["SelDevision"].ToString() != "") { sql = sql + "and itemtypeid='" + SqlQuote(Session["SelDevision"].ToString()) + "'"; }
                if (Session["SelDevision"].ToString() != "") { sql = sql + " order by itemsequence"; }
            }
            DataView ds = smTarget.LoadFromDB(sql, connectionString, FYear);
            dgSalesmanTarget.DataSource = ds;
            int i;
            i = Convert.ToInt32(FYear, 10);
            for (int j = 2; j <= 13; j++)
            {
                if (i > 12)
                    i = 1;
                dgSalesmanTarget.Columns[j].HeaderText = MonthNo[i];
                i = i + 1;
            }
            // DataSet is the total row count; PageIndex and PageCount are the values saved by
            // btGetTarget_Click or the navigator handlers.
            Session["SessiondsSELECT"] = ds.Table.Rows.Count;
            int DataSet = Convert.ToInt32(Session["SessiondsSELECT"]);
            int PageIndex = Convert.ToInt32(Session["SalesmanTargetPgIndex"]);
            int RowCount = Convert.ToInt32(Session["RowCount"]);
            int PageCount = Convert.ToInt32(Session["SalesmanTargetPgCount"]);
            int LastPage = PageCount - 1;
            int RowDivide;
            Session["ErrorPosition"] = "After select query";
            // With no page size, RowDivide is 0 and DataSet < RowCount never holds, so the flow
            // goes on to the page checks.
            if(RowCount==0)
            {
                RowDivide=0;
            }
            else
            {
                RowDivide= DataSet % RowCount;
            }
                
            int Pages = Convert.ToInt32(Session["Pages"]);

            // Fewer rows than one page means page 0.
            if (DataSet < RowCount)
            {
                dgSalesmanTarget.CurrentPageIndex = 0;
                dgSalesmanTarget.DataBind();
            }
            else
            {
                // A stored page before the last is kept as is.
                if (PageIndex < LastPage)
                {
                    dgSalesmanTarget.CurrentPageIndex = Convert.ToInt32(Session["SalesmanTargetPgIndex"]);
                    dgSalesmanTarget.DataBind();
                }
                else
                {
                    // On the last stored page, when the row count is an exact multiple of the page
                    // size, the old last page may now be empty. Page size 10, stored 4 pages,
                    // index 3 showing 1 row gives Pages 4; with 30 rows now, 30 ≠ 4, so page 2 is
                    // shown. Had 10 rows shown on page 2 of 3, Pages is 30 and the page stays.
                    if (RowDivide == 0)
                    {
                        int pre;
                        pre = PageIndex - 1;
                        // Stored index 0 has no earlier page to step back to.
                        if (pre < 0)
                        {

                            dgSalesmanTarget.CurrentPageIndex =Convert.ToInt32 ( Session["SalesmanTargetPgIndex"]);
                            dgSalesmanTarget.DataBind();
                        }
                        else
                        {
                            if (DataSet == Pages)
                            {
                                dgSalesmanTarget.CurrentPageIndex = PageIndex;
                                dgSalesmanTarget.DataBind();
                                Session["SalesmanTargetPgIndex"] = dgSalesmanTarget.CurrentPageIndex;
                            }
                            else
                            {
                                dgSalesmanTarget.CurrentPageIndex = PageIndex - 1;
                                dgSalesmanTarget.DataBind();
                                // Saves the stepped-back index so later handlers start from it.
                                Session["SalesmanTargetPgIndex"] = dgSalesmanTarget.CurrentPageIndex;
                            }
                        }

                    }
                    else
                    {
                        // A partial last page still exists, so the stored index is kept.
                        dgSalesmanTarget.CurrentPageIndex = Convert.ToInt32(Session["SalesmanTargetPgIndex"]);
                        dgSalesmanTarget.DataBind();
                    }
                }
            }
        }
        catch (OdbcException ex)
        {
            // As in FillDataGrid, only ODBC errors are caught here.
            exp.WriteToLog("SalesmanTarget.aspx.cs :btnSelectedRecord_Click()", ex.ToString());
        }

    }   
}
