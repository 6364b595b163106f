/*
 * Shows one salesman's monthly targets for a chosen financial year in a paged grid, one row per
 * brand or per item, with a one-row totals grid above it. Page fields are rebuilt on every
 * request, so the selections are carried in Session: Page_Load and the dropdown handlers write
 * smId, Year and FYear, and FillDataGrid and btnSelectedRecord_Click read them back. Page_Load
 * also reads the TARGETTYPE setting on every request, and that value decides whether brand or item
 * queries are built. Clicking a grid row opens an editor popup. The navigator handlers save the
 * page index, page count and rows shown, and btnSelectedRecord_Click uses them to pick which page
 * to show when it rebinds.
 */
using System;
using System.Data;
using System.Configuration;
using System.Linq;
using System.Xml.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Data;


public partial class SalesmanTarget : System.Web.UI.Page
{
    /// <summary>
    /// Helper that supplies the first financial month, the salesman list and the month-pivoted
    /// target view (LoadFromDB).
    /// </summary>
    Target smTarget = new Target();
    Export exp = new Export();
    GenClass objGen = new GenClass();

  
    /// <summary>
    /// Read from app settings in Page_Load, then read again in each data method because fields do
    /// not survive a postback.
    /// </summary>
    string connectionString;
    string strDivision ="";

    string smId;
    string year;
    string BrandId;
    string TypeId;
    string strLoginId;
    string strBrand;
    string strItem;

    int Month;
    /// <summary>
    /// Holds the first month of the financial year returned by GetFirstMonth, and is copied into
    /// Session["FYear"] as text.
    /// </summary>
    int setting;
    /// <summary>
    /// Oldds and PageCount are working copies used by the navigator handlers to compute
    /// Session["Pages"].
    /// </summary>
    int Oldds;
    int PageCount;
    /// <summary>
    /// Opened only in Page_Load to read the target type; the finally block closes it if a failure
    /// left it open.
    /// </summary>
    OdbcConnection conn ; 


