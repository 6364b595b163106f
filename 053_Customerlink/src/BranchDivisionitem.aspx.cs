/*
 * Lists which items are assigned to which branch and division, filtered by branch, division, brand
 * and an own-items checkbox, in a paged DataGrid. On the first request fillCombo fills the three
 * dropdowns from ODBC queries shaped by the session's login id and item classification criteria.
 * The search and selected-record buttons pass the dropdown values to FillGrid, which joins branch
 * and division names onto the item rows and returns a DataView. That view is bound and kept in
 * Session["Data"], so the three navigator handlers can change pages without querying again. The
 * navigators save page index, page count and rows-on-page in session, and btnSelectedRecord_Click
 * reads these back to choose a page after reloading.
 */
using System;
using System.Data;
using System.Configuration;
using System.Data.Odbc;

public partial class BranchDivisionItem : System.Web.UI.Page
{
    /// <summary>
    /// Read from app settings on every Page_Load, including postbacks, because the click handlers
    /// that run after Load also query with it.
    /// </summary>
    string connectionString;
    string query;
    /// <summary>
    /// SQL fragment reused by fillCombo, first as the division filter and then as the brand query's
    /// WHERE or join clause; it starts as "" on each new page instance.
    /// </summary>
    private string strDivision = "";
    private BranchDivItem Branchdivitem = new BranchDivItem();
    private Export exp = new Export();
    private GenClass objGen = new GenClass();
    /// <summary>
    /// Item label text; fillCombo uses it only to build the item column header.
    /// </summary>
    string strItem;
    /// <summary>
    /// Oldds and PageCount are copies of the session values read back by the navigator handlers to
    /// compute Session["Pages"].
    /// </summary>
    int Oldds;
    int PageCount;

    private void Page_Load(object sender, System.EventArgs e)
    {
        // The button disables itself on click, and a disabled button does not post its own value,
        // so the postback reference is called explicitly to keep the server Click event firing and
        // block a second submit.
        btSearch.Attributes.Add("onclick", "this.disabled=true;" + base.ClientScript.GetPostBackEventReference(btSearch, "").ToString());
        btReset.Attributes.Add("onclick", "this.disabled=true;" + base.ClientScript.GetPostBackEventReference(btReset, "").ToString());
        Session["ErrorLocation"] = "Error in BranchDivisionitem.aspx.cs:In Page_Load(()";
        Session["ErrorPosition"] = "Before binding of the Combo Boxes";
        try
        {
            this.connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            // The dropdowns are filled only on the first request, so postbacks keep the user's
            // selections instead of rebinding the lists and losing them.
            if (!base.IsPostBack)
            {
                this.fillCombo();
                this.navigatorsettings(false);
                // A missing RowCount converts to 0, which turns paging off; any positive value
                // becomes the page size.
                int num = Convert.ToInt32(Session["RowCount"]);
                if (num > 0)
                {
                    this.dgItem.AllowPaging = true;
                    this.dgItem.PageSize = num;
                }
                else
                {
                    this.dgItem.AllowPaging = false;
                }
            }
        }
        catch (OdbcException exception)
        {
            // Only ODBC errors are caught here; any other exception from fillCombo leaves the
            // page.
            this.exp.WriteToLog("BranchDivisionitem Function", exception.ToString());
        }
    }

