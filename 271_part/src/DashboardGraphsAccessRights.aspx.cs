/*
 * Shows which dashboard tabs and graphs are assigned to a chosen user. The first load fills the
 * user-type list. Choosing a type enables the user box and sets the auto-complete context key to
 * that type. Go reads the user id from a hidden field, saves it in the session and rebuilds the
 * tree from UserWiseDashboardGraph, with tabs as top nodes and their graphs beneath them.
 * Selecting a tab node, or the add-new link, opens GraphSequence.aspx in a client-side window.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;

public partial class DashboardGraphsAccessRights : System.Web.UI.Page
{
    protected System.Web.UI.ScriptManager ScriptManager1;
    protected System.Web.UI.WebControls.Label lblUserType;
    protected System.Web.UI.WebControls.DropDownList ddlUserType;
    protected System.Web.UI.WebControls.Label lblUser;
    protected System.Web.UI.WebControls.TextBox txtAccessRightUser;
    protected AjaxControlToolkit.AutoCompleteExtender aceAccessRightUser;
    protected System.Web.UI.WebControls.HiddenField hdfAccessRightUserId;
    protected AjaxControlToolkit.TextBoxWatermarkExtender TextBoxWatermarkExtender1;
    protected System.Web.UI.WebControls.Label lblMessage;
    protected System.Web.UI.WebControls.Button btnGo;
    protected System.Web.UI.WebControls.LinkButton btnNewLink;
    protected System.Web.UI.HtmlControls.HtmlTableRow trAddNew;
    protected System.Web.UI.WebControls.TreeView TabTree;
    protected System.Web.UI.UpdatePanel UpdatePanel1;
    protected System.Web.UI.HtmlControls.HtmlGenericControl treeboxbox_tree;
    protected System.Web.UI.HtmlControls.HtmlTableCell tdTreeView;
    protected System.Web.UI.HtmlControls.HtmlTable tblTreeView;
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    GenClass genClass = new GenClass();
    string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
    string strQuery = string.Empty;
    string UserId = string.Empty;
    string buttonClick = string.Empty;
    Report Move = new Report();
    DataTable dtTabSequence = new DataTable();

    Export exp = new Export();

    /// <summary>
    /// Doubles each single quote so that the value can sit inside a quoted SQL literal; null is
    /// returned as null.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!Page.IsPostBack)
            {
                DataSet dsUserType = new DataSet();
                // Customer is excluded, so that group can never be chosen on this page.
                dsUserType = genClass.FillCombo(connectionString, "", "select distinct UserGroup from UserType where UserGroup<> 'Customer' order by UserGroup ");
                ddlUserType.DataSource = dsUserType;
                ddlUserType.DataTextField = "UserGroup";
                ddlUserType.DataValueField = "UserGroup";
                ddlUserType.DataBind();
                ListItem dItem = new ListItem("Select User Type", "");
                // The prompt sits at index 0 with an empty value; ddlUserType_SelectedIndexChanged
                // treats index 0 as no type chosen.
                ddlUserType.Items.Insert(0, dItem);
                // A click anywhere on the tree calls the client-side CheckboxClicked.
                TabTree.Attributes.Add("onClick", "CheckboxClicked(event)");
                txtAccessRightUser.Enabled = false;
            }
            // Page_Load runs before any event handler, so each postback resets the context key to
            // new. ddlUserType_SelectedIndexChanged then replaces it with the chosen group, for
            // that postback only.
            aceAccessRightUser.ContextKey = "new";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DashboardGraphsAccessRights.aspx.cs", ex.Message.ToString());
        }
    }

    public void PopulateTree(string UserId)
    {
        try
        {

            // Lists the user's distinct tabs in TabSequence order; each one becomes a top node
            // whose value is the tab Id.
            string strQuery = "select distinct dt.Id,dt.TabName,dt.TabSequence from DashboardGraphTabs dt ,UserWiseDashboardGraph udg where dt.id=udg.TabId and udg.UserId='" + EscapeSql(UserId) + "' order by dt.TabSequence";

            DataSet ds = genClass.FillCombo(connectionString, "", strQuery);
            if (ds.Tables.Count > 0)
            {
                foreach (DataRow Dr in ds.Tables[0].Rows)
                {
                    TreeNode TopNode = new TreeNode(Dr["TabName"].ToString(), Dr["Id"].ToString());
                    TabTree.Nodes.Contains(TopNode);
                    TopNode.PopulateOnDemand = false;
                    TopNode.ToggleExpandState();
                    TabTree.Nodes.Add(TopNode);

                    // The tab Id is converted to int, so it goes into the graph query without
                    // quotes.
                    int TabId = Convert.ToInt32(Dr["Id"]);
                    string strGraphQuery = "select dg.id as GraphId,dg.GraphName from DAshboardGraphs dg,UserWiseDashboardGraph udg where dg.Id=udg.GraphId and udg.UserId='" + EscapeSql(UserId) + "' and udg.tabId=" + TabId + " order by udg.GraphSequence";
                    DataSet dsGraph = genClass.FillCombo(connectionString, "", strGraphQuery);
                    foreach (DataRow dr1 in dsGraph.Tables[0].Rows)
                    {
                        // A graph node's value joins the tab and graph ids: tab 3 with graph 12
                        // gives 3_12, which keeps values unique across tabs.
                        TreeNode m_TreeNode1 = new TreeNode(dr1["GraphName"].ToString(), TopNode.Value + "_" + dr1["GraphId"].ToString());
                        TopNode.ChildNodes.Add(m_TreeNode1);
                        TopNode.Collapse();
                    }                       
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DashboardGraphsAccessRights.aspx.cs", ex.Message.ToString());
        }
    }

    protected void ddlUserType_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            string strQuery = string.Empty;
            DataSet ds = new DataSet();
            string strLoop = string.Empty;
            string areafilter = string.Empty;
            
            // Changing the type clears the chosen user and hides the tree, so no tree from the
            // previous type stays on screen.
            txtAccessRightUser.Text = string.Empty;
            tblTreeView.Visible = false;
            if (ddlUserType.SelectedIndex != 0)
            {
                txtAccessRightUser.Enabled = true;
            }
            else
            {
                txtAccessRightUser.Enabled = false;
            }

            DropDownList ddlUser = (DropDownList)sender;
            strLoop = ddlUserType.SelectedValue;
            // Limits users to those that appear as allocatedtoid in AssetAllocation.
            areafilter = "  and usermaster.id in(select allocatedtoid from AssetAllocation)";
            aceAccessRightUser.ContextKey = strLoop;
            // Counts rows of the chosen group whose id is 2; the result, as text, is saved in the
            // session as AllocationUserCount.
            strQuery = "select count(id) from UserType where UserGroup='" + EscapeSql(strLoop) + "' and id =2";
            string count = genClass.ReturnScaler(connectionString, strQuery);
            Session["AllocationUserCount"] = count;
            // The user query with the allocation filter is built only when the group has no row
            // with id 2.
            if (count == "0")
            {
                strQuery = "select Id,Name from usermaster where type in(select id from UserType where UserGroup='" + EscapeSql(strLoop) + "')";
                if (!string.IsNullOrEmpty(areafilter))
                {
                    strQuery = strQuery + areafilter;
                }
            }
            strQuery = strQuery + "order by Name";
            genClass.FillCombo(connectionString, "", strQuery);
            genClass.FillCombo(connectionString, "", strQuery);

        }
        catch (Exception ex)
        {
            exp.WriteToLog("DashboardGraphsAccessRights.aspx.cs", ex.Message.ToString());
        }
    }

    protected void btnGo_Click(object sender, EventArgs e)
    {
        tblTreeView.Visible = true;
        try
        {
            if (!string.IsNullOrEmpty(txtAccessRightUser.Text.ToString()) && txtAccessRightUser.Text.ToString() != "")
            {
                // Clearing first keeps a repeated Go from adding the same tabs a second time.
                int TabCount = TabTree.Nodes.Count;
                if (TabCount > 0)
                {
                    TabTree.Nodes.Clear();
                }
                treeboxbox_tree.Style.Add("display", "block");
                // The id comes from the hidden field, not from the typed text, and is kept in the
                // session as AccessRightUserId.
                UserId = hdfAccessRightUserId.Value.ToString();
                Session["AccessRightUserId"] = UserId;
                PopulateTree(UserId);
                trAddNew.Visible = true;
            }
            else
            {
                lblMessage.Text = "Please select user.";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DashboardGraphsAccessRights.aspx.cs", ex.Message.ToString());
        }
    }

    protected void TabTree_SelectedNodeChanged(object sender, EventArgs e)
    {
        // Only tab nodes, at depth 0, respond; selecting a graph node does nothing. The tab's Id
        // is passed in the GraphSequence.aspx address given to the client-side MyFunction.
        if (TabTree.SelectedNode.Depth == 0)
        {
            string TabId = TabTree.SelectedNode.Value;
            ScriptManager.RegisterStartupScript(this, this.GetType(), "anyName", "MyFunction('GraphSequence.aspx?TabId=" + TabId + "')", true);
        }
    }

    protected void txtAccessRightUser_TextChanged(object sender, EventArgs e)
    {
        lblMessage.Text = "";
    }
    protected void btnNewLink_Click(object sender, EventArgs e)
    {

        tdTreeView.Visible = true;

        string strDealarId = "GraphSequence.aspx?";
        // Opens GraphSequence.aspx in a new window without a TabId and gives that window focus.
        string pageref = "<Script language=javascript>mywin=window.open('','_blank','status=no,width=500,height=300,left=25,location=center,top=220');mywin.location.href='" + strDealarId + "';mywin.focus()</script>";
        Response.Write(pageref);
    }
}
