/*
 * Backs a page for editing a sales scheme. It builds checkbox trees of items (by brand) and
 * customer groups from database queries, lists a scheme's slabs in a grid, and passes the chosen
 * items, distributors, customers and groups to a save routine. State is shared through the
 * session. "TempSchemeArea", or failing that "UserAreaID", picks the areas whose standard schemes
 * exclude items. "SchemeArray" holds the item-to-generation-rate dictionary, which
 * PopulateBrandTree clears and ReturnGenerationRateDictionary refills. "SelectedItem" carries the
 * checked item list for the rate popup. btnUpdate_Click saves only after btnEditScheme_Click has
 * set hfEdit to "1" and every validation has passed; it then refreshes the opener window and
 * closes the popup.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Collections.Generic;
using System.IO;
using iTextSharp.text.pdf;
using System.Drawing.Drawing2D;
using Selsalix.Class;

public partial class SchemeDetails : System.Web.UI.Page
{    
    /// <summary>
    /// Doubles each single quote so the value can sit inside a single-quoted SQL literal, e.g.
    /// O'Neil becomes O''Neil; a null argument comes back as null.
    /// </summary>
    private static string SqlQuote(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }
    /// <summary>
    /// Rebuilds tvBrand with a root "Brand" node at level 0, brands at level 1 and items at level
    /// 2, or with an extra draught-beer level when the setting is "1". It leaves out items already
    /// used by overlapping standard schemes in the user's areas and items listed as a distributor's
    /// UnkItemId. If a group scheme is picked, it keeps only that scheme's items.
    /// </summary>
    public void PopulateBrandTree()
    {
        tvBrand.Nodes.Clear();       
        // ReturnGenerationRateDictionary only reloads rates while this session value is null, so
        // clearing it here makes the next call read them from the database again.
        Session["SchemeArray"] = null;       
        OdbcConnection adptBrandCon = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].ToString());
        DataTable dtBrand = new DataTable();
        Hashtable hashBrandTable = new Hashtable();
        DataSet dsBrand = new DataSet();
        string btnew;        
        // Only a settings value of "1" adds the draught-beer level, where items with bpc below 1
        // hang under a 'db'+BRANDID node instead of directly under their brand.
        btnew = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select name from settings where id='DraughtBeerInSchemeMaster'");      
        string brands=""; string excluedbrandid = "";
        string itemId = string.Empty;
        string schemeItemExists = "0";
        // A non-empty TempSchemeArea takes priority over the user's own area list.
        if ((string)Session["TempSchemeArea"] != "")
        {
            strAreaId = (string)Session["TempSchemeArea"];
        }
        else
        {
            strAreaId = (string)Session["UserAreaID"];
        }
        // Area ids are comma separated, and each one becomes an AreaParentList lookup joined by
        // union; for example, "A1,B2" produces one select plus one union select.
        string[] strArea = strAreaId.Split(',');
        // The exclusion of items held by other standard schemes applies only to the first scheme
        // type (index 0). Those schemes must have a date range covering both the From and To
        // dates.
        if (rblSchemeType.SelectedIndex == 0)
        {
            // With an id in the query string, that scheme is left out of the exclusion so the
            // items of the scheme being edited stay selectable.
            if (Request.QueryString["id"] != "")
            {
                // FOR XML PATH('') joins the distinct ControlValue texts into one string, each
                // followed by a comma, and SUBSTRING caps it at 150000 characters. The result is
                // pasted unchanged into the not in(...) lists below, so each ControlValue must
                // already be a valid SQL list fragment.
                brands = "SELECT SUBSTRING((SELECT '' + ControlValue + ',' FROM (select distinct ControlValue from SCHEMEDETAILS where SchemeId in(select id from schememaster where '" + DateTime.Parse(lblFromDt.Text).ToString("yyyy-MM-dd") + "' between fromdate and todate and '" + DateTime.Parse(lblToDt.Text).ToString("yyyy-MM-dd") + "' between fromdate and todate and isstandard = 1 and SchemeArea in( ";
                for (int l = 0; l < strArea.Length; l++)
                {
                    if (l == 0)
                    {
                        // like '%id%' matches any AreaParentId that contains the area id anywhere,
                        // which pulls in every area whose parent chain includes it.
                        brands = brands + "select areaid from AreaParentList where AreaParentId like '%" + SqlQuote(strArea[l]) + "%'";
                    }
                    else
                    {
                        brands = brands + " union select areaid from AreaParentList where AreaParentId like '%" + SqlQuote(strArea[l]) + "%' ";
                    }
                }
                brands = brands + ")) and SchemeId <> '" + SqlQuote(Request.QueryString["id"]) + "' and ControlId ='ITEM') as ptem FOR XML PATH('')),0,150000)";
            }
            else
            {
                brands = "SELECT SUBSTRING((SELECT '' + ControlValue + ',' FROM (select distinct ControlValue from SCHEMEDETAILS where SchemeId in(select id from schememaster where '" + DateTime.Parse(lblFromDt.Text).ToString("yyyy-MM-dd") + "' between fromdate and todate and '" + DateTime.Parse(lblToDt.Text).ToString("yyyy-MM-dd") + "' between fromdate and todate and isstandard = 1 and SchemeArea in( ";
                for (int m = 0; m < strArea.Length; m++)
                {
                    if (m == 0)
                    {
                        brands = brands + "select areaid from AreaParentList where AreaParentId like '%" + SqlQuote(strArea[m]) + "%'";
                    }
                    else
                    {
                        brands = brands + " union select areaid from AreaParentList where AreaParentId like '%" + SqlQuote(strArea[m]) + "%' ";
                    }
                }
                brands = brands + ")) and ControlId ='ITEM') as ptem FOR XML PATH('')),0,150000)";
            }            
            excluedbrandid = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["connectionstring"], brands);
        }
        // Each distributor UnkItemId is wrapped in quotes and followed by a comma, then appended
        // to the scheme exclusion; for example, rows 5 and 9 add "'5','9',".
        excluedbrandid = excluedbrandid + cmGen.ReturnScaler(ConfigurationSettings.AppSettings["connectionstring"], "SELECT SUBSTRING((SELECT '''' + UnkItemId + ''',' FROM (select UnkItemId from PDistributor) as ptem FOR XML PATH('')),0,150000)");
        // Drops the trailing comma so the list fits inside not in(...); for example, "'5','9',"
        // becomes "'5','9'".
        if (excluedbrandid != "")
        {
            excluedbrandid = excluedbrandid.Substring(0, excluedbrandid.Length - 1);
        }
        // When an existing scheme is picked and its groupscheme flag is set, the tree is limited
        // to that scheme's ITEM list. isnull turns a null flag into 'false', so only the text
        // "True" enables the limit.
        if (ddlScheme.SelectedIndex>0)
        {
                brands = "select isnull(groupscheme,'false') from schememaster where id='" + SqlQuote(ddlScheme.SelectedValue) + "'";
                schemeItemExists = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["connectionstring"], brands);           
            if (schemeItemExists == "True")
            {                
                brands = "select ControlValue from schemedetails where schemeid='" + SqlQuote(ddlScheme.SelectedValue) + "' and ControlId='ITEM'";
                itemId = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["connectionstring"], brands);              
            }           
        }
        // The ErrorPosition session markers record how far tree building got before any failure.
        Session["ErrorPosition"] = "After  Connection object";
        // The root row has id '000000000000000', parentid '0' and level 0. Each brand uses that
        // root id as its parentid, so the node loop finds the root under the key "0" +
        // "000000000000000".
        brands = "select '0' as parentid,0 as level,'000000000000000' as id, 'Brand' as name union select distinct '000000000000000' as parentid,1 as level,BRANDID as id, BRAND as name from PItem ";
        if (excluedbrandid != "")
        {
            // The item filters also apply to brand rows, so a brand whose items are all excluded
            // or not in the group scheme gets no node.
            brands = brands + " where itemid not in(" + excluedbrandid + ")";
        }
        // "where" is used only when no exclusion clause was added; otherwise the condition is
        // joined with "and".
        if ((itemId != "") && (excluedbrandid == ""))
        {
            brands = brands + " where itemid in(" + itemId + ")";
        }
        else if ((itemId != "") && (excluedbrandid != ""))
        {
            brands = brands + " and itemid in(" + itemId + ")";
        }
        // Adds one draught-beer node per brand that has items with bpc below 1, filtered the same
        // way as the brand rows.
        if (btnew == "1")
        {
            brands = brands + " union " +
                         "select distinct BRANDID as parentid,2 as level,'db'+ BRANDID as id,'Draught Beer' from PItem where itemid <> 0 and bpc < 1 ";
            if (excluedbrandid != "")
            {
                brands = brands + " and itemid not in(" + excluedbrandid + ")";
            }
            if (itemId != "")
            {
                brands = brands + " and itemid in(" + itemId + ")";
            }
        }
        // The item rows are wrapped in the derived table ItemList so the id filters after it apply
        // to items only, not to the root or brand rows before the union.
        brands = brands + " union select * from (";
        if (btnew == "1")
        {
            brands = brands + " select BRANDID as parentid,2 as level,itemid as id,ITEM as name from PItem " +
                        " where itemid <> 0 and bpc >= 1 " +
                        " union " +
                        " select 'db'+ BRANDID as parentid,3 as level,itemid as id,ITEM as name from PItem " +
                        " where itemid <> 0 and bpc < 1 ";
        }
        else
        {
            brands = brands + " select BRANDID as parentid,2 as level,itemid as id,ITEM as name from PItem " +
                       " where itemid <> 0 ";
        }
        brands = brands + ") as ItemList";  
        if (excluedbrandid != "")
        {
            brands = brands + " where id not in(" + excluedbrandid + ")";
        }
        if ((itemId != "") && (excluedbrandid == ""))
        {
            brands = brands + " where id in(" + itemId + ")";
        }
        else if ((itemId != "") && (excluedbrandid != ""))
        {
            brands = brands + " and id in(" + itemId + ")";
        }        
        // Ordering by level guarantees that every parent row is processed before its children,
        // which the hashtable lookup in the loop depends on.
        brands = brands + " order by level,name";
        // Fill opens the closed connection itself and closes it again afterwards, so no explicit
        // Open is needed.
        OdbcDataAdapter adptBrand = new OdbcDataAdapter(brands, adptBrandCon);
        Session["ErrorPosition"] = "After  adptAreaTree object";
        // A CommandTimeout of 0 lets the query run with no time limit.
        adptBrand.SelectCommand.CommandTimeout = 0;
        adptBrand.Fill(dsBrand, "AreaTree");
        dtBrand = dsBrand.Tables["AreaTree"];
        Session["ErrorPosition"] = "After  Fill object";
        foreach (DataRow drBrand in dtBrand.Rows)
        {            
            int level = Convert.ToInt32(drBrand["level"]);
            String parentid = Convert.ToString(drBrand["parentid"]);
            String id = Convert.ToString(drBrand["id"]);
            String name = Convert.ToString(drBrand["name"]);
            Session["ErrorPosition"] = "Before  treeNode object";            
            TreeNode node = new TreeNode(name, id);            
            // The key combines level and id, so the same id at different levels does not clash;
            // Hashtable.Add throws if the same level and id appear twice.
            hashBrandTable.Add(level.ToString() + id, node);
            // The first row (the root) becomes the only top-level node and has no checkbox. Every
            // later row finds its parent under the key (level − 1) + parentid; for example, an
            // item at level 2 with parentid "B1" looks up "1B1".
            if (tvBrand.Nodes.Count == 0)
            {
                tvBrand.Nodes.Add(node);
                Session["ErrorPosition"] = "After  Add node object";
                node.ShowCheckBox = false;
            }
            else
            {
                level = level - 1;
                TreeNode nodeParent = (TreeNode)hashBrandTable[level.ToString() + parentid];
                nodeParent.ChildNodes.Add(node);
                Session["ErrorPosition"] = "After  Childrean node object";
                node.Collapse();
            }
            tvBrand.Nodes[0].Expand();
        }
    }
    /// <summary>
    /// Fills tvCustomerGroup with a root labelled from REPORTCONTROLMASTER and two fixed branches,
    /// GROUP PARTY (id ending 001) and INDIVIDUAL PARTY (id ending 002). Groups whose ids appear in
    /// the INDIVIDUALPARTY setting go under INDIVIDUAL PARTY; the rest go under GROUP PARTY.
    /// </summary>
    public void PopulateCustGroupTree() 
    {                
        OdbcConnection adptCustGpCon = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].ToString());
        DataTable dtCustGp = new DataTable();
        Hashtable hashCustGpTable = new Hashtable();
        DataSet dsCustGp = new DataSet();
        string query = "";
        // The connection is opened here only for the scalar read and closed again; the adapter
        // later reopens it on its own during Fill.
        adptCustGpCon.Open();
        strQuery = "SELECT NAME FROM SETTINGS WHERE  id = 'INDIVIDUALPARTY'";
        OdbcCommand cmd = new OdbcCommand(strQuery, adptCustGpCon);
        // The setting text is placed unchanged inside in(...) and not in(...), so it must already
        // be a SQL value list.
        object cutomerId = cmd.ExecuteScalar();
        adptCustGpCon.Close();
        String controlLabel = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select ControlName from REPORTCONTROLMASTER where ControlId='CUSTOMERGROUP'");
        // The label is quoted through SqlQuote because it sits inside a string literal that
        // becomes the root node's name.
        query = "select '0' as parentid,0 as level,'000000000000000' as id, '" + SqlQuote(controlLabel) + "' as name union select '000000000000000' as parentid,1 as level,'000000000000001' as id, 'GROUP PARTY' as name union select '000000000000000' as parentid,1 as level,'000000000000002' as id, 'INDIVIDUAL PARTY' as name union select DISTINCT '000000000000001' as parentid,2 as level,CUSTOMERGROUPID AS id,CUSTOMERGROUP as name from PCustomer ";
        if (cutomerId.ToString() != "" && cutomerId.ToString() != null)
        {
            // Excludes the individual-party groups from the GROUP PARTY branch and leaves the
            // union open for the INDIVIDUAL PARTY select that follows.
            query = query + " where  CUSTOMERGROUPID not in (" + cutomerId.ToString() + ") union ";
        }
        else
        {
            query = query + " union ";
        }
        query = query + "select DISTINCT '000000000000002' as parentid,2 as level,CUSTOMERGROUPID AS id,CUSTOMERGROUP as name from PCustomer";
        if (cutomerId.ToString() != "" && cutomerId.ToString() != null)
        {
            query = query + " where  CUSTOMERGROUPID in (" + cutomerId.ToString() + ")";
        }
        OdbcDataAdapter adptCustGp = new OdbcDataAdapter(query, adptCustGpCon);
        Session["ErrorPosition"] = "After  adptCustGp object";
        hashCustGpTable = new Hashtable();
        adptCustGp.Fill(dsCustGp, "CustGrp");
        dtCustGp = dsCustGp.Tables["CustGrp"];
        Session["ErrorPosition"] = "After  Fill object";
        foreach (DataRow drCustGp in dtCustGp.Rows)
        {            
            int level = Convert.ToInt32(drCustGp["level"]);
            String parentid = Convert.ToString(drCustGp["parentid"]);
            String id = Convert.ToString(drCustGp["id"]);
            String name = Convert.ToString(drCustGp["name"]);
            Session["ErrorPosition"] = "Before  treeNode object";            
            TreeNode node = new TreeNode(name, id);            
            hashCustGpTable.Add(level.ToString() + id, node);
            if (tvCustomerGroup.Nodes.Count == 0)
            {
                tvCustomerGroup.Nodes.Add(node);
                Session["ErrorPosition"] = "After  Add node object";
                node.ShowCheckBox = false;
            }
            else
            {
                // Parent lookup works as in PopulateBrandTree; for example, a group at level 2
                // under parentid '000000000000001' finds the key "1000000000000001".
                level = level - 1;
                TreeNode nodeParent = (TreeNode)hashCustGpTable[level.ToString() + parentid];               
                nodeParent.ChildNodes.Add(node);
                Session["ErrorPosition"] = "After  Childrean node object";
                node.Collapse();
            }            
        }
    }
    /// <summary>
    /// Walks the subtree depth first and ticks every leaf whose Value equals searchstring. If a
    /// direct leaf child matched, trNode is expanded, and at depth 2 its parent is expanded too, so
    /// an item under a draught-beer node becomes visible. Any exception is swallowed, leaving the
    /// tree as it is.
    /// </summary>
    private void FindChildNodes(TreeNode trNode, string searchstring)
    {
        try
        {
            Boolean parentchecked = false;
            for (int i = 0; i < trNode.ChildNodes.Count; i++)
            {
                TreeNode childNode = trNode.ChildNodes[i];
                if (childNode.ChildNodes.Count == 0)
                {
                    if (childNode.Value == searchstring)
                    {
                        childNode.Checked = true;
                        parentchecked = true;
                    }
                }
                else
                {
                    FindChildNodes(childNode, searchstring);
                }
            }
            if (parentchecked == true)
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
    /// <summary>
    /// Loads the slabs of the scheme in hfSchemeid into dgSchemeSlabs in two passes into the same
    /// table. The first pass takes slabs whose free item is allowed by the user's customer
    /// divisions and branches, with the item's name. The second takes the remaining slabs with an
    /// empty name.
    /// </summary>
    protected void Button2_Click(object sender, EventArgs e)
    {
        strConn = ConfigurationSettings.AppSettings["connectionstring"];
        DataSet dsScheme = new DataSet();
        conn = new OdbcConnection(strConn);
        conn.Open();
        whereClauseSlab = "SELECT DISTINCT SchemeSlabs.Slab as ID, SchemeSlabs.LiftingQuantity,PItem.Item as FreeItemName,"
            + "SchemeSlabs.FreeItemQuantity, SchemeSlabs.Discounttype, SchemeSlabs.DiscountRate "
            + "FROM SCHEMESLABS, SCHEMEMASTER,PItem "
            + "where SCHEMESLABS.SchemeId = SCHEMEMASTER.Id and Schemeslabs.freeitemid=Pitem.ItemId and Pitem.ItemId "
            + "in (select ItemId from branchdivisionitem where divisionid in (select distinct DivisionId from "
            + "fnGetCustomersOfUser('" + SqlQuote(strLoginId) + "')) and Branchid in (select BranchId from UserMaster "
            + "where Id in((select usercode from fnGetUserChildren ('" + SqlQuote(strLoginId) + "'))))) and SCHEMEMASTER.id='"
            + SqlQuote(hfSchemeid.Value) + "'";
        OdbcDataAdapter adptScheme = new OdbcDataAdapter(whereClauseSlab, conn);
        adptScheme.SelectCommand.CommandTimeout = 0;        
        adptScheme.Fill(dsScheme, "SCHEMESLABS");
        // The first query is embedded as a subquery so that slabs it already returned are not
        // listed again. Its extra SlabName column is added to the table by Fill, which leaves
        // SlabName null for the rows from the first pass.
        whereClauseSlab = "SELECT DISTINCT SchemeSlabs.Slab as ID, SchemeSlabs.LiftingQuantity,'' as FreeItemName,"
            + "SchemeSlabs.FreeItemQuantity, SchemeSlabs.Discounttype, SchemeSlabs.DiscountRate, SchemeSlabs.SlabName "
            + "FROM SCHEMESLABS, SCHEMEMASTER,PItem "
            + "where SCHEMESLABS.SchemeId = SCHEMEMASTER.Id "            
            + " and SCHEMEMASTER.id='"
            + SqlQuote(hfSchemeid.Value) + "'"
            + " and SchemeSlabs.Slab not in (select ID from (" + whereClauseSlab + ") as FreeItemSlabs)";
        adptScheme = new OdbcDataAdapter(whereClauseSlab, conn);
        adptScheme.SelectCommand.CommandTimeout = 0;
        adptScheme.Fill(dsScheme, "SCHEMESLABS");
        conn.Close();
        DataView dvScheme = new DataView();
        dvScheme = dsScheme.Tables["SCHEMESLABS"].DefaultView;
        dvScheme.Sort = "ID";
        // Resetting to page 0 keeps a shorter result from leaving the grid on a page past its end.
        dgSchemeSlabs.CurrentPageIndex = 0;
        dgSchemeSlabs.DataSource = dvScheme;
        dgSchemeSlabs.DataBind();
        if (dgSchemeSlabs.Items.Count != 0)
        {
            navigatorSetting(true);
        }
        else
        {
            navigatorSetting(false);
        }
    }
    /// <summary>
    /// Adds the customer picked in the text box with the id held in hdfCustomerid. ListItem
    /// equality compares both Text and Value, so the same name and id pair is never listed twice.
    /// </summary>
    protected void btnAddCustomer_Click(object sender, EventArgs e)
    {
        ListItem li = new ListItem();
        li.Text = txtCustomerName.Text;
        li.Value = hdfCustomerid.Value;
        if (!lstCustomer.Items.Contains(li))
        {
            lstCustomer.Items.Add(li);
        }
        txtCustomerName.Text = "";
    }
    protected void btnRemove_Click(object sender, EventArgs e)
    {
        ListItem li = new ListItem();
        li = lstCustomer.SelectedItem;
        lstCustomer.Items.Remove(li);
    }
    /// <summary>
    /// Saves the scheme only when hfEdit is "1". The checks run in a fixed order, and the first one
    /// that fails writes lblErrorMsg and skips the save. Outside edit mode, the button just
    /// refreshes the opener page and closes the window.
    /// </summary>
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        try
        {
            String schemeId = "0";
            char schemeAction = '0';
            int ct = 1;
            bool totalissue = true ;
            string SelectedContributionItem = string.Empty;
            HttpContext.Current.Session["ErrorLocation"] = "SchemeDetails.aspx.cs";
            schemeAction = '1';
            schemeId = hfSchemeid.Value;
            string[] itemIDs = null;
            string[] custgpIDs = null;
            string[] custIDs = null;
            string[] distrIDs = null;
            int i = 0;
            int iT = 0;
            Dictionary<string, string> schemeSlab = new Dictionary<string, string>();
            //Here check for edit flag
            //if edit flag is not browse
            if (hfEdit.Value == "1")
            {
                // A scheme name is required only when the name is not system generated (setting
                // "0").
                if (Convert.ToString(Session["strSystemGeneratedSchemeName"]) == "0" && txtName.Text.Trim() == "")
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
                    // Substring(0, Length − 2) trims the label's last two characters to reuse it
                    // in the message; for example, a label "Item :" gives "Item".
                    lblErrorMsg.Text = "Plase select " + lblItem.Text.Substring(0, lblItem.Text.Length - 2) + " for Scheme.";
                }
                else if (Session["SchemeArray"] == null && IsGeneration == "1")
                {
                    lblErrorMsg.Text = "Please add Input Scheme Provision(Generation rate)";
                }
                else if (rblSchemeApplicable.SelectedValue == "2" && lstCustomer.Items.Count > 0 && (lstValue.Items.Count > 0 || chkDistributor.SelectedIndex != -1))
                {
                    lblErrorMsg.Text = "Either select " + lblCustomer.Text.Substring(0, lblCustomer.Text.Length - 2) + " or Group and " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2);
                }
                else if (rblSchemeApplicable.SelectedValue == "2" && lstCustomer.Items.Count == 0 && lstValue.Items.Count == 0 && chkDistributor.SelectedIndex == -1)
                {
                    lblErrorMsg.Text = "Please select " + lblCustomer.Text.Substring(0, lblCustomer.Text.Length - 2) + " or Group or " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2);
                }
                else if (rblSchemeApplicable.SelectedValue == "1" && chkDistributor.SelectedIndex == -1)
                {
                    lblErrorMsg.Text = "Please select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2);
                }
                else
                {
                    Boolean dtFromDateCheck = true;
                    Boolean dtToDateCheck = true;
                    DateTime frmDate;
                    DateTime toDate;
                    //From & To Validdate validation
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

                    if ((dtFromDateCheck != false) && (dtToDateCheck != false))
                    {
                        //Here check for FROMDATE should be lesser than TODATE
                        frmDate = Convert.ToDateTime(lblFromDt.Text);
                        toDate = Convert.ToDateTime(lblToDt.Text);
                        exp.WriteToLog(" SchemeDetails.aspx.cs  ", "frmDate,toDate");
                        if (toDate >= frmDate)
                        {
                            Dictionary<string, string> schemeArrayRate = new Dictionary<string, string>();
                            // In generation mode the rates come from the session, and
                            // fillDictionary reloads them from the database if the session copy is
                            // missing.
                            if (IsGeneration == "1")
                            {
                                if (Session["SchemeArray"] == null)
                                {
                                    fillDictionary();
                                }
                                schemeArrayRate = (Dictionary<string, string>)Session["SchemeArray"];
                            }
                            //Initialise Array size for Items
                            itemIDs = new string[tvBrand.CheckedNodes.Count];
                            if (tvBrand.CheckedNodes.Count > 0)
                            {
                                //Filling Items Array
                                i = 0;
                                foreach (TreeNode TN in tvBrand.CheckedNodes)
                                {
                                    if (TN.ChildNodes.Count == 0)
                                    {
                                        itemIDs[i++] = TN.Value;
                                        if (IsGeneration == "1")
                                        {
                                            // iT counts checked items that have no generation
                                            // rate; any non-zero count blocks the save with
                                            // "Please Insert Generation Rate.".
                                            if (schemeArrayRate.ContainsKey(TN.Value) != true)
                                            {
                                                iT = iT + 1;
                                            }
                                        }
                                    }
                                }
                            }
                            exp.WriteToLog(" SchemeDetails.aspx.cs  ", "860");
                            if (iT == 0)
                            {
                                i = 0; totalissue = true;
                                
                                // When the additional rebate flag is on, a contribution item must
                                // be present in the session or the save stops with "Please Select
                                // Contribution Item".
                                if ((Session["AdditionalRebate"] != null) && ((string)Session["AdditionalRebate"] == "1"))
                                {
                                    if (Session["SelectedContributionItem"] != null)
                                    {
                                        SelectedContributionItem = (string)Session["SelectedContributionItem"];
                                    }

                                    if (SelectedContributionItem.Trim().Length == 0)
                                    {
                                        totalissue = false;
                                    }
                                    else
                                    {
                                        totalissue = true;
                                    }
                                }
                              
                                if (totalissue)
                                {
                                    // Only selected distributors are stored, at the front of an
                                    // array sized for every distributor; the remaining slots stay
                                    // null.
                                    distrIDs = new string[chkDistributor.Items.Count];
                                    foreach (ListItem li in chkDistributor.Items)
                                    {                                    
                                       
                                            if (li.Selected == true)
                                            {
                                                distrIDs[i++] = li.Value;
                                            }
                                        
                                    }
                               
                                    i = 0;
                                    exp.WriteToLog(" SchemeDetails.aspx.cs  ", "880");
                                    custIDs = new string[lstCustomer.Items.Count];
                                    foreach (ListItem li in lstCustomer.Items)
                                    {
                                        custIDs[i++] = li.Value;
                                    }
                                    i = 0;
                                    // As with items, only leaf groups are stored, so an array
                                    // sized by all checked nodes can end in null slots.
                                    custgpIDs = new string[tvCustomerGroup.CheckedNodes.Count];
                                    if (tvCustomerGroup.CheckedNodes.Count > 0)
                                    {
                                        i = 0;
                                        foreach (TreeNode TN in tvCustomerGroup.CheckedNodes)
                                        {
                                            if (TN.ChildNodes.Count == 0)
                                            {
                                                custgpIDs[i++] = TN.Value;
                                            }
                                        }
                                    }
                                    exp.WriteToLog(" SchemeDetails.aspx.cs  ", "900");
                                    string schemeName;
                                    if (ddlScheme.SelectedIndex != 0)
                                    {
                                        schemeName = ddlScheme.SelectedValue.ToString();
                                    }
                                    else
                                    {
                                        schemeName = "";
                                    }
                                    // With system-generated names, the name built from the checked
                                    // items replaces whatever was typed into txtName.
                                    if (Convert.ToString(Session["strSystemGeneratedSchemeName"]) == "1")
                                    {
                                        txtName.Text = SchemeName(itemIDs);
                                    }
                                    // ct is 1 for the first scheme type and 0 otherwise.
                                    if (rblSchemeType.SelectedIndex == 0)
                                    {
                                        ct = 1;
                                    }
                                    else
                                    {
                                        ct = 0;
                                    }
                                    String File = "";
                                    if (ddlClaimType.SelectedIndex == 0)
                                    {
                                        File = "";
                                    }
                                    else
                                    {
                                        File = ddlClaimType.SelectedValue;
                                    }
                                    // Groups the session's group values by GroupID, wrapping each
                                    // ControlID in doubled quotes and joining them with commas;
                                    // for example, group G1 with C1 and C2 becomes
                                    // "''C1'',''C2''".
                                    if (lstValue.Items.Count > 0)
                                    {

                                        dtGroupValue = (DataTable)Session["dtGroupValue"];

                                        for (int j = 0; j < dtGroupValue.Rows.Count; j++)
                                        {
                                            if (schemeSlab.ContainsKey(dtGroupValue.Rows[j]["GroupID"].ToString()))
                                            {
                                                schemeSlab[dtGroupValue.Rows[j]["GroupID"].ToString()] = schemeSlab[dtGroupValue.Rows[j]["GroupID"].ToString()] + ",''" + dtGroupValue.Rows[j]["ControlID"].ToString() + "''";
                                            }
                                            else
                                            {
                                                schemeSlab.Add(dtGroupValue.Rows[j]["GroupID"].ToString(), "''" + dtGroupValue.Rows[j]["ControlID"].ToString() + "''");
                                            }
                                        }
                                    }
                                    //Update procedure Call
                                    WriteToSelsalixAuditLog("Logging in for Scheme Master Update");
                                    UpdateSchemeMasterInLine(ConfigurationSettings.AppSettings["ConnectionString"], schemeId, uid, txtName.Text, lblFromDt.Text.Trim(), lblToDt.Text.Trim(), schemeSlab, distrIDs, schemeArrayRate, itemIDs, custIDs, schemeAction, loginStatus, (string)Session["TempSchemeArea"], chkGroupApplicability.Checked, schemeName, custgpIDs, chkAvgGrp.Checked, chkMultiLicence.Checked, chkExcludeExcpt.Checked, IsGeneration, ct, txtRemark.Text, chkProRata.Checked, chkMaxLimit.Checked, ddlSchemeRounding.SelectedValue, rblSchemeApplicable.SelectedValue, rblSchemeBeneficiary.SelectedValue, ddlLiftingUOM.SelectedValue, ddlFreeQuantityUOM.SelectedValue, File, chkSlabAsPerDistributor.Checked, chkGroupScheme.Checked, chkAdditionalRebate.Checked, (string)Session["SelectedContributionItem"], chkIsInvoiceBasedScheme.Checked, rblSchemeOnVoucherTPDate.SelectedValue, chkIncludeFreeQuantity.Checked, out schemeId);
                                    // The id returned through the out parameter is kept in
                                    // hfSchemeid so later actions on the page refer to the saved
                                    // scheme.
                                    this.hfSchemeid.Value = schemeId;
                                    WriteToSelsalixAuditLog("Logging out for Scheme Master Update");
                                    // Clicks btnGo on the opener page to refresh it, then closes
                                    // this popup.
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
            else
            {
                Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnGo').click();} </script>");
                Response.Write("<script language='javascript'> {self.window.close();} </script>");

            }
        }
        catch (Exception er)
        {
            // Any failure in the save path is logged and the user sees a generic message. The
            // finally block removes valuesBeforeOperation on every path, including validation
            // failures.
            exp.WriteToLog(" SchemeDetails.aspx.cs :Update()", er.ToString());
            lblErrorMsg.Text = "Scheme could not be saved. Please try again.";
            WriteToSelsalixAuditLog("Logging out for Scheme Master Update with exception");
        }
        finally
        {
            Session.Remove("valuesBeforeOperation");
        }
    }
    /// <summary>
    /// Enables both panels and the add button, disables itself, and sets hfEdit to "1", which
    /// btnUpdate_Click requires before it will save.
    /// </summary>
    protected void btnEditScheme_Click(object sender, EventArgs e)
    {
        pnlSchemeDetails.Enabled = true;
        pnlSchemeMaster.Enabled = true;
        btnAdd.Visible = true;        
        this.btnEditScheme.Enabled = false;
        this.hfEdit.Value = "1";
        Response.Write("<script language='javascript' type='text/javascript'> { window.resizeTo(1300,500);}</script>");
    }    
    /// <summary>
    /// Renames header cells 3 and 4 using the item label with its last two characters removed. In
    /// view-only mode (IsEditScheme "0") it hides each row's delete button and relabels Button1 as
    /// "View".
    /// </summary>
    protected void dgSchemeSlabs_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        if (e.Item.ItemType == ListItemType.Header)
        {            
            e.Item.Cells[3].Text = "Free " + lblItem.Text.Substring(0, lblItem.Text.Length - 2) + " Name";
            e.Item.Cells[4].Text = "Free " + lblItem.Text.Substring(0, lblItem.Text.Length - 2) + " Quantity";
        }        
        if ((e.Item.ItemType == ListItemType.Item) || (e.Item.ItemType == ListItemType.AlternatingItem))
        {
            if (IsEditScheme == "0")
            {
                Button btn = (Button)e.Item.FindControl("btnDelete");
                if (btn != null)
                {
                    btn.Visible = false;
                }
                HtmlInputButton btn1 = (HtmlInputButton)e.Item.FindControl("Button1");
                if (btn1 != null)
                {
                    btn1.Value = "View";
                }
            }
        }        
    }
    /// <summary>
    /// Prepares the rate dictionary and SelectedItem through fillDictionary, then registers a
    /// startup script that opens AddGenerationRate.aspx once the page loads. If nothing is checked
    /// in the brand tree, it shows an error instead.
    /// </summary>
    protected void btnAddRate_Click(object sender, EventArgs e)
    {
        lblErrorMsg.Text = "";
        if (tvBrand.CheckedNodes.Count > 0)
        {
            fillDictionary();
            String sScript;
            sScript = "AddGenerationRate.aspx";
            ClientScript.RegisterStartupScript(this.GetType(), "newWindow", String.Format("<script>window.open('{0}','Popup', 'status=no, scrollbars=1, width=600,height=250,left=120,location=center,top=200');</script>", sScript));
        }
        else
        {
            lblErrorMsg.Text = "Please select brand to fill Input Scheme Provision";
        }
    }
    /// <summary>
    /// Takes the scheme id from the query string or, failing that, from the selected scheme. It
    /// then stores the checked leaf items in the session as a quoted comma list, e.g. items 7 and 9
    /// give "'7','9'".
    /// </summary>
    public void fillDictionary()
    {
        //Schemeslab Array set
        String[] itemIDs = null;
        String scheme = "";
        String itemID = "";
        if (Request.QueryString["id"] != "")
        {
            scheme = Request.QueryString["id"];
        }
        else if (ddlScheme.SelectedIndex > 0)
        {
            scheme = ddlScheme.SelectedValue;
        }
        itemIDs = new string[tvBrand.CheckedNodes.Count];
        if (tvBrand.CheckedNodes.Count > 0)
        {
            //Filling Items Array
            i = 0;
            foreach (TreeNode TN in tvBrand.CheckedNodes)
            {
                if (TN.ChildNodes.Count == 0)
                {
                    itemIDs[i++] = TN.Value;
                    itemID = itemID + "'" + TN.Value + "',";
                }
            }
        }
        // Rates are loaded here only while SchemeArray is null, so rates already entered in this
        // session are kept.
        ReturnGenerationRateDictionary(scheme);
        if (itemID != "")
        {
            itemID = itemID.Substring(0, itemID.Length - 1);
        }
        Session["SelectedItem"] = itemID;
    }
    /// <summary>
    /// Reads the scheme's ITEM and GENERATIONRATE control values, splits both on commas and pairs
    /// them by position into an item-to-rate dictionary. It strips the first and last character of
    /// each item, so "'7','9'" with "1.5,2" gives 7→1.5 and 9→2. If the two counts differ, the
    /// dictionary stays empty; it is stored in SchemeArray.
    /// </summary>
    public void ReturnGenerationRateDictionary(String schemeID)
    {
        string itemvalue = "";
        string rate = "";
        if (schemeID != "" && Session["SchemeArray"] == null)
        {
            // The connection is shared by the page, so it is opened only if it is currently
            // closed.
            if (con.State == ConnectionState.Closed)
            {
                con.Open();
            }
            OdbcCommand cmdItemSchmDetails = new OdbcCommand("select controlvalue from schemedetails where schemeid = ? and controlid='ITEM'", con);
            // ODBC binds ? markers by position; the parameter name is not used, and a null id is
            // sent as an empty string.
            cmdItemSchmDetails.Parameters.AddWithValue("@schemeid", schemeID ?? "");
            itemvalue = (string)cmdItemSchmDetails.ExecuteScalar();
            OdbcCommand cmdRateSchemeDetails = new OdbcCommand("select controlvalue from schemedetails where schemeid = ? and controlid='GENERATIONRATE'", con);
            cmdRateSchemeDetails.Parameters.AddWithValue("@schemeid", schemeID ?? "");
            Object resultRate = cmdRateSchemeDetails.ExecuteScalar();
            // A missing or DBNull rate leaves rate empty, which splits into one empty entry and
            // only pairs with a single-item list.
            if (resultRate != null && resultRate != DBNull.Value)
            {
                rate = resultRate.ToString();
            }
            con.Close();
            string[] itemvalues = itemvalue.Split(',');
            string[] rateItemValues = rate.Split(',');
            Dictionary<String, String> dtable = new Dictionary<string, string>();
            for (int j = 0; j < itemvalues.Length; j++)
            {
                if (rateItemValues.Length == itemvalues.Length)
                {
                    dtable.Add(itemvalues[j].Substring(1, itemvalues[j].Length - 2), rateItemValues[j].ToString());//Compose dictionaryuse item id as a key and
                }                                                                                                //rate as a value to dictionary,
            }                                                                                                    //so we can easily determine item is present or not
            Session["SchemeArray"] = dtable;
        }
    }
}
