/*
 * Shows a TreeView of areas rooted at the logged-in user's own area, read from usermaster on the
 * first request. PopulateTree adds that one root, using a fixed "INDIA" node for the root id and
 * otherwise the matching AREATREE row. tvCategories_TreeNodePopulate loads the children of each
 * node on demand with parameterised queries. Each check change stores the last checked node in
 * Session and queues the client script toCheck().
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;
public partial class WebForm1 : System.Web.UI.Page
{

    /// <summary>
    /// Created in Page_Load and used only for the user's area lookup.
    /// </summary>
    OdbcConnection conn;
    string connectionString;
    string myAreaId;
    Export exp = new Export();
    protected void Page_Load(object sender, EventArgs e)
    {
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"].ToString();
        conn = new OdbcConnection(connectionString);

        string strId = (string)Session["UserId"];
            try
            {
                if (!Page.IsPostBack)
                {
                    tvCategories.Attributes.Add("onClick", "CheckboxClicked(event)");
                    conn.Open();
                    // ODBC binds the ? markers by position, so the "@id" name is ignored and only
                    // the order of the parameters counts.
                    OdbcCommand cmdAreaId = new OdbcCommand("select areaid from usermaster where id = ?", conn);
                    cmdAreaId.Parameters.AddWithValue("@id", (string)Session["UserId"] ?? string.Empty);
                    object objAreaIdType = cmdAreaId.ExecuteScalar();
                    // When the user has no row or a null area, myAreaId stays null and
                    // PopulateTree then queries with an empty string, which leaves the tree empty.
                    if (objAreaIdType != null && objAreaIdType != DBNull.Value)
                    {
                        myAreaId = objAreaIdType.ToString();
                    }
                    conn.Close();
                    Session["ErrorPosition"] = "Before  PopulateTree()";
                    PopulateTree(myAreaId);
                }
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("ViewAreaTreeImage_Page_Load()", ex.ToString());
                return;
            }
            finally
            {
                if (conn.State == ConnectionState.Open)
                    conn.Close();

                //handle browser back
                Response.Buffer = true;
                // An expiry in the past together with no-cache makes Back reload the page rather
                // than show a cached tree.
                Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
                Response.Expires = 0;
                Response.CacheControl = "no-cache";

            }

    }

    public void PopulateTree(string parentID)
    {
        DataTable dtAreaTree = new DataTable();
        Hashtable htAreaTree = new Hashtable();
        DataSet dsAreaTree = new DataSet();

        Session["ErrorPosition"] = "Before  Connection object";
        try
        {
            OdbcConnection myCon = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].ToString());
            Session["ErrorPosition"] = "After  Connection object";
            // The root id gets a fixed node without a database query.
            if (parentID == "000000000000001")
            {
                TreeNode firstRoot = new TreeNode("INDIA", parentID);

                if (tvCategories.Nodes.Count == 0)
                {
                    tvCategories.Nodes.Add(firstRoot);
                    Session["ErrorPosition"] = "After  Add node object";
                    firstRoot.PopulateOnDemand = true;
                    firstRoot.Collapse();
                }
            }
            else
            {
                // Fetches the user's own area by id, with the same positional ? binding as the
                // lookup in Page_Load.
                OdbcDataAdapter adptAreaTree = new OdbcDataAdapter("select LevelId,ParentId,AreaId,Name from AREATREE,SUBGROUPMASTER where AREATREE.AreaId = SUBGROUPMASTER.Id and AreaId = ?", myCon);
                adptAreaTree.SelectCommand.Parameters.AddWithValue("@AreaId", parentID ?? string.Empty);
                adptAreaTree.SelectCommand.CommandTimeout = 0;
                Session["ErrorPosition"] = "After  adptAreaTree object";
                adptAreaTree.Fill(dsAreaTree, "AreaTree");
                dtAreaTree = dsAreaTree.Tables["AreaTree"];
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

                    TreeNode firstRoot = new TreeNode(name, areaId);

                    htAreaTree.Add(levelId.ToString() + areaId, firstRoot);

                    // Only the first returned row becomes the root. The hashtable is cleared after
                    // the loop, so it is used only inside this call.
                    if (tvCategories.Nodes.Count == 0)
                    {
                        tvCategories.Nodes.Add(firstRoot);
                        Session["ErrorPosition"] = "After  Add node object";
                        firstRoot.PopulateOnDemand = true;
                        firstRoot.Collapse();
                    }
                }
                htAreaTree.Clear();
            }
            Session["ErrorPosition"] = "After  PopulateTree ending";
        }
        catch (Exception excep)
        {
            // Any error is only logged and the tree stays empty.
            exp.WriteToLog("ViewAreaTreeImage_PopulateTree()", excep.ToString());
        }
    }

    /// <summary>
    /// Runs when a node marked PopulateOnDemand is expanded and adds every area whose ParentId is
    /// that node's value.
    /// </summary>
    protected void tvCategories_TreeNodePopulate(object sender, TreeNodeEventArgs e)
    {
        TreeNode node = e.Node;
        string strNodeValue = node.Value;
        DataTable dtAreaTree = new DataTable();
        DataSet dsAreaTree = new DataSet();
        OdbcConnection myCon = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].ToString());
        Session["ErrorPosition"] = "After  Connection object";
        OdbcDataAdapter adptAreaTree = new OdbcDataAdapter("select LevelId,ParentId,AreaId,Name from AREATREE,SUBGROUPMASTER where AREATREE.AreaId = SUBGROUPMASTER.Id and ParentId = ?", myCon);
        adptAreaTree.SelectCommand.Parameters.AddWithValue("@ParentId", strNodeValue ?? string.Empty);
        adptAreaTree.SelectCommand.CommandTimeout = 0;

        Session["ErrorPosition"] = "After  adptAreaTree object";
        adptAreaTree.Fill(dsAreaTree, "AreaTree");
        dtAreaTree = dsAreaTree.Tables["AreaTree"];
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

            TreeNode firstRoot = new TreeNode(name, areaId);

            node.ChildNodes.Add(firstRoot);

            Session["ErrorPosition"] = "After  Childrean node object";

            // Children below level 7 are marked expandable, so LevelId 6 gets an expand marker and
            // LevelId 7 is shown as a leaf.
            if (levelId < 7)
            {
                firstRoot.PopulateOnDemand = true;
                firstRoot.Collapse();
            }
        }

    }

    /// <summary>
    /// Each pass overwrites the Session values, so the last node in CheckedNodes order wins. With
    /// nothing checked the values keep what they held before, but toCheck() is still queued.
    /// </summary>
    protected void tvCategories_CheckChanged(object sender, EventArgs e)
    {
        foreach (TreeNode tn in tvCategories.CheckedNodes)
        {
            Session["popareaname"] = tn.Text;
            Session["popareaid"] = tn.Value;
        }

        ClientScript.RegisterStartupScript(this.GetType(), "alert", "toCheck();", true);
    }
    protected void tvCategories_SelectedNodeChanged(object sender, EventArgs e)
    { }
}
