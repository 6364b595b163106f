/*
 * Builds an organization tree in trvOrg from OrganizationTree rows for the division held in
 * Session["DivisionID"]. On the first request, Page_Load finds the highest DisplayOrder for that
 * division. GetDetails then loads the users at that level and, for each one, their subordinates
 * one DisplayOrder lower. GetChilds recurses downward, reducing the order by one per level until a
 * query returns no rows. Session["idNotToRepeat"] holds the last top-level UserId added, so
 * consecutive repeats are skipped. Every query goes through GetData or an equivalent adapter fill
 * and is written to the log through exp.WriteToLog.
 */
using System;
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
/// <summary>
/// Summary description for TreeView
/// </summary>
namespace Part321 // the page class TreeView would hide System.Web.UI.WebControls.TreeView from every global-namespace file
{
public partial class TreeView : System.Web.UI.Page
    {
        /// <summary>
        /// UserId of the top-level row currently being handled, also compared against
        /// Session["idNotToRepeat"].
        /// </summary>
        string nodeParent = "";
        Export exp = new Export();
        TreeNode child1 = new TreeNode();
        /// <summary>
        /// The single root node that GetDetails finally adds to trvOrg; its caption is set in
        /// Page_Load.
        /// </summary>
        TreeNode Root = new TreeNode();
        OdbcConnection con = new OdbcConnection();
        /// <summary>
        /// Grouping node used for the first top-level user when the top level has more than one
        /// row.
        /// </summary>
        TreeNode DynmicChild = new TreeNode();
        int iddiv;
      
        /// <summary>
        /// Read when the page object is constructed, so the ConnectionString setting must exist
        /// before any handler runs.
        /// </summary>
        string connectionString = ConfigurationSettings.AppSettings["ConnectionString"].ToString();
        
