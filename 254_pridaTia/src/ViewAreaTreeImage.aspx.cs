/*
 * Serves a page that shows the area hierarchy as a checkbox tree and hands the areas the user
 * picks back through session state. Page_Load first checks the user's rights to this page's URL;
 * if they are denied, it hides the tree and every handler returns at once. Otherwise it reads the
 * user's mapped areas, and PopulateTree adds one starting node. tvCategories_TreeNodePopulate then
 * loads each node's children from the database when that node is expanded. On first load, ids
 * passed in AreaId are pre-checked by expanding their ancestor path. A checkbox change or the Add
 * button writes the chosen names and ids to Session["popareaname"] and Session["popareaid"] and
 * registers the client script toCheck().
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Text;

namespace pridaTia
{
    /// <summary>
    /// Implements IRequiresSessionState, so the handler gets read-write session access. Every
    /// method here depends on it for login, user, client and selection values.
    /// </summary>
    public class ViewAreaTreeImage : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        protected UserControl_RedirectToLogin ucId;
        protected Label lblErrorMsg;
        protected TreeView tvCategories;
        protected Button btnAdd;
        protected HtmlForm form1;

        /// <summary>
        /// Connection shared by Page_Load, PopulateTree and tvCategories_CheckChanged, each of
        /// which opens and closes it. tvCategories_TreeNodePopulate replaces it with a new
        /// connection.
        /// </summary>
        OdbcConnection conn;
        string connectionString;
        /// <summary>
        /// Stays false unless the page name is one of the five multi-area names and the settings
        /// table says otherwise. It is recomputed on every request, since each request gets a new
        /// page instance.
        /// </summary>
        bool IsMultiClient;
        /// <summary>
        /// Filled by PopulateTree from Session["ClientId"]. Page_Load's pre-check loop runs after
        /// PopulateTree, so the value is already set when prGetParentIds receives it there.
        /// </summary>
        int intClientId;
        OdbcCommand cmd;
        OdbcCommand mycmd;
        OdbcConnection conUrl;
        OdbcCommand cm;
        OdbcCommand cmdUrl;
        OdbcDataAdapter GloballyDa;
        /// <summary>
        /// Set by the access check in Page_Load. Each event handler tests it first, because a
        /// denied request keeps running through the page lifecycle.
        /// </summary>
        bool blnAccessDenied = false;

        Export exp = new Export();
        GenClass objGen = new GenClass();

        /// <summary>
        /// Set to "true" only for the five multi-area page names. Both PopulateTree and
        /// tvCategories_TreeNodePopulate use it to choose which area query to run.
        /// </summary>
        string strIsMultiArea = string.Empty;
        string strPageName = string.Empty;
        string strUserID = string.Empty;
        string strQuery = string.Empty;
        string strClientParentId = string.Empty;
        string query = string.Empty;
        string parentID = string.Empty;
        /// <summary>
        /// Overwritten with each row's ParentId while nodes are built, so it ends up holding the
        /// last row's value.
        /// </summary>
        protected string nodeParent = string.Empty;
        /// <summary>
        /// Both builders are replaced with fresh ones before each IN-clause query is built.
        /// </summary>
        StringBuilder query1 = new StringBuilder();
        StringBuilder queryParam = new StringBuilder();
        /// <summary>
        /// Read once from app settings. A missing key converts to false, and the value decides
        /// which login page a failed access check redirects to.
        /// </summary>
        bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        TreeNode tn = new TreeNode();
        DataTable dt = new DataTable();
        DataSet ds = new DataSet();
        DataTable dtTemp = new DataTable();
        DataSet dsTemp = new DataSet();

        protected System.Web.Profile.DefaultProfile Profile
        {
            get { return ((System.Web.Profile.DefaultProfile)(this.Context.Profile)); }
        }
        protected ASP.global_asax ApplicationInstance
        {
            get { return ((ASP.global_asax)(this.Context.ApplicationInstance)); }
        }

        /// <summary>
        /// Calls Redirect on the login user control as soon as that control initialises.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }

        // Mono's TreeView raises TreeNodeCheckChanged while it loads the posted boxes, before Page_Load has
        // opened conn and wired tvCategories_CheckChanged: a tick seen then is handled once Page_Load has run,
        // on the pages whose Add button Page_Load hides (those it wires the handler for).
        bool blnTicked;
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // This anonymous handler is attached on every request, before Page_Load decides
            // whether the real handler is wired.
            tvCategories.TreeNodeCheckChanged += delegate { blnTicked = true; };
        }
        protected override void OnLoad(EventArgs e)
        {
            // Calling base.OnLoad first lets the Load handlers finish, so btnAdd.Visible already
            // reflects the page name and conn exists when the deferred handler uses it. On a
            // denied request btnAdd is hidden, but the handler then returns immediately.
            base.OnLoad(e);
            if (blnTicked && !btnAdd.Visible)
                tvCategories_CheckChanged(tvCategories, e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            string strUrl;
            try
            {
                // A separate connection is used only for the access-rights check and is closed
                // before the tree work starts.
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                // The path has every "/" removed before it is compared with CONTROLMASTER.Url, so
                // "/ViewAreaTreeImage.aspx" is looked up as "ViewAreaTreeImage.aspx".
                strUrl = HttpContext.Current.Request.FilePath;

                if (conUrl.State == System.Data.ConnectionState.Closed)
                {
                    conUrl.Open();
                }
                // Returns a row only when the user has an access-rights entry for the control
                // registered under this URL.
                query = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(query, conUrl);

                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)(Session["LoginId"]);
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = (strUrl.Replace("/", ""));

                cmdUrl = new OdbcCommand(("select Id from CONTROLMASTER where Url = ?"), conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = (strUrl.Replace("/", ""));

                // Access is denied only when the URL is registered but the user has no right to
                // it. A URL missing from CONTROLMASTER is let through.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    blnAccessDenied = true;
                    // Redirect with false does not end the response, and CompleteRequest does not
                    // stop this method either. The code below therefore still runs and relies on
                    // blnAccessDenied.
                    Response.Redirect("Menu.aspx", false);

                    this.Context.ApplicationInstance.CompleteRequest();
                    exp.WriteToLog("SelsalixAuditLog.aspx.cs :Page Load ", "User do not have access rights");
                }
                else
                {
                    exp.WriteToLog("SelsalixAuditLog.aspx.cs :Page Load ", "User have access rights");
                }



                conUrl.Close();
                exp.WriteToLog("ViewAreaTreeImage.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any failure during the check sends the user to a login page chosen by the
                // IsOktaLogin setting.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("ViewAreaTreeImage.aspx.cs :Page Load ", ex.ToString());
            }

            // A denied user gets no tree and no Add button, and all loading below is skipped.
            if (blnAccessDenied)
            {
                tvCategories.Visible = false;
                btnAdd.Visible = false;
                return;
            }

            connectionString = ConfigurationManager.AppSettings["ConnectionString"].ToString();
            conn = new OdbcConnection(connectionString);
            // parentName and Id must be in the query string, and Session["LoginId"] must be set.
            // Otherwise ToString throws here, outside any try block.
            Session["parentForm"] = Request.QueryString["parentName"].ToString();
            parentID = Request.QueryString["Id"].ToString();
            strUserID = Session["LoginId"].ToString();
            string sa = string.Empty;
            // AreaId may hold several comma-separated area ids. Each one is pre-checked in the
            // region below.
            if (Request.QueryString["AreaId"] != null && Request.QueryString["AreaId"] != "")
            {
                sa = Request.QueryString["AreaId"];
            }
            if (Request.QueryString["parentName"] != null && Request.QueryString["parentName"] != "")
            {
                strPageName = Request.QueryString["parentName"];
            }
            try
            {
                // These five pages turn on multi-area mode. The IsMultiClient setting must hold
                // text that parses as a boolean.
                if (strPageName == "UserDetails" || strPageName == "ItemLink" || strPageName == "CustomerLink" || strPageName == "SelsalixMiniVisitFrequencyComplianceReport" || strPageName == "SelsalixMiniBeatComplianceReport")
                {
                    strQuery = "select Name from settings where id='IsMultiClient'";
                    string strResult = objGen.ReturnScaler(connectionString, strQuery);
                    if (!string.IsNullOrEmpty(strResult))
                    {
                        IsMultiClient = Convert.ToBoolean(strResult);
                    }
                    strIsMultiArea = "true";
                }
                // Without multi-client mode and an Id value, the fixed root area id is used.
                if (IsMultiClient == false && (string.IsNullOrEmpty(parentID)))
                {
                    parentID = "000000000000001";
                }
                // Pages outside this list, DistributorReOrderReport included, lose the Add button.
                // On those pages each tick is handled at once by tvCategories_CheckChanged
                // instead.
                if (strPageName != "UserDetails" && strPageName != "DistributorReOrderReport" && strPageName != "ItemLink" && strPageName != "CustomerLink" && strPageName != "SelsalixMiniVisitFrequencyComplianceReport" && strPageName != "SelsalixMiniBeatComplianceReport")
                {
                    btnAdd.Visible = false;
                    tvCategories.TreeNodeCheckChanged += new TreeNodeEventHandler(tvCategories_CheckChanged);
                }
                if (!(this.Page.IsPostBack))
                {
                    tvCategories.Attributes.Add("onClick", "CheckboxClicked(event)");
                    conn.Open();
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    DataSet ds = new DataSet();
                    // Loads the ids of the areas mapped to Session["UserId"]. PopulateTree uses
                    // them to decide where the tree starts.
                    string str = "select userareaid from UserAreamapping where userid = ?";
                    cmd = new OdbcCommand();
                    cmd = new OdbcCommand(str, conn);
                    cmd.Parameters.Add(new OdbcParameter("userid", OdbcType.VarChar)).Value = (string)Session["UserId"];

                    OdbcDataAdapter da = new OdbcDataAdapter();
                    da.SelectCommand = cmd;
                    da.Fill(ds);
                    DataTable dtUserArea = null;
                    // dtUserArea stays null when the user has no mapping. PopulateTree then adds
                    // no node at all.
                    if ((ds != null) && (ds.Tables.Count > 0) && (ds.Tables[0].Rows.Count > 0))
                    {
                        dtUserArea = ds.Tables[0];
                    }
                    // The connection is closed here because PopulateTree opens it with a plain
                    // Open, which would throw on a connection that is already open.
                    conn.Close();
                    // Writes a progress marker into session before each risky step. The same
                    // pattern is repeated throughout the page.
                    Session["ErrorPosition"] = "Before  PopulateTree()";
                    PopulateTree(dtUserArea);

                    #region CodeToCheckAutomaticallyForUserMapping
                    if (sa != "")
                    {
                        string b;
                        b = sa;
                        string[] c;
                        c = b.Split(',');
                        // Each requested id is handled on its own: its ancestor list is read, the
                        // client root is found in that list, the path from the root is expanded,
                        // and the node itself is checked.
                        for (int j = 0; j < c.Length; j++)
                        {
                            if (conn.State == System.Data.ConnectionState.Closed)
                            {
                                conn.Open();
                            }
                            string result;
                            result = string.Empty;
                            strQuery = "select areaparentid from areaparentlist where areaid= ?";
                            cmd = new OdbcCommand(strQuery, conn);
                            cmd.Parameters.Add(new OdbcParameter("areaid", OdbcType.VarChar)).Value = c[j].ToString();
                            // A timeout of 0 makes the command wait without limit.
                            cmd.CommandTimeout = 0;
                            object oAreaParentId = cmd.ExecuteScalar();
                            if (oAreaParentId != null && oAreaParentId != DBNull.Value)
                            {
                                result = oAreaParentId.ToString();
                            }
                            // This removes the trailing comma. An empty result, when no row is
                            // found, is left empty, so only the root itself can be checked below.
                            if (result != "")
                                result = result.Substring(0, (result.Length - 1));
                            char[] ch = new Char[1];
                            ch[0] = ',';
                            string[] ancestorIds;
                            ancestorIds = result.Split(ch);
                            // Multi-client users start their path at the parent id that
                            // prGetParentIds returns for the client. Everyone else starts at the
                            // fixed root id.
                            if (IsMultiClient)
                            {
                                if (conn.State == System.Data.ConnectionState.Open)
                                {
                                    conn.Close();
                                }
                                conn.Open();
                                strQuery = "exec prGetParentIds @ClientId=?";
                                OdbcCommand mycmd = new OdbcCommand(strQuery, conn);
                                mycmd.CommandText = strQuery;

                                mycmd.Parameters.Add(new OdbcParameter("@ClientId", OdbcType.Int)).Value = intClientId;

                                object obj = mycmd.ExecuteScalar();
                                strClientParentId = obj.ToString();
                            }
                            else
                            {
                                strClientParentId = "000000000000001";
                            }
                            StringBuilder nodePath = new StringBuilder();
                            bool blnIsFirstChecknode = false;
                            // The ancestors are walked from the last entry down to index 1, so
                            // index 0 is never added to the path. Entries are skipped until the
                            // client root appears, and from there each id is appended. For
                            // example, "X,P,R" with R as the root gives "R" and then "R/P". Each
                            // node found is expanded before the next, longer path is looked up.
                            for (int i = ancestorIds.Length - 1; i > 0; i--)
                            {
                                if (ancestorIds[i].ToString() == strClientParentId)
                                {
                                    blnIsFirstChecknode = true;
                                }
                                if (blnIsFirstChecknode == true)
                                {
                                    if (nodePath.ToString() == "")
                                    {
                                        nodePath.Append(ancestorIds[i].ToString());
                                    }
                                    else
                                    {
                                        nodePath.Append("/");
                                        nodePath.Append(ancestorIds[i].ToString());
                                    }
                                    tn = tvCategories.FindNode(nodePath.ToString());
                                    if (tn != null)
                                    {
                                        tn.Expand();
                                    }
                                }
                            }

                            // The node is checked only when the root was found among its
                            // ancestors, or when the area is the root itself. In the second case
                            // nodePath is empty, so the lookup path is just the id. Following the
                            // example above, the node checked is "R/P/" plus the id.
                            if (blnIsFirstChecknode == true || strClientParentId == c[j].ToString())
                            {
                                if (nodePath.ToString() != "")
                                {
                                    nodePath.Append("/");
                                }
                                nodePath.Append(c[j].ToString());
                                tn = tvCategories.FindNode(nodePath.ToString());
                                if (tn != null)
                                {
                                    tn.Checked = true;
                                }
                            }
                        }
                    }
                    #endregion
                }
            }
            catch (OdbcException odbcex)
            {
                exp.WriteToLog("ViewAreaTreeImage_Page_Load()", odbcex.ToString());
            }
            finally
            {
                if (conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                }

                // Buffers the output and marks it already expired and uncacheable, so the browser
                // asks for a fresh tree each time.
                Response.Buffer = true;
                Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1d);
                Response.Expires = 0;
                Response.CacheControl = "no-cache";
            }
        }

        /// <summary>
        /// Adds the tree's single starting node for the user, with children loaded on demand. A
        /// user mapped to the root id starts at the root, level "0000000001". Other users start at
        /// the parent of their highest mapped area, found through the area tree tables.
        /// </summary>
        public void PopulateTree(DataTable dtUserArea)
        {
            Hashtable arrlist = new Hashtable();
            bool blnIsAdmin = false;
            parentID = string.Empty;
            string levelId = string.Empty;
            Session["ErrorPosition"] = "Before  Connection object";
            if (Session["ClientId"] != null)
            {
                string ClientId = Session["ClientId"].ToString();
                if (!string.IsNullOrEmpty(ClientId))
                {
                    intClientId = Convert.ToInt32(Session["ClientId"]);
                }
            }
            try
            {
                Session["ErrorPosition"] = "After  Connection object";
                if ((dtUserArea != null) && (dtUserArea.Rows.Count > 0))
                {
                    string areaId = string.Empty;
                    for (int i = 0; i < dtUserArea.Rows.Count; i++)
                    {
                        // A mapping to the root id makes the user an admin, and the loop stops at
                        // that row.
                        if (dtUserArea.Rows[i][0].ToString() == "000000000000001")
                        {
                            blnIsAdmin = true;
                            break;
                        }
                        // Builds a quoted list that is later cut back into ids. For rows A and B
                        // this gives "'A','B',". Removing the trailing comma and the quotes leaves
                        // "A,B", which splits into ["A","B"].
                        areaId += "'" + dtUserArea.Rows[i][0] + "',";
                    }
                    if (blnIsAdmin == false)
                    {
                        areaId = areaId.Remove(areaId.Length - 1, 1);
                        conn.Open();
                        // cmd must be the new command before NewMethodInclause runs, because that
                        // method adds its parameters to the cmd field.
                        cmd = new OdbcCommand();

                        query1 = new StringBuilder();
                        queryParam = new StringBuilder();
                        areaId = areaId.Replace("'", "");
                        char[] ch = new Char[1];
                        ch[0] = ',';
                        string[] areaIds;
                        areaIds = areaId.Split(ch);
                        NewMethodInclause(queryParam, areaIds, "AreaId", OdbcType.VarChar);

                        // Takes the smallest LevelId among the user's areas, subtracts one and
                        // prefixes nine zeros. A minimum level of 3 gives "0000000002", the level
                        // of the parent node the tree starts from.
                        query1.AppendLine(" select ('000000000'+ cast(min(LevelId)- 1 as varchar)) as LevelId  from AREATREE,SUBGROUPMASTER where AREATREE.AreaId = SUBGROUPMASTER.Id and AreaId in (");
                        query1.AppendLine(queryParam.ToString().TrimEnd(','));
                        query1.AppendLine(")");

                        cmd.CommandText = query1.ToString();
                        cmd.Connection = conn;
                        object obj = cmd.ExecuteScalar();
                        string levelid;
                        levelid = string.Empty;
                        if (obj != null && obj != DBNull.Value)
                        {
                            levelid = Convert.ToString(obj);
                        }

                        conn.Close();
                        conn.Open();
                        cmd = new OdbcCommand();

                        query1 = new StringBuilder();
                        queryParam = new StringBuilder();
                        char[] ch1 = new Char[1];
                        ch1[0] = ',';
                        string[] str;
                        str = areaId.Split(ch1);
                        NewMethodInclause(queryParam, str, "AreaId", OdbcType.VarChar);

                        // The user's own areas are fetched ordered by level, so the first row is
                        // one at the lowest level. That row's ParentId becomes the starting node.
                        // When there are no rows, parentID stays empty.
                        query1.AppendLine(" select LevelId,ParentId,AreaId,Name from AREATREE,SUBGROUPMASTER where AREATREE.AreaId = SUBGROUPMASTER.Id and AreaId in (");
                        query1.AppendLine(queryParam.ToString().TrimEnd(','));
                        query1.AppendLine(") order by levelid ");


                        cmd.CommandText = query1.ToString();
                        cmd.Connection = conn;
                        GloballyDa = new OdbcDataAdapter(cmd);
                        dsTemp = new DataSet();
                        dtTemp = new DataTable();

                        GloballyDa.Fill(dsTemp);

                        string areaparentId = string.Empty;
                        if ((dsTemp != null) && (dsTemp.Tables.Count > 0) && (dsTemp.Tables[0].Rows.Count > 0))
                        {
                            dtTemp = dsTemp.Tables[0];
                            areaparentId = dtTemp.Rows[0]["ParentId"].ToString();
                        }
                        conn.Close();
                        parentID = areaparentId;
                        levelId = levelid;
                    }
                    else
                    {
                        parentID = "000000000000001";
                        levelId = "0000000001";
                    }
                    string parentId = string.Empty;
                    string lvlId = string.Empty;
                    int intIsAdmin = 1;
                    strQuery = string.Empty;
                    // The default mode looks the start node up by both area id and level.
                    // Multi-area pages match on the area id alone, which intIsAdmin = 0 selects
                    // below.
                    if ((strIsMultiArea == string.Empty) && (string.IsNullOrEmpty(strIsMultiArea)))
                    {
                        strQuery = "select LevelId,ParentId,AreaId,Name from AREATREE,SUBGROUPMASTER where AREATREE.AreaId = SUBGROUPMASTER.Id and AreaId = ? and LevelId = ?";
                        parentId = parentID;
                        lvlId = levelId;
                    }
                    else
                    {
                        intIsAdmin = 0;
                        // Multi-client pages start from the parent id that prGetParentIds returns
                        // for the client, in place of the id computed above.
                        if (IsMultiClient)
                        {
                            if (conn.State == System.Data.ConnectionState.Closed)
                            {
                                conn.Open();
                            }
                            strQuery = "exec prGetParentIds @ClientId=?";
                            cmd = new OdbcCommand(strQuery, conn);
                            cmd.CommandText = strQuery;
                            cmd.Parameters.Add(new OdbcParameter("@ClientId", OdbcType.Int)).Value = intClientId;
                            object obj = cmd.ExecuteScalar();
                            strQuery = "select LevelId,ParentId,AreaId,Name from AREATREE,SUBGROUPMASTER where AREATREE.AreaId = SUBGROUPMASTER.Id and AreaId = ?";
                            parentId = obj.ToString();
                        }
                        else
                        {
                            strQuery = "select LevelId,ParentId,AreaId,Name from AREATREE,SUBGROUPMASTER where AREATREE.AreaId = SUBGROUPMASTER.Id and AreaId = ?";
                            parentId = parentID;
                        }


                    }
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    mycmd = new OdbcCommand();
                    mycmd = new OdbcCommand(strQuery, conn);
                    if (intIsAdmin == 1)
                    {
                        mycmd.Parameters.Add(new OdbcParameter("AreaId", OdbcType.VarChar)).Value = parentId;
                        mycmd.Parameters.Add(new OdbcParameter("LevelId", OdbcType.VarChar)).Value = lvlId;
                    }
                    else
                    {
                        mycmd.Parameters.Add(new OdbcParameter("AreaId", OdbcType.VarChar)).Value = parentId;
                    }

                    OdbcDataAdapter adptAreaTree = new OdbcDataAdapter(mycmd);
                    adptAreaTree.SelectCommand.CommandTimeout = 0;
                    ds = new DataSet();
                    adptAreaTree.Fill(ds);
                    dt = null;
                    dt = ds.Tables[0];
                    Session["ErrorPosition"] = "After  Fill object";
                    // Only the first row becomes a node, because later rows find the tree already
                    // non-empty. The node is collapsed and marked for on-demand population, so
                    // tvCategories_TreeNodePopulate fills in its children when it is expanded.
                    foreach (DataRow drName in dt.Rows)
                    {
                        int intLevelId = Convert.ToInt32(drName["LevelId"]);
                        nodeParent = Convert.ToString(drName["ParentId"]);
                        string nodeValue = Convert.ToString(drName["AreaId"]);
                        string nodeText = Convert.ToString(drName["Name"]);
                        Session["ErrorPosition"] = "Before  treeNode object";
                        if (tvCategories.Nodes.Count == 0)
                        {
                            TreeNode treeNode = new TreeNode(nodeText, nodeValue);
                            arrlist.Add(intLevelId.ToString() + nodeValue, treeNode);
                            tvCategories.Nodes.Add(treeNode);
                            Session["ErrorPosition"] = "After  Add node object";
                            treeNode.PopulateOnDemand = true;
                            treeNode.Collapse();
                        }
                    }
                    arrlist.Clear();
                    // The UserReportingDetails page gets an extra top-level "BLANK AREA" node with
                    // an empty value.
                    if ((Request.QueryString["parentName"] == "UserReportingDetails"))
                    {
                        TreeNode treeNode = new TreeNode("BLANK AREA", "");
                        tvCategories.Nodes.Add(treeNode);
                    }
                    Session["ErrorPosition"] = "After  PopulateTree ending";
                }
            }
            catch (Exception ex)
            {
                // Any failure is only logged, and the tree keeps whatever nodes were added before
                // the error.
                exp.WriteToLog("ViewAreaTreeImage : PopulateTree ", ex.ToString());
            }
        }

        /// <summary>
        /// Loads the children of a node when it is expanded. It relies on Page_Load having already
        /// set blnAccessDenied, strIsMultiArea and IsMultiClient for the current request.
        /// </summary>
        protected void tvCategories_TreeNodePopulate(object sender, TreeNodeEventArgs e)
        {
            if (blnAccessDenied)
            {
                return;
            }

            TreeNode parentNode = e.Node;

            string parentId = parentNode.Value;

            dt = new DataTable();
            ds = new DataSet();

            // A new connection is created here. The data adapter's Fill opens and closes it, so no
            // explicit Open is needed.
            conn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"].ToString());
            Session["ErrorPosition"] = "After  Connection object";
            strQuery = string.Empty;
            OdbcCommand cmdAreaTree = new OdbcCommand();
            cmdAreaTree.Connection = conn;
            if (strIsMultiArea == "true")
            {
                if (IsMultiClient)
                {
                    // In multi-area, multi-client mode a stored procedure returns the children for
                    // the node and the login id.
                    strQuery = "exec pr_GetAreaTreeOfClientId ?,?";
                    cmdAreaTree.Parameters.Add(new OdbcParameter("ParentId", OdbcType.VarChar)).Value = parentId;
                    cmdAreaTree.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strUserID;
                }
                else
                {
                    // On multi-area pages without multi-client mode, every child of the node is
                    // returned.
                    strQuery = "select LevelId,ParentId,AreaId,Name from AREATREE,SUBGROUPMASTER where AREATREE.AreaId = SUBGROUPMASTER.Id and ParentId = ?";
                    cmdAreaTree.Parameters.Add(new OdbcParameter("ParentId", OdbcType.VarChar)).Value = parentId;
                }
            }
            else
            {
                // In the default mode, a child is returned only if one of the user's mapped area
                // ids appears in its ancestor list, or if it is the direct parent of a mapped
                // area. A missing Session["UserId"] is sent as DBNull.
                strQuery = "select * from (select LevelId,ParentId,areatree.AreaId,Name from Subgroupmaster,areatree, areaparentlist,(select UserAreaId from UserAreaMapping where UserId = ? ) as a where AreaParentId like '%' + a.UserAreaId + '%' and areatree.areaid = areaparentlist.areaid and subgroupmaster.id = areatree.areaid union select distinct LevelId, ParentId, areatree.AreaId,Name from Subgroupmaster,areatree where areaid in (select parentid from areatree where areaid in (select UserAreaId from UserAreaMapping where UserId = ?) ) and subgroupmaster.id = areatree.areaid) as a where a.parentId = ?";
                cmdAreaTree.Parameters.Add(new OdbcParameter("UserId1", OdbcType.VarChar)).Value = (object)(string)Session["UserId"] ?? DBNull.Value;
                cmdAreaTree.Parameters.Add(new OdbcParameter("UserId2", OdbcType.VarChar)).Value = (object)(string)Session["UserId"] ?? DBNull.Value;
                cmdAreaTree.Parameters.Add(new OdbcParameter("ParentId", OdbcType.VarChar)).Value = parentId;
            }
            cmdAreaTree.CommandText = strQuery;

            OdbcDataAdapter adptAreaTree = new OdbcDataAdapter(cmdAreaTree);
            adptAreaTree.SelectCommand.CommandTimeout = 0;
            Session["ErrorPosition"] = "After  adptAreaTree object";

            adptAreaTree.Fill(ds, "AreaTree");

            dt = ds.Tables["AreaTree"];
            Session["ErrorPosition"] = "After  Fill object";
            if (dt != null)
            {
                foreach (DataRow drName in dt.Rows)
                {
                    int intLevelId = Convert.ToInt32(drName["LevelId"]);
                    nodeParent = Convert.ToString(drName["ParentId"]);
                    string nodeValue = Convert.ToString(drName["AreaId"]);
                    string nodeText = Convert.ToString(drName["Name"]);
                    Session["ErrorPosition"] = "Before  treeNode object";
                    TreeNode treeNode = new TreeNode(nodeText, nodeValue);
                    parentNode.ChildNodes.Add(treeNode);
                    Session["ErrorPosition"] = "After  Childrean node object";
                    // Only children below level 7 can be expanded further. A level-6 child gets an
                    // expand marker, while a level-7 child stays a leaf.
                    if (intLevelId < 7)
                    {
                        treeNode.PopulateOnDemand = true;
                        treeNode.Collapse();
                    }
                }
            }
        }

        /// <summary>
        /// Handles a single tick on pages without the Add button. It stores the name and id of the
        /// last node in CheckedNodes order, then checks whether that area has any child in
        /// AREATREE. With nothing checked, it does nothing.
        /// </summary>
        protected void tvCategories_CheckChanged(object sender, EventArgs e)
        {
            if (blnAccessDenied)
            {
                return;
            }
            int checkedNodeCount = 0;
            foreach (TreeNode node in tvCategories.CheckedNodes)
            {
                checkedNodeCount = checkedNodeCount + 1;
                Session["popareaname"] = node.Text;
                Session["popareaid"] = node.Value;
            }
            if (checkedNodeCount > 0)
            {
                strQuery = "SELECT AREAID FROM AREATREE WHERE PARENTID= ?";
                cmd = new OdbcCommand(strQuery, conn);
                cmd.Parameters.Add(new OdbcParameter("PARENTID", OdbcType.VarChar)).Value = (string)(Session["popareaid"]);
                if (conn.State == System.Data.ConnectionState.Closed)
                {
                    conn.Open();
                }
                object oChild = cmd.ExecuteScalar();
                // On CustomerDetails an area that has children is refused: a message is shown and
                // the first checked node is unchecked. Every other case runs toCheck().
                if (oChild != null && oChild != DBNull.Value)
                {
                    if ((string)Session["parentForm"] == "CustomerDetails")
                    {
                        lblErrorMsg.Text = "Select Only Child Node";
                        foreach (TreeNode node in tvCategories.CheckedNodes)
                        {
                            node.Checked = false;
                            break;
                        }
                    }
                    else
                    {
                        // All three registrations share the key "alert", so toCheck() is emitted
                        // at most once per response.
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

        protected void tvCategories_SelectedNodeChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Joins every checked node's text and value with commas, in CheckedNodes order. For
        /// example, "North"/"N1" and "South"/"S2" give "North,South" and "N1,S2". With nothing
        /// checked, the session values are left as they were, but toCheck() is still registered.
        /// </summary>
        protected void btnAdd_Click(object sender, EventArgs e)
        {
            if (blnAccessDenied)
            {
                return;
            }
            string selectedText = string.Empty;
            string selectedValue = string.Empty;
            string selectedText1 = string.Empty;
            string selectedValue1 = string.Empty;

            if (tvCategories.CheckedNodes.Count > 0)
            {
                foreach (TreeNode node in tvCategories.CheckedNodes)
                {
                    selectedText = node.Text.ToString();

                    selectedValue1 = node.Value.ToString();

                    if (String.IsNullOrEmpty(selectedText1))
                    {
                        selectedText1 = selectedText;
                        selectedValue = selectedValue1;
                    }
                    else
                    {
                        selectedText1 = selectedText1 + "," + selectedText;
                        selectedValue = selectedValue + "," + selectedValue1;
                    }
                }
                Session["popareaname"] = selectedText1;
                Session["popareaid"] = selectedValue;
            }

            ClientScript.RegisterStartupScript(this.GetType(), "alert", "toCheck();", true);
        }

        protected void tvCategories_TreeNodeCheckChanged(object sender, TreeNodeEventArgs e)
        {

        }
        /// <summary>
        /// Adds one "?," placeholder per element, plus a matching parameter on the cmd field.
        /// ["A","B"] gives "?,?," with AreaId0="A" and AreaId1="B". Callers trim the last comma.
        /// ODBC binds the "?" markers by position, so the parameters must be added in the same
        /// order as the placeholders.
        /// </summary>
        private void NewMethodInclause(StringBuilder queryParam, object[] arr, string obj, OdbcType type)
        {
            for (int i = 0; i < arr.Length; i++)
            {
                queryParam.Append("?,");
                cmd.Parameters.Add(new OdbcParameter(obj + i.ToString(), type)).Value = arr[i];
            }
        }
    }
}
