/*
 * Shows a checkbox tree of brands and their items for picking contribution items, then hands the
 * picked item ids back through session state and closes its own window. On first load
 * PopulateBrandTree builds a three-level tree (one root, one node per brand, one node per item)
 * from PItem, limited to the ids in Session["SelectedItem"]. FindChildNodes then re-checks the ids
 * already held in Session["SelectedContributionItem"]. Submit writes the checked item ids back to
 * that second key, and Cancel restores the first key from ViewState; both close the window by
 * writing a script into the response.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;

public partial class AddSchemeAdditionalRebate : System.Web.UI.Page
{
    GenClass objGen = new GenClass();
    Export exp = new Export();
    string strQuery = string.Empty;
    protected void Page_Load(object sender, EventArgs e)
    {
        lblHeading.Text = "Add Contribution " + objGen.getLabelName("ITEM");
        tvBrand.Attributes.Add("onclick", "OnTreeClick(event)");

        string strItems = string.Empty;
        string strxbrandItems = string.Empty;
        string[] split;

         if (!Page.IsPostBack)
        {

            // Session["SelectedItem"] is pasted straight into the SQL in(...) lists.
            // Session["SelectedContributionItem"] uses the format btnSubmit_Click writes, such as
            // '12','15', and must not be null because it is trimmed below.
            strItems = (string)Session["SelectedItem"];
            strxbrandItems = (string)Session["SelectedContributionItem"];

            // btnCancel_Click copies this value back into Session["SelectedItem"].
            ViewState["SchemeSelectedItemsOriginal"] = strItems;
            strQuery = "";
            PopulateBrandTree(strItems);

            if (strxbrandItems.Trim() != "")
            {
                // Each entry keeps its quotes here; they are stripped before comparing with node
                // values, so '15' is matched as 15.
                split = strxbrandItems.ToString().Split(',');
                for (int i = 0; i < split.Length; i++)
                {
                    // Every stored id is tried against every root, so the tree is searched once
                    // per id.
                    for (int j = 0; j < tvBrand.Nodes.Count; j++)
                    {
                        TreeNode root = tvBrand.Nodes[j];



                        if (root.ChildNodes.Count > 0)
                        {
                            FindChildNodes(root, split[i].Replace("'", ""));
                        }
                        else if (root.Value != split[i].Replace("'", ""))
                        {
                            root.Checked = true;
                            if (root.Parent != null)
                            {
                                root.Parent.Expand();
                            }
                        }
                    }

                }

            }



        }
    }
    /// <summary>
    /// Collects the checked item nodes into a quoted, comma-separated list in the same format
    /// Page_Load reads back on the next visit.
    /// </summary>
    protected void btnSubmit_Click(object sender, EventArgs e)
    {
        string strvalue = "";
        try
        {
            if (tvBrand.CheckedNodes.Count > 0)
            {
                foreach (TreeNode tvnode in tvBrand.CheckedNodes)
                {
                    // Only leaves, which are items, are collected; a checked brand node adds
                    // nothing by itself.
                    if (tvnode.ChildNodes.Count == 0)
                    {
                        strvalue = strvalue + "'" + tvnode.Value + "',";
                    }
                }
            }
            if (strvalue.Length > 0)
            {
                // Drops the trailing comma: items 5 and 9 give "'5','9'," and then "'5','9'". With
                // nothing checked the stored value is an empty string.
                strvalue = strvalue.Substring(0, strvalue.Length - 1);
            }
           
            Session["SelectedContributionItem"] = strvalue;
            Response.Write("<script language='javascript'> {self.window.close();} </script>");
        }
        catch (Exception ex)
        {
            // On an exception the session key keeps its old value and the window stays open.
            exp.WriteToLog("AddSchemeAdditionalRebate ASPX.CS, btnSubmit_Click function", ex.ToString()); 
        }
    }
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        Session["SelectedItem"] = ViewState["SchemeSelectedItemsOriginal"];
        Response.Write("<script language='javascript'> {self.window.close();} </script>");

    }
    /// <summary>
    /// Rebuilds tvBrand from one query that returns rows in three levels: a root row at level 0,
    /// one row per brand at level 1 whose parentid is the root id, and one row per item at level 2
    /// whose parentid is its BRANDID.
    /// </summary>
    public void PopulateBrandTree(string strItemId)
    {
        tvBrand.Nodes.Clear();
        OdbcConnection objConnection = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].ToString());
        System.Data.DataTable dtable = new System.Data.DataTable();
        System.Collections.Hashtable oHash = new System.Collections.Hashtable();
        System.Data.DataSet currTreeData = new System.Data.DataSet();
        string strQuery = "";
        strQuery = "";
        strQuery = "select " +
               "'0' as parentid,0 as level,'000000000000000' as id, " +
               "'Brand' as name " +
               "union select distinct '000000000000000' as parentid,1 as level,BRANDID as id, " +
               "BRAND as name from PItem ";

        // An empty list leaves brands and items unfiltered. Otherwise both are limited to these
        // item ids, so a brand with no listed item gets no node.
        if (strItemId != "" )
        {
            strQuery += " where itemid in(" + strItemId + ")";
        }
        strQuery += " union select * from (";
        strQuery +=
                " select BRANDID as parentid,2 as level,itemid as id,ITEM as name from PItem " +
                " where itemid <> 0 ";
        strQuery += ") as ItemList";
        if (strItemId != "" )
        {
            strQuery += " where id in(" + strItemId + ")";
        }



        OdbcDataAdapter objCommand = new OdbcDataAdapter(strQuery, objConnection);
        objCommand.Fill(currTreeData, "AreaTree");
        dtable = currTreeData.Tables["AreaTree"];
        Session["ErrorPosition"] = "After  Fill object";

        // The first row becomes the root. Every later row needs its parent already added, or the
        // hash lookup returns null and adding the child throws.
        for (int i = 0; i < dtable.Rows.Count; i++)
        {
            int TreeLevel = Convert.ToInt32(dtable.Rows[i]["level"]);
            string ParentNode = Convert.ToString(dtable.Rows[i]["parentid"]);
            string childNodes = Convert.ToString(dtable.Rows[i]["id"]);
            string ChildNodeDisplay = Convert.ToString(dtable.Rows[i]["name"]);
            Session["ErrorPosition"] = "Before  treeNode object";
            System.Web.UI.WebControls.TreeNode oNode;

            //Create a new node evertime to assign value
            oNode = new TreeNode(ChildNodeDisplay, childNodes);

            //Add node to Hash Table keep level as key for first
            //level default value to parent node and populate child node
            oHash.Add(TreeLevel.ToString() + childNodes, oNode);

            //Check the Tree has any node and if not add it as parent node
            if (tvBrand.Nodes.Count == 0)
            {
                tvBrand.Nodes.Add(oNode);
                Session["ErrorPosition"] = "After  Add node object";
                // The root node gets no checkbox, so only brands and items can be checked.
                oNode.ShowCheckBox = false;
            }
            else
            {
                //Find Parent ID and set it as parent Node and add child node to it
                TreeLevel--;
                // For an item row with parentid B7, the level drops from 2 to 1 and the key "1B7"
                // finds the brand node.
                System.Web.UI.WebControls.TreeNode parentNode = (TreeNode)oHash[TreeLevel.ToString() + ParentNode];
                parentNode.ChildNodes.Add(oNode);
                Session["ErrorPosition"] = "After  Childrean node object";

                //Collapse the node by default
                oNode.Collapse();
            }

            tvBrand.Nodes[0].Expand();
        }
    }

    /// <summary>
    /// Recursively checks every leaf under trNode whose value equals searchstring. If a direct leaf
    /// matched, it expands trNode, and also trNode's parent when trNode is at depth 2. Any
    /// exception is swallowed, so checks already made remain.
    /// </summary>
    private void FindChildNodes(TreeNode trNode, string searchstring)
    {
        try
        {
            bool isChild = false;
            for (int i = 0; i < trNode.ChildNodes.Count; i++)
            {
                TreeNode node = trNode.ChildNodes[i];

                if (node.ChildNodes.Count == 0)
                {
                    if (node.Value == searchstring)
                    {
                        node.Checked = true;
                        isChild = true;
                    }
                }
                else
                {
                    FindChildNodes(node, searchstring);
                }
            }
            if (isChild)
            {
                trNode.Expand();
                if (trNode.Depth == 2)
                {
                    trNode.Parent.Expand();
                }
            }

        }
        catch (Exception err)
        {
        }
    }




}
