/*
 * Shows a TreeView of areas rooted at the logged-in user's own area and loads children only when a
 * node is expanded. The first request looks up the user's areaid in usermaster and builds the root
 * node from AREATREE joined to SUBGROUPMASTER. Each expand queries the rows whose ParentId is the
 * expanded node's value. Checking a node saves its name and id in session for the page's client
 * script. Every response is marked as non-cacheable.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Configuration;


public partial class WebForm1 : System.Web.UI.Page
{
    Export exp = new Export();
    
    OdbcConnection conn;
    String connectionString, myAreaId;
    
    protected void Page_Load(object sender, EventArgs e)
    {
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"].ToString();
        conn = new OdbcConnection(connectionString);
        string stUserId = (string)Session["UserId"];
        try
        {
            if (!this.Page.IsPostBack)
            {
                // The client-side CheckboxClicked handler is attached only on the first request.
                tvCategories.Attributes.Add("onClick", "CheckboxClicked(event)");
                conn.Open();
                OdbcCommand selCmd = new OdbcCommand("select areaid from usermaster where id = ?", conn);
                selCmd.Parameters.AddWithValue("id", (string)Session["UserId"] ?? "");
                // A missing or NULL areaid leaves myAreaId null; PopulateTree then searches with
                // an empty id.
                Object userArea = selCmd.ExecuteScalar();
                if ((userArea != null) && (userArea != DBNull.Value))
                {
                    myAreaId = userArea.ToString();
                }
                conn.Close();

                Session["ErrorPosition"] = "Before  PopulateTree()";
                PopulateTree(myAreaId);                
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("ViewAreaTreeImage_Page_Load()", ex.ToString());
        }
        finally
        {
           if (conn.State==ConnectionState.Open)
           {
             conn.Close();
           }
           Response.Buffer = true;
           // An expiry in the past, Expires of 0 and no-cache together tell the browser to fetch
           // the tree again rather than reuse a stored copy.
           Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
           Response.Expires = 0;
           Response.CacheControl = "no-cache";
        }
    }
    public void PopulateTree(string parentID)
    {
        DataTable AreaTreeDt = new DataTable();
        
        Hashtable areaTreeHt = new Hashtable();

        DataSet AreaTreeDs = new DataSet();
        Session["ErrorPosition"] = "Before  Connection object";

        try
        {
            OdbcConnection Conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].ToString());
            Session["ErrorPosition"] = "After  Connection object";
            // For this particular id, a single root labelled INDIA is added without a query and
            // left for on-demand loading.
            if (parentID == "000000000000001")
            {
                TreeNode TempTreeNode = new TreeNode("INDIA", parentID);
                
                // A root is added only to an empty tree, so a second call does not duplicate it.
                if (tvCategories.Nodes.Count == 0)
                {
                    tvCategories.Nodes.Add(TempTreeNode);
                    Session["ErrorPosition"] = "After  Add node object";
                    TempTreeNode.PopulateOnDemand = true;
                    TempTreeNode.Collapse();
                }

            }
            else
            {
                OdbcDataAdapter adptAreaTree = new OdbcDataAdapter("select LevelId,ParentId,AreaId,Name from AREATREE,SUBGROUPMASTER where AREATREE.AreaId = SUBGROUPMASTER.Id and AreaId = ?",Conn);
                adptAreaTree.SelectCommand.Parameters.AddWithValue("AreaId", parentID ?? "");
                // A CommandTimeout of 0 waits without limit for the query.
                adptAreaTree.SelectCommand.CommandTimeout=0;
                Session["ErrorPosition"] = "After  adptAreaTree object";

                // Fill opens and closes the connection itself, which is why Conn is never opened
                // here.
                adptAreaTree.Fill(AreaTreeDs, "AreaTree");
                AreaTreeDt = AreaTreeDs.Tables["AreaTree"];
                Session["ErrorPosition"] = "After  Fill object";
                int levelid;
                string parentId, areaId, label;

                foreach (DataRow AreaTreeDr in AreaTreeDt.Rows)
                {
                    levelid = Convert.ToInt32(AreaTreeDr["LevelId"]);
                    parentId = Convert.ToString(AreaTreeDr["ParentId"]);
                    areaId = Convert.ToString(AreaTreeDr["AreaId"]);
                    label = Convert.ToString(AreaTreeDr["Name"]);
                    Session["ErrorPosition"] = "Before  treeNode object";

                    TreeNode treeNode = new TreeNode(label, areaId);
                
                    // The key is LevelId followed by AreaId, and Hashtable.Add throws on a
                    // duplicate key. Two rows with the same level and area therefore end up in the
                    // catch, which logs the error.
                    areaTreeHt.Add(levelid.ToString() + areaId, treeNode);

                    // Only the first returned row becomes the root; later rows are skipped once
                    // the tree has a node.
                    if (tvCategories.Nodes.Count == 0)
                    {
                        
                        tvCategories.Nodes.Add(treeNode);
                        Session["ErrorPosition"] = "After  Add node object";
                        treeNode.PopulateOnDemand = true;
                        treeNode.Collapse();
                        
                    }//if
                }//for
                areaTreeHt.Clear();
            }//else
            Session["ErrorPosition"] = "After  PopulateTree ending";            
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ViewAreaTreeImage_PopulateTree()", ex.ToString());
        }
    }

    /// <summary>
    /// Runs when a PopulateOnDemand node is expanded. It adds one child per row whose ParentId is
    /// the node's value, so each expand costs one query. Exceptions are not caught here.
    /// </summary>
    protected void tvCategories_TreeNodePopulate(object sender, TreeNodeEventArgs e)
    {
        TreeNode curNode = e.Node;
        String areaId = curNode.Value;
        DataTable AreaTreeDt = new DataTable();
        DataSet AreaTreeDs = new DataSet();
        OdbcConnection Conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].ToString());
        Session["ErrorPosition"] = "After  Connection object";
        OdbcDataAdapter adptAreaTree = new OdbcDataAdapter("select LevelId,ParentId,AreaId,Name from AREATREE,SUBGROUPMASTER where AREATREE.AreaId = SUBGROUPMASTER.Id and ParentId = ?",Conn);
        adptAreaTree.SelectCommand.Parameters.AddWithValue("ParentId", areaId ?? "");
        adptAreaTree.SelectCommand.CommandTimeout = 0;
        Session["ErrorPosition"] = "After  adptAreaTree object";

        adptAreaTree.Fill(AreaTreeDs, "AreaTree");
        AreaTreeDt = AreaTreeDs.Tables["AreaTree"];
        Session["ErrorPosition"] = "After  Fill object";
        int levelid;
        string parentId, subareaid, label;

        foreach (DataRow AreaTreeDr in AreaTreeDt.Rows)
        {
            levelid = Convert.ToInt32(AreaTreeDr["LevelId"]);
            parentId = Convert.ToString(AreaTreeDr["ParentId"]);
            subareaid = Convert.ToString(AreaTreeDr["AreaId"]);
            label = Convert.ToString(AreaTreeDr["Name"]);
            Session["ErrorPosition"] = "Before  treeNode object";

            TreeNode treeNode = new TreeNode(label, subareaid);
            curNode.ChildNodes.Add(treeNode);
            Session["ErrorPosition"] = "After  Childrean node object";

            // Only children below level 7 can expand further. For example, a level-6 child gets
            // PopulateOnDemand, while a level-7 child stays a leaf.
            if (levelid < 7)
            {
                treeNode.PopulateOnDemand = true;
                treeNode.Collapse();
            }//if
        }//for
    }

    protected void tvCategories_CheckChanged(object sender, EventArgs e)
    {
        // With several nodes checked, the last one in CheckedNodes order overwrites the others, so
        // the session holds one area.
        foreach (TreeNode node in tvCategories.CheckedNodes)
        {
            Session["popareaname"] = node.Text;
            Session["popareaid"] = node.Value;
        }

        // The startup script calls the page's toCheck() function after the postback that reported
        // the check change.
        ClientScript.RegisterStartupScript(this.GetType(), "alert", "toCheck();", true);
    }

    protected void tvCategories_SelectedNodeChanged(object sender, System.EventArgs e)
    {
    }


}
