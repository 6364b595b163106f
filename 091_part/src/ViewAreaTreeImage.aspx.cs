/*
 * Shows the user's area hierarchy as a check-box TreeView and passes the areas the user ticks back
 * to the calling page through Session["popareaname"] and Session["popareaid"], then registers the
 * client script toCheck(). On the first request Page_Load reads the query string and settings,
 * loads the user's mapped areas, has PopulateTree add a single root node, and then expands and
 * ticks the areas listed in the AreaId query string. Deeper levels are loaded lazily by
 * tvCategories_TreeNodePopulate each time a node is expanded, using the mode fields
 * strIsMultiArea, IsMultiClient, strUserID and intClientId. Depending on the parent page, the
 * choice is sent back either when a box is ticked (tvCategories_CheckChanged) or when Add is
 * pressed (btnAdd_Click). The OnInit/OnLoad overrides hold back early check events until Page_Load
 * has set up the connection that tvCategories_CheckChanged uses.
 */
using System;
using System.Data.Odbc;
using System.Configuration;
using System.Collections;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using System.Collections.Generic;

    public partial class ViewAreaTreeImage : System.Web.UI.Page
    {
        /// <summary>
        /// Page-level connection, created in Page_Load and opened by Page_Load and
        /// tvCategories_CheckChanged; PopulateTree and tvCategories_TreeNodePopulate declare their
        /// own local conn, which hides this field.
        /// </summary>
        OdbcConnection conn;
        string connectionString;
        /// <summary>
        /// Logger; Page_Load and PopulateTree send caught exceptions to it through WriteToLog.
        /// </summary>
        Export exp = new Export();
        string myAreaId;
        int count;
        /// <summary>
        /// Helper that runs SQL from a connection string; this page uses its ReturnScaler and
        /// ExecuteSQL.
        /// </summary>
        GenClass objGen = new GenClass();
        List<string> lstAreaList = new List<string>();
        Dictionary<string, string> dictAreaList = new Dictionary<string, string>();
        /// <summary>
        /// Set to "true" by Page_Load only for the five multi-area parent pages and left empty for
        /// all others; PopulateTree and tvCategories_TreeNodePopulate pick their queries from it.
        /// </summary>
        string strIsMultiArea = string.Empty;
        string strPageName = string.Empty;
        /// <summary>
        /// Login id from Session["LoginId"]; only the multi-client child query passes it to
        /// pr_GetAreaTreeOfClientId.
        /// </summary>
        string strUserID=string.Empty;
        /// <summary>
        /// Shared scratch string; Page_Load also stores a scalar result in it (the area's parent
        /// list) before reusing it for SQL text.
        /// </summary>
        string strQuery=string.Empty;
        /// <summary>
        /// Read from the settings row 'IsMultiClient', and only for the five multi-area pages; it
        /// stays false on every other page.
        /// </summary>
        bool IsMultiClient = false;
        /// <summary>
        /// Filled from Session["ClientId"] inside PopulateTree, so it keeps its default of 0 when
        /// that session value is missing or when PopulateTree does not run.
        /// </summary>
        int intClientId;
        /// <summary>
        /// Id at which the preselection path in Page_Load starts: a fixed id unless multi-client,
        /// where prGetParentIds supplies it.
        /// </summary>
        string strClientParentId = string.Empty;

        /// <summary>
        /// Turns the value into a string and doubles each single quote, so O'Neil becomes O''Neil
        /// inside the quoted SQL literals built below; a null value becomes an empty string.
        /// </summary>
        private static string EscapeSql(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }
       
        // Mono's TreeView raises TreeNodeCheckChanged while it loads the posted boxes, before Page_Load has
        // opened conn and wired tvCategories_CheckChanged: a tick seen then is handled once Page_Load has run,
        // on the pages whose Add button Page_Load hides (those it wires the handler for).
        bool blnTicked;
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            tvCategories.TreeNodeCheckChanged += delegate { blnTicked = true; };
        }
        protected override void OnLoad(EventArgs e)
        {
            // base.OnLoad raises Load, which runs Page_Load first, so conn exists and
            // btnAdd.Visible is already set when the flag is checked.
            base.OnLoad(e);
            if (blnTicked && !btnAdd.Visible)
                tvCategories_CheckChanged(tvCategories, e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
           
               
               // Read on every request, postbacks included; the handlers rely on conn and
               // connectionString existing.
               connectionString = ConfigurationSettings.AppSettings["ConnectionString"].ToString();
                conn = new OdbcConnection(connectionString);
                // parentName, Id and Session["LoginId"] are required: ToString on a missing one
                // throws here, before the try block starts.
                Session["parentForm"] = Request.QueryString["parentName"].ToString();

                string Id = Request.QueryString["Id"].ToString();
                strUserID = Session["LoginId"].ToString();
                string strAreaName=string.Empty;

                // AreaId is a comma-separated list of area ids to tick after the tree is built,
                // for example "A1,A2".
                if (Request.QueryString["AreaId"] != null && Request.QueryString["AreaId"] != "")
                {
                    strAreaName = Request.QueryString["AreaId"];
                }

                if (Request.QueryString["parentName"] != null && Request.QueryString["parentName"] != "")
                {
                    strPageName = Request.QueryString["parentName"];
                }

                try
                {
                    // These five parent pages switch on multi-area mode and are the only pages
                    // that read the multi-client setting.
                    if (strPageName == "UserDetails" || strPageName == "ItemLink" || strPageName == "CustomerLink" ||
                        strPageName == "SelsalixMiniVisitFrequencyComplianceReport" || strPageName == "SelsalixMiniBeatComplianceReport")
                    {
                        strQuery = "select Name from settings where id='IsMultiClient'";
                      string   strResult = objGen.ReturnScaler(connectionString, strQuery);
                      if (!string.IsNullOrEmpty(strResult))
                      {
                          // Convert.ToBoolean accepts "true" or "false" in any letter case.
                          IsMultiClient = Convert.ToBoolean(strResult);
                      }
                        strIsMultiArea = "true";
                    }



                    if (!IsMultiClient && string.IsNullOrEmpty(Id))
                    {
                        Id = "000000000000001";
                    }

                    // Every page not named here (DistributorReOrderReport included) hides Add and
                    // reacts to ticks immediately through tvCategories_CheckChanged.
                    if (strPageName != "UserDetails" && strPageName != "DistributorReOrderReport" && strPageName != "ItemLink" && strPageName != "CustomerLink" &&
                        strPageName != "SelsalixMiniVisitFrequencyComplianceReport" && strPageName != "SelsalixMiniBeatComplianceReport")
                    {

                        btnAdd.Visible = false;
                        tvCategories.TreeNodeCheckChanged += new TreeNodeEventHandler(tvCategories_CheckChanged);
                       
                    }

                    // The tree is built only on the first request; on postbacks the TreeView keeps
                    // its nodes from view state and children are still fetched on demand.
                    if (!this.Page.IsPostBack) //If not posback
                    {
                       
                      // Sends clicks anywhere in the tree to the page's client function
                      // CheckboxClicked.
                      tvCategories .Attributes .Add ("onClick","CheckboxClicked(event)") ;
                        conn.Open();
                        // Mapped areas are looked up by Session["UserId"], which is a separate key
                        // from the LoginId read above.
                        DataSet dsUserArea = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["connectionstring"], "select userareaid from UserAreamapping where userid ='" + EscapeSql(Session["UserId"]) + "'");

                        DataTable dtUserArea = null;
                        // When the user has no mapped areas, dtUserArea stays null, and
                        // PopulateTree then adds no nodes at all.
                        if (dsUserArea != null && dsUserArea.Tables.Count > 0 && dsUserArea.Tables[0].Rows.Count > 0)
                        {
                            dtUserArea = dsUserArea.Tables[0];
                        }
                          conn.Close();
                        string s;
                        // ErrorPosition records the last step reached in the session, so a failure
                        // can be traced afterwards.
                        Session["ErrorPosition"] = "Before  PopulateTree()";
                        PopulateTree(dtUserArea);
                        if (strAreaName != "")
                        {
                            s = strAreaName;
                            string[] m;
                            m = s.Split(',');
                            for (int f = 0; f < m.Length; f++)
                            {
                                // Fetches the area's parent list, which is stored as a
                                // comma-separated string.
                                strQuery = objGen.ReturnScaler(ConfigurationSettings.AppSettings["connectionstring"], "select areaparentid from areaparentlist where areaid='" + EscapeSql(m[f]) + "'");

                                // Drops the final character (the trailing comma), so "P1,P2,P3,"
                                // becomes "P1,P2,P3" before the split; an empty result gives a
                                // single empty entry.
                                strQuery = string.IsNullOrEmpty(strQuery) ? string.Empty : strQuery.Substring(0, strQuery.Length - 1);
                                string[] word = strQuery.Split(',');

                                // In multi-client mode the path starts at the client's parent area
                                // returned by prGetParentIds; the connection is closed and
                                // reopened on every pass of the loop.
                                if (IsMultiClient)
                                {
                                    strQuery = "exec prGetParentIds " + intClientId;
                                    if (conn.State == ConnectionState.Open)
                                    {
                                        conn.Close();
                                    }
                                    conn.Open();
                                    OdbcCommand objCmd = new OdbcCommand(strQuery, conn);
                                    object objRes = objCmd.ExecuteScalar();
                                    strClientParentId = objRes.ToString();
                                }
                                else
                                {
                                    strClientParentId = "000000000000001";
                                }

                                StringBuilder sBuilder = new StringBuilder();
                                bool boolChk = false;

                                // Walks the list from its last entry down to index 1, so word[0]
                                // is never visited. Example: word = [P1,P2,P3] with
                                // strClientParentId = P3 gives the path "P3", then "P3/P2", and
                                // each node found on the way is expanded.
                                for (int x = (word.Length - 1); x > 0; x--)
                                {
                                    if (word[x].ToString() == strClientParentId)
                                    {
                                        boolChk = true;
                                    }
                               
                                    // Entries before the client parent id is met are skipped, so
                                    // the path always starts with that id.
                                    if (boolChk)
                                    {
                                        if (sBuilder.ToString() == "")
                                        {
                                            sBuilder.Append(word[x].ToString());
                                        }
                                        else
                                        {
                                            sBuilder.Append("/");
                                            sBuilder.Append(word[x].ToString());
                                        }
                                        TreeNode node = new TreeNode();
                                        node = tvCategories.FindNode(sBuilder.ToString());
                                        if (node != null)
                                        {
                                            node.Expand();
                                        }
                                    }
                                }

                                // If the start id never appears in the list and is not the area
                                // itself, the area is left unticked. In the example above, area A
                                // is looked up as "P3/P2/A".
                                if (boolChk || strClientParentId == m[f].ToString())
                                {
                                    if (sBuilder.ToString() != "")
                                    {
                                        sBuilder.Append("/");
                                    }
                                    sBuilder.Append(m[f].ToString());
                                    // FindNode matches the '/'-joined chain of node values from
                                    // the root; it returns null when no such node is loaded, and
                                    // then the box stays unticked.
                                    TreeNode fnode = tvCategories.FindNode(sBuilder.ToString());

                                    if (fnode != null)
                                    {
                                        fnode.Checked = true;
                                    }
                                }
                            }

                        }
                    }
                }
                catch (OdbcException Ex)
                {
                    // Only ODBC errors are caught and logged here; the finally block runs in any
                    // case.
                    exp.WriteToLog("ViewAreaTreeImage_Page_Load()", Ex.ToString());
                }
                finally
                {
                    // Closes the connection that the preselection loop may have left open, and
                    // marks every response as already expired and no-cache so the browser fetches
                    // the tree again.
                    if (conn.State == ConnectionState.Open)
                    {
                        conn.Close();
                    }
                    Response.Buffer = true;
                    Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
                    Response.Expires = 0;
                    Response.CacheControl = "no-cache";
                }
        }

            /// <summary>
            /// Works out the one area to show as the root and adds it as a collapsed,
            /// populate-on-demand node. The root's parent and level come either from the user's
            /// mapped areas or, when those include the fixed id, from fixed values. Nothing is
            /// added when dtUserArea is null or empty.
            /// </summary>
            public void PopulateTree(DataTable dtUserArea)
            {
                DataTable areatab = new DataTable();
                Hashtable hashAreaNodes = new Hashtable();
                DataSet ds = new DataSet();
                bool blnClient = false;
                
                string parentId=string.Empty;
                string levelId=string.Empty;
                
                    Session["ErrorPosition"] = "Before  Connection object";
             if (Session["ClientId"] != null)
                    {
                        string strCId = Session["ClientId"].ToString() ;
                        if (!string.IsNullOrEmpty(strCId))
                        {
                            intClientId = Convert.ToInt32(Session["ClientId"]);
                        }
                    }
                try
                {

                   
                    
                    OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].ToString());

                    Session["ErrorPosition"] = "After  Connection object";
                    // Everything below, the root node included, depends on the user having at
                    // least one mapped area.
                    if (dtUserArea != null && dtUserArea.Rows.Count > 0)
                    {
                        string strAreaIdList = string.Empty;
                        
                        for (int i = 0; i < dtUserArea.Rows.Count; i++)
                        {
                            // If any mapped area is the fixed id, the loop stops and fixed parent
                            // and level values are used instead; ids gathered before the break are
                            // discarded.
                            if (dtUserArea.Rows[i][0].ToString() == "000000000000001")
                            {
                                blnClient = true;
                                break;
                            }
                            // Builds a quoted list such as "'A1','A2',"; the trailing comma is
                            // removed just below, giving "'A1','A2'".
                            strAreaIdList = strAreaIdList + "'" + EscapeSql(dtUserArea.Rows[i][0]) + "'" + ",";
                        }
                        if (!blnClient)
                        {
                            strAreaIdList = strAreaIdList.Remove(strAreaIdList.Length - 1, 1);

                            //To Find area's levelid
                            conn.Open();
                            // Level one above the shallowest mapped area, padded with nine zeros:
                            // a minimum LevelId of 3 gives '000000000' + '2' = '0000000002'. Only
                            // the single-area root query below uses it.
                            strQuery = @"select ('000000000'+ cast(min(LevelId)- 1 as varchar)) as LevelId  from AREATREE,SUBGROUPMASTER where AREATREE.AreaId = SUBGROUPMASTER.Id and AreaId in ("
                                   + strAreaIdList + ")";
                            OdbcCommand cmdSelRslt = new OdbcCommand(strQuery, conn);
                            object minLevelid = cmdSelRslt.ExecuteScalar();
                            string levelid = string.Empty;
                            // A null or DBNull result leaves levelid empty.
                            if (minLevelid != null && minLevelid != DBNull.Value)
                            {
                                levelid = Convert.ToString(minLevelid);
                            }
                            conn.Close();

                            // Sorted by level, so row 0 is the shallowest mapped area; its
                            // ParentId becomes the root area.
                            strQuery = @"select LevelId,ParentId,AreaId,Name from AREATREE,SUBGROUPMASTER where AREATREE.AreaId = SUBGROUPMASTER.Id and AreaId in ("
                                           + strAreaIdList + ") order by levelid";
                            conn.Open();
                            OdbcDataAdapter adptArea = new OdbcDataAdapter(strQuery, conn);
                            DataSet dsTemp = new DataSet();
                            DataTable dtArea = new DataTable();
                            adptArea.SelectCommand.CommandTimeout = 0;
                            adptArea.Fill(dsTemp);
                            String strParentId = string.Empty;
                            if (dsTemp != null && dsTemp.Tables.Count > 0 && dsTemp.Tables[0].Rows.Count > 0)
                            {
                                dtArea = dsTemp.Tables[0];
                                strParentId = dtArea.Rows[0]["ParentId"].ToString();
                            }
                            conn.Close();
                            parentId = strParentId;
                            levelId = levelid;
                        }
                        else
                        {
                            parentId = "000000000000001";
                            levelId="0000000001";
                        }
                        strQuery = string.Empty;
                        // True only on pages outside the multi-area list; there the root must
                        // match both the parent id and the computed level.
                        if (strIsMultiArea == "" && string.IsNullOrEmpty(strIsMultiArea))
                        {
                            strQuery = "select LevelId,ParentId,AreaId,Name from AREATREE,SUBGROUPMASTER where AREATREE.AreaId = SUBGROUPMASTER.Id and AreaId ='" + EscapeSql(parentId) + "' and LevelId = '" + EscapeSql(levelId) + "'";
                        }
                        else if (IsMultiClient)
                        {
                            strQuery = "exec prGetParentIds " + intClientId;
                            conn.Open();
                            OdbcCommand objCmd = new OdbcCommand(strQuery, conn);
                            object objRes = objCmd.ExecuteScalar();
                            conn.Close();
                            strQuery = "select LevelId,ParentId,AreaId,Name from AREATREE,SUBGROUPMASTER where AREATREE.AreaId = SUBGROUPMASTER.Id and AreaId ='" + EscapeSql(objRes) + "'";
                        }
                        else
                        {
                            strQuery = "select LevelId,ParentId,AreaId,Name from AREATREE,SUBGROUPMASTER where AREATREE.AreaId = SUBGROUPMASTER.Id and AreaId ='" + EscapeSql(parentId) + "'";
                        }
                        // Fill opens the connection itself when it is closed and closes it again
                        // afterwards.
                        OdbcDataAdapter adptAreaTree = new OdbcDataAdapter(strQuery, conn);
                        adptAreaTree.SelectCommand.CommandTimeout = 0;
                        ds = new DataSet();
                        adptAreaTree.Fill(ds);
                            areatab= null  ;
                        areatab = ds.Tables[0];
                        Session["ErrorPosition"] = "After  Fill object";
                        // Only the first row becomes the root, because the node count is no longer
                        // zero after it is added; the hash table is filled but only cleared
                        // afterwards.
                        foreach (DataRow row in areatab.Rows)
                        {
                            int intLevelId = Convert.ToInt32(row["LevelId"]);
                            string strParentID = Convert.ToString(row["ParentId"]);
                            string strAreaID = Convert.ToString(row["AreaId"]);
                            string strAreaName = Convert.ToString(row["Name"]);

                            Session["ErrorPosition"] = "Before  treeNode object";
                            // Adding first root node
                            if (tvCategories.Nodes.Count == 0)
                            {
                                TreeNode treeNode = new TreeNode(strAreaName, strAreaID);
                                hashAreaNodes.Add(intLevelId.ToString() + strAreaID, treeNode);
                                tvCategories.Nodes.Add(treeNode);
                                Session["ErrorPosition"] = "After  Add node object";
                                // Marks the root as having unloaded children, so expanding it
                                // raises tvCategories_TreeNodePopulate.
                                treeNode.PopulateOnDemand = true;
                                treeNode.Collapse();
                            }
                        }
                        hashAreaNodes.Clear();

                        // For UserReportingDetails an extra top-level node is added whose value is
                        // empty, so ticking it passes an empty id.
                        if (Request.QueryString["parentName"] == "UserReportingDetails")
                        {
                            TreeNode defaultNode = new TreeNode("BLANK AREA", "");
                            tvCategories.Nodes.Add(defaultNode);
                        }

                        Session["ErrorPosition"] = "After  PopulateTree ending";
                    }
                }
                catch (Exception Ex)
                {
                    exp.WriteToLog("ViewAreaTreeImage : PopulateTree ", Ex.ToString());
                }
            }

            /// <summary>
            /// Loads the children of the node being expanded, using the node's value as the parent
            /// area id. The query depends on the mode fields that Page_Load sets on every request.
            /// Unlike PopulateTree, a database error here is not caught.
            /// </summary>
            protected void tvCategories_TreeNodePopulate(object sender, TreeNodeEventArgs e)
            {
                TreeNode currNode = e.Node;
                String parentId = currNode.Value;
                DataTable areatab = new DataTable();
                DataSet ds = new DataSet();

                // Gets the connectionString Object.
                OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].ToString());

                Session["ErrorPosition"] = "After  Connection object";

                string strareatree;
                if (strIsMultiArea == "true")
                {
                    if (IsMultiClient)
                    {
                        // Multi-client children come from a stored procedure given the parent id
                        // and the login id.
                        strareatree = "exec pr_GetAreaTreeOfClientId '" + EscapeSql(parentId) + "','" + EscapeSql(strUserID) + "'";
                    }
                    else
                    {
                        strareatree = "select LevelId,ParentId,AreaId,Name from AREATREE,SUBGROUPMASTER where AREATREE.AreaId = SUBGROUPMASTER.Id and ParentId ='" + EscapeSql(parentId) + "'";
                    
                    }
                }
                else
                {
                  // Without multi-area mode, the children are limited to the user's scope: areas
                  // whose AreaParentList contains one of the user's mapped area ids (a LIKE
                  // substring match), together with the direct parents of the mapped areas,
                  // filtered to rows whose parent is the expanded node.
                  strareatree = "select * from " +
                                    "(select LevelId,ParentId,areatree.AreaId,Name from Subgroupmaster,areatree, areaparentlist," +
                                    "(select UserAreaId from UserAreaMapping where UserId = '" + EscapeSql(Session["UserId"]) + "' ) as a" +
                                    " where AreaParentId like '%' + a.UserAreaId + '%' and areatree.areaid = areaparentlist.areaid and subgroupmaster.id = areatree.areaid" +
                                    " union" +
                                   " select distinct LevelId, ParentId, areatree.AreaId,Name from Subgroupmaster,areatree where " +
                                   " areaid in (select parentid from areatree where areaid in (select UserAreaId from UserAreaMapping where UserId = '" + EscapeSql(Session["UserId"]) +
                                   "') ) and subgroupmaster.id = areatree.areaid) as a where a.parentId ='" + EscapeSql(parentId) + "'";
                
                }
                OdbcDataAdapter adptAreaTree = new OdbcDataAdapter(strareatree, conn);
                adptAreaTree.SelectCommand.CommandTimeout = 0;
                Session["ErrorPosition"] = "After  adptAreaTree object";
                adptAreaTree.Fill(ds, "AreaTree");
                areatab = ds.Tables["AreaTree"];
                Session["ErrorPosition"] = "After  Fill object";
                // Fill creates the named table, so the table is only missing if Fill throws.
                if (areatab != null)
                {
                    foreach (DataRow Row in areatab.Rows)
                    {

                        int intLevelId = Convert.ToInt32(Row["LevelId"]);
                        string strParentID = Convert.ToString(Row["ParentId"]);
                        string strAreaID = Convert.ToString(Row["AreaId"]);
                        string strAreaName = Convert.ToString(Row["Name"]);

                        Session["ErrorPosition"] = "Before  treeNode object";
                        TreeNode treeNode = new TreeNode(strAreaName, strAreaID);
                        currNode.ChildNodes.Add(treeNode);
                        Session["ErrorPosition"] = "After  Childrean node object";

                        // Nodes below level 7 can be expanded further; level 7 and deeper are
                        // added as leaves with no expand control.
                        if (intLevelId < 7)
                        {
                            treeNode.PopulateOnDemand = true;
                            treeNode.Collapse();
                        }

                    }
                }
            }
            /// <summary>
            /// Runs when a box is ticked or cleared on the pages that hide Add. It records the last
            /// checked node in the session, checks whether that area has child areas, and either
            /// rejects the choice for CustomerDetails or registers toCheck(). It uses the
            /// page-level conn, which is why OnLoad waits until Page_Load has created it.
            /// </summary>
            protected void tvCategories_CheckChanged(object sender, EventArgs e)
            {
                int result = 0;
                foreach (TreeNode node in tvCategories.CheckedNodes)
                {
                    // After the loop, only the last checked node's text and id are kept in the
                    // session; result holds how many nodes are checked.
                    result++;

                    Session["popareaname"] = node.Text;
                    Session["popareaid"] = node.Value;
                }
                 {
                    {

                        string iNodeId;
                        // When every box has been cleared, the session keeps its earlier values
                        // and no script is registered.
                        if (result > 0)
                        {
                            // Any single AREATREE row with this area as parent is enough to treat
                            // the area as having children.
                            OdbcCommand cmd = new OdbcCommand("SELECT AREAID FROM AREATREE WHERE PARENTID='" + EscapeSql(Session["popareaid"]) + "'", conn);
                            conn.Open();
                            object objVal = cmd.ExecuteScalar();
                            if (objVal != null && objVal != DBNull.Value)
                            {
                                // Session["parentForm"] holds the parentName query value stored by
                                // Page_Load.
                                if ((string)Session["parentForm"] == "CustomerDetails")
                                {
                                    lblErrorMsg .Text = "Select Only Child Node";
                                    foreach (System.Web.UI.WebControls.TreeNode n in tvCategories.CheckedNodes)
                                    {
                                        n.Checked = false;
                                        // The break means only the first checked node is unticked,
                                        // even when several are checked.
                                        break;
                                    }                                  
                                }
                                else
                                {
                                    // The script is registered under the key "alert" for this
                                    // type, so registering it more than once in a request adds it
                                    // only once.
                                    ClientScript.RegisterStartupScript(this.GetType(), "alert", "toCheck();", true);
                                    
                                }
                            }
                            else
                            {
                                ClientScript.RegisterStartupScript(this.GetType(), "alert", "toCheck();", true);                               
                            }
                            conn.Close();
                        }
                        
                    }
                }
            }

            /// <summary>
            /// Has no body, so selecting a node's text runs no server code here.
            /// </summary>
            protected void tvCategories_SelectedNodeChanged(object sender, EventArgs e)
            {
            }


            /// <summary>
            /// Joins every checked node, in CheckedNodes order, into comma-separated names and ids.
            /// For example, ticking North (id 11) and South (id 12) stores "North,South" and
            /// "11,12". toCheck() is registered even when nothing is checked, and in that case the
            /// session values stay unchanged.
            /// </summary>
            protected void btnAdd_Click(object sender, EventArgs e)
            {
                String nSelected = "";
                String iSelected = "";
                String nNodeName = string.Empty;
                String iSelectNodeId = string.Empty;
                if (tvCategories.CheckedNodes.Count > 0)
                {
                    foreach (TreeNode node in tvCategories.CheckedNodes)
                    { 
                         nNodeName = node.Text.ToString();
                         iSelectNodeId = node.Value.ToString();
                        // A node with empty text leaves nSelected empty, so the next node replaces
                        // its id instead of being appended after it.
                        if (string.IsNullOrEmpty(nSelected))
                        {
                            nSelected = nNodeName;
                            iSelected = iSelectNodeId;
                        }
                       
                    else
                    {

                     
                        nSelected = nSelected + "," +nNodeName;
                        iSelected = iSelected + ","+iSelectNodeId;
                    }
                           

                    }
                    Session["popareaname"] = nSelected;
                    Session["popareaid"] = iSelected;
                }
                ClientScript.RegisterStartupScript(this.GetType(), "alert", "toCheck();", true);
            }

            //and it is triggered whenever a tree node is checked/unchecked.
         protected void tvCategories_TreeNodeCheckChanged(object sender, TreeNodeEventArgs e)
        {
        }
    }