    /// <summary>
    /// InitializeComponent runs before base.OnInit so the Page_Load handler is attached before the
    /// Load event fires.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        this.InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.lnkBtnBranchDivItem.Click += new EventHandler(this.lnkBtnBranchDivItem_Click);
        this.btSearch.Click += new EventHandler(this.btSearch_Click);
        this.btReset.Click += new EventHandler(this.btReset_Click);
        this.btnSelectedRecord.Click += new EventHandler(this.btnSelectedRecord_Click);
        this.dgItem.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgItem_ItemCommand);
        this.dgItem.SelectedIndexChanged += new EventHandler(this.dgItem_SelectedIndexChanged);
        this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
        this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
        this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
        base.Load += new EventHandler(this.Page_Load);
    }

    /// <summary>
    /// Shows or hides all three navigators together, so they always share one visibility.
    /// </summary>
    public void navigatorsettings(bool Value)
    {
        this.DataGridNavigator1.Visible = Value;
        this.DataGridNavigator2.Visible = Value;
        this.DataGridNavigator3.Visible = Value;
    }

    private void cmbBrand_SelectedIndexChanged(object sender, EventArgs e)
    {
    }

    private void btSearch_Click(object sender, EventArgs e)
    {
        // Page index goes back to 0 before binding, so a new result with fewer pages cannot leave
        // the grid on a page that no longer exists.
        this.dgItem.CurrentPageIndex = 0;
        this.BindGrid();
        this.navigatorsettings(true);
        this.btnSelectedRecord.Visible = true;
    }

    /// <summary>
    /// Index 0 in each dropdown is the "Select ..." entry inserted by fillCombo, so index 0 maps to
    /// an empty string, which FillGrid reads as no filter on that field.
    /// </summary>
    public void BindGrid()
    {
        System.Data.DataView dataView = null;
        string idq="";
        string divq = "";
        string Brandq = "";
        bool flagOwnItems = false;

        if (cmbBranch.SelectedIndex != 0)
        {
            idq = cmbBranch.SelectedValue;
        }

        if (this.cmbDivision.SelectedIndex != 0)
        {
            divq = this.cmbDivision.SelectedValue;
        }

        if (this.cmbBrand.SelectedIndex != 0)
        {
            Brandq = this.cmbBrand.SelectedValue;
        }
        if (this.chkOwnItem.Checked)
        {
            flagOwnItems = true;
        }
        else
        {
            flagOwnItems = false;
        }
        // The (string) casts give null when these session keys are absent.
        dataView = this.FillGrid(this.connectionString, idq, divq, Brandq,
                  (string)Session["UserAreaID"], (string)Session["SelDevision"], flagOwnItems);
        this.dgItem.DataSource = dataView;
        this.dgItem.DataBind();
        // Stored so the navigator handlers can rebind this view without querying again.
        Session["Data"] = dataView;
    }

    /// <summary>
    /// Rebuilds the dropdowns for the new own-items setting, then clears the selections and the
    /// grid so no result from the old setting stays shown.
    /// </summary>
    protected void chkOwnItem_CheckedChanged(object sender, EventArgs e)
    {
        this.fillCombo();
        this.btReset_Click(sender, e);
    }

    private void fillCombo()
    {
        Session["ErrorLocation"] = "Error in ItemMaster.aspx.cs:In fillCombo()";
        Session["ErrorPosition"] = "Before binding dropdownlists";
        string str = string.Empty;
        try
        {
            this.lblBranch.Text = this.objGen.getLabelName("BRANCH");
            this.lblBrand.Text = this.objGen.getLabelName("BRAND");
            this.lblDivision.Text = this.objGen.getLabelName("DIVISION");
            this.strItem = this.objGen.getLabelName("ITEM");
            // Each header drops the last two characters of its label text, so a label shorter than
            // two characters throws here, and only ODBC errors are caught below.
            this.dgItem.Columns[1].HeaderText = this.lblBranch.Text.Substring(0, this.lblBranch.Text.Length - 2);
            this.dgItem.Columns[2].HeaderText = this.lblDivision.Text.Substring(0, this.lblDivision.Text.Length - 2);
            this.dgItem.Columns[3].HeaderText = this.strItem.Substring(0, this.strItem.Length - 2) + " Name";
            // Only branches that have users in areas whose parent list contains one of the login
            // user's areas; the login id has its single quotes doubled before it is placed in the
            // SQL text.
            this.query = "select name,id from subgroupmaster where groupid='BRANCH' and id in(select distinct branchid from " +
                         "usermaster where areaid in(select areaid from AreaParentList,(select UserAreaId from UserAreaMapping " +
                         "where UserId = '" + Convert.ToString(Session["LoginId"]).Replace("'", "''") + "' )" +
                         " as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%')) order by name";
            this.cmbBranch.DataSource = this.Branchdivitem.FillDropDown(this.connectionString, this.query, "subgroupmaster");
            this.cmbBranch.DataTextField = "Name";
            this.cmbBranch.DataValueField = "id";
            this.cmbBranch.DataBind();
            // The placeholder is inserted after DataBind, at index 0, which BindGrid and
            // btnSelectedRecord_Click depend on.
            this.cmbBranch.Items.Insert(0, "Select " + this.lblBranch.Text.Substring(0, this.lblBranch.Text.Length - 2));
            Session["ErrorPosition"] = "After binding of the cmbBranch Combo Box";

            // The criteria is a SQL condition; references to Pitem are pointed at VW_PItem and
            // double quotes become single quotes, so Pitem.code = "A" becomes VW_PItem.code = 'A'.
            if ((string)Session["ItemClassificationCriteria"] != "")
            {

                str = (string)Session["ItemClassificationCriteria"];
                if (str.Contains("Pitem"))
                {
                    str = str.Replace("Pitem", "VW_PItem");
                    str = str.Replace("\"", "'");
                }
            }
            // With criteria present, divisions are limited to those with branch-division-item rows
            // whose items meet it, and with the box checked, items of companies where IsCompetitor
            // = 0; with no criteria strDivision stays "" and all divisions are listed.
            if ((string)Session["ItemClassificationCriteria"] != "")
            {
                if (chkOwnItem.Checked)
                {
                    strDivision = " and id in (select DivisionId from branchdivisionitem where itemid in (select itemid from VW_PItem,CompanyMaster where VW_PItem.CompanyId = CompanyMaster.id and (IsCompetitor = 0) and  " + str + "))";
                }
                else
                {
                    strDivision = " and id in (select DivisionId from branchdivisionitem where itemid in (select itemid from VW_PItem where " + str + "))";
                }
            }
           
            this.query = "select name,id from subgroupmaster where groupid='DIVISION' " + this.strDivision + " order by name";
            // The finished division query is written to the log file.
            this.exp.WriteToLog("ItemMaster.aspx.cs:In fillCombo() Function", this.query);
            this.cmbDivision.DataSource = this.Branchdivitem.FillDropDown(this.connectionString, this.query, "subgroupmaster");
            this.cmbDivision.DataTextField = "Name";
            this.cmbDivision.DataValueField = "id";
            this.cmbDivision.DataBind();
            this.cmbDivision.Items.Insert(0, "Select " + this.lblDivision.Text.Substring(0, this.lblDivision.Text.Length - 2));
            Session["ErrorPosition"] = "After binding of the cmbDivision Combo Box";

            // strDivision now becomes the brand query's WHERE clause; when the box is checked, the
            // join below replaces it, so the brand list is then filtered by company alone.
            if (Session["ItemClassificationCriteria"].ToString() != "")
            {
                this.strDivision = " where " + str;
            }
            this.query = "SELECT distinct BRANDId as Id, BRAND as Name FROM VW_PItem ";
            if (chkOwnItem.Checked)
            {
                this.strDivision = ",CompanyMaster where VW_PItem.CompanyId = CompanyMaster.id and (IsCompetitor = 0) ";
            }
            this.query = this.query + this.strDivision + " order by name";
            this.cmbBrand.DataSource = this.Branchdivitem.FillDropDown(this.connectionString, this.query, "subgroupmaster");
            this.cmbBrand.DataTextField = "Name";
            this.cmbBrand.DataValueField = "id";
            this.cmbBrand.DataBind();
            this.cmbBrand.Items.Insert(0, "Select " + this.lblBrand.Text.Substring(0, this.lblBrand.Text.Length - 2));
            Session["ErrorPosition"] = "After binding of the cmbBrand Combo Box";
        }
        catch (OdbcException exception)
        {
            this.exp.WriteToLog("ItemMaster.aspx.cs:In fillCombo() Function", exception.ToString());
        }
    }

    /// <summary>
    /// Empty Branch, Division, Brand or SelDevision means no filter on that field. Values reach
    /// ODBC as positional "?" parameters, so each must be added in the same order as its
    /// placeholder. Any exception is logged and the method returns null, which binds as an empty
    /// grid.
    /// </summary>
    public System.Data.DataView FillGrid(string connectionString, string Branch, string Division,
                                          string Brand, string areaId, string SelDevision, bool flagOwnItems)
    {
        Session["ErrorLocation"] = "BranchDivItem Class, FillGrid Function";
        System.Data.DataView dataView = null;
        OdbcConnection oConn = new OdbcConnection(connectionString);
        string str1 = "";
        System.Collections.Generic.List<string> itemParams = new System.Collections.Generic.List<string>();
        try
        {
            System.Data.DataTable dTable = new System.Data.DataTable();
            DataRow dRow;
            DataSet ds = new DataSet();
            Session["ErrorPosition"] = "Before Adding Column To DataTable";
            // Columns 0 to 5 are filled by position in the row loop below, so their order must
            // stay as added here.
            dTable.Columns.Add(new DataColumn("BranchName", typeof(System.String)));
            dTable.Columns.Add(new DataColumn("DivisionName", typeof(System.String)));
            dTable.Columns.Add(new DataColumn("ItemName", typeof(System.String)));
            dTable.Columns.Add(new DataColumn("BranchId", typeof(System.String)));
            dTable.Columns.Add(new DataColumn("DivisionId", typeof(System.String)));
            dTable.Columns.Add(new DataColumn("ItemId", typeof(System.String)));
            Session["ErrorPosition"] = "After Adding Column To DataTable";
            oConn.Open();
            Session["ErrorPosition"] = "After Connection Open";
            string str = "select id,name from subgroupmaster where groupid='BRANCH'";
            OdbcDataAdapter oDbAdapter = new OdbcDataAdapter(str, oConn);
            // A CommandTimeout of 0 lets the query run with no time limit.
            oDbAdapter.SelectCommand.CommandTimeout = 0;
            oDbAdapter.Fill(ds, "Branch");
            Session["ErrorPosition"] = "After Filling DataSet For Branch";
            // With SelDevision set, only divisions that hold items of that subgroup are loaded.
            if (SelDevision != "") { str1 = " and id in (select DivisionId from branchdivisionitem where itemid in (select itemid from itemdetails where subgroupid=?))"; }

            str = "select name,id from subgroupmaster where groupid='DIVISION' " + str1 + " ORDER BY name";
            oDbAdapter = new OdbcDataAdapter(str, oConn);
            // The parameter is added only when the placeholder was appended, keeping the
            // placeholder and parameter counts equal.
            if (SelDevision != "") { oDbAdapter.SelectCommand.Parameters.AddWithValue("?", SelDevision ?? ""); }
            oDbAdapter.SelectCommand.CommandTimeout = 0;
            oDbAdapter.Fill(ds, "Division");
            Session["ErrorPosition"] = "After Filling DataSet For Division";

            str = "select branchid,branchdivisionitem.DivisionId,branchdivisionitem.itemid,ITEM +'-' + itemalias " +
                  "as name from branchdivisionitem,VW_PItem where branchdivisionitem.ItemId = VW_PItem.itemid ";
            // Either the chosen branch, or every branch of a user whose area's parent list
            // contains areaId; areaId "12" becomes "%12%" for LIKE.
            if (Branch != "")
            {
                str += " and branchid = ?";
                itemParams.Add(Branch);
            }
            else
            {
                str += " and branchid in(select distinct branchid from usermaster,AreaParentList where " +
                       "USERMASTER.AreaId = AreaParentList.Areaid and AreaParentId like ?)";
                itemParams.Add("%" + areaId + "%");
            }
            // A chosen brand takes the place of the division and SelDevision filters, which are
            // applied only when no brand is chosen.
            if (Brand != "")
            {
                str += " and Brandid = ?";
                itemParams.Add(Brand);
            }
            else
            {
                if (Division != "") { str += " and branchdivisionitem.divisionid = ?"; itemParams.Add(Division); }
                if (SelDevision != "") { str += " and itemtypeid = ?"; itemParams.Add(SelDevision); }
            }
            // This filter has no placeholder, so itemParams stays in step with the query text.
            if (flagOwnItems) { str += " and VW_PItem.CompanyId in (select id from CompanyMaster where IsCompetitor = 0) "; }
            oDbAdapter = new OdbcDataAdapter(str, oConn);
            // Example: branch "5", no brand, division "7" gives "branchid = ?" then "divisionid =
            // ?", and parameters "5" then "7" in that order.
            foreach (string itemParam in itemParams)
            {
                oDbAdapter.SelectCommand.Parameters.AddWithValue("?", itemParam ?? "");
            }
            oDbAdapter.SelectCommand.CommandTimeout = 0;
            oDbAdapter.Fill(ds, "BranchDivisionItem");
            Session["ErrorPosition"] = "After Filling DataSet For BranchDivisionItem";
            // Neither relation builds constraints, since both pass false. An item row whose
            // divisionid has no Division row is kept, and its division name stays empty.
            DataRelation relation = ds.Relations.Add("BrandRelDesc",
                                                      ds.Tables["Branch"].Columns["id"],
                                                      ds.Tables["BranchDivisionItem"].Columns["branchid"], false);
            Session["ErrorPosition"] = "After Adding Brand Relation";
            DataRelation relation1 = ds.Relations.Add("DivisionRelDesc",
                                                      ds.Tables["Division"].Columns["id"],
                                                      ds.Tables["BranchDivisionItem"].Columns["divisionid"], false);
            Session["ErrorPosition"] = "After Adding Division Relation";
            // Each item row is copied with its parent branch and division names; if several
            // parents match, the last one wins, and with no matching branch the branch name stays
            // DBNull.
            foreach (DataRow dRowItem in ds.Tables["BranchDivisionItem"].Rows)
            {
                dRow = dTable.NewRow();
                foreach (DataRow dBrandRow in dRowItem.GetParentRows(relation))
                {
                    dRow[0] = dBrandRow["name"].ToString();
                }
                foreach (DataRow dDesignRow in dRowItem.GetParentRows(relation1))
                {
                    dRow[1] = dDesignRow["name"].ToString();
                }
                // "Name" picks the ITEM-itemalias column aliased "name"; DataRow lookup by name is
                // case-insensitive when only one column matches.
                dRow[2] = dRowItem["Name"];
                dRow[3] = dRowItem["branchid"];
                dRow[4] = dRowItem["DivisionId"];
                dRow[5] = dRowItem["itemid"];
                dTable.Rows.Add(dRow);
            }
            dataView = new System.Data.DataView(dTable);
            Session["ErrorPosition"] = "After Creting Dataview Object";
        }
        catch (Exception ex)
        {
            // Any failure is caught here, so dataView stays null and the caller gets null.
            exp.WriteToLog("BranchDivItem Class, Update ", ex.Message);
        }
        finally
        {
            // Close is skipped when Open itself failed and the connection never opened.
            if (oConn.State == ConnectionState.Open)
            {
                oConn.Close();
            }
        }
        return dataView;
    }

    /// <summary>
    /// Opens the add form in a popup with empty ids, passing the own-items flag as "True" or
    /// "False"; the script is written to the response ahead of the page markup.
    /// </summary>
    private void lnkBtnBranchDivItem_Click(object sender, EventArgs e)
    {
        string str = "AddBranchDivItem.aspx?Itemid=&BranchId=&DivisionId=&flagOwnItems=" + chkOwnItem.Checked;
        string str2 = "<Script language=javascript>mywin=window.open('','insert','status=no,scrollbars=1,width=780,left=100,height=270,top=220');mywin.location.href='" + str + "';mywin.focus();</script>";
        base.Response.Write(str2);
    }

    private void dgItem_SelectedIndexChanged(object sender, EventArgs e)
    {
    }

    private void dgItem_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
    }

    /// <summary>
    /// Selecting index 0 restores the placeholders; binding null clears the grid, and the
    /// navigators and selected-record button are hidden until the next search.
    /// </summary>
    private void btReset_Click(object sender, EventArgs e)
    {
        this.cmbBrand.SelectedIndex = 0;
        this.cmbBranch.SelectedIndex = 0;
        this.cmbDivision.SelectedIndex = 0;
        this.dgItem.DataSource = null;
        this.dgItem.DataBind();
        this.navigatorsettings(false);
        this.btnSelectedRecord.Visible = false;
    }

    /// <summary>
    /// CommandArgument must be a boxed int, because it is cast directly. The stored view is rebound
    /// without a new query. Pages is the page count times rows on the page now shown: with 23 rows
    /// and page size 10, page index 2 gives 3 × 3 = 9, and index 0 gives 3 × 10 = 30.
    /// </summary>
    private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        this.dgItem.CurrentPageIndex = (int)e.CommandArgument;
        this.dgItem.DataSource = (System.Data.DataView)Session["Data"];
        this.dgItem.DataBind();
        Session["BranchDivItPgIndex"] = this.dgItem.CurrentPageIndex;
        Session["BranchDivItPageCount"] = this.dgItem.PageCount;
        Session["OldDataSet"] = this.dgItem.Items.Count;
        this.PageCount = Convert.ToInt32(Session["BranchDivItPageCount"]);
        this.Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = this.PageCount * this.Oldds;
    }

    /// <summary>
    /// Same steps as DataGridNavigator1_Command; a change to the saved session values must be made
    /// in all three handlers.
    /// </summary>
    private void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        this.dgItem.CurrentPageIndex = (int)e.CommandArgument;
        this.dgItem.DataSource = (System.Data.DataView)Session["Data"];
        this.dgItem.DataBind();
        Session["BranchDivItPgIndex"] = this.dgItem.CurrentPageIndex;
        Session["BranchDivItPageCount"] = this.dgItem.PageCount;
        Session["OldDataSet"] = this.dgItem.Items.Count;
        this.PageCount = Convert.ToInt32(Session["BranchDivItPageCount"]);
        this.Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = this.PageCount * this.Oldds;
    }

    /// <summary>
    /// Same steps as the other two navigator handlers, for the third navigator.
    /// </summary>
    private void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        this.dgItem.CurrentPageIndex = (int)e.CommandArgument;
        this.dgItem.DataSource = (System.Data.DataView)Session["Data"];
        this.dgItem.DataBind();
        Session["BranchDivItPgIndex"] = this.dgItem.CurrentPageIndex;
        Session["BranchDivItPageCount"] = this.dgItem.PageCount;
        Session["OldDataSet"] = this.dgItem.Items.Count;
        this.PageCount = Convert.ToInt32(Session["BranchDivItPageCount"]);
        this.Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = this.PageCount * this.Oldds;
    }

    /// <summary>
    /// Runs the same query as BindGrid but keeps the current page instead of resetting it, then
    /// picks a page from the values saved by the navigators.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in BranchDivisionitem.aspx.cs:In btnSelectedRecord_Click(()";
        Session["ErrorPosition"] = "While getting the selected record";
        string idq, divq, Brandq;
        System.Data.DataView dataview = new System.Data.DataView();
        bool flagOwnItems = false;


        if (cmbBranch.SelectedIndex == 0)
        {
            idq = "";
        }
        else
        {
            idq = cmbBranch.SelectedValue;
        }
        if (cmbDivision.SelectedIndex == 0)
        {
            divq = "";
        }
        else
        {
            divq = cmbDivision.SelectedValue;
        }
        if (cmbBrand.SelectedIndex == 0)
        {
            Brandq = "";
        }
        else
        {
            Brandq = cmbBrand.SelectedValue;
        }
        if (chkOwnItem.Checked)
        {
            flagOwnItems = true;
        }
        else
        {
            flagOwnItems = false;
        }

        try
        {
            // FillGrid catches its own exceptions and returns null, so this catch is reached only
            // by errors thrown outside it.
            dataview = FillGrid(connectionString, idq, divq, Brandq,
                  (string)Session["UserAreaID"], (string)Session["SelDevision"], flagOwnItems);
            this.dgItem.DataSource = dataview;
            Session["Data"] = dataview;

        }
        catch (OdbcException exception)
        {
            this.exp.WriteToLog("BranchDivisionitem Function", exception.ToString());
        }

        // This block picks the page to show after a reload so that CurrentPageIndex stays inside
        // the new page range. It uses the page index, page count and Pages product saved by the
        // navigator handlers. If this runs before any navigator has been used, those values read
        // as 0. A failed FillGrid leaves dataview null here, which counts as 0 rows.
        Session["SessiondsSELECT"] = dataview == null ? 0 : dataview.Table.Rows.Count;
        int SELECT = Convert.ToInt32(Session["SessiondsSELECT"]);
        int acr = Convert.ToInt32(Session["BranchDivItPgIndex"]);
        int rows = Convert.ToInt32(Session["RowCount"]);
        // With page size 10 and 23 rows the last page index is (23 - 1) / 10 = 2, so a saved index
        // of 4 is brought down to 2; with 0 rows, integer division gives (-1) / 10 = 0 and
        // Math.Max keeps the index at 0.
        if (rows > 0 && acr > (SELECT - 1) / rows)
        {
            acr = Math.Max((SELECT - 1) / rows, 0);
            Session["BranchDivItPgIndex"] = acr;
        }
        int tcr = Convert.ToInt32(Session["BranchDivItPageCount"]);
        // Last page index under the page count saved before this reload.
        int jr = tcr - 1;
        int reminder;
        if (rows == 0)
            reminder = 0;
        else
            reminder = SELECT % rows;
        int pgs = Convert.ToInt32(Session["Pages"]);
        // Fewer rows than one page means everything fits on page 0.
        if ((SELECT < rows))
        {
            this.dgItem.CurrentPageIndex = 0;
            this.dgItem.DataBind();
        }

        else if (acr < jr )
        {
            // When the saved index is before the old last page, it is kept as is.
            this.dgItem.CurrentPageIndex = Convert.ToInt32(Session["BranchDivItPgIndex"]);
            this.dgItem.DataBind();
        }
        else if (reminder == 0)
        {
            // Reached when the row count is an exact multiple of the page size. Example: page size
            // 10, 2 old pages viewed at index 1 with 10 rows gives Pages 20; with 30 rows now, acr
            // 1 is not below jr 1, SP is 0 and 30 differs from 20, so page index 0 is shown.
            int SP = acr - 1;
            if (SP < 0)
            {
                this.dgItem.CurrentPageIndex = Convert.ToInt32(Session["BranchDivItPgIndex"]);
                this.dgItem.DataBind();
            }
            else if (SELECT == pgs)
            {
                // When the row count equals the saved Pages product, the saved index is kept, for
                // example 30 rows after viewing index 2 of 3 full pages.
                this.dgItem.CurrentPageIndex = acr;
                this.dgItem.DataBind();
                Session["BranchDivItPgIndex"] = this.dgItem.CurrentPageIndex;
            }
            else
            {
                this.dgItem.CurrentPageIndex = acr - 1;
                this.dgItem.DataBind();
                Session["BranchDivItPgIndex"] = this.dgItem.CurrentPageIndex;
            }
        }
        
        else { this.dgItem.CurrentPageIndex = Convert.ToInt32(Session["BranchDivItPgIndex"]); this.dgItem.DataBind(); }
        // The selected-record button and navigators are shown whichever page was chosen.
        this.btnSelectedRecord.Visible = true;
        this.navigatorsettings(true);

    }
}