        protected void Page_Load(object sender, EventArgs e)
        {
            // The tree is built only on the first request; postbacks keep it through the control's
            // view state.
            if (!this.Page.IsPostBack)
            {
                try
                {
                    Root.Text = "Organization Level";
                    Root.Value = "01";
                    // Seeded with a fixed value so that the first top-level UserId compares
                    // unequal and is added.
                    Session["idNotToRepeat"] = "00000000000000000";
                    if (Session["DivisionID"] != null)
                    {
                        // DivisionID is converted to an int before being placed in the query, so a
                        // non-numeric value throws here, the catch logs it, and no tree is added.
                        string query = "select max(DisplayOrder) as MaxDisp from OrganizationTree where orgid='" + Convert.ToInt32(Session["DivisionID"]) + "'";
                        con.ConnectionString = connectionString;
                        OdbcCommand cmd = new OdbcCommand();
                        cmd.CommandText = query;
                        cmd.Connection = con;
                        con.Open();
                        int Maxdisplayorder = Convert.ToInt32(cmd.ExecuteScalar());
                        con.Close();
                        // Division "1" labels the root "FS"; any other value labels it "Retailer".
                        if (Session["DivisionID"].ToString() == "1")
                        {
                            Root.Text = "FS";
                        }
                        else if (Session["DivisionID"].ToString() != "1")
                        {
                            Root.Text = "Retailer";
                        }
                        GetDetails(Maxdisplayorder);
                    }
                }
                catch (Exception ex)
                {
                    exp.WriteToLog(" TreeView.aspx.cs Page_Load Event", ex.ToString());
                }
            }
        }
        private void GetDetails(int dispid)
        {
            try
            {
                string query = "";
                string query1 = "";
                string Displayorder = "";
                string name = "";
                int j = 0;
                int cnt = 0;
                // Selects the users placed at the highest display order for this division, keeping
                // only rows whose level sequence number equals that display order.
                query = "select distinct UserId,um.name,otn.displayOrder,olm.LevelName " +
                   "from OrganizationLevelMaster olm inner join OrganizationTree  otn on otn.OLMID=olm.id " +
                   "inner join USERMASTER um on UserId=um.Id " +
                   "where  displayOrder='" + dispid + "' and otn.orgid='" + Convert.ToInt32(Session["DivisionID"]) + "' and  olm.sequenceNo=otn.displayOrder ";
                exp.WriteToLog("Query", query);
                DataTable dt = new DataTable();
                dt = GetData(query);
                int cnt1 = dt.Rows.Count;
                // The foreach raises cnt once per row, so after one pass cnt equals cnt1 and the
                // while loop ends; with zero rows its body never runs.
                while (cnt < cnt1)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        cnt++;
                        nodeParent = Convert.ToString(row["UserId"]);
                        name = Convert.ToString(row["name"]);
                        string displayName = Convert.ToString(row["LevelName"]);
                        Displayorder = Convert.ToString(row["DisplayOrder"]);
                        name = name + '(' + displayName + ')';
                        // Only the last added id is remembered, so this skips a user only when the
                        // same UserId appears in consecutive rows.
                        if (Session["idNotToRepeat"].ToString() != nodeParent)
                        {
                            child1 = new TreeNode();
                            child1.Text = name;
                            child1.Value = nodeParent;
                            Session["idNotToRepeat"] = nodeParent;
                            string i1 = Convert.ToString(Displayorder);
                            int value = Convert.ToInt32(i1);
                            // Subordinates sit one display order lower; a top-level order of 5
                            // queries children at 4.
                            value--;
                            query1 = "select distinct UserId,um.Name,ParentId" + ",OLMID,OrganizationLevelMaster.LevelName" +
                                ",a.DisplayOrder" +
                                " from OrganizationTree as a inner join USERMASTER um on um.id=a.UserId " +
                                "inner join OrganizationLevelMaster on a.DisplayOrder = OrganizationLevelMaster.SequenceNo " +
                                "inner join OrganizationLevelMaster olm on olm.ID=a.OLMID " +
                                "where ParentId='" + nodeParent.Replace("'", "''") + "'and DisplayOrder='" + value + "' and a.orgid='"+Convert.ToInt32(Session["DivisionID"])+"'" +
                                " and OrganizationLevelMaster.olid='" + Convert.ToInt32(Session["DivisionID"]) + "'";
                            exp.WriteToLog("Query2", query1);
                            TreeNode node = new TreeNode();
                            // GetChilds adds children to child1 and returns that same node, so
                            // node is child1 with its subtree filled in.
                            node = GetChilds(query1, child1, Convert.ToInt32(value));
                            // With a single top-level row, its node goes straight under Root. With
                            // several rows, the first becomes a child of DynmicChild, which copies
                            // its text and value. Later rows go under Root at once, so rows A, B
                            // and C end up as Root: B, C, then the group for A.
                            if (j > 0 || cnt1 == 1)
                            {
                                j++;
                                Root.ChildNodes.Add(node);
                            }
                            else
                            {
                                DynmicChild.Text = node.Text;
                                DynmicChild.Value = node.Value;
                                j++;
                                DynmicChild.ChildNodes.Add(node);
                            }
                        }
                    }
                }
                // DynmicChild is appended whenever the row count is not 1, which includes the case
                // of zero rows, when it has no text and no children.
                if (cnt1 != 1)
                {
                    Root.ChildNodes.Add(DynmicChild);
                }
                trvOrg.Nodes.Add(Root);

            }
            catch (Exception ex)
            {
                exp.WriteToLog(" TreeView.aspx.cs GetDetails() function", ex.ToString());
            }
        }
        /// <summary>
        /// The adapter opens and closes the connection itself during Fill. On any error the message
        /// is logged and the table is returned as it stands, which may be empty, so callers see
        /// failure as "no rows".
        /// </summary>
        public DataTable GetData(string query)
        {
            DataTable dtb = new DataTable();
            try
            {
                string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
                using (OdbcConnection conn = new OdbcConnection(connectionString))
                {
                    using (OdbcCommand cmd = new OdbcCommand(query))
                    {
                        using (OdbcDataAdapter Dataadapter = new OdbcDataAdapter())
                        {
                            cmd.CommandType = CommandType.Text;
                            cmd.CommandTimeout = 0;
                            cmd.Connection = conn;
                            Dataadapter.SelectCommand = cmd;
                            Dataadapter.Fill(dtb);
                        }
                    }
                    return dtb;
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog(" TreeView.aspx.cs GetData() function", ex.ToString());
                return dtb;
            }
        }
        /// <summary>
        /// Runs Query and adds one node per returned row under parentTreeNode. For each row it
        /// builds the next-level query from the row's own DisplayOrder minus one, so the incoming
        /// displayOrder argument is overwritten before it is used. Recursion stops at rows whose
        /// next-level query returns nothing.
        /// </summary>
        public TreeNode GetChilds(string Query, TreeNode parentTreeNode, int displayOrder)
        {
            try
            {
                DataTable dt = new DataTable();
                string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
                using (OdbcConnection conn = new OdbcConnection(connectionString))
                {
                    using (OdbcCommand cmd = new OdbcCommand(Query))
                    {
                        using (OdbcDataAdapter Dataadapter = new OdbcDataAdapter())
                        {
                            cmd.CommandType = CommandType.Text;
                            cmd.CommandTimeout = 0;
                            cmd.Connection = conn;
                            Dataadapter.SelectCommand = cmd;
                            Dataadapter.Fill(dt);
                        }
                    }
                }
                foreach (DataRow row1 in dt.Rows)
                {
                    string childUserId = Convert.ToString(row1["UserId"]);
                    string name = Convert.ToString(row1["name"]);
                    string displayName = Convert.ToString(row1["LevelName"]);
                    name = name + '(' + displayName + ')';
                    TreeNode child2 = new TreeNode() { Text = name, Value = childUserId };
                    displayOrder = Convert.ToInt32(row1["DisplayOrder"]);
                    displayOrder--;
                    string query1 = "select distinct UserId,um.Name,ParentId" + ",OLMID,OrganizationLevelMaster.LevelName" +
                        ",a.DisplayOrder" +
                        " from OrganizationTree as a inner join USERMASTER um on um.id=a.UserId " +
                        "inner join OrganizationLevelMaster on a.DisplayOrder = OrganizationLevelMaster.SequenceNo " +
                        "where ParentId='" + childUserId.Replace("'", "''") + "'and DisplayOrder='" + displayOrder + "' and a.orgid='" + Convert.ToInt32(Session["DivisionID"]) + "'" +
                        " and OrganizationLevelMaster.olid='" + Convert.ToInt32(Session["DivisionID"]) + "'";
                    exp.WriteToLog("Query5", query1);
                    DataTable dtb = new DataTable();
                    dtb = GetData(query1);
                    // The probe result only decides whether to recurse; the recursive call runs
                    // query1 again itself, and child2 is added in both branches.
                    if (dtb.Rows.Count > 0)
                    {
                        parentTreeNode.ChildNodes.Add(child2);
                        GetChilds(query1, child2, displayOrder);
                    }
                    else
                    {
                        parentTreeNode.ChildNodes.Add(child2);
                    }
                }
                // Returns the node it was given, now holding its children, which lets GetDetails
                // use the result as the top-level node.
                return parentTreeNode;
            }
            catch (Exception ex)
            {
                exp.WriteToLog(" TreeView.aspx.cs GetChilds() function", ex.ToString());
                return parentTreeNode;
            }
        }
        protected void trvOrg_TreeNodeCollapsed(object sender, TreeNodeEventArgs e)
        {
            // Collapsing a node also collapses all of its descendants, so expanding it again shows
            // only its direct children.
            e.Node.CollapseAll();
        }

    }
}
