/*
 * Shows the area hierarchy in a TreeView popup so that the caller page, named by the parentName
 * query value, can pick one or more areas. Page_Load decides from parentName whether multi-area
 * mode applies and reads the IsMultiClient setting. It hides the Add button and wires the
 * check-change handler for other callers. On the first request it loads the user's mapped areas,
 * builds a single root through PopulateTree, then expands and checks the nodes for any AreaId
 * values passed in. Children load lazily in tvCategories_TreeNodePopulate, whose query depends on
 * flags that Page_Load recomputes on every request. The choice is handed back through the Session
 * keys popareaname and popareaid, together with a toCheck() startup script.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Data.Odbc;
using System.Collections.Generic;

public partial class ViewAreaTreeImage : System.Web.UI.Page
{
    Export exp = new Export();
    GenClass objGen = new GenClass();
    /// <summary>
    /// Created in Page_Load on every request and shared with tvCategories_CheckChanged, which runs
    /// later in the same request; each use opens it and closes it again.
    /// </summary>
    OdbcConnection conn;

    private List<string> lstAreaList = new List<string>();
    private Dictionary<string, string> dictAreaList = new Dictionary<string, string>();


    string connectionString;
    string myAreaId;
    /// <summary>
    /// Set to "true" only for the multi-area caller pages listed in Page_Load. It picks the root
    /// query in PopulateTree and the child query in tvCategories_TreeNodePopulate.
    /// </summary>
    private string strIsMultiArea = string.Empty;
    private string strPageName = string.Empty;
    private string strUserID = string.Empty;
    private string strQuery = string.Empty;
    string strClientParentId = string.Empty;
    
    int count = 0;
    /// <summary>
    /// Stays false unless the caller is one of the multi-area pages and the IsMultiClient setting
    /// parses as true.
    /// </summary>
    private bool IsMultiClient;
    /// <summary>
    /// Filled from Session ClientId inside PopulateTree and passed to prGetParentIds, so it is only
    /// set on requests that call PopulateTree.
    /// </summary>
    private int intClientId;

    /// <summary>
    /// Doubles single quotes for use inside quoted SQL literals; null becomes an empty string.
    /// </summary>
    private static string SqlEscape(string value)
    {
        return value == null ? string.Empty : value.Replace("'", "''");
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"].ToString();
        conn = new OdbcConnection(connectionString);
        // parentName and Id must be present in the query string and LoginId must be in session;
        // these lines run before the try block, so nothing here is caught.
        Session["parentForm"] = Request.QueryString["parentName"].ToString();
        string Id = Request.QueryString["Id"].ToString();
        strUserID = Session["LoginId"].ToString();
        string strAreaId = string.Empty;
        if (Request.QueryString["AreaId"] != null && Request.QueryString["AreaId"] != "")
        {
            strAreaId = Request.QueryString["AreaId"];


        }
        if (Request.QueryString["parentName"] != null && Request.QueryString["parentName"] != "")
        {
            strPageName = Request.QueryString["parentName"];
        }

        try
        {

            // Only these five callers read the IsMultiClient setting and switch on multi-area
            // mode; for any other caller both keep their defaults.
            if (strPageName == "UserDetails" || strPageName == "ItemLink" || strPageName == "CustomerLink"||strPageName== "SelsalixMiniVisitFrequencyComplianceReport" || strPageName == "SelsalixMiniBeatComplianceReport")
            {
                strQuery = "select Name from settings where id='IsMultiClient'";
                string strIsMultiClient = objGen.ReturnScaler(connectionString, strQuery);
                if (!string.IsNullOrEmpty(strIsMultiClient))
                {
                    // Convert.ToBoolean accepts only "true" or "false", in any letter case.
                    IsMultiClient = Convert.ToBoolean(strIsMultiClient);
                }

                strIsMultiArea = "true";
            }
            if (!IsMultiClient && string.IsNullOrEmpty(Id))
            {
                Id = "000000000000001";
            }
            // This list has six pages, one more than the multi-area list: DistributorReOrderReport
            // keeps the Add button but not multi-area mode. For every other caller each check
            // change posts back to tvCategories_CheckChanged. The handler is attached again on
            // each request because handlers added in code are not kept between requests.
            if (strPageName != "UserDetails" && strPageName != "DistributorReOrderReport" && strPageName != "ItemLink" && strPageName != "CustomerLink" && strPageName != "SelsalixMiniVisitFrequencyComplianceReport" && strPageName != "SelsalixMiniBeatComplianceReport")
            {
                btnAdd.Visible = false;
                tvCategories.TreeNodeCheckChanged += new TreeNodeEventHandler(tvCategories_CheckChanged);
            }
            if (!Page.IsPostBack)
            {
                {
                    tvCategories.Attributes.Add("onClick", "CheckboxClicked(event)");

                    conn.Open();
                    // Reads the areas mapped to Session UserId. dtUserArea stays null when there
                    // are none, and PopulateTree then adds no nodes.
                    DataSet dsUserArea = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["connectionstring"], "select userareaid from UserAreamapping where userid ='" + SqlEscape((string)Session["UserId"]) + "'");
                    DataTable dtUserArea = null;
                    if (dsUserArea != null && dsUserArea.Tables.Count > 0 && dsUserArea.Tables[0].Rows.Count > 0)
                    {
                        dtUserArea = dsUserArea.Tables[0];
                    }
                    conn.Close();
                    Session["ErrorPosition"] = "Before  PopulateTree()";
                    // PopulateTree must run before the highlight loop below, because it sets
                    // intClientId, which prGetParentIds uses there.
                    PopulateTree(dtUserArea);
                    #region Added to highlight the area on opening popup

                    if (strAreaId != "")
                    {
                        // AreaId may hold several comma-separated ids, and each one is expanded to
                        // and checked on its own.
                        string[] areaIdArray = strAreaId.Split(',');
                        for (int i = 0; i < areaIdArray.Length; i++)
                        {
                            string parentId = objGen.ReturnScaler(ConfigurationSettings.AppSettings["connectionstring"], "select areaparentid from areaparentlist where areaid='" + SqlEscape(areaIdArray[i].ToString()) + "'");
                            if (string.IsNullOrEmpty(parentId))
                            {
                                continue;
                            }
                            // The stored parent list ends with one trailing character, which is
                            // removed before splitting. For example "X,P2,P1,R," becomes X, P2, P1
                            // and R.
                            parentId = parentId.Substring(0, parentId.Length - 1);
                            string[] parentIdArray = parentId.Split(',');
                            // In multi-client mode the path starts at the id returned by
                            // prGetParentIds for the client; otherwise it starts at the fixed root
                            // id. conn is reopened on each pass so that it is never opened twice.
                            if (IsMultiClient)
                            {
                                strQuery = "exec prGetParentIds " + intClientId;
                                if (conn.State == ConnectionState.Open)
                                {
                                    conn.Close();
                                }
                                conn.Open();
                                OdbcCommand cmd = new OdbcCommand(strQuery, conn);
                                Object objClientParentId = cmd.ExecuteScalar();
                                strClientParentId = objClientParentId.ToString();
                            }
                            else
                            {
                                strClientParentId = "000000000000001";
                            }
                            StringBuilder nodePath = new StringBuilder();
                            bool yes = false;
                            // Walks from the last entry down to index 1, so index 0 is never part
                            // of the path. Nothing is added until the start id is met; after that
                            // each id extends a slash-separated value path and the node at that
                            // path is expanded. With X, P2, P1, R and a start id of R the paths
                            // are R, R/P1 and R/P1/P2. Expanding a PopulateOnDemand node fills its
                            // children through tvCategories_TreeNodePopulate, which is why the
                            // next, longer path can then be found.
                            for (int i1 = parentIdArray.Length - 1; i1 > 0; i1--)  //expanding tree
                            {
                                if (parentIdArray[i1].ToString() == strClientParentId)
                                {
                                    yes = true;
                                }
                                if (yes == true)
                                {
                                    if (nodePath.ToString() == "")
                                    {
                                        nodePath.Append(parentIdArray[i1].ToString());
                                    }
                                    else
                                    {
                                        nodePath.Append("/");
                                        nodePath.Append(parentIdArray[i1].ToString());
                                    }
                                    TreeNode tree = new TreeNode();
                                    tree = tvCategories.FindNode(nodePath.ToString());
                                    if (tree != null)
                                    {
                                        tree.Expand();
                                    }
                                }
                            }
                            // The area is checked only if the walk reached the start id or the
                            // area is the start id itself; it is appended to the path, giving for
                            // example R/P1/P2/A.
                            if (yes == true || strClientParentId == areaIdArray[i].ToString())  //For highlight area
                            {
                                if (nodePath.ToString() != "")
                                {
                                    nodePath.Append("/");
                                }
                                nodePath.Append(areaIdArray[i].ToString());

                                TreeNode tree = tvCategories.FindNode(nodePath.ToString());
                                // FindNode returns null when the node was never loaded, and then
                                // nothing is checked.
                                if (tree != null)
                                {
                                    tree.Checked = true;

                                }
                            }
                        }
                    }
                    #endregion
                }
            }
        }
        catch (OdbcException ex)
        {
            // Only ODBC errors are caught here. The finally block still runs after this return.
            exp.WriteToLog("ViewAreaTreeImage_Page_Load()", ex.ToString());

            return;
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
                conn.Close();

            //handle browser back
            Response.Buffer = true;
            // An expiry in the past together with no-cache makes the browser reload the page
            // rather than show a cached copy after Back.
            Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
            Response.Expires = 0;
            Response.CacheControl = "no-cache";

        }

    }

    /// <summary>
    /// Builds the tree's single root from the user's mapped areas. If any mapped area is the fixed
    /// root id, that id and level one are used. Otherwise the root is the parent of the first row
    /// among the lowest-level mapped areas, matched at one level above them. The query used depends
    /// on strIsMultiArea and IsMultiClient, and only the first returned row becomes a node.
    /// </summary>
    public void PopulateTree(DataTable dtUserArea )
    {
        DataTable dtAreaTree = new DataTable();
        Hashtable htAreaTree = new Hashtable();
        DataSet dsAreaTree = new DataSet();
        bool boolIsINDIA = false;
        string strAreaId = string.Empty;
        string strLevelId = string.Empty;
        Session["ErrorPosition"] = "Before  Connection object";
        if (Session["ClientId"] != null)
        {
            string strClientId = Session["ClientId"].ToString();
            if (!string.IsNullOrEmpty(strClientId))
            {
                intClientId = Convert.ToInt32(Session["ClientId"]);
            }
        }
        try
        {
            OdbcConnection myCon = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].ToString());
            Session["ErrorPosition"] = "After  Connection object";
            // With no mapped areas the tree is left empty.
            if (dtUserArea != null && dtUserArea.Rows.Count > 0)
            {
                string parentAreaIdList = string.Empty;
                int i = 0;
                for (i = 0; i < dtUserArea.Rows.Count; i++)
                {
                    // The loop stops at the root id because the whole tree is then shown, and the
                    // partly built id list is not used.
                    if (dtUserArea.Rows[i][0].ToString() == "000000000000001")
                    {
                        boolIsINDIA = true;
                        break;
                    }

                    parentAreaIdList += "'" + SqlEscape(Convert.ToString(dtUserArea.Rows[i][0])) + "',";


                }
                if (!boolIsINDIA)
                {
                    // Drops the trailing comma left by the loop, giving for example 'A','B'.
                    parentAreaIdList = parentAreaIdList.Remove(parentAreaIdList.Length - 1, 1);
                    myCon.Open();
                    // Gives the level above the shallowest mapped area as a padded string: a
                    // minimum LevelId of 5 casts 4 and yields "0000000004", the same width as the
                    // "0000000001" used for the root.
                    strQuery = "select ('000000000'+ cast(min(LevelId)- 1 as varchar)) as LevelId  from AREATREE,SUBGROUPMASTER where AREATREE.AreaId = SUBGROUPMASTER.Id and AreaId in (" + parentAreaIdList + ")";

                    OdbcCommand myCmdUser = new OdbcCommand(strQuery, myCon);
                    Object objType = myCmdUser.ExecuteScalar();
                    string SubParenID = string.Empty;
                    if (objType != null && objType != DBNull.Value)
                    {
                        SubParenID = Convert.ToString(objType);
                    }
                    myCon.Close();
                    // Rows are ordered by level, so row 0 is a mapped area at the shallowest
                    // level, and its ParentId becomes the root area.
                    strQuery = "select LevelId,ParentId,AreaId,Name from AREATREE,SUBGROUPMASTER where AREATREE.AreaId = SUBGROUPMASTER.Id and AreaId in (" + parentAreaIdList + ") order by levelid";
                    myCon.Open();
                    OdbcDataAdapter adpAreaTree = new OdbcDataAdapter(strQuery, myCon);
                    DataSet dsAT = new DataSet();
                    DataTable dtAT = new DataTable();
                    adpAreaTree.SelectCommand.CommandTimeout = 0;
                    adpAreaTree.Fill(dsAT);
                    string ParentId = string.Empty;
                    if (dsAT != null && dsAT.Tables.Count > 0 && dsAT.Tables[0].Rows.Count > 0)
                    {
                        dtAT = dsAT.Tables[0];
                        ParentId = dtAT.Rows[0]["ParentId"].ToString();
                    }
                    myCon.Close();
                    strAreaId = ParentId;
                    strLevelId = SubParenID;
                }
                else
                {
                    strAreaId = "000000000000001";
                    strLevelId = "0000000001";
                }

                strQuery = string.Empty;
                // With multi-area mode off, the root must match both the area and the computed
                // level.
                if (string.IsNullOrEmpty(strIsMultiArea) && strIsMultiArea == "")
                {
                    strQuery = "select LevelId,ParentId,AreaId,Name from AREATREE,SUBGROUPMASTER where AREATREE.AreaId = SUBGROUPMASTER.Id and AreaId ='" + SqlEscape(strAreaId) + "' and LevelId = '" + SqlEscape(strLevelId) + "'";

                }
                else if (IsMultiClient)
                {
                    strQuery = "exec prGetParentIds " + intClientId;
                    // The connection is opened here and closed after Fill. In the other branches
                    // Fill opens and closes the closed connection by itself.
                    myCon.Open();
                    OdbcCommand cmd = new OdbcCommand(strQuery, myCon);
                    Object objClientParentId = cmd.ExecuteScalar();
                    strQuery = "select LevelId,ParentId,AreaId,Name from AREATREE,SUBGROUPMASTER where AREATREE.AreaId = SUBGROUPMASTER.Id and AreaId ='" + SqlEscape(objClientParentId.ToString()) + "'";
                }
                else
                {
                    strQuery = "select LevelId,ParentId,AreaId,Name from AREATREE,SUBGROUPMASTER where AREATREE.AreaId = SUBGROUPMASTER.Id and AreaId ='" + SqlEscape(strAreaId) + "'";
                }

                OdbcDataAdapter adptAreaTree = new OdbcDataAdapter(strQuery, myCon);
                adptAreaTree.SelectCommand.CommandTimeout = 0;
                dsAreaTree = new DataSet();
                adptAreaTree.Fill(dsAreaTree);
                myCon.Close();
                dtAreaTree = null;
                dtAreaTree = dsAreaTree.Tables[0];
                Session["ErrorPosition"] = "After  Fill object";
                int levelId;
                string parentId, areaId, name;

                foreach (DataRow dr in dtAreaTree.Rows)   
                {
                    levelId = Convert.ToInt32(dr["LevelId"]);
                    parentId = Convert.ToString(dr["ParentId"]);
                    areaId = Convert.ToString(dr["AreaId"]);
                    name = Convert.ToString(dr["Name"]);

                    Session["ErrorPosition"] = "Before  treeNode object";

                    {
                        // Only the first row becomes the root; any further rows are skipped. The
                        // hashtable is cleared right after the loop, so it only lives for this
                        // call.
                        if (tvCategories.Nodes.Count == 0)
                        {
                            TreeNode firstRoot1 = new TreeNode(name, areaId);
                            htAreaTree.Add(levelId.ToString() + areaId, firstRoot1);
                            tvCategories.Nodes.Add(firstRoot1);
                            Session["ErrorPosition"] = "After  Add node object";
                            firstRoot1.PopulateOnDemand = true;
                            firstRoot1.Collapse();
                        }
                    }

                }
                htAreaTree.Clear();
                // The UserReportingDetails caller also gets a "BLANK AREA" node whose value is
                // empty, so an empty area can be chosen.
                if (Request.QueryString["parentName"] == "UserReportingDetails")
                {
                    TreeNode firstRoot = new TreeNode("BLANK AREA", "");
                    tvCategories.Nodes.Add(firstRoot);
                }
                Session["ErrorPosition"] = "After  PopulateTree ending";
            }
        }
        catch (Exception excep)
        {
            // Any error is only logged, so the tree may be empty or show just a root.
            exp.WriteToLog("ViewAreaTreeImage : PopulateTree ", excep.ToString());
        }
    }

    /// <summary>
    /// Called when a PopulateOnDemand node is expanded, either by the user or by Expand in
    /// Page_Load. In multi-area, multi-client mode a stored procedure returns the children for the
    /// node and user. In multi-area mode without multiple clients, all children by ParentId are
    /// returned. Otherwise the query returns only areas under the user's mapped areas, together
    /// with the parents of mapped areas.
    /// </summary>
    protected void tvCategories_TreeNodePopulate(object sender, TreeNodeEventArgs e)
    {
        TreeNode node = e.Node;
        string strNodeValue = node.Value;
        DataTable dtAreaTree = new DataTable();
        DataSet dsAreaTree = new DataSet();
        OdbcConnection myCon = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].ToString());
        Session["ErrorPosition"] = "After  Connection object";
        string strQry;

        if (strIsMultiArea == "true")
        {
            if (IsMultiClient)
            {
                strQry = "exec pr_GetAreaTreeOfClientId '" + SqlEscape(strNodeValue) + "','" + SqlEscape(strUserID) + "'";
            }

            else
            {
                strQry = "select LevelId,ParentId,AreaId,Name from AREATREE,SUBGROUPMASTER where AREATREE.AreaId = SUBGROUPMASTER.Id and ParentId ='" + SqlEscape(strNodeValue) + "'";
            }
        }
        else
        {
            strQry = "select * from (select LevelId,ParentId,areatree.AreaId,Name from Subgroupmaster,areatree, areaparentlist,(select UserAreaId from UserAreaMapping where UserId = '" + SqlEscape((string)Session["UserId"]) + "' ) as a where AreaParentId like '%' + a.UserAreaId + '%' and areatree.areaid = areaparentlist.areaid and subgroupmaster.id = areatree.areaid union select distinct LevelId, ParentId, areatree.AreaId,Name from Subgroupmaster,areatree where areaid in (select parentid from areatree where areaid in (select UserAreaId from UserAreaMapping where UserId = '" + SqlEscape((string)Session["UserId"]) + "') ) and subgroupmaster.id = areatree.areaid) as a where a.parentId ='" + SqlEscape(strNodeValue) + "'";
        }
        OdbcDataAdapter adptAreaTree = new OdbcDataAdapter(strQry, myCon);
        adptAreaTree.SelectCommand.CommandTimeout = 0;

        Session["ErrorPosition"] = "After  adptAreaTree object";
        adptAreaTree.Fill(dsAreaTree, "AreaTree");
        dtAreaTree = dsAreaTree.Tables["AreaTree"];
        Session["ErrorPosition"] = "After  Fill object";
        // The table can be missing if the query returns no result set, and then no children are
        // added.
        if (dtAreaTree != null)
        {
            int levelId;
            string parentId, areaId, name;

            foreach (DataRow dr in dtAreaTree.Rows)   
            {
                levelId = Convert.ToInt32(dr["LevelId"]);
                parentId = Convert.ToString(dr["ParentId"]);
                areaId = Convert.ToString(dr["AreaId"]);
                name = Convert.ToString(dr["Name"]);

                Session["ErrorPosition"] = "Before  treeNode object";

                TreeNode firstRoot = new TreeNode(name, areaId);

                node.ChildNodes.Add(firstRoot);

                Session["ErrorPosition"] = "After  Childrean node object";

                // Only nodes below level 7 can be expanded further. A child at LevelId 6 gets an
                // expand marker, while one at 7 is shown as a leaf.
                if (levelId < 7)
                {
                    firstRoot.PopulateOnDemand = true;
                    firstRoot.Collapse();
                }
            }
        }
    }

    /// <summary>
    /// The Session values end up holding the last node in CheckedNodes order. If that node has any
    /// child row in AREATREE and the caller is CustomerDetails, the check is cleared and a message
    /// is shown; otherwise toCheck() is queued. Nothing happens when no node is checked.
    /// </summary>
    protected void tvCategories_CheckChanged(object sender, EventArgs e)
    {
        int count = 0;
        foreach (TreeNode tn in tvCategories.CheckedNodes)
        {
            count++;
            Session["popareaname"] = tn.Text;
            Session["popareaid"] = tn.Value;
        }

        if (count > 0)
        {
            // Uses conn from Page_Load, which always runs before postback event handlers.
            OdbcCommand cmdAreaId = new OdbcCommand("SELECT AREAID FROM AREATREE WHERE PARENTID='" + SqlEscape((string)Session["popareaid"]) + "'", conn);
            conn.Open();
            object objAreaId = cmdAreaId.ExecuteScalar();
            if (objAreaId != null && objAreaId != DBNull.Value)
            {

                if ((string)Session["parentForm"] == "CustomerDetails")
                {
                    lblErrorMsg.Text = "Select Only Child Node";
                    foreach (TreeNode tn in tvCategories.CheckedNodes)
                    {
                        tn.Checked = false;
                        break;
                    }
                }
                else
                    ClientScript.RegisterStartupScript(this.GetType(), "alert", "toCheck();", true);
            }
            else
                ClientScript.RegisterStartupScript(this.GetType(), "alert", "toCheck();", true);

            conn.Close();
        }
    }
    protected void tvCategories_SelectedNodeChanged(object sender, EventArgs e)
    { }

    /// <summary>
    /// Joins every checked node into comma-separated lists in CheckedNodes order: nodes A with id 1
    /// and B with id 2 give "A,B" and "1,2". With nothing checked the Session values keep what they
    /// held before, but toCheck() is still queued.
    /// </summary>
    protected void btnAdd_Click(object sender, EventArgs e)
    {
        string strAreaName = string.Empty;
        string strAreaNames = string.Empty;
        string strAreaIds = string.Empty;
        string strAreaId = string.Empty;
        if (tvCategories.CheckedNodes.Count > 0)
        {
            foreach (TreeNode tn in tvCategories.CheckedNodes)
            {
                strAreaName = tn.Text.ToString();
                strAreaId = tn.Value.ToString();
                if (string.IsNullOrEmpty(strAreaNames))
                {
                    strAreaNames = strAreaName;
                    strAreaIds = strAreaId;
                }
                else
                {
                    strAreaNames = strAreaNames + "," + strAreaName;
                    strAreaIds = strAreaIds + "," + strAreaId;
                }
            }
            Session["popareaname"] = strAreaNames;
            Session["popareaid"] = strAreaIds;
        }
        ClientScript.RegisterStartupScript(this.GetType(), "alert", "toCheck();", true);
    }

    protected void tvCategories_TreeNodeCheckChanged(object sender, TreeNodeEventArgs e)
    { }
}
