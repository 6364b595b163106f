/*
 * Lets a user look up which items are assigned to which branch and division, filtered by branch,
 * division, brand, item and an own-items flag. On the first request, Page_Load fills the three
 * dropdowns through fillCombo, hides the pagers and sets the grid page size from the session. A
 * search goes through BindGrid to FillGrid, which runs three ODBC queries, links item rows to
 * branch and division rows by id to look up names, and returns a flat DataView. That view is kept
 * in Session["Data"], so the three navigator handlers can change pages without querying again.
 * They also record the page index and page count, which btnSelectedRecord_Click reads back after
 * it queries again to choose which page to show.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Data.Sql;
 
public partial class BranchDivisionItem : System.Web.UI.Page
{
    /// <summary>
    /// Helper whose FillDropDown supplies the data for all three dropdowns.
    /// </summary>
    BranchDivItem Branchdivitem = new BranchDivItem();
    /// <summary>
    /// Read from app settings on every load, because page fields start empty on each request.
    /// </summary>
    string connectionString;
    Export exp =new Export();
    string query;
    GenClass objGen = new GenClass();
    string strItem;
    /// <summary>
    /// Page-level WHERE fragment that fillCombo builds up for the division and brand queries;
    /// BindGrid and btnSelectedRecord_Click declare locals with the same name that hide it.
    /// </summary>
    string strDivision = "";
    /// <summary>
    /// Oldds and PageCount hold the item count of the current page and the page count, as computed
    /// by the navigator handlers.
    /// </summary>
    int Oldds;
    int PageCount;
    private void Page_Load(object sender, EventArgs e)
    {
        // Each button disables itself on click and then calls the generated postback script
        // itself, so the server click still fires while a second click cannot submit again.
        btSearch.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btSearch, "").ToString());
        btReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btReset, "").ToString());
        // These two session keys record where the request was when an error occurred, and later
        // steps overwrite ErrorPosition as they progress.
        Session["ErrorLocation"] = "Error in BranchDivisionitem.aspx.cs:In Page_Load(()";
        Session["ErrorPosition"] = "Before binding of the Combo Boxes";
        try
        {
            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

            // Dropdowns are bound only on the first request; on postbacks view state keeps their
            // items and selections.
            if (!IsPostBack)
            {
                fillCombo();
                navigatorsettings(false);

                // A missing RowCount converts to 0, which turns paging off so that every row shows
                // on one page.
                int a = Convert.ToInt32(Session["RowCount"]);
                if (a > 0)
                {
                    dgItem.AllowPaging = true;
                    dgItem.PageSize = a;
                }
                else
                {
                    dgItem.AllowPaging = false;
                }

                // An empty context key leaves the item autocomplete unfiltered until a dropdown
                // choice sets it.
                ItemAutoCompleteExtender.ContextKey = "";

            }


        }
        catch (OdbcException OdbcE)
        {
            exp.WriteToLog("BranchDivisionitem Function", OdbcE.ToString());
        }
    }


    #region Web Form Designer generated code
    protected override void OnInit(EventArgs e)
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
        this.lnkBtnBranchDivItem.Click += new System.EventHandler(this.lnkBtnBranchDivItem_Click);
        this.btSearch.Click += new System.EventHandler(this.btSearch_Click);
        this.btReset.Click += new System.EventHandler(this.btReset_Click);
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.dgItem.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgItem_ItemCommand);
        this.dgItem.SelectedIndexChanged += new System.EventHandler(this.dgItem_SelectedIndexChanged);
        this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
        this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
        this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion
    /// <summary>
    /// The three pager controls are always shown or hidden together.
    /// </summary>
    public void navigatorsettings(bool Value)
    {
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
    }
    private void btSearch_Click(object sender, EventArgs e)
    {
        // Goes back to the first page, since the new result may have fewer pages than the old one.
        dgItem.CurrentPageIndex = 0;
        BindGrid();
        navigatorsettings(true);
        btnSelectedRecord.Visible = true; 

    }
    /// <summary>
    /// Turns the filter controls into the arguments for FillGrid, where an empty string means "no
    /// filter" and index 0 of each dropdown is the inserted "Select ..." prompt.
    /// </summary>
    public void BindGrid()
    {
        DataView dv=null;
        string strBranch, strDivision, strBrand; ;
        string CriteriaCaption = string.Empty;
        bool ownItemFlag = false;

        // An item filter needs both the text and the hidden item id; text without an id is treated
        // as all items, and the id is set to "0", which FillGrid skips.
        if (txtItem.Text != "" && hdfItemId.Value != "")
        {
            CriteriaCaption += "Item Name:" + txtItem.Text+ ", ";
        }
        else
        {
            CriteriaCaption += "Item Name: All, ";
            hdfItemId.Value = "0";
        }
        if (cmbBranch.SelectedIndex == 0)
        {
            strBranch = "";
        }
        else
        {
            strBranch = cmbBranch.SelectedValue;
        }
        if (cmbDivision.SelectedIndex == 0)
        {
            strDivision = "";
        }
        else
        {
            strDivision = cmbDivision.SelectedValue;
        }
        if (cmbBrand.SelectedIndex == 0)
        {
            strBrand = "";
        }
        else
        {
            strBrand = cmbBrand.SelectedValue;
        }
        if (chkOwnItem.Checked)
        {
            ownItemFlag = true;
        }
        else
        {
            ownItemFlag = false;
        }

        // The area id and SelDevision come from the session; FillGrid uses the area id only when
        // no branch is chosen.
        dv = FillGrid(connectionString, strBranch, strDivision, strBrand, hdfItemId.Value.ToString(), (string)Session["UserAreaID"], (string)Session["SelDevision"], ownItemFlag);
        dgItem.DataSource = dv;
        dgItem.DataBind();
        // The navigator handlers rebind this stored view to page through it without querying
        // again.
        Session["Data"] = dv;



       

    }
    /// <summary>
    /// The division and brand lists depend on the own-items flag, so they are rebuilt, and then the
    /// selections and grid are reset.
    /// </summary>
    protected void chkOwnItem_CheckedChanged(object sender, EventArgs e)
    {
        fillCombo();
        btReset_Click(sender, e);
    }
    /// <summary>
    /// Binds the branch, division and brand dropdowns and sets the grid headers from configurable
    /// label names; only ODBC errors are caught.
    /// </summary>
    private void fillCombo()
    {
        Session["ErrorLocation"] = "Error in ItemMaster.aspx.cs:In fillCombo()";
        Session["ErrorPosition"] = "Before binding dropdownlists";

        string SelClasses = "";
        try
        {

          
            lblBranch.Text = objGen.getLabelName("BRANCH");
            lblBrand.Text = objGen.getLabelName("BRAND");
            lblDivision.Text = objGen.getLabelName("DIVISION");
            strItem = objGen.getLabelName("ITEM");

            // Each header drops the last two characters of its label, so a label "Branch :" would
            // give "Branch"; a label shorter than two characters throws, and that error is not
            // caught.
            dgItem.Columns[1].HeaderText = lblBranch.Text.Substring(0, lblBranch.Text.Length - 2);
            dgItem.Columns[2].HeaderText = lblDivision.Text.Substring(0, lblDivision.Text.Length - 2);
            dgItem.Columns[3].HeaderText = strItem.Substring(0, strItem.Length - 2) + " Name";


            // Branches are limited to those of users whose area appears in the AreaParentId list
            // of any area mapped to the logged-in user, matched as a substring with LIKE.
            query = "select name,id from subgroupmaster where groupid='BRANCH' and id in(select distinct branchid from usermaster where areaid in(select areaid from AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + (string)Session["LoginId"] + "' ) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%')) order by name";


            cmbBranch.DataSource = Branchdivitem.FillDropDown(connectionString, query, "subgroupmaster");
            cmbBranch.DataTextField = "Name";
            cmbBranch.DataValueField = "id";
            cmbBranch.DataBind();
            // The prompt is inserted after binding so that it sits at index 0, which every
            // SelectedIndex check in this page relies on.
            cmbBranch.Items.Insert(0, "Select " + lblBranch.Text.Substring(0, lblBranch.Text.Length - 2));

            Session["ErrorPosition"] = "After binding of the cmbBranch Combo Box";

           

            // The session classification criteria are rewritten to refer to VW_PItem, the view
            // that the queries below select from, and its double quotes become single quotes for
            // SQL literals.
            if ((string)Session["ItemClassificationCriteria"] != "")
            {
                SelClasses = (string)Session["ItemClassificationCriteria"];
                if (SelClasses.Contains("Pitem"))
                {
                    SelClasses = SelClasses.Replace("Pitem", "VW_PItem");
                    SelClasses = SelClasses.Replace("\"", "'");

                }

            }

            if ((string)Session["ItemClassificationCriteria"] != "")
            {


                // With own items checked, the inner item query also joins CompanyMaster and keeps
                // only companies with IsCompetitor = 0.
                if (chkOwnItem.Checked)
                {
                    strDivision = " and id in (select DivisionId from branchdivisionitem where itemid in (select itemid from VW_PItem,CompanyMaster where VW_PItem.CompanyId = CompanyMaster.id and (IsCompetitor = 0) and  " + SelClasses + "))";
                }
                else
                {
                    strDivision = " and id in (select DivisionId from branchdivisionitem where itemid in (select itemid from VW_PItem where " + SelClasses + "))";
                }
            }
            // With no criteria, strDivision is still its empty initial value, so every division is
            // listed.
            query = "select name,id from subgroupmaster where groupid='DIVISION' " + strDivision + " order by name";
           
            exp.WriteToLog("ItemMaster.aspx.cs:In fillCombo() Function", query);


            cmbDivision.DataSource = Branchdivitem.FillDropDown(connectionString, query, "subgroupmaster");

            cmbDivision.DataTextField = "Name";
            cmbDivision.DataValueField = "id";
            cmbDivision.DataBind();
            cmbDivision.Items.Insert(0, "Select " + lblDivision.Text.Substring(0, lblDivision.Text.Length - 2));
            Session["ErrorPosition"] = "After binding of the cmbDivision Combo Box";

            // strDivision is reused for the brand query and replaced here, so the division
            // fragment does not carry over.
            if (Session["ItemClassificationCriteria"].ToString() != "")
            {
                strDivision = " where " + SelClasses;
            }
            query = "SELECT distinct BRANDId as Id, BRAND as Name FROM VW_PItem ";
                // Own items replaces any WHERE set above with a CompanyMaster join and appends the
                // criteria with "and"; with no criteria and the box unchecked, the query lists
                // every brand in VW_PItem.
                if (chkOwnItem.Checked)
                {
                    strDivision = ",CompanyMaster where VW_PItem.CompanyId = CompanyMaster.id and (IsCompetitor = 0) " + (string.IsNullOrEmpty(SelClasses) ? "" : " and " + SelClasses);
                }
                query = query + strDivision + " order by name";
            
            cmbBrand.DataSource = Branchdivitem.FillDropDown(connectionString, query, "subgroupmaster");
            cmbBrand.DataTextField = "Name";
            cmbBrand.DataValueField = "id";
            cmbBrand.DataBind();
            cmbBrand.Items.Insert(0, "Select " + lblBrand.Text.Substring(0, lblBrand.Text.Length - 2));

            Session["ErrorPosition"] = "After binding of the cmbBrand Combo Box";

        }
        catch (OdbcException odbcE)
        {
            exp.WriteToLog("ItemMaster.aspx.cs:In fillCombo() Function", odbcE.ToString());

        }
    }
    /// <summary>
    /// Builds the grid table: all branches, the divisions (limited to those holding items of
    /// subgroup SelDevision when set), and the filtered branch-division-item rows. ODBC "?"
    /// parameters bind by position, so itemParams must be filled in the same order as the
    /// conditions are appended. Any exception is logged and null is returned, which callers then
    /// bind.
    /// </summary>
    public DataView FillGrid(string connectionString, string Branch, string Division, string Brand, string ItemId, string areaId, string SelDevision, bool flagOwnItems)
    {
        HttpContext.Current.Session["ErrorLocation"] = "BranchDivItem Class, FillGrid Function";

        DataView dv = null;
        OdbcConnection objCon1 = new OdbcConnection(connectionString);
        string strDivItem = "";




        try
        {
            DataTable dt = new DataTable();

            DataRow dr;

            DataSet dtst = new DataSet();

            HttpContext.Current.Session["ErrorPosition"] = "Before Adding Column To DataTable";

            dt.Columns.Add(new DataColumn("BranchName", typeof(string)));
            dt.Columns.Add(new DataColumn("DivisionName", typeof(string)));
            dt.Columns.Add(new DataColumn("ItemName", typeof(string)));
            dt.Columns.Add(new DataColumn("BranchId", typeof(string)));
            dt.Columns.Add(new DataColumn("DivisionId", typeof(string)));
            dt.Columns.Add(new DataColumn("ItemId", typeof(string)));


            HttpContext.Current.Session["ErrorPosition"] = "After Adding Column To DataTable";

            objCon1.Open();

            HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";

            string strPitem = "select id,name from subgroupmaster where groupid='BRANCH'";

            OdbcDataAdapter objCmd = new OdbcDataAdapter(strPitem, objCon1);
            // A timeout of 0 removes the time limit on this query.
            objCmd.SelectCommand.CommandTimeout = 0;
            objCmd.Fill(dtst, "Branch");

            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For Branch";


            // A null SelDevision also passes this check and then binds as an empty string.
            if (SelDevision != "")
            {
                strDivItem = " and id in (select DivisionId from branchdivisionitem where itemid in (select itemid from itemdetails where subgroupid=?))";
            }
            strPitem = "select name,id from subgroupmaster where groupid='DIVISION' " + strDivItem + " ORDER BY name";
            objCmd = new OdbcDataAdapter(strPitem, objCon1);
            objCmd.SelectCommand.CommandTimeout = 0;
            if (SelDevision != "")
            {
                objCmd.SelectCommand.Parameters.AddWithValue("?", SelDevision ?? "");
            }
            objCmd.Fill(dtst, "Division");

            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For Division";


            List<string> itemParams = new List<string>();
            strPitem = "select branchid,branchdivisionitem.DivisionId,branchdivisionitem.itemid,ITEM +'-' + itemalias as name from branchdivisionitem,VW_PItem where branchdivisionitem.ItemId = VW_PItem.itemid ";
            // "0" is the value BindGrid uses for "all items".
            if (!string.IsNullOrEmpty(ItemId) && ItemId != "0")
            {
                strPitem = strPitem + " and VW_PItem.itemid = ?";
                itemParams.Add(ItemId);
            }
            if (Branch != "")
            {
                strPitem = strPitem + " and branchid = ?";
                itemParams.Add(Branch ?? "");
            }
            else
            {
                // With no branch chosen, rows are limited to branches of users in areas whose
                // AreaParentId contains the user's area id.
                strPitem = strPitem + " and branchid in(select distinct branchid from usermaster,AreaParentList where USERMASTER.AreaId = AreaParentList.Areaid and AreaParentId like '%' + ? + '%')";
                itemParams.Add(areaId ?? "");
            }
            // A chosen brand overrides the division and SelDevision filters, which are applied
            // only when no brand is selected.
            if (Brand != "")
            {
                strPitem = strPitem + " and Brandid = ?";
                itemParams.Add(Brand ?? "");

            }
            else
            {
                if (Division != "")
                {
                    strPitem = strPitem + " and branchdivisionitem.divisionid = ?";
                    itemParams.Add(Division ?? "");
                }
                if (SelDevision != "")
                {
                    strPitem = strPitem + " and itemtypeid = ?";
                    itemParams.Add(SelDevision ?? "");
                }
            }
            if (flagOwnItems)
            {
                strPitem += " and VW_PItem.CompanyId in (select id from CompanyMaster where IsCompetitor = 0) ";
            }

            objCmd = new OdbcDataAdapter(strPitem, objCon1);
            objCmd.SelectCommand.CommandTimeout = 0;
            foreach (string itemParam in itemParams)
            {
                objCmd.SelectCommand.Parameters.AddWithValue("?", itemParam);
            }
            objCmd.Fill(dtst, "BranchDivisionItem");

            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For BranchDivisionItem";

            // Relations are created without constraints, so item rows whose branch or division is
            // missing from the parent tables do not throw.
            DataRelation dtBrand = dtst.Relations.Add("BrandRelDesc",
                    dtst.Tables["Branch"].Columns["id"],
                    dtst.Tables["BranchDivisionItem"].Columns["branchid"], false);

            HttpContext.Current.Session["ErrorPosition"] = "After Adding Brand Relation";

            DataRelation dtDivision = dtst.Relations.Add("DivisionRelDesc",
                dtst.Tables["Division"].Columns["id"],
                dtst.Tables["BranchDivisionItem"].Columns["divisionid"], false);

            HttpContext.Current.Session["ErrorPosition"] = "After Adding Division Relation";


            foreach (DataRow dtRow in dtst.Tables["BranchDivisionItem"].Rows)
            {


                dr = dt.NewRow();

                // If several parent rows match, the last one wins; if none match, the name column
                // stays DBNull.
                foreach (DataRow pRow in dtRow.GetParentRows(dtBrand))
                {

                    dr[0] = pRow["name"].ToString();

                }
                foreach (DataRow pRow in dtRow.GetParentRows(dtDivision))
                {

                    dr[1] = pRow["name"].ToString();

                }

                // Name is the item text joined to its alias with a hyphen, as built in the query.
                dr[2] = dtRow["Name"];
                dr[3] = dtRow["branchid"];
                dr[4] = dtRow["divisionid"];
                dr[5] = dtRow["itemid"];
                dt.Rows.Add(dr);

            }

            // The view is unsorted and keeps the row order that the item query returned.
            dv = new DataView(dt);
            HttpContext.Current.Session["ErrorPosition"] = "After Creting Dataview Object";




        }
        catch (Exception e)
        {
            // Only the message is logged, and dv stays null.
            exp.WriteToLog("BranchDivItem Class, Update ", e.Message);
        }
        finally
        {
            // The connection is closed whether or not the fills succeeded.
            if (objCon1.State == ConnectionState.Open)
            {
                objCon1.Close();
            }
        }


        return dv;
    }
    /// <summary>
    /// Writes a script into the response that opens the add page in a popup with empty ids; the
    /// flag is written as True or False.
    /// </summary>
    private void lnkBtnBranchDivItem_Click(object sender, System.EventArgs e)
    {
        string popupstr = "AddBranchDivItem.aspx?Itemid=&BranchId=&DivisionId=&flagOwnItems=" + chkOwnItem.Checked;
        string script = "<Script language=javascript>mywin=window.open('','insert','status=no,scrollbars=1,width=780,left=100,height=270,top=220');mywin.location.href='" + popupstr + "';mywin.focus();</script>";
        Response.Write(script);
    }
    private void dgItem_SelectedIndexChanged(object sender, System.EventArgs e)
    {

    }
    private void dgItem_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
    }
    /// <summary>
    /// Clears the dropdowns and the grid but leaves the item text box and the hidden item id as
    /// they are.
    /// </summary>
    private void btReset_Click(object sender, EventArgs e)
    {

        cmbBrand.SelectedIndex = 0;
        cmbBranch.SelectedIndex = 0;
        cmbDivision.SelectedIndex = 0;
        dgItem.DataSource = null;
        dgItem.DataBind();
        navigatorsettings(false);
        btnSelectedRecord.Visible = false;
    }
    /// <summary>
    /// CommandArgument must be a boxed int or the cast throws. Pages stores the page count times
    /// the item count of the current page; with 45 rows and pages of 10 there are 5 pages, so the
    /// last page gives 5 × 5 = 25 and the first gives 50.
    /// </summary>
    private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgItem.CurrentPageIndex = (int)e.CommandArgument;
        dgItem.DataSource = (DataView)Session["Data"];

        dgItem.DataBind();

        Session["BranchDivItPgIndex"] = dgItem.CurrentPageIndex;
        Session["BranchDivItPageCount"] = dgItem.PageCount;
        Session["OldDataSet"] = dgItem.Items.Count;
        PageCount = Convert.ToInt32(Session["BranchDivItPageCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    /// <summary>
    /// Same paging steps as DataGridNavigator1_Command.
    /// </summary>
    private void DataGridNavigator2_Command(object sender, CommandEventArgs e)
    {
        dgItem.CurrentPageIndex = (int)e.CommandArgument;
        dgItem.DataSource = (DataView)Session["Data"];
        dgItem.DataBind();

        Session["BranchDivItPgIndex"] = dgItem.CurrentPageIndex;
        Session["BranchDivItPageCount"] = dgItem.PageCount;
        Session["OldDataSet"] = dgItem.Items.Count;
        PageCount = Convert.ToInt32(Session["BranchDivItPageCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    /// <summary>
    /// Same paging steps as DataGridNavigator1_Command.
    /// </summary>
    private void DataGridNavigator3_Command(object sender, CommandEventArgs e)
    {
        dgItem.CurrentPageIndex = (int)e.CommandArgument;
        dgItem.DataSource = (DataView)Session["Data"];
        dgItem.DataBind();

        Session["BranchDivItPgIndex"] = dgItem.CurrentPageIndex;
        Session["BranchDivItPageCount"] = dgItem.PageCount;
        Session["OldDataSet"] = dgItem.Items.Count;
        PageCount = Convert.ToInt32(Session["BranchDivItPageCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }


    /// <summary>
    /// Queries again with the same filters and then picks a page near the one saved by the last
    /// navigator command, so that the grid does not land past the new last page.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in BranchDivisionitem.aspx.cs:In btnSelectedRecord_Click(()";
        Session["ErrorPosition"] = "While getting the selected record";
        string strBranch, strDivision, strBrand; ;
        string CriteriaCaption = string.Empty;
        DataView dv = new DataView();
        bool ownItemFlag = false;

        if (txtItem.Text != "" && hdfItemId.Value != "")
        {
            CriteriaCaption += "Item Name:" + txtItem.Text+ ", ";
        }
        else
        {
            CriteriaCaption += "Item Name: All, ";
            hdfItemId.Value = "0";
        }
        if (cmbBranch.SelectedIndex == 0)
        {
            strBranch = "";
        }
        else
        {
            strBranch = cmbBranch.SelectedValue;
        }

        if (cmbDivision.SelectedIndex == 0)
        {
            strDivision = "";
        }
        else
        {
            strDivision = cmbDivision.SelectedValue;
        }

        if (cmbBrand.SelectedIndex == 0)
        {
            strBrand = "";
        }
        else
        {
            strBrand = cmbBrand.SelectedValue;
        }

        if (chkOwnItem.Checked)
        {
            ownItemFlag = true;
        }
        else
        {
            ownItemFlag = false;
        }

        try
        {


            dv = FillGrid(connectionString, strBranch,
                            strDivision, strBrand, hdfItemId.Value.ToString(), (string)Session["UserAreaID"], (string)Session["SelDevision"], ownItemFlag);
            dgItem.DataSource = dv;


        }
        catch (OdbcException OdbcE)
        {
            exp.WriteToLog("BranchDivisionitem Function", OdbcE.ToString());
        }

        // The row count of the new result is passed through the session and read back below.
        Session["SessiondsSELECT"] = dv != null ? dv.Table.Rows.Count : 0;

        int dsSELECT;

        int savedpgindex;
        int rows;
        int PageCount;
        int MaxPage;
        int rec;
        int actpgcnt;

        dsSELECT = Convert.ToInt32(Session["SessiondsSELECT"]);

        // If no navigator command has run yet, the saved index and page count read as 0, so
        // MaxPage is -1.
        savedpgindex = Convert.ToInt32(Session["BranchDivItPgIndex"]);

        rows = Convert.ToInt32(Session["RowCount"]);

        PageCount = Convert.ToInt32(Session["BranchDivItPageCount"]);

        MaxPage = PageCount - 1;

        if (rows == 0)
        {
            rec = 0;
        }
        else
        {
            // rec is 0 when the new row count is an exact multiple of the page size.
            rec = dsSELECT % rows;
        }


        actpgcnt = Convert.ToInt32(Session["Pages"]);

        // Fewer rows than one page means only page 0 exists.
        if (dsSELECT < rows)
        {
            dgItem.CurrentPageIndex = 0;
            dgItem.DataBind();

        }
        else if (savedpgindex < MaxPage)
        {
            dgItem.CurrentPageIndex = Convert.ToInt32(Session["BranchDivItPgIndex"]);
            dgItem.DataBind();
        }
        else if (rec == 0)
        {
            int temp = savedpgindex - 1;
            if (temp < 0)
            {
                dgItem.CurrentPageIndex = Convert.ToInt32(Session["BranchDivItPgIndex"]);
                dgItem.DataBind();
            }
            else if (dsSELECT == actpgcnt)
            {
                dgItem.CurrentPageIndex = savedpgindex;
                dgItem.DataBind();

                Session["BranchDivItPgIndex"] = dgItem.CurrentPageIndex;
            }
            else
            {
                dgItem.CurrentPageIndex = savedpgindex - 1;
                dgItem.DataBind();

                Session["BranchDivItPgIndex"] = dgItem.CurrentPageIndex;
            }
        }
        else
        {
            dgItem.CurrentPageIndex = Convert.ToInt32(Session["BranchDivItPgIndex"]);
            dgItem.DataBind();
        }

        btnSelectedRecord.Visible = true;
        navigatorsettings(true);
    }

   
    /// <summary>
    /// Only a real choice rebuilds the key; picking the prompt again leaves the previous key in
    /// place.
    /// </summary>
    protected void cmbBrand_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (cmbBrand.SelectedIndex > 0)
        {
            SetContextKeyFilter();
        }
    }
    protected void cmbDivision_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (cmbDivision.SelectedIndex > 0)
        {
            SetContextKeyFilter();
        }
    }
    protected void cmbBranch_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (cmbBranch.SelectedIndex > 0)
        {
            SetContextKeyFilter();
        }
    }
    /// <summary>
    /// Rebuilds the autocomplete context key as SQL fragments for the chosen branch, division and
    /// brand, using the same column names as the item query in FillGrid.
    /// </summary>
    private void SetContextKeyFilter()
    {
        ItemAutoCompleteExtender.ContextKey = "";
        if (cmbBranch.SelectedIndex > 0)
        {
            ItemAutoCompleteExtender.ContextKey += " and branchid = '" + cmbBranch.SelectedValue + "'";
        }
        if (cmbDivision.SelectedIndex > 0)
        {
            ItemAutoCompleteExtender.ContextKey += " and branchdivisionitem.divisionid = '" + cmbDivision.SelectedValue + "'";
        }
        if (cmbBrand.SelectedIndex > 0)
        {
            ItemAutoCompleteExtender.ContextKey += " and Brandid = '" + cmbBrand.SelectedValue + "'";
        }
    }
}