    private void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Browsers do not post back a disabled button, so the script disables it and then
            // calls the postback reference itself; a second click cannot be sent while the request
            // runs.
            btGetTarget.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btGetTarget, "").ToString());
            btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnReset, "").ToString());
            strLoginId = (string)Session["LoginId"];

            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];

            conn = new OdbcConnection(connectionString);
            // Runs on postbacks as well, because TypeId is a field and would otherwise be null
            // when FillDataGrid builds its query.
            OdbcCommand cmdSelectedValue = new OdbcCommand("SELECT NAME FROM SETTINGS WHERE ID='TARGETTYPE'", conn);
            conn.Open();
            // If no TARGETTYPE row exists, ExecuteScalar returns null and ToString throws; the
            // catch logs it and TypeId stays null, so FillDataGrid takes the item branch.
            TypeId = cmdSelectedValue.ExecuteScalar().ToString();
            conn.Close();

            if (!IsPostBack)
            {
                lblSalsman.Text = objGen.getLabelName("SALESMAN");
                strBrand = objGen.getLabelName("BRAND");
                strItem = objGen.getLabelName("ITEM");
                // Substring(0, Length - 2) drops the last two characters of each label; a label
                // shorter than two characters throws, and the catch below logs it.
                dgSalesmanTarget.Columns[1].HeaderText = (string)(strBrand.Substring(0, strBrand.Length - 2) + "/" + strItem.Substring(0, strItem.Length - 2)) + " Name";
                navigatorSetting(false);
                // This is the starting month of the financial year, not today's month.
                // FillDataGrid reads it from Session to order the twelve month columns.
                setting = smTarget.GetFirstMonth(connectionString);
                Session["FYear"] = setting.ToString();



                // Lists only salesmen who are not a parent in organizationtree and whose
                // PARENTIDLIST contains the login id; EscapeSql doubles any quote in the id before
                // it is embedded.
                ddlSalesMan.DataSource = smTarget.FillDropDown(connectionString, "UserMaster", "select distinct userid as id,salesman as name from customerdivisionsalesman where userid not in (select distinct parentid from organizationtree) and charindex('" + EscapeSql((string)Session["LoginId"]) + "',CUSTOMERDIVISIONSALESMAN.PARENTIDLIST) > 0 order by salesman");
                ddlSalesMan.DataTextField = "Name";
                ddlSalesMan.DataValueField = "id";
                ddlSalesMan.DataBind();
                // The first salesman is preselected and stored in Session, so Get Target works
                // before any change event has fired.
                ddlSalesMan.SelectedIndex = 0;
                smId = ddlSalesMan.SelectedValue.ToString();
                Session["smId"] = smId;

                string nowYear = System.DateTime.Now.Year.ToString();
                Month = Convert.ToInt32(System.DateTime.Now.Month.ToString(), 10);
                int Year = Convert.ToInt32(nowYear, 10);

                ddlYear.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct FYear from pdate order by FYear");
                ddlYear.DataTextField = "FYear";
                ddlYear.DataValueField = "FYear";
                ddlYear.DataBind();
                // Preselects the financial year whose pdate row matches today's date in yyyy-mm-dd
                // form (style 120).
                ddlYear.SelectedValue = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select fyear from pdate where date = CONVERT(VARCHAR(10),GETDATE(),120)");


                // Mirrored into Session because the fill methods read the year from there.
                year = ddlYear.SelectedValue;
                Session["Year"] = year;

                #region Grid Pagination

                // Convert.ToInt32 turns a missing Session value into 0, which turns paging off; a
                // positive value becomes the page size.
                int dgSalesmanTargetRowCount = Convert.ToInt32(Session["RowCount"]);
                if (dgSalesmanTargetRowCount > 0)
                {
                    dgSalesmanTarget.AllowPaging = true;
                    dgSalesmanTarget.PageSize = dgSalesmanTargetRowCount;
                }
                else
                {
                    dgSalesmanTarget.AllowPaging = false;
                }
                #endregion
            }
        }
        catch (Exception ex)
        {
            // Any failure is logged and then swallowed, so the page still renders with whatever
            // was bound before the error.
            exp.WriteToLog("SalesmanTarget.aspx.cs :Page_Load ", ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// InitializeComponent wires every handler, including Load, so Page_Load runs only through this
    /// wiring.
    /// </summary>
    override protected void OnInit(EventArgs e)
    {
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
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

    #region Sql

    //VALUES SELECTED
    private void ddlSalesMan_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        // The index is -1 after Reset; in that case the previous Session["smId"] is kept.
        if (ddlSalesMan.SelectedIndex != -1)
        {
            smId = ddlSalesMan.SelectedValue.ToString();
            Session["smId"] = smId;
        }
    }

    private void ddlYear_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        year = ddlYear.SelectedValue;
        Session["Year"] = year;
    }

    //DATAGRID EVENTS

    private void dgSalesmanTarget_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
    {
        // A DataGrid only changes page when it is rebound with data, so the grid is refilled after
        // the index is set.
        dgSalesmanTarget.CurrentPageIndex = e.NewPageIndex;
        FillDataGrid();
    }

    //FILL

    private void btGetTarget_Click(object sender, System.EventArgs e)
    {
        // A new salesman or year may have fewer pages, so the view restarts at the first page.
        dgSalesmanTarget.CurrentPageIndex = 0;
        FillDataGrid();
        // Items.Count is the number of rows on the bound page; when it is zero the navigators stay
        // hidden.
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

    private void FillDataGrid()
    {
        // Selections come from Session because the fields are empty on a postback that did not
        // pass through the dropdown handlers.
        smId = (string)Session["smId"];
        year = (string)Session["year"];


        // Despite the name, this is the first month of the financial year saved in Page_Load.
        string sMonth = (string)Session["FYear"];
        // Records progress markers in Session before the query is built, and updates them
        // afterwards.
        Session["ErrorLocation"] = "Error in SalesmanTarget.aspx.cs :FillDataGrid()";
        Session["ErrorPosition"] = "Before select query";
        string sqlStr = "";

        try
        {
            string[] month = { "", "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
            connectionString = ConfigurationSettings.AppSettings["connectionstring"];

            // "0" builds brand-level rows (Brand, BrandId, BRANDSEQUENCE); any other value,
            // including null, builds item-level rows.
            if (TypeId == "0")
            {
                // The first half of the UNION returns saved targets for this salesman, year and
                // target type. The second half adds a zero-quantity row for each item in the
                // salesman's divisions that has no target yet, so every item is listed.
                sqlStr = "select Brand as Name,pitem.BrandId as Id,SALESMANTARGET.UserId,SALESMANTARGET.Quantity,SALESMANTARGET.Year,  SALESMANTARGET.month,BRANDSEQUENCE from  pitem,SALESMANTARGET, (select distinct divisionid from fnGetCustomersOfUser('" + EscapeSql(smId) + "')) as A  where a.DivisionId = pitem.DIVISIONID and SALESMANTARGET.TargetType = " + Convert.ToInt32(ddlType.SelectedValue) + " and SALESMANTARGET.ItemId=pitem.itemid  and  UserId='" + EscapeSql(smId) + "' and Year='" + EscapeSql(year) + "'" + (Session["SelDevision"].ToString() != "" ? " and pitem.itemtypeid='" + EscapeSql(Session["SelDevision"].ToString()) + "'" : "") + "  union select Brand as Name,pitem.BrandId as Id,'' as UserId, 0 as Quantity , '' as Year, 0 as Month,BRANDSEQUENCE   from pitem,(select distinct divisionid from fnGetCustomersOfUser('" + EscapeSql(smId) + "')) as A  where pitem.divisionid = A.divisionid and itemid not in (select itemid from SALESMANTARGET where UserId='" + EscapeSql(smId) + "' and Year='" + EscapeSql(year) + "' and TargetType = " + Convert.ToInt32(ddlType.SelectedValue) + ") ";
                // The division filter and the ORDER BY are added only to the second half, and only
                // when a division is selected. If Session["SelDevision"] is missing, ToString
                // throws a NullReferenceException, which the OdbcException catch does not handle.
                if (Session["SelDevision"].ToString() != "")
                {
                    sqlStr = sqlStr + "and itemtypeid='" + EscapeSql(Session["SelDevision"].ToString()) + "' order by BRANDSEQUENCE";
                }
            }
            else
            {

                // Same UNION as the brand branch, but keyed by item name, itemid and itemsequence.
                sqlStr = "select item as Name,pitem.itemid as Id,SALESMANTARGET.UserId,SALESMANTARGET.Quantity,SALESMANTARGET.Year,  SALESMANTARGET.month,itemsequence from  pitem,SALESMANTARGET, (select distinct divisionid from fnGetCustomersOfUser('" + EscapeSql(smId) + "')) as A  where a.DivisionId = pitem.DIVISIONID and SALESMANTARGET.TargetType = " + Convert.ToInt32(ddlType.SelectedValue) + " and SALESMANTARGET.ItemId=pitem.itemid  and  UserId='" + EscapeSql(smId) + "' and Year='" + EscapeSql(year) + "'" + (Session["SelDevision"].ToString() != "" ? " and pitem.itemtypeid='" + EscapeSql(Session["SelDevision"].ToString()) + "'" : "") + "  union select item as Name,pitem.itemid as Id,'' as UserId, 0 as Quantity , '' as Year, 0 as Month,itemsequence   from pitem,(select distinct divisionid from fnGetCustomersOfUser('" + EscapeSql(smId) + "')) as A  where pitem.divisionid = A.divisionid and itemid not in (select itemid from SALESMANTARGET where UserId='" + EscapeSql(smId) + "' and Year='" + EscapeSql(year) + "' and TargetType = " + Convert.ToInt32(ddlType.SelectedValue) + ") ";
                if (Session["SelDevision"].ToString() != "")
                {
                    sqlStr = sqlStr + "and itemtypeid='" + EscapeSql(Session["SelDevision"].ToString()) + "' order by itemsequence";
                }

            }
            #region done

            Session["ErrorPosition"] = "After select query";
            // The code below expects Name, brandid, twelve month columns at ordinals 2 to 13 and a
            // Total column in this view.
            DataView myDataView = smTarget.LoadFromDB(sqlStr, connectionString, sMonth);
            DataTable dt = myDataView.ToTable();

            // Clone copies only the schema, giving an empty table for the single totals row.
            DataTable dt1 = dt.Clone();
            DataRow dr = dt1.NewRow();

            Int32 sum = 0;
            // Sums each column except Name and BrandId (exact-case match), skipping empty cells;
            // for example, cells 10, empty and 5 give "15".
            foreach (DataColumn dc in dt.Columns)
            {
                if (dc.ToString() != "Name" && dc.ToString() != "BrandId")
                {
                    sum = 0;
                    foreach (DataRow dr2 in dt.Rows)
                    {
                        if (dr2[dc].ToString() != "")
                            sum = sum + Convert.ToInt32(dr2[dc].ToString());
                    }
                    dr[dc.ToString()] = Convert.ToString(sum);
                }
            }

            dt1.Rows.Add(dr);


            #endregion
            {
                // The month index wraps after 12. For example, with sMonth "4" columns 2 to 13
                // become Apr through Dec and then Jan through Mar.
                int month1 = Convert.ToInt32(sMonth, 10);
                {
                    for (int i = 2; i <= 13; i++)
                    {
                        if (month1 > 12)
                        {
                            month1 = 1;
                        }
                        dt1.Columns[i].ColumnName = month[month1];
                        month1++;
                    }
                    // Moves Total to ordinal 14, right after the twelve month columns.
                    dt1.Columns["Total"].SetOrdinal(14);
                    // Name was not summed, so its cell is filled with the row label.
                    dt1.Rows[0]["Name"] = "Total Target";
                    // The totals grid shows only name, months and total.
                    dt1.Columns.Remove("brandid");
                    dt1.AcceptChanges();

                    grdTotal.DataSource = dt1;
                    grdTotal.DataBind();

                    // The main grid is bound to the original view; its headers are renamed below
                    // instead of its columns.
                    dgSalesmanTarget.DataSource = myDataView;

                    month1 = Convert.ToInt32(sMonth, 10);
                    {
                        for (int i = 2; i <= 13; i++)
                        {
                            if (month1 > 12)
                            {
                                month1 = 1;
                            }
                            // The grid must define at least 14 columns, because indexes 2 to 13
                            // receive the wrapped month names.
                            dgSalesmanTarget.Columns[i].HeaderText = month[month1];
                            month1++;

                        }
                        dgSalesmanTarget.DataBind();
                    }
                }
            }
        }
        catch (OdbcException ex)
        {
            // Only ODBC failures are caught here; other exceptions propagate.
            exp.WriteToLog("SalesmanTarget.aspx.cs :FillDataGrid()", ex.ToString());
        }

    }

    //DATGRID EVENTS

    private void dgSalesmanTarget_ItemCommand(object source, DataGridCommandEventArgs e)
    {

        // CommandArgument carries the row's brand or item id, and CommandName carries its display
        // name.
        BrandId = (string)e.CommandArgument;
        smId = (string)Session["smId"];
        string TargetBrandName = (string)e.CommandName;
        Session["TargetBrandName"] = TargetBrandName;
        // As written, BrandItem carries the target type setting and TypeId carries the clicked
        // row's id. DB and Field tell the editor which table and key column to use.
        string strPath = "InsertTarget.aspx?BrandItem=" + HttpUtility.UrlEncode(TypeId) + "&TypeId=" + HttpUtility.UrlEncode(BrandId) + "&VendorId=" + HttpUtility.UrlEncode((string)smId) + "&BrandName=" + HttpUtility.UrlEncode((string)TargetBrandName) + "&Year=" + HttpUtility.UrlEncode((string)Session["Year"]) + "&TargetType=" + HttpUtility.UrlEncode(ddlType.SelectedValue) + "&DB=SALESMANTARGET&Field=UserId";
        // JavaScriptStringEncode keeps the URL inside the quoted JavaScript string. The popup
        // named insert is opened blank first and then pointed at the editor.
        string strScript = "<Script language=javascript>mywin=window.open('','insert','status=no,scrollbars=1,width=380,height=180,left=260,top=220');mywin.location.href='" + HttpUtility.JavaScriptStringEncode(strPath) + "';mywin.focus();</script>";
        Response.Write(strScript);

    }

    /// <summary>
    /// CommandArgument must hold a boxed int or the cast throws. Pages is page count times the rows
    /// on the page shown: for example, 3 pages with 10 rows shown gives 30, and a last page of 4
    /// rows gives 12.
    /// </summary>
    private void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        dgSalesmanTarget.CurrentPageIndex = (int)e.CommandArgument;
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
        dgSalesmanTarget.CurrentPageIndex = (int)e.CommandArgument;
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
        dgSalesmanTarget.CurrentPageIndex = (int)e.CommandArgument;
        FillDataGrid();
        Session["SalesmanTargetPgIndex"] = dgSalesmanTarget.CurrentPageIndex;
        Session["SalesmanTargetPgCount"] = dgSalesmanTarget.PageCount;
        Session["OldDataSet"] = dgSalesmanTarget.Items.Count;
        PageCount = Convert.ToInt32(Session["SalesmanTargetPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    #endregion

    #region Methods


    //NAVIGATION METHOD

    private void navigatorSetting(bool bVal)
    {
        // The three navigators are always shown or hidden together.
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    private void dgSalesmanTarget_SelectedIndexChanged(object sender, System.EventArgs e)
    {

    }

    /// <summary>
    /// Setting SelectedIndex in code raises no change event, so Session["smId"] and Session["Year"]
    /// keep their last values.
    /// </summary>
    private void btnReset_Click(object sender, System.EventArgs e)
    {
        navigatorSetting(false);
        dgSalesmanTarget.DataSource = null;
        dgSalesmanTarget.DataBind();
        ddlSalesMan.SelectedIndex = -1;
        ddlYear.SelectedIndex = -1;
        btnSelectedRecord.Visible = false;
    }

    /// <summary>
    /// Doubles single quotes so a value can sit inside a quoted SQL literal, for example O'Neil
    /// becomes O''Neil; null becomes an empty string.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }


    #endregion



    /// <summary>
    /// Rebinds the grid with the same query as FillDataGrid, without the totals grid, and chooses a
    /// page from the Session values saved by the navigator handlers.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, EventArgs e)
    {
        smId = (string)Session["smId"];
        year = (string)Session["year"];

        string sMonth = (string)Session["FYear"];
        string sqlStr = "";

        string[] month = { "", "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };

        connectionString = ConfigurationSettings.AppSettings["connectionstring"];

        Session["ErrorLocation"] = "Error in SalesmanTarget.aspx.cs :btnSelectedRecord_Click()";
        Session["ErrorPosition"] = "Before select query";

        try
        {
            if (TypeId == "0")
            {
                sqlStr = "select Brand as Name,pitem.BrandId as Id,SALESMANTARGET.UserId,SALESMANTARGET.Quantity,SALESMANTARGET.Year,  SALESMANTARGET.month,BRANDSEQUENCE from  pitem,SALESMANTARGET, (select distinct divisionid from fnGetCustomersOfUser('" + EscapeSql(smId) + "')) as A  where a.DivisionId = pitem.DIVISIONID and SALESMANTARGET.TargetType = " + Convert.ToInt32(ddlType.SelectedValue) + " and SALESMANTARGET.ItemId=pitem.itemid  and  UserId='" + EscapeSql(smId) + "' and Year='" + EscapeSql(year) + "'" + (Session["SelDevision"].ToString() != "" ? " and pitem.itemtypeid='" + EscapeSql(Session["SelDevision"].ToString()) + "'" : "") + "  union select Brand as Name,pitem.BrandId as Id,'' as UserId, 0 as Quantity , '' as Year, 0 as Month,BRANDSEQUENCE   from pitem,(select distinct divisionid from fnGetCustomersOfUser('" + EscapeSql(smId) + "')) as A  where pitem.divisionid = A.divisionid and itemid not in (select itemid from SALESMANTARGET where UserId='" + EscapeSql(smId) + "' and Year='" + EscapeSql(year) + "' and TargetType = " + Convert.ToInt32(ddlType.SelectedValue) + ") ";
                if (Session["SelDevision"].ToString() != "")
                {
                    sqlStr = sqlStr + "and itemtypeid='" + EscapeSql(Session["SelDevision"].ToString()) + "' order by BRANDSEQUENCE";
                }
            }
            else
            {

                sqlStr = "select item as Name,pitem.itemid as Id,SALESMANTARGET.UserId,SALESMANTARGET.Quantity,SALESMANTARGET.Year,  SALESMANTARGET.month,itemsequence from  pitem,SALESMANTARGET, (select distinct divisionid from fnGetCustomersOfUser('" + EscapeSql(smId) + "')) as A  where a.DivisionId = pitem.DIVISIONID and SALESMANTARGET.TargetType = " + Convert.ToInt32(ddlType.SelectedValue) + " and SALESMANTARGET.ItemId=pitem.itemid  and  UserId='" + EscapeSql(smId) + "' and Year='" + EscapeSql(year) + "'" + (Session["SelDevision"].ToString() != "" ? " and pitem.itemtypeid='" + EscapeSql(Session["SelDevision"].ToString()) + "'" : "") + "  union select item as Name,pitem.itemid as Id,'' as UserId, 0 as Quantity , '' as Year, 0 as Month,itemsequence   from pitem,(select distinct divisionid from fnGetCustomersOfUser('" + EscapeSql(smId) + "')) as A  where pitem.divisionid = A.divisionid and itemid not in (select itemid from SALESMANTARGET where UserId='" + EscapeSql(smId) + "' and Year='" + EscapeSql(year) + "' and TargetType = " + Convert.ToInt32(ddlType.SelectedValue) + ") ";
                if (Session["SelDevision"].ToString() != "")
                {
                    sqlStr = sqlStr + "and itemtypeid='" + EscapeSql(Session["SelDevision"].ToString()) + "' order by itemsequence";
                }
            }
            #region done

            DataView dv = smTarget.LoadFromDB(sqlStr, connectionString, sMonth);

            dgSalesmanTarget.DataSource = dv;

            int month1 = Convert.ToInt32(sMonth, 10);
            for (int i = 2; i <= 13; i++)
            {
                if (month1 > 12)
                {
                    month1 = 1;
                }
                dgSalesmanTarget.Columns[i].HeaderText = month[month1];
                month1++;
            }

            Session["SessiondsSELECT"] = dv.Table.Rows.Count;

            int localCount = Convert.ToInt32(Session["SessiondsSELECT"]);
            int PgIndx = Convert.ToInt32(Session["SalesmanTargetPgIndex"]);
            int dgTarCurrRowCount = Convert.ToInt32(Session["RowCount"]);
            int dgTarCurrPgCount = Convert.ToInt32(Session["SalesmanTargetPgCount"]);
            // The highest valid page index from the last navigation.
            int dgTarCurrmaxPgCount = dgTarCurrPgCount - 1;
            Session["ErrorPosition"] = "After select query";

            int val;
            // val is 0 when the row count fills whole pages; the zero check avoids dividing by
            // zero when paging is off.
            if (dgTarCurrRowCount == 0)
                { val = 0; }
            else
            { val = localCount % dgTarCurrRowCount; }

            int Pages = Convert.ToInt32(Session["Pages"]);

            // Fewer rows than one page leaves a single page, index 0.
            if (localCount < dgTarCurrRowCount)
            {
                dgSalesmanTarget.CurrentPageIndex = 0;
                dgSalesmanTarget.DataBind();
            }
            else if (PgIndx < dgTarCurrmaxPgCount)
            {
                // The saved page was not the last one, so it still exists.
                dgSalesmanTarget.CurrentPageIndex = Convert.ToInt32(Session["SalesmanTargetPgIndex"]);
                dgSalesmanTarget.DataBind();
            }
            else if (val == 0)
            {
                // On the last page with an exact multiple of rows. With page size 10, a previous 3
                // pages showing 1 row (Pages 3) and now 20 rows, 20 is not 3, so index 1 is shown.
                // If 30 rows had filled 3 full pages before and 30 remain, the index stays at 2.
                int tmpPgIndx = PgIndx - 1;
                if (tmpPgIndx < 0)
                {
                    // A negative value means the saved index was 0, which is kept.
                    dgSalesmanTarget.CurrentPageIndex = Convert.ToInt32(Session["SalesmanTargetPgIndex"]);
                    dgSalesmanTarget.DataBind();
                }
                else
                {
                    if (localCount == Pages)
                    {
                        dgSalesmanTarget.CurrentPageIndex = PgIndx;
                        dgSalesmanTarget.DataBind();
                        Session["SalesmanTargetPgIndex"] = dgSalesmanTarget.CurrentPageIndex;
                    }
                    else
                    {
                        dgSalesmanTarget.CurrentPageIndex = PgIndx - 1;
                        dgSalesmanTarget.DataBind();
                        Session["SalesmanTargetPgIndex"] = dgSalesmanTarget.CurrentPageIndex;
                    }
                }

            }

            else
            {
                // Covers a last page whose row count is not a multiple of the page size; the saved
                // index is kept.
                dgSalesmanTarget.CurrentPageIndex = Convert.ToInt32(Session["SalesmanTargetPgIndex"]);
                dgSalesmanTarget.DataBind();
            }
            #endregion
        }
        catch (OdbcException ex)
        {
            // Only ODBC failures are logged; other exceptions propagate.
            exp.WriteToLog("SalesmanTarget.aspx.cs :btnSelectedRecord_Click()", ex.ToString());
        }
    }
}
