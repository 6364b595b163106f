/*
 * Builds and drives a scheme editing page. It fills a brand/item checkbox tree and a
 * customer-group tree from ODBC queries, loads the scheme's slabs into a grid and keeps a customer
 * list. It switches the page into edit mode and saves the scheme after a chain of checks in
 * btnUpdate_Click. Both trees are built from rows that each carry a level and a parent id: every
 * row is attached to the node stored in a Hashtable under its level minus one plus its parent id.
 * Session carries state between postbacks. "SchemeArray" maps item ids to generation rates;
 * PopulateBrandTree clears it, fillDictionary refills it only while it is empty, and
 * btnUpdate_Click reads it. hfEdit must be "1", set by btnEditScheme_Click or EditCpoyScheme,
 * before btnUpdate_Click validates and saves instead of just refreshing the opener and closing.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;

public partial class SchemeDetails : System.Web.UI.Page
{
    #region Methods

    #region Methods For Tree Populate

    /// <summary>
    /// Fills tvBrand with a fixed root (level 0), the brands (level 1) and their items, optionally
    /// with a "Draught Beer" node per brand. Items are left out when they appear in the exclusion
    /// list. That list holds the ITEM values of other standard schemes covering the same period and
    /// area, collected only for the first scheme type, plus every PDistributor UnkItemId. When the
    /// scheme picked in ddlScheme is a group scheme, items are limited to that scheme's ITEM list.
    /// </summary>
    public void PopulateBrandTree()
    {
        tvBrand.Nodes.Clear();
        // Dropping the stored generation rates makes the next fillDictionary call reload them from
        // the database, because the set of items on offer may have changed.
        Session["SchemeArray"] = null;
        ////////////////////////////////////////
        string DraughtBeer = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select name from settings where id='DraughtBeerInSchemeMaster'");

        OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].ToString());
        DataTable dsCmd = new DataTable();
        Hashtable htNode = new Hashtable();

        DataSet ds = new DataSet();
        String strQuery = "";
        String excItem = "";
        string stuffWhereClause = string.Empty;
        string strQueryEdit = "0";
        // A non-empty TempSchemeArea, the area chosen for this scheme, wins over the user's own
        // area list.
        if ((string)Session["TempSchemeArea"] != "")
        {
            strAreaId = (string)Session["TempSchemeArea"];
        }
        else
        {
            strAreaId = (string)Session["UserAreaID"];
        }
        // Each comma-separated area id becomes its own LIKE subquery joined by UNION. For example,
        // "5,9" produces two selects and two parameters, @areaid0 and @areaid1. ODBC binds
        // parameters to the ? markers by position, not by name.
        string[] strAreaIDArray = strAreaId.Split(',');
        // Only the first scheme type, stored as scheme = 1 by btnUpdate_Click, excludes items
        // already used by overlapping standard schemes.
        if (rblSchemeType.SelectedIndex == 0)
        {
            OdbcCommand cmdExcItem = new OdbcCommand();
            cmdExcItem.Connection = conn;
            // When a scheme id is in the query string, that scheme is left out through "SchemeId
            // <> ?". Its parameter is added after the area parameters because its marker comes
            // last in the text.
            if (Request.QueryString["id"] != "")
            {
                // FOR XML PATH('') joins the distinct ITEM values into one string with a comma
                // after each value, cut to 150000 characters. A scheme qualifies only if its date
                // range contains both the from date and the to date.
                strQuery = "SELECT SUBSTRING((SELECT '' + ControlValue + ',' FROM " +
                " (select distinct ControlValue from SCHEMEDETAILS where SchemeId in" +
                "(select id from schememaster where '" + DateTime.Parse(lblFromDt.Text).ToString("yyyy-MM-dd") + "' between fromdate and todate and '" + DateTime.Parse(lblToDt.Text).ToString("yyyy-MM-dd") + "' between fromdate and todate and " +
        "isstandard = 1 and SchemeArea in( ";
                for (int i = 0; i < strAreaIDArray.Length; i++)
                {
                    if (i == 0)
                    {
                        strQuery += "select areaid from AreaParentList where AreaParentId like '%' + ? + '%'";
                    }
                    else
                    {
                        strQuery += " union select areaid from AreaParentList where AreaParentId like '%' + ? + '%' ";
                    }
                    cmdExcItem.Parameters.AddWithValue("@areaid" + i, strAreaIDArray[i]);
                }
                strQuery += ")) and SchemeId <> ? and ControlId ='ITEM') as ptem FOR XML PATH('')),0,150000)";
                cmdExcItem.Parameters.AddWithValue("@schemeid", "" + Request.QueryString["id"]);
            }
            else
            {
                // Same query as the edit branch but without excluding a scheme id, so only the
                // area parameters are bound.
                strQuery = "SELECT SUBSTRING((SELECT '' + ControlValue + ',' FROM " +
                " (select distinct ControlValue from SCHEMEDETAILS where SchemeId in" +
                "(select id from schememaster where '" + DateTime.Parse(lblFromDt.Text).ToString("yyyy-MM-dd") + "' between fromdate and todate and '" + DateTime.Parse(lblToDt.Text).ToString("yyyy-MM-dd") + "' between fromdate and todate and " +
        "isstandard = 1 and SchemeArea in( ";
                for (int i = 0; i < strAreaIDArray.Length; i++)
                {
                    if (i == 0)
                    {
                        strQuery += "select areaid from AreaParentList where AreaParentId like '%' + ? + '%'";
                    }
                    else
                    {
                        strQuery += " union select areaid from AreaParentList where AreaParentId like '%' + ? + '%' ";
                    }
                    cmdExcItem.Parameters.AddWithValue("@areaid" + i, strAreaIDArray[i]);
                }
                strQuery += ")) and ControlId ='ITEM') as ptem FOR XML PATH('')),0,150000)";

            }
            cmdExcItem.CommandText = strQuery;
            // ScalarToString gives "" when no row or a NULL comes back, so an empty result leaves
            // excItem empty.
            excItem = ScalarToString(cmdExcItem);
        }
        // Appends the distributor placeholder items, each quoted and followed by a comma. For
        // example, "'X','Y'," added to "A,B," gives "A,B,'X','Y',".
        excItem += cmGen.ReturnScaler(ConfigurationSettings.AppSettings["connectionstring"], "SELECT SUBSTRING((SELECT '''' + UnkItemId + ''',' FROM (select UnkItemId from PDistributor) as ptem FOR XML PATH('')),0,150000)");


        // The trailing comma is removed so the text can go straight into an IN list: "'X','Y',"
        // becomes "'X','Y'".
        if (excItem != "")
        {
            excItem = excItem.Substring(0, excItem.Length - 1);
        }
        // Only when a real scheme is picked (index 0 means none) is it checked for being a group
        // scheme. Only the exact text "True" counts as a group scheme, and only then does its ITEM
        // value restrict the tree.
        if (ddlScheme.SelectedIndex > 0)
        {
            strQuery = "select isnull(groupscheme,'false') from schememaster where id=?";
            OdbcCommand cmdGroupScheme = new OdbcCommand(strQuery, conn);
            cmdGroupScheme.Parameters.AddWithValue("@id", ddlScheme.SelectedValue);
            strQueryEdit = ScalarToString(cmdGroupScheme);
            if (strQueryEdit == "True")
            {
                strQuery = "select ControlValue from schemedetails where schemeid=? and ControlId='ITEM'";
                OdbcCommand cmdStuff = new OdbcCommand(strQuery, conn);
                cmdStuff.Parameters.AddWithValue("@schemeid", ddlScheme.SelectedValue);
                stuffWhereClause = ScalarToString(cmdStuff);
            }
        }

        // ErrorPosition breadcrumbs in Session record how far the method got.
        Session["ErrorPosition"] = "After  Connection object";

        // The fixed root id '000000000000000' is the parent id of every brand row. The WHERE
        // conditions added next attach to this last SELECT of the union, so they filter brands by
        // their items.
        strQuery = "select '0' as parentid,0 as level,'000000000000000' as id, 'Brand' as name " +
        " union select distinct '000000000000000' as parentid,1 as level,BRANDID as id, BRAND as name from PItem ";

        if (excItem != "")
        {
            strQuery += " where itemid not in(" + excItem + ")";
        }
        // Whether the group-scheme filter opens the WHERE clause or extends it with AND depends on
        // whether the exclusion filter already opened it.
        if (stuffWhereClause != "" && excItem == "")
        {
            strQuery += " where itemid in(" + stuffWhereClause + ")";
        }
        else if (stuffWhereClause != "" && excItem != "")
        {
            strQuery += " and itemid in(" + stuffWhereClause + ")";
        }

        // With the DraughtBeer setting "1", items with bpc below 1 go under a made-up node whose
        // id is "db" plus the brand id, at level 2, and their items sit at level 3. For brand B7
        // that node is "dbB7". Items with bpc of 1 or more stay directly under the brand at level
        // 2.
        if (DraughtBeer == "1")
        {
            strQuery += " union select distinct BRANDID as parentid,2 as level,'db'+ BRANDID as id,'Draught Beer' from PItem where itemid <> 0 and bpc < 1 ";
            if (excItem != "")
            {
                strQuery += " and itemid not in(" + excItem + ")";
            }
            if (stuffWhereClause != "")
            {
                strQuery += " and itemid in(" + stuffWhereClause + ")";
            }

        }

        // Item rows are wrapped in the derived table ItemList so one WHERE on id filters both the
        // level 2 and the level 3 item rows.
        strQuery += " union select * from (";
        if (DraughtBeer == "1")
        {
            strQuery += " select BRANDID as parentid,2 as level,itemid as id,ITEM as name from PItem  where itemid <> 0 and bpc >= 1 ";
            strQuery += " union select 'db'+ BRANDID as parentid,3 as level,itemid as id,ITEM as name from PItem where itemid <> 0 and bpc < 1 ";

        }
        else
        {
            strQuery += " select BRANDID as parentid,2 as level,itemid as id,ITEM as name from PItem  where itemid <> 0 ";
        }
        strQuery += ") as ItemList";
        if (excItem != "")
        {
            strQuery += " where id not in(" + excItem + ")";
        }
        if (stuffWhereClause != "" && excItem == "")
        {
            strQuery += " where id in(" + stuffWhereClause + ")";
        }
        else if (stuffWhereClause != "" && excItem != "")
        {
            strQuery += " and id in(" + stuffWhereClause + ")";
        }
        // Ordering by level puts every parent row before its children, which the Hashtable lookup
        // below depends on. Within a level, rows are sorted by name.
        strQuery += " order by level,name";
        OdbcDataAdapter adptAreaTree = new OdbcDataAdapter(strQuery, conn);
        Session["ErrorPosition"] = "After  adptAreaTree object";
        // A CommandTimeout of 0 lets the fill wait with no time limit.
        adptAreaTree.SelectCommand.CommandTimeout = 0;
        adptAreaTree.Fill(ds, "AreaTree");
        dsCmd = ds.Tables["AreaTree"];
        Session["ErrorPosition"] = "After  Fill object";
        foreach (DataRow drArea in dsCmd.Rows)
        {
            int level = System.Convert.ToInt32(drArea["level"]);
            string parentAreaId = System.Convert.ToString(drArea["parentid"]);
            string areaId = System.Convert.ToString(drArea["id"]);
            string areaName = System.Convert.ToString(drArea["name"]);
            Session["ErrorPosition"] = "Before  treeNode object";
            TreeNode treeNode = new TreeNode(areaName, areaId);

            // The key joins level and id, so the same id may occur once per level. For example,
            // brand B7 is "1B7" and its draught node is "2dbB7". Hashtable.Add throws on a
            // repeated key, so each level and id pair must be unique in the result.
            htNode.Add(level.ToString() + areaId, treeNode);

            // The first row, the level 0 root because of the ordering, becomes the only top node
            // and gets no checkbox. Every later row is attached to its parent, found under level
            // minus one plus parent id. For example, a level 3 item with parent "dbB7" is attached
            // to "2dbB7".
            if (tvBrand.Nodes.Count == 0)
            {
                tvBrand.Nodes.Add(treeNode);
                Session["ErrorPosition"] = "After  Add node object";
                treeNode.ShowCheckBox = false;
            }
            else
            {
                level--;
                TreeNode node = (TreeNode)htNode[level.ToString() + parentAreaId];
                node.ChildNodes.Add(treeNode);
                Session["ErrorPosition"] = "After  Childrean node object";
                treeNode.Collapse();
            }
            // The root is expanded while every other node was collapsed as it was added, so only
            // the first level shows.
            tvBrand.Nodes[0].Expand();
        }


    }

    /// <summary>
    /// Opens the command's own connection, runs ExecuteScalar and turns both "no row" (null) and
    /// DBNull into "". The finally block closes the connection even when the query throws. The
    /// connection must be closed on entry, because opening an already open connection throws.
    /// </summary>
    private string ScalarToString(OdbcCommand cmd)
    {
        cmd.Connection.Open();
        try
        {
            object result = cmd.ExecuteScalar();
            return (result == null || result == DBNull.Value) ? "" : result.ToString();
        }
        finally
        {
            cmd.Connection.Close();
        }
    }

    /// <summary>
    /// Fills tvCustomerGroup with a root named after the CUSTOMERGROUP control, two fixed level 1
    /// nodes, GROUP PARTY ('...001') and INDIVIDUAL PARTY ('...002'), and customer groups under
    /// them. Group ids listed in the INDIVIDUALPARTY setting go under INDIVIDUAL PARTY and all
    /// others under GROUP PARTY. The tree is not cleared here, so it must be empty on entry for the
    /// first row to become the root.
    /// </summary>
    public void PopulateCustGroupTree()
    {
        OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].ToString());
        DataTable dsCustGroup = new DataTable();
        Hashtable htNode = new Hashtable();
        DataSet ds = new DataSet();
        String strQuery = "";
        conn.Open();
        // This query text goes into the page field strQuery, not the local variable of the same
        // name declared above.
        this.strQuery = "SELECT NAME FROM SETTINGS WHERE  id = 'INDIVIDUALPARTY'";
        OdbcCommand cmdExc = new OdbcCommand(this.strQuery, conn);
        object strExc = cmdExc.ExecuteScalar();
        conn.Close();
        string cntrolName = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select ControlName from REPORTCONTROLMASTER where ControlId='CUSTOMERGROUP'");

        strQuery = "select '0' as parentid,0 as level,'000000000000000' as id, '" + cntrolName + "' as name " +
              " union select '000000000000000' as parentid,1 as level,'000000000000001' as id, 'GROUP PARTY' as name " +
              " union select '000000000000000' as parentid,1 as level,'000000000000002' as id, 'INDIVIDUAL PARTY' as name " +
              " union select DISTINCT '000000000000001' as parentid,2 as level,CUSTOMERGROUPID AS id,CUSTOMERGROUP as name from PCustomer ";
        // A non-empty setting is pasted as written into the IN lists, so it must already be a
        // valid SQL list such as "'G1','G2'". When it is empty, both selects are unfiltered and
        // every group appears under both fixed nodes.
        if (strExc.ToString() != "" && strExc.ToString() != null)
        {
            strQuery += " where  CUSTOMERGROUPID not in (" + strExc.ToString() + ") union ";
        }
        else
        {
            strQuery += " union ";
        }
        strQuery += "select DISTINCT '000000000000002' as parentid,2 as level,CUSTOMERGROUPID AS id,CUSTOMERGROUP as name from PCustomer";
        if (strExc.ToString() != "" && strExc.ToString() != null)
        {
            strQuery += " where  CUSTOMERGROUPID in (" + strExc.ToString() + ")";
        }

        OdbcDataAdapter adptCustGp = new OdbcDataAdapter(strQuery, conn);
        Session["ErrorPosition"] = "After  adptCustGp object";
        htNode = new Hashtable();
        adptCustGp.Fill(ds, "CustGrp");
        dsCustGroup = ds.Tables["CustGrp"];
        Session["ErrorPosition"] = "After  Fill object";
        // Each row is placed the same way as in PopulateBrandTree: it is keyed by level plus id,
        // and its parent is looked up under level minus one plus parent id.
        foreach (DataRow drCust in dsCustGroup.Rows)
        {
            int level = System.Convert.ToInt32(drCust["level"]);
            string parentCust = System.Convert.ToString(drCust["parentid"]);
            string Cust = System.Convert.ToString(drCust["id"]);
            string Cust_Name = System.Convert.ToString(drCust["name"]);
            Session["ErrorPosition"] = "Before  treeNode object";
            TreeNode treeNode = new TreeNode(Cust_Name, Cust);

            htNode.Add(level.ToString() + Cust, treeNode);

            if (tvCustomerGroup.Nodes.Count == 0)
            {
                tvCustomerGroup.Nodes.Add(treeNode);
                Session["ErrorPosition"] = "After  Add node object";
                treeNode.ShowCheckBox = false;
            }
            else
            {
                level--;
                TreeNode node = (TreeNode)htNode[level.ToString() + parentCust];
                node.ChildNodes.Add(treeNode);
                Session["ErrorPosition"] = "After  Childrean node object";
                treeNode.Collapse();
            }

        }
    }

    #endregion

    #region Methods For Check And Uncheck Tree

    /// <summary>
    /// Walks the subtree depth first and checks every leaf whose Value equals searchstring, not
    /// just the first one. After the loop, a node with a matching leaf child is expanded, and its
    /// parent is expanded too when the node sits at depth 2. For example, a match under a draught
    /// node opens that node and its brand. Any exception is swallowed, so a failed search leaves
    /// the tree as far as it got.
    /// </summary>
    private void FindChildNodes(TreeNode trNode, string searchstring)
    {
        try
        {
            bool IsFind = false;
            for (int ChildNodeCnt = 0; ChildNodeCnt < trNode.ChildNodes.Count; ChildNodeCnt++)
            {
                TreeNode childNode = trNode.ChildNodes[ChildNodeCnt];
                if (childNode.ChildNodes.Count == 0)
                {
                    if (childNode.Value == searchstring)
                    {
                        childNode.Checked = true;

                        IsFind = true;
                    }
                }
                else
                {
                    FindChildNodes(childNode, searchstring);
                }
            }
            if (IsFind)
            {
                trNode.Expand();
                if (trNode.Depth == 2)
                {
                    trNode.Parent.Expand();
                }
            }
        }
        catch (Exception)
        {
        }
    }

    #endregion

    //Method To Populate Slab DataGrid
    protected void Button2_Click(object sender, System.EventArgs e)
    {

        // Loads the slabs of the scheme in hfSchemeid into dgSchemeSlabs in two passes. The first
        // pass reads slabs whose free item joins to PItem and takes its name. The second reads the
        // remaining slabs with an empty free item name.
        strConn = ConfigurationSettings.AppSettings["connectionstring"];
        DataSet ds = new DataSet();
        conn = new OdbcConnection(strConn);

        conn.Open();
        // Single quotes in the id are doubled so the value stays inside the SQL string literal.
        whereClauseSlab = "SELECT DISTINCT SchemeSlabs.Slab as ID, SchemeSlabs.LiftingQuantity,PItem.Item as FreeItemName,SchemeSlabs.FreeItemQuantity, SchemeSlabs.Discounttype, SchemeSlabs.DiscountRate FROM SCHEMESLABS, SCHEMEMASTER,PItem where SCHEMESLABS.SchemeId = SCHEMEMASTER.Id and Schemeslabs.freeitemid=Pitem.ItemId and SCHEMEMASTER.id='" + hfSchemeid.Value.Replace("'", "''") + "'";

        OdbcDataAdapter adptSchemeSlabs = new OdbcDataAdapter(whereClauseSlab, conn);
        adptSchemeSlabs.SelectCommand.CommandTimeout = 0;
        adptSchemeSlabs.Fill(ds, "SCHEMESLABS");

        // The first query is nested as a subquery so slabs already loaded with a free item name
        // are not read again. This query also returns SlabName, which Fill adds as a new column;
        // the rows from the first pass hold no value there.
        whereClauseSlab = "SELECT DISTINCT SchemeSlabs.Slab as ID, SchemeSlabs.LiftingQuantity,'' as FreeItemName,SchemeSlabs.FreeItemQuantity, SchemeSlabs.Discounttype, SchemeSlabs.DiscountRate, SchemeSlabs.SlabName FROM SCHEMESLABS, SCHEMEMASTER,PItem where SCHEMESLABS.SchemeId = SCHEMEMASTER.Id  and SCHEMEMASTER.id='" + hfSchemeid.Value.Replace("'", "''") + "'"
            + " and SchemeSlabs.Slab not in (select ID from (" + whereClauseSlab + ") as FreeItemSlabs)";

        adptSchemeSlabs = new OdbcDataAdapter(whereClauseSlab, conn);
        adptSchemeSlabs.SelectCommand.CommandTimeout = 0;
        // Filling the same table name appends these rows to the first set instead of replacing it.
        adptSchemeSlabs.Fill(ds, "SCHEMESLABS");
        conn.Close();
        DataView dvSchemeSlabs = new DataView();
        dvSchemeSlabs = ds.Tables["SCHEMESLABS"].DefaultView;
        // Sorting by ID merges the two sets into slab order. The page index is reset because the
        // new row count may have fewer pages.
        dvSchemeSlabs.Sort = "ID";
        dgSchemeSlabs.CurrentPageIndex = 0;
        dgSchemeSlabs.DataSource = dvSchemeSlabs;
        dgSchemeSlabs.DataBind();

        // The navigator is switched on only when at least one slab row was bound.
        if (dgSchemeSlabs.Items.Count != 0)
        {
            navigatorSetting(true);
        }
        else
        {
            navigatorSetting(false);
        }

    }

    //Method To Customer List In  ListBox FromTextBox
    protected void btnAddCustomer_Click(object sender, System.EventArgs e)
    {
        // ListItem equality compares both Text and Value, so the same customer id under a
        // different typed name is still added as a separate entry.
        ListItem li = new ListItem();
        li.Text = txtCustomerName.Text;
        li.Value = hdfCustomerid.Value;
        if (!lstCustomer.Items.Contains(li))
        {
            lstCustomer.Items.Add(li);
        }
        txtCustomerName.Text = "";
    }

    //Method To Remove Selected Customer From ListBox
    protected void btnRemove_Click(object sender, System.EventArgs e)
    {
        // SelectedItem is the lowest-indexed selected entry, so only one customer is removed per
        // click.
        ListItem li = new ListItem();
        li = lstCustomer.SelectedItem;
        lstCustomer.Items.Remove(li);
    }

    //SchemeMaster Update Method
    protected void btnUpdate_Click(object sender, System.EventArgs e)
    {
        // Without edit mode (hfEdit not "1") nothing is saved; the opener is refreshed and the
        // popup closed. In edit mode a chain of checks runs, and each failure sets lblErrorMsg and
        // stops. If all checks pass, the selections are gathered into arrays and dictionaries and
        // handed to UpdateSchemeMasterInLine. Any exception is logged and a generic message shown,
        // and "valuesBeforeOperation" is removed from Session in every case.
        string strSchemeId = "0";
        char mCode = '0';
        int scheme = 1;
        bool hasSched = true;
        string message = string.Empty;
        Session["ErrorLocation"] = "SchemeDetails.aspx.cs";
        mCode = '1';
        strSchemeId = hfSchemeid.Value;

        try
        {
            string[] PriceSchemeArea = null;
            string[] PriceSchemeCustomer = null;
            string[] PriceSchemeGrp = null;
            string[] SchemeDistributor = null;
            int Count = 0;
            int gen_rt_count = 0;
            DateTime dtToday = DateTime.Today;
            Dictionary<string, string> dict = new Dictionary<string, string>();
            if (hfEdit.Value == "1")
            {
                // A setting of "0" means the scheme name is typed by hand and so is required. A
                // setting of "1" means the name is built later by SchemeName from the checked
                // items.
                if ((string)Session["strSystemGeneratedSchemeName"] == "0" && txtName.Text.Trim() == "")
                {
                    lblErrorMsg.Text = "Please Fill Scheme Name.";
                }
                else if ((string)Session["TempSchemeArea"] == "")
                {
                    lblErrorMsg.Text = "Please Select Scheme Area.";
                    txtAreaName.Text = "";
                }
                else if (tvBrand.CheckedNodes.Count == 0)
                {
                    // Substring drops the last two characters of the label text, so lblItem must
                    // hold at least two characters.
                    lblErrorMsg.Text = "Plase select " + lblItem.Text.Substring(0, lblItem.Text.Length - 2) + " for Scheme.";
                }
                else if ((Session["SchemeArray"] == null) && (IsGeneration == "1"))
                {
                    lblErrorMsg.Text = "Please add Input Scheme Provision(Generation rate)";
                }
                else
                {
                    // For applicability "2", listed customers cannot be combined with customer
                    // groups or distributors. The goto jumps to the end of the try block and skips
                    // the save. A SelectedIndex of -1 means no distributor is checked.
                    if (rblSchemeApplicable.SelectedValue == "2" && lstCustomer.Items.Count > 0)
                    {
                        if (lstValue.Items.Count > 0 || chkDistributor.SelectedIndex != -1)
                        {
                            lblErrorMsg.Text = "Either select " + lblCustomer.Text.Substring(0, lblCustomer.Text.Length - 2) + " or Group and " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2);
                            goto lbl;
                        }
                    }

                    // Applicability "2" needs at least one of customers, groups or distributors,
                    // and applicability "1" needs at least one distributor.
                    if (rblSchemeApplicable.SelectedValue == "2" && lstCustomer.Items.Count == 0 && lstValue.Items.Count == 0 && chkDistributor.SelectedIndex == -1)
                    {
                        lblErrorMsg.Text = "Please select " + lblCustomer.Text.Substring(0, lblCustomer.Text.Length - 2) + " or Group or " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2);
                    }
                    else if (rblSchemeApplicable.SelectedValue == "1" && chkDistributor.SelectedIndex == -1)
                    {
                         lblErrorMsg.Text = "Please select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2);
                    }
                    else
                    {
                        bool dtFromDateCheck = true;
                        bool dtToDateCheck = true;

                        // A two-digit day, three-letter month and four-digit year with two dashes
                        // make 2+1+3+1+4 = 11 characters. Any other length is checked against the
                        // one-digit day pattern.
                        if (lblFromDt.Text.Length == 11)
                        {
                            dtFromDateCheck = Move.ValidateDate(lblFromDt.Text, "dd-MMM-yyyy");
                        }
                        else
                        {
                            dtFromDateCheck = Move.ValidateDate(lblFromDt.Text, "d-MMM-yyyy");
                        }
                        exp.WriteToLog(" SchemeDetails.aspx.cs  ", "dtFromDateCheck");

                        if (lblToDt.Text.Length == 11)
                        {
                            dtToDateCheck = Move.ValidateDate(lblToDt.Text, "dd-MMM-yyyy");
                        }
                        else
                        {
                            dtToDateCheck = Move.ValidateDate(lblToDt.Text, "d-MMM-yyyy");
                        }

                        exp.WriteToLog(" SchemeDetails.aspx.cs  ", "dtToDateCheck");

                        // Both dates must pass the format check before they are converted. The "!=
                        // false" test means the same as "== true".
                        if (dtFromDateCheck == true && dtToDateCheck != false)
                        {
                            DateTime Frmdate = Convert.ToDateTime(lblFromDt.Text);
                            DateTime Todate = Convert.ToDateTime(lblToDt.Text);

                            exp.WriteToLog(" SchemeDetails.aspx.cs  ", "frmDate,toDate");

                            // Equal from and to dates are accepted.
                            if (Todate >= Frmdate)
                            {
                                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                                // When rates apply, fillDictionary loads them from the database
                                // only if Session has none, and the resulting item-to-rate map is
                                // read back here.
                                if (IsGeneration == "1")
                                {
                                    if (Session["SchemeArray"] == null)
                                    {
                                        fillDictionary();
                                    }

                                    dictionary = (Dictionary<string, string>)Session["SchemeArray"];
                                }

                                // The array is sized by all checked nodes but only leaves are
                                // written, so the slots for checked brand or draught nodes stay
                                // null. gen_rt_count counts checked leaves that have no rate. For
                                // example, three checked leaves with two rates give 1, and the
                                // save is refused.
                                PriceSchemeArea = new string[tvBrand.CheckedNodes.Count];
                                if (tvBrand.CheckedNodes.Count > 0)
                                {
                                    Count = 0;
                                    foreach (TreeNode nodeItem in tvBrand.CheckedNodes)
                                        if (nodeItem.ChildNodes.Count == 0)
                                        {
                                            PriceSchemeArea[Count++] = nodeItem.Value;
                                            if (IsGeneration == "1")
                                            {
                                                if (!dictionary.ContainsKey(nodeItem.Value))
                                                {
                                                    gen_rt_count++;
                                                }
                                            }
                                        }
                                }
                                exp.WriteToLog(" SchemeDetails.aspx.cs  ", "860");
                                if (gen_rt_count == 0)
                                {
                                    Count = 0;

                                    hasSched = true;
                                    // With the additional rebate flag "1", a blank contribution
                                    // item list sets hasSched to false and blocks the save.
                                    if (Session["AdditionalRebate"] != null)
                                    {
                                        if ((string)Session["AdditionalRebate"] == "1")
                                        {
                                            if (Session["SelectedContributionItem"] != null)
                                            {
                                                message = (string)Session["SelectedContributionItem"];
                                            }

                                            if (message.Trim().Length == 0)
                                            {
                                                hasSched = false;
                                            }
                                            else
                                            {
                                                hasSched = true;
                                            }
                                        }
                                    }

                                    if (hasSched == true)
                                    {
                                        // Selected distributors fill the array from index 0, and
                                        // the unused slots at the end stay null.
                                        SchemeDistributor = new string[chkDistributor.Items.Count];
                                        foreach (ListItem Item in chkDistributor.Items)
                                            if (Item.Selected)
                                            {
                                                SchemeDistributor[Count++] = Item.Value;
                                            }
                                        Count = 0;
                                        exp.WriteToLog(" SchemeDetails.aspx.cs  ", "880");

                                        PriceSchemeCustomer = new string[lstCustomer.Items.Count];
                                        foreach (ListItem Item in lstCustomer.Items)
                                            PriceSchemeCustomer[Count++] = Item.Value;
                                        Count = 0;

                                        // Only checked leaf groups are kept, and the slots for
                                        // checked parent nodes stay null.
                                        PriceSchemeGrp = new string[tvCustomerGroup.CheckedNodes.Count];
                                        if (tvCustomerGroup.CheckedNodes.Count > 0)
                                        {
                                            Count = 0;
                                            foreach (TreeNode nodeItem in tvCustomerGroup.CheckedNodes)
                                                if (nodeItem.ChildNodes.Count == 0)
                                                {
                                                    PriceSchemeGrp[Count++] = nodeItem.Value;
                                                }
                                        }
                                        exp.WriteToLog(" SchemeDetails.aspx.cs  ", "900");

                                        string schemeId;
                                        // Index 0 of ddlScheme means no scheme is selected, so an
                                        // empty id is passed.
                                        if (ddlScheme.SelectedIndex != 0)
                                        {
                                            schemeId = ddlScheme.SelectedValue.ToString();
                                        }
                                        else
                                        {
                                            schemeId = "";
                                        }

                                        if ((string)Session["strSystemGeneratedSchemeName"] == "1")
                                        {
                                            txtName.Text = SchemeName(PriceSchemeArea);
                                        }

                                        //Slab Type To Be Stored In Scheme Table
                                        if (rblSchemeType.SelectedIndex == 0)
                                        {
                                            scheme = 1;
                                        }
                                        else
                                        {
                                            scheme = 0;
                                        }

                                        string dcClaimType = "";
                                        if (ddlClaimType.SelectedIndex == 0)
                                        {
                                            dcClaimType = "";
                                        }
                                        else
                                        {
                                            dcClaimType = ddlClaimType.SelectedValue;
                                        }

                                        // Rows from dtGroupValue are grouped by GroupID into a
                                        // comma list of ControlIDs, each wrapped in two single
                                        // quotes on each side. For example, rows (G1,A), (G1,B)
                                        // and (G2,C) give G1 = "''A'',''B''" and G2 = "''C''".
                                        if (lstValue.Items.Count > 0)
                                        {
                                            dtGroupValue = (DataTable)Session["dtGroupValue"];

                                            for (int i = 0; i < dtGroupValue.Rows.Count; i++)
                                            {
                                                if (dict.ContainsKey(dtGroupValue.Rows[i]["GroupID"].ToString()))
                                                {
                                                    dict[dtGroupValue.Rows[i]["GroupID"].ToString()] = dict[dtGroupValue.Rows[i]["GroupID"].ToString()] + ",''" + dtGroupValue.Rows[i]["ControlID"].ToString() + "''";
                                                }
                                                else
                                                {
                                                    dict.Add(dtGroupValue.Rows[i]["GroupID"].ToString(), "''" + dtGroupValue.Rows[i]["ControlID"].ToString() + "''");
                                                }
                                            }
                                        }

                                        WriteToSelsalixAuditLog("Logging in for Scheme Master Update");

                                        string newID;

                                        // The saved scheme's id comes back through newID and is
                                        // kept in hfSchemeid, so later actions on this page, such
                                        // as the slab loading in Button2_Click, use it.
                                        UpdateSchemeMasterInLine(ConfigurationSettings.AppSettings["ConnectionString"], strSchemeId, uid, txtName.Text, lblFromDt.Text.Trim(), lblToDt.Text.Trim(), dict, SchemeDistributor, dictionary, PriceSchemeArea, PriceSchemeCustomer, mCode, loginStatus, (string)Session["TempSchemeArea"], chkGroupApplicability.Checked, schemeId, PriceSchemeGrp, chkAvgGrp.Checked, chkMultiLicence.Checked, chkExcludeExcpt.Checked, IsGeneration, scheme, txtRemark.Text, chkProRata.Checked, chkMaxLimit.Checked, ddlSchemeRounding.SelectedValue, rblSchemeApplicable.SelectedValue, rblSchemeBeneficiary.SelectedValue, ddlLiftingUOM.SelectedValue, ddlFreeQuantityUOM.SelectedValue, dcClaimType, chkSlabAsPerDistributor.Checked, chkGroupScheme.Checked, chkAdditionalRebate.Checked, (string)Session["SelectedContributionItem"], chkIsInvoiceBasedScheme.Checked, rblSchemeOnVoucherTPDate.SelectedValue, chkIncludeFreeQuantity.Checked, out newID);
                                        hfSchemeid.Value = newID;

                                        WriteToSelsalixAuditLog("Logging out for Scheme Master Update");

                                        // The script clicks btnGo on the opening window and then
                                        // closes this popup.
                                        Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnGo').click();self.window.close();} </script>");
                                    }
                                    else
                                    {
                                        lblErrorMsg.Text = "Please Select Contribution Item";
                                    }
                                }
                                else
                                {
                                    lblErrorMsg.Text = "Please Insert Generation Rate.";
                                }
                            }
                            else
                            {
                                lblErrorMsg.Text = "To Date Should Be Greater Than Or Equals to From Date";
                            }
                        }
                        else
                        {
                            lblErrorMsg.Text = "Invalid Date, Enter date in 'dd-MMM-yyyy' format";
                        }
                    }
                }
            }
            else
            {
                Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnGo').click();} </script>");
                Response.Write("<script language='javascript'> {self.window.close();} </script>");
            }
        // The label target for the goto above. The empty statement is needed because a label must
        // be followed by a statement.
        lbl :
        ;

        }
        catch (Exception ex)
        {
            // The full exception is written to the log, while the user sees only a generic
            // message.
            exp.WriteToLog(" SchemeDetails.aspx.cs :Update()", ex.ToString());
            lblErrorMsg.Text = "Scheme could not be saved. Please try again.";
            WriteToSelsalixAuditLog("Logging out for Scheme Master Update with exception");
        }
        finally
        {
            Session.Remove("valuesBeforeOperation");
        }
    }

    protected void btnEditScheme_Click(object sender, EventArgs e)
    {
        // The approval check runs when IsSchemeApproval is "TRUE" in any letter case after
        // trimming, or exactly "1". In that case, any Tracker_151 row for this scheme with status
        // 1 or 3 locks every editing control. Otherwise the panels are enabled and hfEdit is set
        // to "1", which btnUpdate_Click requires. Without approval, EditCpoyScheme opens editing
        // but leaves the slab controls as they are.
        string approveSettings = cmGen.ReturnScaler(strConn, "select name from settings where id='IsSchemeApproval'");
        if (approveSettings.ToUpper().Trim() == "TRUE" || approveSettings == "1")
        {
            lblErrorMsg.Text = "";
            // hfSchemeid must hold an integer, because Convert.ToInt32 throws on anything else.
            // The text after "--" is an SQL comment and is ignored by the server.
            string dr = cmGen.ReturnScaler(strConn, "Select count(*) From Tracker_151 where SelsalixSchemeID=" + Convert.ToInt32(hfSchemeid.Value) + " and SchemeStatus in (1,3) --(IsRejected=1 or IsApproved=1)");
            if (Convert.ToInt32(dr) > 0)
            {
                btnAdd.Visible = false;
                btnEditScheme.Enabled = false;
                btnAddSlab.Visible = false;
                dgSchemeSlabs.Columns[0].Visible = false;
                btnDeleteWhole.Visible = false;
                lblErrorMsg.Text = "This Scheme is Approved or Discontinue.Please contact Admin.";
            }
            else
            {
                pnlSchemeDetails.Enabled = true;
                pnlSchemeMaster.Enabled = true;
                btnAdd.Visible = true;
                btnEditScheme.Enabled = false;
                btnAddSlab.Visible = true;
                dgSchemeSlabs.Columns[0].Visible = true;
                hfEdit.Value = "1";
                Response.Write("<script language='javascript' type='text/javascript'> { window.resizeTo(1300,650); }</script>");
            }
        }
        else
        {
            EditCpoyScheme();
        }
    }

    /// <summary>
    /// Enables the same panels and sets the same hfEdit flag as the unlocked approval branch, but
    /// leaves the slab button and the grid's first column untouched and resizes the window to a
    /// smaller height.
    /// </summary>
    private void EditCpoyScheme()
    {
        pnlSchemeDetails.Enabled = true;
        pnlSchemeMaster.Enabled = true;
        btnAdd.Visible = true;
        btnEditScheme.Enabled = false;
        hfEdit.Value = "1";
        Response.Write("<script language='javascript' type='text/javascript'> { window.resizeTo(1300,500);}</script>");
    }

    /// <summary>
    /// Header cells 3 and 4 are relabeled with the item label minus its last two characters, so
    /// these indexes must match the column order in the grid markup. When IsEditScheme is "0", each
    /// data row hides its delete button and shows "View" on Button1.
    /// </summary>
    protected void dgSchemeSlabs_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        if (e.Item.ItemType == ListItemType.Header)
        {
            e.Item.Cells[3].Text = "Free " + lblItem.Text.Substring(0, lblItem.Text.Length - 2) + " Name";
            e.Item.Cells[4].Text = "Free " + lblItem.Text.Substring(0, lblItem.Text.Length - 2) + " Quantity";
        }
        if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
        {
            if (IsEditScheme == "0")
            {
                Button button = (Button)e.Item.FindControl("btnDelete");
                if (button != null)
                {
                    button.Visible = false;
                }

                HtmlInputButton hibutton = (HtmlInputButton)e.Item.FindControl("Button1");
                if (hibutton != null)
                {
                    hibutton.Value = "View";
                }
            }
        }
    }

    #region code to  add generation rate
    /// <summary>
    /// Needs at least one checked node of any kind in tvBrand. fillDictionary then stores
    /// "SelectedItem" and "SchemeArray" in Session before the startup script that opens the
    /// AddGenerationRate.aspx popup is registered.
    /// </summary>
    protected void btnAddRate_Click(object sender, EventArgs e)
    {
        lblErrorMsg.Text = "";
        if (tvBrand.CheckedNodes.Count > 0)
        {
            fillDictionary();
            string newWin = "AddGenerationRate.aspx";
            ClientScript.RegisterStartupScript(this.GetType(), "newWindow", String.Format("<script>window.open('{0}','Popup', 'status=no, scrollbars=1, width=600,height=250,left=120,location=center,top=200');</script>", newWin));
        }
        else
        {
            lblErrorMsg.Text = "Please select brand to fill Input Scheme Provision";
        }
    }

    #region filldictionary
    /// <summary>
    /// Takes the scheme id from the query string, or else from a selected ddlScheme entry, and has
    /// its stored rates loaded. It also builds a quoted comma list of checked leaf values for
    /// Session["SelectedItem"]; leaves 11 and 12 give "'11','12'". The page field i serves as the
    /// array index.
    /// </summary>
    public void fillDictionary()
    {
        string[] PriceSchemeArea = null;
        string schemeID = "";
        string strItem = "";
        if (Request.QueryString["id"] != "")
        {

            schemeID = Request.QueryString["id"];
        }
        else if (ddlScheme.SelectedIndex > 0)
        {
            schemeID = ddlScheme.SelectedValue;
        }
        PriceSchemeArea = new string[tvBrand.CheckedNodes.Count];
        if (tvBrand.CheckedNodes.Count > 0)
        {
            i = 0;
            foreach (TreeNode nodeItem in tvBrand.CheckedNodes)
                if (nodeItem.ChildNodes.Count == 0)
                {
                    PriceSchemeArea[i++] = nodeItem.Value;
                    strItem = strItem + "'" + nodeItem.Value + "'" + ",";
                }
        }

        // Rates are loaded before the trailing comma is trimmed, but the two steps do not depend
        // on each other.
        ReturnGenerationRateDictionary(schemeID);
        if (strItem != "")
        {
            strItem = strItem.Substring(0, strItem.Length - 1);
        }
        Session["SelectedItem"] = strItem;
    }

    #endregion

    #region POPULATE GENERATION RATE DICTIONARY
    /// <summary>
    /// Runs only for a non-empty scheme id when Session has no rates yet, so rates already entered
    /// in this session are not overwritten. It reads the scheme's ITEM and GENERATIONRATE values on
    /// the page connection con, opening it only when it is closed.
    /// </summary>
    public void ReturnGenerationRateDictionary(string schemeID)
    {
        string controlValue = "";
        string genarationRateControlValue = "";
        if (schemeID != "" && Session["SchemeArray"] == null)
        {
            if (con.State == ConnectionState.Closed)
            {
                con.Open();
            }
            OdbcCommand cmd = new OdbcCommand("select controlvalue from schemedetails where schemeid = ? and controlid='ITEM'", con);
            cmd.Parameters.AddWithValue("@schemeid", schemeID ?? "");
            controlValue = (string)cmd.ExecuteScalar();
            OdbcCommand cmd3 = new OdbcCommand("select controlvalue from schemedetails where schemeid = ? and controlid='GENERATIONRATE'", con);
            cmd3.Parameters.AddWithValue("@schemeid", schemeID ?? "");
            object result = cmd3.ExecuteScalar();
            if (result != null && result != DBNull.Value)
            {
                genarationRateControlValue = result.ToString();
            }
            con.Close();
            if (controlValue != null)
            {
                // Both lists are split on commas and paired by position, but only when they have
                // the same count; otherwise an empty map is stored. Each item is quoted, and
                // Substring strips its first and last characters, so "'101'" paired with "2.5"
                // gives key "101" and value "2.5". A repeated item makes Dictionary.Add throw.
                string[] strItem = controlValue.Split(',');
                string[] strGenerationRateItem = genarationRateControlValue.Split(',');
                Dictionary<string, string> dict = new Dictionary<string, string>();
                for (int i = 0; i < strItem.Length; i++)
                {
                    if (strGenerationRateItem.Length == strItem.Length)
                    {
                        dict.Add(strItem[i].Substring(1, strItem[i].Length - 2), strGenerationRateItem[i].ToString());
                    }
                }
                Session["SchemeArray"] = dict;
            }
        }
    }
    #endregion

    #endregion

    #endregion
}
