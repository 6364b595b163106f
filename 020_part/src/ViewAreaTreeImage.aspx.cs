/*
 * Shows the area hierarchy as a tree that loads one level at a time. Page_Load looks up the
 * session user's area id, and PopulateTree adds that area as the single root node, marked to load
 * on demand. tvCategories_TreeNodePopulate then queries the children of each node the first time
 * it is expanded. tvCategories_CheckChanged saves a checked node's name and id in session and runs
 * a client script. Session["ErrorPosition"] is updated with each step reached.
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

public partial class WebForm1 : System.Web.UI.Page
{
    Export exp = new Export();
    /// <summary>
    /// Used only in Page_Load for the area lookup; the tree methods create their own connections.
    /// </summary>
    OdbcConnection conn;
    String connectionString;
    String myAreaId;    
    protected void Page_Load(object sender, EventArgs e)
    {
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"].ToString();
        conn = new OdbcConnection(connectionString);
        string strUserId = (string)Session["UserId"];

        try
        {
            if (!Page.IsPostBack)
            {
                // Attaches the client-side CheckboxClicked handler to clicks in the tree, on the
                // first load only.
                tvCategories.Attributes.Add("onClick", "CheckboxClicked(event)");
                conn.Open();
                // ODBC binds ? placeholders by position, so the parameter name serves only as a
                // label.
                OdbcCommand cmd = new OdbcCommand("select areaid from usermaster where id = ?", conn);
                cmd.Parameters.AddWithValue("@Id", (object)(string)Session["UserId"] ?? string.Empty);
                object result = cmd.ExecuteScalar();
                // A user with no area row leaves myAreaId null, and PopulateTree then queries with
                // an empty string.
                if (result != null && result != DBNull.Value)
                {
                    myAreaId = result.ToString();
                }
                conn.Close();
                Session["ErrorPosition"] = "Before  PopulateTree()";
                PopulateTree(myAreaId);
            }

        }
        catch(OdbcException Oe)
        {
            exp.WriteToLog("ViewAreaTreeImage_Page_Load()", Oe.ToString());
        }
        finally
        {
            // Closes the connection here too, for when the lookup threw after Open. The cache
            // headers are set on every request so the page is always fetched anew.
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
    /// Adds a root node only while the tree is empty, so calling this again on a filled tree adds
    /// nothing.
    /// </summary>
    public void PopulateTree(string parentID)
    {        
        DataTable aCategoryTable = new DataTable();
        Hashtable aCategoryMap = new Hashtable();
        DataSet aCategoryDataSet = new DataSet();
        Session["ErrorPosition"] = "Before  Connection object";
        try
        {
            OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].ToString());            
            Session["ErrorPosition"] = "After  Connection object";
            // For this one fixed id, a root labelled INDIA is added without a query; any other id
            // is looked up in AREATREE.
            if (parentID == "000000000000001")
            {
                TreeNode aNode = new TreeNode("INDIA", parentID);
                if (this.tvCategories.Nodes.Count==0)
                {
                    this.tvCategories.Nodes.Add(aNode);
                    Session["ErrorPosition"] = "After  Add node object";
                    aNode.PopulateOnDemand = true;
                    aNode.Collapse();                    
                }                
            }
            else
            {
                OdbcDataAdapter adptAreaTree;

                string selectSql = "select LevelId,ParentId,AreaId,Name from AREATREE,SUBGROUPMASTER where AREATREE.AreaId = SUBGROUPMASTER.Id and AreaId =?";

                adptAreaTree  = new OdbcDataAdapter(selectSql, con);
                adptAreaTree.SelectCommand.Parameters.AddWithValue("@AreaId", (object)parentID ?? string.Empty);
                // A CommandTimeout of 0 lets the query run with no time limit.
                adptAreaTree.SelectCommand.CommandTimeout = 0;
                Session["ErrorPosition"] = "After  adptAreaTree object";
                // Fill opens the still-closed connection itself and closes it again afterwards.
                adptAreaTree.Fill(aCategoryDataSet, "AreaTree");

                aCategoryTable = aCategoryDataSet.Tables["AreaTree"];
                Session["ErrorPosition"] = "After  Fill object";
                foreach (DataRow aRow in aCategoryTable.Rows)
                {
                    int aLevelId = Convert.ToInt32(aRow["LevelId"]);
                    string aParentId = Convert.ToString(aRow["ParentId"]);
                    string aCategoryId = Convert.ToString(aRow["AreaId"]);
                    string aCategoryName = Convert.ToString(aRow["Name"]);
                    Session["ErrorPosition"] = "Before  treeNode object";
                    TreeNode aNode = new TreeNode(aCategoryName, aCategoryId);
                    aCategoryMap.Add(aLevelId.ToString() + aCategoryId, aNode);
                    // Only the first returned row becomes the root; any further rows for the same
                    // area id are not added.
                    if (this.tvCategories.Nodes.Count==0)
                    {
                        this.tvCategories.Nodes.Add(aNode);
                        Session["ErrorPosition"] = "After  Add node object";
                        aNode.PopulateOnDemand = true;
                        aNode.Collapse();
                    }
                }
                aCategoryMap.Clear();
            }            
            Session["ErrorPosition"] = "After  PopulateTree ending";
        }
        catch (Exception ex)
        {

        }
    }
    /// <summary>
    /// Runs when a node marked PopulateOnDemand is first expanded. The node's value is used as
    /// ParentId to load its direct children.
    /// </summary>
    protected void tvCategories_TreeNodePopulate(object sender, TreeNodeEventArgs e)
    {
        TreeNode aNode = e.Node;
        string aValue = aNode.Value;
        DataTable aCategoryTable = new DataTable();
        DataSet aCategoryDataSet = new DataSet();

        OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].ToString());
        Session["ErrorPosition"] = "After  Connection object";

        string selectSql = "select LevelId,ParentId,AreaId,Name from AREATREE,SUBGROUPMASTER where AREATREE.AreaId = SUBGROUPMASTER.Id and ParentId = ?";

        OdbcDataAdapter adptAreaTree = new OdbcDataAdapter(selectSql, con);
        adptAreaTree.SelectCommand.Parameters.AddWithValue("@ParentId", (object)aValue ?? string.Empty);
        adptAreaTree.SelectCommand.CommandTimeout = 0;
        Session["ErrorPosition"] = "After  adptAreaTree object";
        adptAreaTree.Fill(aCategoryDataSet, "AreaTree");
        aCategoryTable = aCategoryDataSet.Tables["AreaTree"];

        Session["ErrorPosition"] = "After  Fill object";
        foreach (DataRow aRow in aCategoryTable.Rows)
        {            
            int aLevelId = Convert.ToInt32(aRow["LevelId"]);            
            string aParentId = Convert.ToString(aRow["ParentId"]);
            string aCategoryId = Convert.ToString(aRow["AreaId"]);
            string aCategoryName = Convert.ToString(aRow["Name"]);
            Session["ErrorPosition"] = "Before  treeNode object";
            TreeNode aNode1 = new TreeNode(aCategoryName, aCategoryId);
            aNode.ChildNodes.Add(aNode1);
            Session["ErrorPosition"] = "After  Childrean node object";
            // A child below level 7 can be expanded further: a row with LevelId 6 gets on-demand
            // loading, while one with LevelId 7 or higher is a leaf.
            if (aLevelId<7)
            {
                aNode1.PopulateOnDemand = true;
                aNode1.Collapse();
            }
        }
    }
    /// <summary>
    /// Each checked node overwrites both session values, so with several checked nodes the last one
    /// in CheckedNodes order is kept, and with none the old values remain. toCheck() runs on the
    /// client after the page reloads.
    /// </summary>
    protected void tvCategories_CheckChanged(object sender, EventArgs e)
    {        
        foreach (TreeNode aNode in tvCategories.CheckedNodes)
        {
            Session["popareaname"] = aNode.Text;
            Session["popareaid"] = aNode.Value;            
        }        
        ClientScript.RegisterStartupScript(this.GetType(), "alert", "toCheck();", true);
    }
    protected void tvCategories_SelectedNodeChanged(object sender, EventArgs e)
    {       
    }
}
