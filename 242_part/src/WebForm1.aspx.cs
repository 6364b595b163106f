/*
 * Shows the area hierarchy as a TreeView whose branches load on demand, and stores the checked
 * area in session. On the first load it reads the user's area id from usermaster. PopulateTree
 * then adds one root: a fixed "INDIA" node when the id equals a fixed value, otherwise the user's
 * own area from AREATREE joined with SUBGROUPMASTER. Expanding a node raises
 * tvCategories_TreeNodePopulate, which loads the children by ParentId and marks those below level
 * 7 for further loading. Session "ErrorPosition" is updated throughout as a progress marker.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

public partial class WebForm1 : System.Web.UI.Page
{		
	Export exp = new Export();
    /// <summary>
    /// Shared by Page_Load's area lookup and its finally block; the tree methods open their own
    /// connections.
    /// </summary>
    private OdbcConnection conn;
    private string connectionString;
	
	/// <summary>
	/// Stays null when the user has no area. PopulateTree then takes its query branch with an empty
	/// parameter, so no root is added unless some row has an empty AreaId.
	/// </summary>
	private string myAreaId;

    protected void Page_Load(object sender, EventArgs e)
    {		
		connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].ToString();
        conn = new OdbcConnection(connectionString);
		string strUserID=(String)Session["UserId"];
        try
        {

            if (!Page.IsPostBack)
            {
                // CheckboxClicked is a client-side function that runs on every click inside the
                // tree.
                tvCategories.Attributes.Add("onClick", "CheckboxClicked(event)");               
				
                conn.Open();
                OdbcCommand command = new OdbcCommand("select areaid from usermaster where id = ?", conn);
                // A null session UserId is bound as an empty string, so the command always has its
                // one parameter.
                command.Parameters.AddWithValue("?", (string)Session["UserId"] ?? string.Empty);
                object areaIDObject = command.ExecuteScalar();
                // Both the no-row case (null) and a null column (DBNull) leave myAreaId unset.
                if ((areaIDObject != null) && (areaIDObject != DBNull.Value))
                {
                    myAreaId = areaIDObject.ToString();       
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
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            // The finally block runs on every request, including postbacks, so the page is always
            // sent with an expiry in the past and no-cache headers.
            Response.Buffer = true;
            Response.ExpiresAbsolute = DateTime.Now.AddDays(-1);
            Response.Expires = 0;
            Response.CacheControl = "no-cache";         
        }
    }
	
  
    public void PopulateTree(string parentID)
    {
        DataTable dtblAreaTree = new DataTable();
        Hashtable ht = new Hashtable();
        DataSet ds = new DataSet();
        Session["ErrorPosition"] = "Before  Connection object";
        try
        {
            OdbcConnection con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].ToString());
            Session["ErrorPosition"] = "After  Connection object";        
			
			// For this one id the root is built by hand instead of being read from AREATREE.
			if(parentID == "000000000000001")
            {
				TreeNode tn = new TreeNode("INDIA", parentID);
            // The Nodes.Count guard means only the first root is ever added; in the query branch,
            // rows after the first are skipped.
            if (tvCategories.Nodes.Count == 0)
            {
                tvCategories.Nodes.Add(tn);
                Session["ErrorPosition"] = "After  Add node object";
                // PopulateOnDemand makes the TreeView raise TreeNodePopulate the first time the
                // node is expanded.
                tn.PopulateOnDemand = true;
                tn.Collapse();
            }
			}
			else
			{			
            OdbcDataAdapter adptAreaTree = new OdbcDataAdapter("select LevelId,ParentId,AreaId,Name from AREATREE,SUBGROUPMASTER where AREATREE.AreaId = SUBGROUPMASTER.Id and AreaId =?", con);
            adptAreaTree.SelectCommand.Parameters.AddWithValue("?", parentID ?? string.Empty);
            // A CommandTimeout of 0 means the query waits without limit.
            adptAreaTree.SelectCommand.CommandTimeout = 0;
            Session["ErrorPosition"] = "After  adptAreaTree object";
            // Fill opens the closed connection itself and closes it again afterwards.
            adptAreaTree.Fill(ds, "AreaTree");
            dtblAreaTree = ds.Tables["AreaTree"];
            Session["ErrorPosition"] = "After  Fill object";
                      
            foreach (DataRow dr in dtblAreaTree.Rows)
            {
                int levelId = Convert.ToInt32(dr["LevelId"]);
                string PId = Convert.ToString(dr["ParentId"]); 
                string areaId = Convert.ToString(dr["AreaId"]);
                string name = Convert.ToString(dr["Name"]);
                Session["ErrorPosition"] = "Before  treeNode object";
                TreeNode tn = new TreeNode(name, areaId);
                // A repeated LevelId/AreaId pair makes Hashtable.Add throw, and the empty catch
                // below then ends the method without adding further nodes.
                ht.Add(levelId.ToString() + areaId, tn);
                if (tvCategories.Nodes.Count == 0)
                {
                    tvCategories.Nodes.Add(tn);
                    Session["ErrorPosition"] = "After  Add node object";
                    tn.PopulateOnDemand = true;
                    tn.Collapse();
                }
                
            }
            ht.Clear();           
            }
            Session["ErrorPosition"] = "After  PopulateTree ending";

       }
          catch (Exception exc) { }
    }
    protected void tvCategories_TreeNodePopulate(Object sender, TreeNodeEventArgs e)
    {
        
        TreeNode tn = e.Node;            
        // The node value is an AreaId, so the query below loads the rows whose ParentId is this
        // area.
        string parentID = tn.Value;
        DataTable dtblAreaTree = new DataTable();
        DataSet ds = new DataSet();
        OdbcConnection con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].ToString());
        Session["ErrorPosition"] = "After  Connection object";
        OdbcDataAdapter adptAreaTree = new OdbcDataAdapter("select LevelId,ParentId,AreaId,Name from AREATREE,SUBGROUPMASTER where AREATREE.AreaId = SUBGROUPMASTER.Id and ParentId = ?", con);
        adptAreaTree.SelectCommand.Parameters.AddWithValue("?", parentID ?? string.Empty);
        adptAreaTree.SelectCommand.CommandTimeout = 0;
        Session["ErrorPosition"] = "After  adptAreaTree object";        
        adptAreaTree.Fill(ds, "AreaTree");
        dtblAreaTree = ds.Tables["AreaTree"];
        Session["ErrorPosition"] = "After  Fill object";

        foreach (DataRow dr in dtblAreaTree.Rows)
        {
            int levelId = Convert.ToInt32(dr["LevelId"]);
            string PId = Convert.ToString(dr["ParentId"]); 
            string areaId = Convert.ToString(dr["AreaId"]);
            string name = Convert.ToString(dr["Name"]);
            Session["ErrorPosition"] = "Before  treeNode object";
            TreeNode childNode = new TreeNode(name, areaId);
            tn.ChildNodes.Add(childNode);
            Session["ErrorPosition"] = "After  Childrean node object";
            // Only children below level 7 can expand: a child at level 6 gets on-demand loading,
            // while one at level 7 or deeper stays a leaf.
            if (levelId < 7)
            {
                childNode.PopulateOnDemand = true;
                childNode.Collapse();                    
            }   
        }
    }


    protected void tvCategories_CheckChanged(object sender, EventArgs e)
    {
        // Each checked node overwrites the same session keys, so when several are checked the last
        // one in CheckedNodes wins.
        foreach (TreeNode node in tvCategories.CheckedNodes)
        {
            Session["popareaname"] = node.Text;
            Session["popareaid"] = node.Value;
        }

        
        // toCheck is a client-side function registered to run once the postback page loads.
        ClientScript.RegisterStartupScript(this.GetType(), "alert", "toCheck();", true);
    }

    protected void tvCategories_SelectedNodeChanged(object sender, EventArgs e)
    {
        
    }
}
