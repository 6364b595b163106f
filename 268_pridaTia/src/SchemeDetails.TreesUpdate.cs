/*
 * Loads and edits a scheme on a web page: it fills tree views of areas, of brands with their
 * items, and of customer groups from SQL queries, loads the scheme's slab rows, and validates and
 * saves the scheme. The brand and customer-group builders share the page fields conn, dt, ht,
 * nodeLvl and nodeParent. Each keys its nodes in ht by level plus id, so a child finds its parent
 * under its level minus one plus its parent id. btnUpdate_Click saves only after
 * btnEditScheme_Click or EditCpoyScheme has set hfEdit to "1". Session carries the scheme area,
 * the generation-rate dictionary and the contribution item between these handlers, and
 * Session["ErrorPosition"] holds the last step reached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Data.Odbc;
using System.Text.RegularExpressions;
using System.Linq;

namespace pridaTia
{
    public partial class SchemeDetails : System.Web.UI.Page
    {
        #region "Methods"

        /// <summary>
        /// Expands an area node on demand. The node's value is passed twice, as the argument to
        /// dbo.fnGetTreeAreaChildren and as the parentcode filter, so only direct children of that
        /// node come back, and each is added collapsed beneath it.
        /// </summary>
        protected void tvArea_TreeNodePopulate(object sender, TreeNodeEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            TreeNode treeNd = e.Node;

            string nodeValue = treeNd.Value;

            dt = new DataTable();

            DataSet ds = new DataSet();

            conn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"].ToString());

            // ErrorPosition is overwritten at each stage, so after a failure it holds the last
            // stage that was reached.
            Session["ErrorPosition"] = "After  Connection object";
            OdbcCommand cmdAreaTree = new OdbcCommand("select AREALEVEL,PARENTCODE,AREACODE,AREANAME from dbo.fnGetTreeAreaChildren(?) where parentcode = ?", conn);
            cmdAreaTree.Parameters.Add(new OdbcParameter("AreaCode", OdbcType.VarChar)).Value = nodeValue;
            cmdAreaTree.Parameters.Add(new OdbcParameter("ParentCode", OdbcType.VarChar)).Value = nodeValue;
            OdbcDataAdapter adptAreaTree = new OdbcDataAdapter(cmdAreaTree);

            Session["ErrorPosition"] = "After  adptAreaTree object";
            // conn is never opened here; Fill opens the connection for the query and closes it
            // again afterwards.
            adptAreaTree.Fill(ds, "AreaTree");
            dt = ds.Tables["AreaTree"];
            Session["ErrorPosition"] = "After  Fill object";

            foreach (DataRow dtr in dt.Rows)
            {
                // nodeLvl and nodeParent are page fields shared with the other tree builders. Here
                // they are only recorded per row, because every child attaches directly to the
                // node being expanded.
                nodeLvl = Convert.ToInt32(dtr["AREALEVEL"]);
                nodeParent = Convert.ToString(dtr["PARENTCODE"]);

                string id = Convert.ToString(dtr["AREACODE"]);
                string name = Convert.ToString(dtr["AREANAME"]);
                Session["ErrorPosition"] = "Before  treeNode object";
                TreeNode tn = new TreeNode(name, id);
                nodeLvl -= 1;
                treeNd.ChildNodes.Add(tn);

                Session["ErrorPosition"] = "After  Childrean node object";
                tn.Collapse();
            }
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Does nothing but write an audit entry under this event name.
            WriteToSelsalixAuditLog("Button1_Click");
        }

        /// <summary>
        /// Rebuilds tvBrand from scratch. It also clears Session["SchemeArray"], so generation
        /// rates entered for an earlier item set must be filled in again; btnUpdate_Click rejects a
        /// generation scheme while that entry is null.
        /// </summary>
        public void PopulateBrandTree()
        {
            tvBrand.Nodes.Clear();
            Session["SchemeArray"] = null;
            // A setting of "1" adds a Draught Beer level between a brand and its items where bpc <
            // 1.
            string showPB = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select name from settings where id='DraughtBeerInSchemeMaster'");
            conn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"].ToString());
            dt = new DataTable();
            ht = new Hashtable();

            DataSet ds = new DataSet();
            string qry = "";
            string ExDistributor = "";
            string chBox = string.Empty;

            // Reset to "0" on each rebuild and replaced only when an existing scheme is picked in
            // ddlScheme.
            strIsGroupScheme = "0";
            // The scheme's own area selection takes precedence, and the user's areas are used when
            // TempSchemeArea is an empty string.
            if ((string)Session["TempSchemeArea"] != "")
            {
                strAreaId = (string)Session["TempSchemeArea"];
            }
            else
            {
                strAreaId = (string)Session["UserAreaID"];
            }
            string strID = strAreaId;

            // Quotes in each comma-separated area id are doubled because the ids are embedded in
            // LIKE '%...%' patterns. With ids "A1,B2", the area subquery becomes two selects
            // joined by union.
            string[] arr = strID.Split(',');
            for (int i = 0; i < arr.Length; i++)
            {
                arr[i] = arr[i].Replace("'", "''");
            }

            // For the first scheme type, which btnUpdate_Click saves as IsSchemetype 1, the code
            // gathers the items already used by other standard schemes. Those schemes' date ranges
            // cover both chosen dates and their area lies under a selected area. The gathered
            // items are then excluded from the tree.
            if (rblSchemeType.SelectedIndex == 0)
            {
                // When an id is present, the scheme with that id is left out so its own items stay
                // visible. A missing id also takes this branch, since null differs from "", which
                // gives SchemeId <> ''.
                if (Request.QueryString["id"] != "")
                {
                    // FOR XML PATH('') concatenates each ControlValue, followed by a comma, into
                    // one string. SUBSTRING keeps at most 150000 characters of it.
                    qry = "SELECT SUBSTRING((SELECT '' + ControlValue + ',' FROM (select distinct ControlValue from SCHEMEDETAILS where SchemeId in(select id from schememaster where '" + System.DateTime.Parse(lblFromDt.Text).ToString("yyyy-MM-dd") + "' between fromdate and todate and '" + System.DateTime.Parse(lblToDt.Text).ToString("yyyy-MM-dd") + "' between fromdate and todate and isstandard = 1 and SchemeArea in( ";
                    for (int i = 0; i < arr.Length; i++)
                    {
                        if (i == 0)
                        {
                            qry = qry + "select areaid from AreaParentList where AreaParentId like '%" + arr[i] + "%'";
                        }
                        else
                        {
                            qry = qry + " union select areaid from AreaParentList where AreaParentId like '%" + arr[i] + "%' ";
                        }
                    }
                    qry = qry + ")) and SchemeId <> '" + (Request.QueryString["id"] ?? "").Replace("'", "''") + "' and ControlId ='ITEM') as ptem FOR XML PATH('')),0,150000)";
                }
                else
                {
                    qry = "SELECT SUBSTRING((SELECT '' + ControlValue + ',' FROM (select distinct ControlValue from SCHEMEDETAILS where SchemeId in(select id from schememaster where '" + System.DateTime.Parse(lblFromDt.Text).ToString("yyyy-MM-dd") + "' between fromdate and todate and '" + System.DateTime.Parse(lblToDt.Text).ToString("yyyy-MM-dd") + "' between fromdate and todate and isstandard = 1 and SchemeArea in( ";
                    for (int i = 0; i < arr.Length; i++)
                    {
                        if (i == 0)
                        {
                            qry = qry + "select areaid from AreaParentList where AreaParentId like '%" + arr[i] + "%'";
                        }
                        else
                        {
                            qry = qry + " union select areaid from AreaParentList where AreaParentId like '%" + arr[i] + "%' ";
                        }
                    }
                    qry += ")) and ControlId ='ITEM') as ptem FOR XML PATH('')),0,150000)";
                }

                ExDistributor = cmGen.ReturnScaler(ConfigurationManager.AppSettings["connectionstring"], qry);
            }

            // Item ids in PDistributor are excluded for every scheme type. They arrive quoted, for
            // example "'30','31',", and are appended directly to the standard-scheme list, so
            // "12,15," plus that gives "12,15,'30','31',".
            ExDistributor = ExDistributor + cmGen.ReturnScaler(ConfigurationManager.AppSettings["connectionstring"], "SELECT SUBSTRING((SELECT '''' + UnkItemId + ''',' FROM (select UnkItemId from PDistributor) as ptem FOR XML PATH('')),0,150000)");
            // QuoteSqlList normalises that mix: "12,15,'30','31'," becomes "'12','15','30','31'".
            // An empty input stays "", so the NOT IN filters below are skipped.
            ExDistributor = QuoteSqlList(ExDistributor);

            // If an existing scheme picked in ddlScheme is a group scheme, the tree is limited to
            // that scheme's ITEM values in chBox. Otherwise chBox stays empty and no IN filter is
            // added.
            if (ddlScheme.SelectedIndex > 0)
            {
                qry = "select isnull(groupscheme,'false') from schememaster where id='" + ddlScheme.SelectedValue.Replace("'", "''") + "'";
                strIsGroupScheme = cmGen.ReturnScaler(ConfigurationManager.AppSettings["connectionstring"], qry);

                if (strIsGroupScheme == "True")
                {
                    qry = "select ControlValue from schemedetails where schemeid='" + ddlScheme.SelectedValue.Replace("'", "''") + "' and ControlId='ITEM'";
                    chBox = QuoteSqlList(cmGen.ReturnScaler(ConfigurationManager.AppSettings["connectionstring"], qry));
                }
            }

            Session["ErrorPosition"] = "After  Connection object";
            // The root is level 0 with a fixed id, and brands sit at level 1 under it. The filters
            // appended next attach to this brand select, so a brand appears when at least one of
            // its items passes them.
            qry = "select '0' as parentid,0 as level,'000000000000000' as id, 'Brand' as name union select distinct '000000000000000' as parentid,1 as level,BRANDID as id, BRAND as name from PItem ";

            if (ExDistributor != "")
            {
                qry = qry + " where itemid not in(" + ExDistributor + ")";
            }
            // The exclusion list, when present, has already opened the WHERE clause. So the chBox
            // filter starts with "where" only when there is no exclusion list, and with "and"
            // otherwise; ItemList below follows the same pattern.
            if (chBox != "" && ExDistributor == "")
            {
                qry = qry + " where itemid in(" + chBox + ")";
            }
            else if (chBox != "" && ExDistributor != "")
            {
                qry = qry + " and itemid in(" + chBox + ")";
            }
            if (showPB == "1")
            {
                // When showPB is "1", each brand with items where bpc < 1 gets a level 2 node with
                // id 'db'+BRANDID named Draught Beer. Those items then sit at level 3 under it,
                // while items with bpc >= 1 stay at level 2 under the brand.
                qry = qry + " union select distinct BRANDID as parentid,2 as level,'db'+ BRANDID as id,'Draught Beer' from PItem where itemid <> 0 and bpc < 1 ";
                if (ExDistributor != "")
                {
                    qry = qry + " and itemid not in(" + ExDistributor + ")";
                }
                if (chBox != "")
                {
                    qry = qry + " and itemid in(" + chBox + ")";
                }
            }
            // The item selects are wrapped in the ItemList derived table, so the id filters below
            // apply to both of them at once.
            qry = qry + " union select * from (";
            if (showPB == "1")
            {
                qry = qry + " select BRANDID as parentid,2 as level,itemid as id,ITEM as name from PItem  where itemid <> 0 and bpc >= 1 ";
                qry = qry + " union select 'db'+ BRANDID as parentid,3 as level,itemid as id,ITEM as name from PItem where itemid <> 0 and bpc < 1 ";
            }
            else
            {
                qry = qry + " select BRANDID as parentid,2 as level,itemid as id,ITEM as name from PItem  where itemid <> 0 ";
            }
            qry = qry + ") as ItemList";

            if (ExDistributor != "")
            {
                qry = qry + " where id not in(" + ExDistributor + ")";
            }
            if (chBox != "" && ExDistributor == "")
            {
                qry = qry + " where id in(" + chBox + ")";
            }
            else if (chBox != "" && ExDistributor != "")
            {
                qry = qry + " and id in(" + chBox + ")";
            }
            // Ordering by level puts each parent row before its children. The loop depends on
            // this, because a child is attached by looking up its parent in ht.
            qry += " order by level,name";

            OdbcDataAdapter adptAreaTree = new OdbcDataAdapter(qry, conn);
            Session["ErrorPosition"] = "After  adptAreaTree object";

            // A CommandTimeout of 0 lets this query run without a time limit.
            adptAreaTree.SelectCommand.CommandTimeout = 0;
            adptAreaTree.Fill(ds, "AreaTree");

            dt = ds.Tables["AreaTree"];
            Session["ErrorPosition"] = "After  Fill object";

            foreach (DataRow dtr in dt.Rows)
            {
                nodeLvl = Convert.ToInt32(dtr["level"]);
                nodeParent = Convert.ToString(dtr["parentid"]);

                string id = Convert.ToString(dtr["id"]);
                string name = Convert.ToString(dtr["name"]);
                Session["ErrorPosition"] = "Before  treeNode object";
                TreeNode tn = new TreeNode(name, id);
                // The key is the level number concatenated with the id; for example, brand "B01"
                // at level 1 gets "1B01". Hashtable.Add throws if the same level and id arrive
                // twice.
                ht.Add(nodeLvl + id, tn);
                // The first row, the level 0 root, becomes the single top node and gets no
                // checkbox.
                if (tvBrand.Nodes.Count == 0)
                {
                    tvBrand.Nodes.Add(tn);
                    Session["ErrorPosition"] = "After  Add node object";
                    tn.ShowCheckBox = false;
                }
                else
                {
                    // An item at level 2 with parentid "B01" looks up "1B01" to find its brand. A
                    // draught item at level 3 with parentid "dbB01" looks up "2dbB01".
                    nodeLvl -= 1;
                    ((TreeNode)ht[nodeLvl + nodeParent]).ChildNodes.Add(tn);
                    Session["ErrorPosition"] = "After  Childrean node object";
                    tn.Collapse();
                }
                // The root is expanded, so the brand level shows while the item nodes added under
                // the brands stay collapsed.
                tvBrand.Nodes[0].Expand();
            }
        }

        /// <summary>
        /// Builds tvCustomerGroup. The root is named after the CUSTOMERGROUP control name in
        /// REPORTCONTROLMASTER, and two fixed level 1 nodes, GROUP PARTY and INDIVIDUAL PARTY, sit
        /// under it. Customer groups at level 2 are split between those two nodes by the
        /// INDIVIDUALPARTY setting.
        /// </summary>
        public void PopulateCustGroupTree()
        {
            conn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"].ToString());
            dt = new DataTable();
            ht = new Hashtable();

            DataSet ds = new DataSet();
            string qry = "";

            // The setting is read on a connection opened explicitly and closed again before Fill,
            // which opens the connection for itself.
            conn.Open();
            strQuery = "SELECT " +
           " NAME FROM SETTINGS WHERE  id = 'INDIVIDUALPARTY'";

            cm = new OdbcCommand(strQuery, conn);

            object objValueReportControl = cm.ExecuteScalar();
            conn.Close();
            string partylevel = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select ControlName from REPORTCONTROLMASTER where ControlId='CUSTOMERGROUP'");

            qry = "select '0' as parentid,0 as level,'000000000000000' as id, '" + partylevel.Replace("'", "''") + "' as name union " +
                  "select '000000000000000' as parentid,1 as level,'000000000000001' as id, 'GROUP PARTY' as name union " +
                  "select '000000000000000' as parentid,1 as level,'000000000000002' as id, 'INDIVIDUAL PARTY' as name union " +
                  "select DISTINCT '000000000000001' as parentid,2 as level,CUSTOMERGROUPID AS id,CUSTOMERGROUP as name from PCustomer ";
            // With a non-empty setting, the groups listed in it go under INDIVIDUAL PARTY and all
            // others under GROUP PARTY. With an empty setting, neither select is filtered, so each
            // group appears under both nodes.
            if (!(Convert.ToString(objValueReportControl) == "" || Convert.ToString(objValueReportControl) == null))
            {
                qry = qry + " where  CUSTOMERGROUPID not in (" + QuoteSqlList(Convert.ToString(objValueReportControl)) + ") union ";
            }
            else
            {
                qry = qry + " union ";
            }

            qry = qry + "select DISTINCT '000000000000002' as parentid,2 as level,CUSTOMERGROUPID AS id,CUSTOMERGROUP as name from PCustomer";
            if (!(Convert.ToString(objValueReportControl) == "" || Convert.ToString(objValueReportControl) == null))
            {
                qry = qry + " where  CUSTOMERGROUPID in (" + QuoteSqlList(Convert.ToString(objValueReportControl)) + ")";
            }
            OdbcDataAdapter adptAreaTree = new OdbcDataAdapter(qry, conn);
            Session["ErrorPosition"] = "After  adptCustGp object";
            ht = new Hashtable();
            adptAreaTree.Fill(ds, "CustGrp");

            dt = ds.Tables["CustGrp"];
            Session["ErrorPosition"] = "After  Fill object";
            foreach (DataRow dtr in dt.Rows)
            {
                nodeLvl = Convert.ToInt32(dtr["level"]);
                nodeParent = Convert.ToString(dtr["parentid"]);

                string id = Convert.ToString(dtr["id"]);
                string name = Convert.ToString(dtr["name"]);
                Session["ErrorPosition"] = "Before  treeNode object";
                TreeNode tn = new TreeNode(name, id);
                // Same level-plus-id key as the brand tree; a group id that is listed under both
                // GROUP PARTY and INDIVIDUAL PARTY shares one level 2 key, so the later row
                // replaces the entry, which is never used as a parent.
                ht[nodeLvl + id] = tn;
                if (tvCustomerGroup.Nodes.Count == 0)
                {
                    tvCustomerGroup.Nodes.Add(tn);
                    Session["ErrorPosition"] = "After  Add node object";

                    tn.ShowCheckBox = false;
                }
                else
                {
                    // This uses the same lookup as the brand tree: a level 2 group with parentid
                    // "000000000000001" finds GROUP PARTY under the key "1000000000000001".
                    nodeLvl -= 1;
                    ((TreeNode)ht[nodeLvl + nodeParent]).ChildNodes.Add(tn);

                    Session["ErrorPosition"] = "After  Childrean node object";
                    tn.Collapse();
                }
            }
        }

        /// <summary>
        /// Turns a comma-separated list, quoted or not, into a quoted SQL list. Each part is
        /// trimmed of spaces and then of single quotes at either end, and empty parts are dropped.
        /// Inner quotes are doubled and each part is wrapped in quotes again. " 12, '30',," gives
        /// "'12','30'", and null or an all-empty list gives "".
        /// </summary>
        private static string QuoteSqlList(string list)
        {
            List<string> items = new List<string>();
            foreach (string part in (list ?? "").Split(','))
            {
                string item = part.Trim().Trim('\'');
                if (item.Length == 0) continue;
                items.Add("'" + item.Replace("'", "''") + "'");
            }
            return string.Join(",", items);
        }

        /// <summary>
        /// Walks the tree recursively and checks each leaf whose value equals searchstring, so all
        /// matching leaves are checked, not just the first. A node is expanded when one of its
        /// direct leaf children matched, and its parent too when the node is at depth 2. A match
        /// further down expands only within that deeper call, so a draught item at depth 3 expands
        /// its Draught Beer node and the brand above it.
        /// </summary>
        private void FindChildNodes(TreeNode trNode, string searchstring)
        {
            try
            {
                bool blFlag = false;
                for (int i = 0; i < trNode.ChildNodes.Count; i++)
                {
                    TreeNode node = trNode.ChildNodes[i];

                    if (node.ChildNodes.Count == 0)
                    {

                        if (node.Value == searchstring)
                        {
                            node.Checked = true;
                            blFlag = true;
                        }
                    }
                    else
                    {
                        FindChildNodes(node, searchstring);
                    }
                }
                if (blFlag)
                {
                    trNode.Expand();

                    if (trNode.Depth == 2)
                    {
                        trNode.Parent.Expand();
                    }
                }
            }
            catch (Exception expObj)
            {
                // The exception is logged and swallowed, so the checks made before the failure
                // remain in place.
                exp.WriteToLog("SchemeDetails.aspx.cs FindChildNodes function ", expObj.ToString());
            }
        }

        /// <summary>
        /// Reads the slabs of the scheme in hfSchemeid twice. The first read, joined with item
        /// names, binds dgSchemeSlabs on page one. The second read, of the raw columns, is
        /// flattened into dtMasterInfo.
        /// </summary>
        protected void Button2_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            strConn = ConfigurationManager.AppSettings["connectionstring"];
            DataSet ds = new DataSet();
            conn = new OdbcConnection(strConn);
            conn.Open();
            // The CASE gives an empty name when freeitemid is 0 and otherwise looks up the item's
            // name in PItem.
            whereClauseSlab = "SELECT DISTINCT SchemeSlabs.Slab AS ID, SchemeSlabs.LiftingQuantity, CASE WHEN SchemeSlabs.freeitemid = 0 THEN ''" +
            "ELSE (SELECT PItem.Item FROM PItem WHERE SchemeSlabs.freeitemid = PItem.ItemId)END AS FreeItemName," +
       "SchemeSlabs.FreeItemQuantity, SchemeSlabs.Discounttype, SchemeSlabs.DiscountRate,SchemeSlabs.SlabName " +
       "FROM SCHEMESLABS AS SchemeSlabs " +
       "WHERE SchemeSlabs.SchemeId IN ( SELECT Id FROM SCHEMEMASTER  WHERE Id = ?  )";


            cm = new OdbcCommand(whereClauseSlab, conn);
            cm.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = hfSchemeid.Value.ToString();
            OdbcDataAdapter adptSeries = new OdbcDataAdapter(cm);
            adptSeries.SelectCommand.CommandTimeout = 0;
            adptSeries.Fill(ds, "SCHEMESLABS");
            conn.Close();
            ddv = new DataView();
            ddv = ds.Tables["SCHEMESLABS"].DefaultView;
            // ID is the Slab column under an alias, so the grid is sorted by slab.
            ddv.Sort = "ID";
            this.dgSchemeSlabs.CurrentPageIndex = 0;
            dgSchemeSlabs.DataSource = ddv;
            dgSchemeSlabs.DataBind();

            DataSet ds1 = new DataSet();

            whereClauseSlab = "SELECT DISTINCT Slab,cast(LiftingQuantity as int) as LiftingQuantity,case when FreeItemId = 0 then '' else FreeItemId end as FreeItemId,FreeItemQuantity,DiscountType,DiscountRate,SlabName,CashDiscountType,case when GiftId = 0 then '' else GiftId end as GiftId,GiftQuantity ,AdditionalBenefit,ContributionPercentage " +
           "FROM SCHEMESLABS where SCHEMESLABS.SchemeId = ?";


            cm = new OdbcCommand(whereClauseSlab, conn);
            // Like the grid above, this second query reads the id from hfSchemeid, and it runs
            // on the connection closed above; the adapter opens it as needed.
            cm.Parameters.Add(new OdbcParameter("SchemeId", OdbcType.VarChar)).Value = hfSchemeid.Value.ToString();
            adptSeries = new OdbcDataAdapter(cm);
            adptSeries.SelectCommand.CommandTimeout = 0;
            adptSeries.Fill(ds1, "SCHEMESLABS");

            DataTable dt2 = ds1.Tables[0];



            // Each column of the raw slab table becomes one dtMasterInfo row, holding the column
            // name and all row values joined by "|", with a value of "0" written as empty. For
            // example, LiftingQuantity values 10, 0 and 25 give "10||25".
            for (int j = 0; j < dt2.Columns.Count; j++)
            {

                strColumnValue = string.Empty;
                for (int i = 0; i < dt2.Rows.Count; i++)
                {
                    if (dt2.Rows[i][j].ToString() == "0")
                    {
                        strColumnValue = strColumnValue + "|";
                    }
                    else
                    {
                        strColumnValue = strColumnValue + dt2.Rows[i][j].ToString() + "|";
                    }
                }
                // Drops the trailing "|". With no slab rows, the string stays empty and is stored
                // that way.
                if (strColumnValue.Length > 0)
                {
                    strColumnValue = strColumnValue.Substring(0, strColumnValue.Length - 1);
                }
                dtMasterInfo.Rows.Add("SCHEMESLABS", dt2.Columns[j].ColumnName, "", "", strColumnValue, "");
            }

            // navigatorSetting receives true only when the grid bound at least one slab.
            if (dgSchemeSlabs.Items.Count != 0)
            {
                navigatorSetting(true);
            }
            else
            {
                navigatorSetting(false);
            }
        }

        #endregion

        /// <summary>
        /// Adds the customer typed in txtCustomerName, with the id held in hdfCustomerid, to
        /// lstCustomer. It is skipped when an item with the same text and value is already listed,
        /// because ListItem equality compares both.
        /// </summary>
        protected void btnAddCustomer_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            itmCustomer = new ListItem();
            itmCustomer.Text = txtCustomerName.Text;
            itmCustomer.Value = hdfCustomerid.Value;
            if (!lstCustomer.Items.Contains(itmCustomer))
            {
                lstCustomer.Items.Add(itmCustomer);
            }
            txtCustomerName.Text = "";
        }

        /// <summary>
        /// Removes the currently selected customer from lstCustomer.
        /// </summary>
        protected void btnRemove_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            itmCustomer = new ListItem();
            itmCustomer = lstCustomer.SelectedItem;
            lstCustomer.Items.Remove(itmCustomer);
        }

        /// <summary>
        /// Saves the scheme only when hfEdit is "1"; otherwise it clicks the opener's btnGo and
        /// closes the window. Validation runs in a fixed order and stops at the first failure,
        /// leaving its message in lblErrorMsg.
        /// </summary>
        protected void btnUpdate_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Before the update call, dmlFlag ends as '1' and mID as the scheme id held in
            // hfSchemeid.
            mID = "0";
            dmlFlag = '0';
            int intCK = 0;
            bool isbenificiaryselected = true;
            string strBeneContributionItem = string.Empty;
            Session["ErrorLocation"] = "SchemeDetails.aspx.cs";
            dmlFlag = '1';
            mID = hfSchemeid.Value;
            try
            {
                if (hfEdit.Value == "1")
                {
                    // A name is required only when names are not system generated ("0"). With "1",
                    // SchemeName builds the name from the chosen items further down.
                    if ((string)Session["strSystemGeneratedSchemeName"] == "0" & txtName.Text.Trim() == "")
                    {
                        lblErrorMsg.Text = "Please Fill Scheme Name.";
                        return;
                    }
                    else if ((string)Session["TempSchemeArea"] == "")
                    {
                        lblErrorMsg.Text = "Please Select Scheme Area.";
                        txtAreaName.Text = "";
                        return;
                    }
                    else if (tvBrand.CheckedNodes.Count == 0)
                    {
                        // The message uses lblItem's text without its last two characters, as
                        // other messages do with lblCustomer and lblDistributor.
                        lblErrorMsg.Text = "Plase select " + lblItem.Text.Substring(0, lblItem.Text.Length - 2) + " for Scheme.";
                        return;
                    }
                    else if (Session["SchemeArray"] == null && IsGeneration == "1")
                    {
                        lblErrorMsg.Text = "Please add Input Scheme Provision(Generation rate)";
                        return;
                    }
                    else if (rblSchemeApplicable.SelectedValue == "2" && lstCustomer.Items.Count > 0)
                    {
                        if (lstValue.Items.Count > 0 || chkDistributor.SelectedIndex != -1)
                        {
                            lblErrorMsg.Text = "Either select " + lblCustomer.Text.Substring(0, lblCustomer.Text.Length - 2) + " or Group and " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2);
                            return;
                        }
                    }
                    if (rblSchemeApplicable.SelectedValue == "2" && lstCustomer.Items.Count == 0 && lstValue.Items.Count == 0 && chkDistributor.SelectedIndex == -1)
                    {
                        lblErrorMsg.Text = "Please select " + lblCustomer.Text.Substring(0, lblCustomer.Text.Length - 2) + " or Group or " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2);
                        return;
                    }
                    else if (rblSchemeApplicable.SelectedValue == "1" && chkDistributor.SelectedIndex == -1)
                    {
                        lblErrorMsg.Text = "Please select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2);
                        return;
                    }
                    else
                    { 
                        bool IsFromDateValid = true, IsToDateValid = true;
                        // The format follows the text length: an 11-character value is checked
                        // against a two-digit day and anything else against a one-digit day.
                        if (lblFromDt.Text.Length == 11)
                            IsFromDateValid = Move.ValidateDate(lblFromDt.Text, "dd-MMM-yyyy");
                        else
                            IsFromDateValid = Move.ValidateDate(lblFromDt.Text, "d-MMM-yyyy");
                        exp.WriteToLog(" SchemeDetails.aspx.cs  ", "dtFromDateCheck");
                        if (lblToDt.Text.Length == 11)
                            IsToDateValid = Move.ValidateDate(lblToDt.Text, "dd-MMM-yyyy");
                        else
                            IsToDateValid = Move.ValidateDate(lblToDt.Text, "d-MMM-yyyy");
                        exp.WriteToLog(" SchemeDetails.aspx.cs  ", "dtToDateCheck");
                        if (!(IsFromDateValid && IsToDateValid))
                        {
                            lblErrorMsg.Text = "Invalid Date, Enter date in 'dd-MMM-yyyy' format";
                            return;
                        }
                        DateTime frmDate = Convert.ToDateTime(lblFromDt.Text);
                        DateTime toDate = Convert.ToDateTime(lblToDt.Text);
                        exp.WriteToLog(" SchemeDetails.aspx.cs  ", "frmDate,toDate");

                        // Equal dates are allowed; only a to date earlier than the from date is
                        // rejected.
                        if (toDate < frmDate)
                        {
                            lblErrorMsg.Text = "To Date Should Be Greater Than Or Equals to From Date";
                            return;
                        }
                        Dictionary<string, string> dctSchemeArray = new Dictionary<string, string>();
                        if (IsGeneration == "1")
                        {
                            if (Session["SchemeArray"] == null)
                            {
                                fillDictionary();
                            }
                            dctSchemeArray = (Dictionary<string, string>)Session["SchemeArray"];
                        }
                        // Only checked leaves are taken as item ids, but the array is sized to all
                        // checked nodes. So checked brand or Draught Beer nodes leave null slots
                        // at the end; a brand plus its three items gives four slots with three
                        // filled.
                        string[] ItemID = new string[tvBrand.CheckedNodes.Count];
                        if (tvBrand.CheckedNodes.Count > 0)
                        {
                            int count1 = 0;
                            foreach (TreeNode myNode in tvBrand.CheckedNodes)
                            {
                                if (myNode.ChildNodes.Count == 0)
                                {
                                    ItemID[count1++] = myNode.Value;
                                    // For generation schemes, each checked item needs a rate in
                                    // the session dictionary, keyed by item id, and each missing
                                    // rate adds one to intCK.
                                    if (IsGeneration == "1" && !dctSchemeArray.ContainsKey(myNode.Value))
                                        intCK = intCK + 1;
                                }
                            }
                        }
                        exp.WriteToLog(" SchemeDetails.aspx.cs  ", "860");                   

                        if (intCK > 0)
                        {
                            lblErrorMsg.Text = "Please Insert Generation Rate.";
                            return;
                        }

                        int count0 = 0;

                        // With the additional rebate flag set to "1" in Session, a non-blank
                        // contribution item must have been chosen.
                        if (Session["AdditionalRebate"] != null && (string)Session["AdditionalRebate"] == "1")
                        {
                            if (Session["SelectedContributionItem"] != null)
                            {
                                strBeneContributionItem = (string)Session["SelectedContributionItem"];
                            }
                            if (strBeneContributionItem.Trim().Length == 0)
                            {
                                isbenificiaryselected = false;

                            }
                            else
                            {
                                isbenificiaryselected = true;
                            }

                        }
                        if (!isbenificiaryselected)
                        {
                            lblErrorMsg.Text = "Please Select Contribution Item";
                            return;
                        }
                        // Selected distributor values are packed at the front of the array and the
                        // remaining slots stay null; cgID is filled the same way with checked leaf
                        // groups.
                        string[] strDistributor = new string[chkDistributor.Items.Count];
                        foreach (ListItem li in chkDistributor.Items)
                        {
                            if (li.Selected == true)
                            {
                                strDistributor[count0++] = li.Value;
                            }
                        }
                        count0 = 0;
                       

                        exp.WriteToLog(" SchemeDetails.aspx.cs  ", "880");
                        string[] strCustomer = new string[lstCustomer.Items.Count];
                        foreach (ListItem li in lstCustomer.Items)
                        {
                            strCustomer[count0++] = li.Value;
                        }
                        count0 = 0;
                        string[] cgID = new string[tvCustomerGroup.CheckedNodes.Count];
                        if (tvCustomerGroup.CheckedNodes.Count > 0)
                        {
                            int cg = 0;
                            foreach (TreeNode myNode in tvCustomerGroup.CheckedNodes)
                            {
                                if (myNode.ChildNodes.Count == 0)
                                {
                                    cgID[cg++] = myNode.Value;
                                }
                            }
                        }

                        exp.WriteToLog(" SchemeDetails.aspx.cs  ", "900");

                        string excpDealer;
                        // An existing scheme chosen in ddlScheme, at any index other than 0, is
                        // passed on as excpDealer.
                        if (ddlScheme.SelectedIndex != 0)
                        {
                            excpDealer = ddlScheme.SelectedValue.ToString();
                        }
                        else
                        {
                            excpDealer = "";
                        }

                        if ((string)Session["strSystemGeneratedSchemeName"] == "1")
                        {
                            txtName.Text = SchemeName(ItemID);
                        }
                        int IsSchemetype;
                        // The first scheme type option is saved as 1. It is the same choice for
                        // which PopulateBrandTree hides items used by overlapping standard
                        // schemes.
                        if (rblSchemeType.SelectedIndex == 0)
                        {
                            IsSchemetype = 1;
                        }
                        else
                        {
                            IsSchemetype = 0;
                        }

                        string ClaimType;
                        if (ddlClaimType.SelectedIndex == 0)
                            ClaimType = "";
                        else
                            ClaimType = ddlClaimType.SelectedValue;
                        // Control ids are grouped by GroupID, each wrapped in doubled quotes. Rows
                        // (G1,A), (G1,B) and (G2,C) give G1 → "''A'',''B''" and G2 → "''C''".
                        Dictionary<string, string> GroupValueArray = new Dictionary<string, string>();
                        if (lstValue.Items.Count > 0)
                        {
                            dtGroupValue = (DataTable)Session["dtGroupValue"];
                            for (int i = 0; i < dtGroupValue.Rows.Count; i++)
                            {

                                if (GroupValueArray.ContainsKey(dtGroupValue.Rows[i]["GroupID"].ToString()))
                                {
                                    GroupValueArray[dtGroupValue.Rows[i]["GroupID"].ToString()] = GroupValueArray[dtGroupValue.Rows[i]["GroupID"].ToString()] + "," + "''" + dtGroupValue.Rows[i]["ControlID"].ToString() + "''";
                                }
                                else
                                {
                                    GroupValueArray.Add(dtGroupValue.Rows[i]["GroupID"].ToString(), "''" + dtGroupValue.Rows[i]["ControlID"].ToString() + "''");
                                }
                            }

                        }
                        string newSchemeId;
                        WriteToSelsalixAuditLog("Logging in for Scheme Master Update");
                        // The update returns the saved scheme's id through newSchemeId, which
                        // replaces hfSchemeid. The script then clicks the opener's btnGo and
                        // closes this window.
                        UpdateSchemeMasterInLine(ConfigurationManager.AppSettings["ConnectionString"], mID, uid, txtName.Text, lblFromDt.Text.Trim(), lblToDt.Text.Trim(), GroupValueArray, strDistributor, dctSchemeArray, ItemID, strCustomer, dmlFlag, loginStatus, (string)Session["TempSchemeArea"],
                        chkGroupApplicability.Checked, excpDealer, cgID
                        , chkAvgGrp.Checked, chkMultiLicence.Checked, chkExcludeExcpt.Checked, IsGeneration, IsSchemetype, txtRemark.Text, chkProRata.Checked, chkMaxLimit.Checked, ddlSchemeRounding.SelectedValue, rblSchemeApplicable.SelectedValue, rblSchemeBeneficiary.SelectedValue, ddlLiftingUOM.SelectedValue, ddlFreeQuantityUOM.SelectedValue, ClaimType, chkSlabAsPerDistributor.Checked, chkGroupScheme.Checked, chkAdditionalRebate.Checked, (string)Session["SelectedContributionItem"], chkIsInvoiceBasedScheme.Checked, rblSchemeOnVoucherTPDate.SelectedValue, chkIncludeFreeQuantity.Checked, out newSchemeId);

                        hfSchemeid.Value = newSchemeId;
                        WriteToSelsalixAuditLog("Logging out for Scheme Master Update");
                        Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnGo').click();self.window.close();} </script>");
                    }
                }
                else
                {
                    Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnGo').click();} </script>");
                    Response.Write("<script language='javascript'> {self.window.close();} </script>");
                }
            }
            catch (Exception ex)
            {
                // A failure in validation or save is logged, and only a generic message reaches
                // the user.
                exp.WriteToLog(" SchemeDetails.aspx.cs :Update()", ex.ToString());
                WriteToSelsalixAuditLog("Logging out for Scheme Master Update with exception");
                lblErrorMsg.Text = "Can't Save Record !";
            }
            finally
            {
                // The finally block also runs after each early return inside the try, so
                // valuesBeforeOperation is removed from Session on every path.
                Session.Remove("valuesBeforeOperation");
            }
        }

        /// <summary>
        /// When the IsSchemeApproval setting is "TRUE" in any case, or "1", editing is refused if
        /// Tracker_151 holds the scheme with status 1 or 3. Otherwise editing opens, including slab
        /// adding and the grid's first column. Without that setting, the handler falls back to
        /// EditCpoyScheme.
        /// </summary>
        protected void btnEditScheme_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string strEntryInTracker = cmGen.ReturnScaler(strConn, @"select name from settings where id='IsSchemeApproval'");
            if (strEntryInTracker.ToUpper().Trim() == "TRUE" || strEntryInTracker == "1")
            {
                lblErrorMsg.Text = "";
                // Convert.ToInt32 needs hfSchemeid to hold a number. The text after -- is an SQL
                // comment and adds no filter.
                string IsEditAllowed = cmGen.ReturnScaler(strConn, "Select count(*) From Tracker_151 where SelsalixSchemeID=" + Convert.ToInt32(hfSchemeid.Value) + " and SchemeStatus in (1,3) --(IsRejected=1 or IsApproved=1)");
                if (Convert.ToInt32(IsEditAllowed) > 0)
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
        /// Enables editing by setting hfEdit to "1" and opening both panels, but shows neither
        /// btnAddSlab nor the grid's first column. It resizes the window to a smaller height than
        /// the approval path uses.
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
        /// Header cells 3 and 4 are the free item name and quantity columns, renamed using the item
        /// label. When IsEditScheme is "0", each data row hides its delete button and relabels its
        /// Button1 as "View".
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
                    Button btndeletecon = (Button)e.Item.FindControl("btnDelete");
                    if (btndeletecon != null)
                    {
                        btndeletecon.Visible = false;
                    }
                    HtmlInputButton btnbutton = (HtmlInputButton)e.Item.FindControl("Button1");
                    if (btnbutton != null)
                    {
                        btnbutton.Value = "View";
                    }
                }


            }
        }

        /// <summary>
        /// Any checked node in tvBrand, leaf or not, is enough to run fillDictionary and open
        /// AddGenerationRate.aspx in a popup through a startup script.
        /// </summary>
        protected void btnAddRate_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            lblErrorMsg.Text = "";
            if (tvBrand.CheckedNodes.Count > 0)
            {
                fillDictionary();

                string sURL = "AddGenerationRate.aspx";
                ClientScript.RegisterStartupScript(GetType(), "newWindow", string.Format("<script>window.open('{0}','Popup', 'status=no, scrollbars=1, width=600,height=250,left=120,location=center,top=200');</script>", sURL));
            }
            else
            {
                lblErrorMsg.Text = "Please select brand to fill Input Scheme Provision";
                return;
            }
        }
    }
}
