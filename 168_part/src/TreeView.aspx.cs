/*
 * Builds an organization tree for the division in Session["DivisionID"] and shows it in trvOrg. On
 * the first request Page_Load finds the highest DisplayOrder for the division, names the root
 * after the division and calls GetDetails with that order. GetDetails reads the users at that top
 * level and makes one node for each. GetChilds then adds descendants by querying users whose
 * ParentId is the node's user id and whose DisplayOrder is one lower, level by level. GetData runs
 * a query into a DataTable; Session["idNotToRepeat"] holds the last top-level user id added.
 */
using Smile.net;
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public class TreeView : System.Web.UI.Page
{
    /// <summary>
    /// User id of the top-level row being processed in GetDetails.
    /// </summary>
    string nodeParent = "";
    Export exp = new Export();
    TreeNode child1=new TreeNode();
    TreeNode Root=new TreeNode();
    OdbcConnection con = new OdbcConnection();
    /// <summary>
    /// With several top-level rows, this node holds the first one processed and is added under Root
    /// after the loop.
    /// </summary>
    TreeNode DynmicChild = new TreeNode();
    /// <summary>
    /// Read when the page object is built; a missing "ConnectionString" setting throws at
    /// ToString() before any event runs.
    /// </summary>
    string connectionString = ConfigurationSettings.AppSettings["ConnectionString"].ToString();
    int iddiv;

    protected System.Web.UI.WebControls.TreeView trvOrg;
    protected HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            try
            {

                // Defaults for the root. Without Session["DivisionID"] GetDetails is never called,
                // so nothing is added to trvOrg.
                Root.Text = "Organization Level";
                Root.Value = "01";
                // Starting value for the repeat check in GetDetails.
                Session["idNotToRepeat"] = "00000000000000000";
                
                    if (Session["DivisionID"] != null)
                    {
                        // The highest DisplayOrder in the division is treated as the top level of
                        // the tree.
                        string txtDispOrder = "select max(DisplayOrder) as MaxDisp from OrganizationTree where orgid='" + Convert.ToInt32(Session["DivisionID"]) + "'";

                        con.ConnectionString = connectionString;

                        OdbcCommand ocmddispid = new OdbcCommand();
                        ocmddispid.CommandText = txtDispOrder;
                        ocmddispid.Connection = con;

                        con.Open();
                        // With no rows the query returns DBNull, Convert.ToInt32 throws, and the
                        // catch below logs it without building a tree.
                        int dispid = Convert.ToInt32(ocmddispid.ExecuteScalar());
                        con.Close();
                        // Division "1" labels the root "FS"; any other division labels it
                        // "Retailer".
                        if (Session["DivisionID"].ToString() == "1")
                        {
                            Root.Text = "FS";
                        }
                        else if (Session["DivisionID"].ToString() != "1")
                        {
                            Root.Text = "Retailer";
                        }
                        GetDetails(dispid);
                    }
                
               
            }
            catch (Exception ex)
            {
                exp.WriteToLog(" TreeView.aspx.cs Page_Load Event" , ex.ToString());
            }
        }
    }
    private void GetDetails(int dispid)
    {
        try
        {
            string query = "";
            string queryForchild = "";
            string DispOrder = "";
            string Username = "";
            string LevelName = "";
            int sDispID = dispid;
            int i = 0;
            int k = 0;
            // Selects the users at the top display order whose level sequence matches that order.
            query = "select distinct UserId,um.name,otn.displayOrder,olm.LevelName from OrganizationLevelMaster olm inner join OrganizationTree  otn on otn.OLMID=olm.id inner join USERMASTER um on UserId=um.Id where  displayOrder='" + sDispID + "' and otn.orgid='" + Convert.ToInt32(Session["DivisionID"]) + "' and  olm.sequenceNo=otn.displayOrder ";
            exp.WriteToLog("Query", query);
            DataTable dt = GetData(query);
            int r = dt.Rows.Count;

            // The foreach adds 1 to k for each row, so one pass leaves k equal to r and the while
            // ends; with no rows the body never runs.
            while(k<r)
            {
                foreach (DataRow row in dt.Rows)
                {
                    k++;
                  
                 nodeParent = Convert.ToString(row["UserId"]);
                 Username = Convert.ToString(row["name"]);
                 LevelName = Convert.ToString(row["LevelName"]);
                 DispOrder = Convert.ToString(row["DisplayOrder"]);
                 Username = Username + '(' + LevelName + ')';
                  //Set child node
                  if (Session["idNotToRepeat"].ToString() != nodeParent)
                  {
                      child1 = new TreeNode();
                      child1.Text = Username;
                      child1.Value = nodeParent;
                      //Query for inner child
                      Session["idNotToRepeat"] = nodeParent;
                      int dispOrder;
                      dispOrder = Convert.ToInt32(DispOrder);
                      // Children sit one display order lower, e.g. a top level of 5 looks for
                      // children at 4.
                      dispOrder--;
                      queryForchild = "select distinct UserId,um.Name,ParentId,OLMID,OrganizationLevelMaster.LevelName,a.DisplayOrder from OrganizationTree as a inner join USERMASTER um on um.id=a.UserId inner join OrganizationLevelMaster on a.DisplayOrder = OrganizationLevelMaster.SequenceNo inner join OrganizationLevelMaster olm on olm.ID=a.OLMID where ParentId='" + nodeParent + "'and DisplayOrder='" + dispOrder + "' and a.orgid='" + Convert.ToInt32(Session["DivisionID"]) + "' and OrganizationLevelMaster.olid='" + Convert.ToInt32(Session["DivisionID"]) + "'";
                      exp.WriteToLog("Query2", queryForchild);
                      // GetChilds fills child1 and returns that same node.
                      TreeNode childs = GetChilds(queryForchild, child1, Convert.ToInt32(dispOrder));

                      // With one row, the node goes straight under Root. With several, the first
                      // goes inside DynmicChild, which copies its text and value, and later ones
                      // go straight under Root. For rows A, B, C, Root ends with B, C, then a node
                      // labelled A that contains A.
                      if (i > 0 || r == 1)
                      {
                          
                          i++;
                          Root.ChildNodes.Add(childs);
                      }
                      else
                      {
                          DynmicChild.Text = childs.Text;
                          DynmicChild.Value = childs.Value;
                          i++;
                          DynmicChild.ChildNodes.Add(childs);
                      }
                  }
                }
              
            }
            // Also runs when there are no rows, which adds the empty DynmicChild under Root.
            if (r != 1)
            {
                Root.ChildNodes.Add(DynmicChild);
            }
            // Root is added once, after all top-level rows are processed.
            trvOrg.Nodes.Add(Root);
        }
        catch (Exception ex)
        {
            exp.WriteToLog(" TreeView.aspx.cs GetDetails() function" , ex.ToString());
        }
    }
    /// <summary>
    /// Returns an empty table after logging when the query fails. Fill opens and closes the
    /// connection itself, and a timeout of 0 sets no time limit.
    /// </summary>
    public DataTable GetData(string query)
    {
        DataTable dt = new DataTable();
        try
        {
            string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            using (OdbcConnection con = new OdbcConnection(connectionString))
            {
                using (OdbcCommand cmd = new OdbcCommand(query))
                {
                    using (OdbcDataAdapter sda = new OdbcDataAdapter())
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandTimeout = 0;
                        cmd.Connection = con;
                        sda.SelectCommand = cmd;
                        sda.Fill(dt);

                    }
                }
                return dt;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog(" TreeView.aspx.cs GetData() function", ex.ToString());
            return dt;
        }
    }
    /// <summary>
    /// For each row, adds a node under parentTreeNode. When a lookup one level lower finds rows, it
    /// recurses on that node with the same query, which then runs a second time. Recursion ends at
    /// a level with no rows.
    /// </summary>
    public TreeNode GetChilds(String Query, TreeNode parentTreeNode,int displayOrder)
    {
        try
        {
            DataTable dt = new DataTable();
            string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            using (OdbcConnection con = new OdbcConnection(connectionString))
            {
                using (OdbcCommand cmd = new OdbcCommand(Query))
                {
                    using (OdbcDataAdapter sda = new OdbcDataAdapter())
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandTimeout = 0;
                        cmd.Connection = con;
                        sda.SelectCommand = cmd;
                        sda.Fill(dt);

                    }
                }
            }
            foreach (DataRow dr in dt.Rows)
            {
                var ID = Convert.ToString(dr["UserId"]);
                var Username = Convert.ToString(dr["name"]);
                var LevelName = Convert.ToString(dr["LevelName"]);
                var DispOrder = Convert.ToString(dr["DisplayOrder"]);
                Username = Username + '(' + LevelName + ')';
                //Set child node
                TreeNode child = new TreeNode
                {
                    Text = Username,
                    Value = ID
                };
                int dispOrders;
                dispOrders = Convert.ToInt32(dr["DisplayOrder"]);
                dispOrders--;
                // Same lookup as the one in GetDetails, but without the extra join on OLMID.
                string qry = "select distinct UserId,um.Name,ParentId,OLMID,OrganizationLevelMaster.LevelName,a.DisplayOrder from OrganizationTree as a inner join USERMASTER um on um.id=a.UserId inner join OrganizationLevelMaster on a.DisplayOrder = OrganizationLevelMaster.SequenceNo where ParentId='" + ID + "'and DisplayOrder='" + dispOrders + "' and a.orgid='" + Convert.ToInt32(Session["DivisionID"]) + "' and OrganizationLevelMaster.olid='" + Convert.ToInt32(Session["DivisionID"]) + "'";
                exp.WriteToLog("Query5", qry);
                DataTable ddata = GetData(qry);


                if (ddata.Rows.Count > 0)
                {
                    // The node is added in both branches; only the recursion depends on finding
                    // rows.
                    parentTreeNode.ChildNodes.Add(child);
                    GetChilds(qry, child, dispOrders);
                }
                else
                {
                    parentTreeNode.ChildNodes.Add(child);

                }
            }

            // Returns the node it was given, with its new children attached.
            return parentTreeNode;
        }
        catch (Exception ex)
        {
            // After an error the node comes back with whatever children were added before it.
            exp.WriteToLog(" TreeView.aspx.cs GetChilds() function", ex.ToString());
            return parentTreeNode;
        }
    }
    /// <summary>
    /// Collapsing a node collapses all its descendants too, so expanding it again shows only the
    /// next level.
    /// </summary>
    protected void trvOrg_TreeNodeCollapsed(object sender, TreeNodeEventArgs e)
    {
        e.Node.CollapseAll();
    }
    }
