/*
 * Shows a tree of areas, either from the area assigned to the signed-in user or from a root area
 * named in a settings table, and stores the area the user checks in session. Page_Load first
 * checks whether the user may open this page and redirects if not, setting isAccessDenied so the
 * tree event handlers in the same request do nothing. On the first request it looks up the user's
 * area and calls PopulateTree to add a single collapsed root node. Each node is marked
 * PopulateOnDemand, so expanding it raises tvCategories_TreeNodePopulate, which queries that
 * node's children and adds them. Checking a node makes tvCategories_CheckChanged copy the node's
 * text and value into session and run a client script.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Collections;
using System.Web.UI.WebControls;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

/// <summary>
/// Summary description for WebForm1.
/// </summary>
public class areatreeview : System.Web.UI.Page,System.Web.SessionState.IRequiresSessionState
{
    Export exp = new Export();
    protected HtmlHead Head1;
    protected UserControl_RedirectToLogin ucId;
    protected TreeView tvCategories;
    protected HtmlForm Form1;
    /// <summary>
    /// Read once per page instance; Convert.ToBoolean returns false when the setting is absent, so
    /// the non-Okta login page is used by default.
    /// </summary>
    public bool IsOktaLogin = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["IsOktaLogin"]);

    /// <summary>
    /// Runs during the control's Init, before Page_Load, so the login redirect check comes before
    /// the access and tree logic.
    /// </summary>
    protected void ucId_Init(object sender, EventArgs e)
    {
        ucId.Redirect();
    }
	#region variable declarations
	private OdbcConnection conn;
	private string connectionString;
    private string myAreaId;
    private OdbcConnection conUrl;
    private OdbcCommand cm;
    private OdbcCommand cmdUrl;

	#endregion
    /// <summary>
    /// Set only by Page_Load on denial; Page_Load runs before control events in the same request,
    /// so the handlers below can test it.
    /// </summary>
    private bool isAccessDenied;
    protected void Page_Load(object sender, EventArgs e)
    {
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].ToString();
        conn = new OdbcConnection(connectionString);

        // Assigned but not read; the access check below uses Session["LoginId"] and the area
        // lookup uses Session["UserId"] directly.
        String strLoginId = (string)Session["UserId"];

        #region Check Access Permission Code ADDED on 29/12/06

        try
        {
            conUrl = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
            String url = HttpContext.Current.Request.FilePath;

            if (conUrl.State == System.Data.ConnectionState.Closed)
            {
                conUrl.Open();
            }

            // Returns a row only when the user holds an access right on the control whose Url
            // matches this page.
            String sqlString2 = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
            cm = new OdbcCommand(sqlString2, conUrl);
            cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
            // Slashes are removed, not just the leading one: "/areatreeview.aspx" becomes
            // "areatreeview.aspx" and "/app/areatreeview.aspx" becomes "appareatreeview.aspx", so
            // CONTROLMASTER.Url must be stored in that form.
            cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = url.Replace("/", "");

            cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
            cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = url.Replace("/", "");

            // Access is granted either when a matching right exists or when the page is not
            // registered in CONTROLMASTER at all; only a registered page with no right for this
            // user is denied.
            if (cm.ExecuteScalar() != null || cmdUrl.ExecuteScalar() == null)
            {
                exp.WriteToLog("AreaTreeView.aspx.cs :Page Load ", "User have access rights");
            }
            else
            {
                exp.WriteToLog("AreaTreeView.aspx.cs :Page Load ", "User do not have access rights");
                Response.Redirect("Menu.aspx", false);
                // Passing false to Redirect and then calling CompleteRequest avoids the
                // ThreadAbortException, so the return below skips the rest of Page_Load.
                Context.ApplicationInstance.CompleteRequest();
                isAccessDenied = true;
                conUrl.Close();
                return;
            }

            conUrl.Close();
        }
        catch (Exception ex)
        {
            // Any failure in the access check, including a database error or missing session
            // values, sends the user to a login page chosen by the Okta setting.
            if (IsOktaLogin == true)
            {
                Response.Redirect("DefaultOkta.aspx");
            }
            else
            {
                Response.Redirect("DynamicLogin.html");
            }
            exp.WriteToLog("AreaTreeView.aspx.cs :Page Load ", ex.ToString());
        }
        #endregion


        try
        {
            if (!Page.IsPostBack)
            {
                // Wires the tree's client click to a page script function, so checking a box can
                // be handled in the browser before any postback.
                tvCategories.Attributes.Add("onClick", "CheckboxClicked(event)");
                conn.Open();
                OdbcCommand myCommand = new OdbcCommand("select areaid from usermaster where id = ?", conn);
                // A missing session user becomes an empty string, so the query runs and simply
                // finds no row.
                myCommand.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = ((string)Session["UserId"]) ?? string.Empty;
                object obj = myCommand.ExecuteScalar();
                // When no area is found, myAreaId stays null and PopulateTree receives null.
                if (obj != null && obj != System.DBNull.Value)
                {
                    myAreaId = obj.ToString();
                }
                conn.Close();

                   // Session["ErrorPosition"] is a breadcrumb overwritten at each step; its last
                   // value shows how far the request got before a failure.
                   Session["ErrorPosition"] = "Before  PopulateTree()";
                   PopulateTree(myAreaId);
            }
        }
        catch (OdbcException oEX)
        {
            exp.WriteToLog("AreaTreeView.aspx.cs :Page Load", oEX.ToString());
        }
        finally
        {
            // Runs after either branch, so the connection is closed even if the lookup throws.
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }

            // Cache clearance code //
            Response.Buffer = true;
            // Setting an expiry in the past, Expires to 0 and no-cache stops the browser from
            // showing a stored copy of the tree.
            Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
            Response.Expires = 0;
            Response.CacheControl = "no-cache";
        
        }


    }
    //This function is used for populate the tree
    public void PopulateTree(string parentID)
    {
        GenClass G1 = new GenClass();
        DataTable dtAreaTree = new DataTable();
        Hashtable htAreaTreeNodes = new Hashtable();
        DataSet dsAreaTree = new DataSet();

        Session["ErrorPosition"] = "Before  Connection object";

        string setValue = string.Empty;
        // Default root label, used when no root Id is configured in SETTINGS.
        string strFirstElementInAreaTree = @"INDIA";

        try
        {
            setValue = G1.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'IdOfFirstElementInAreaTree'");
            exp.WriteToLog("AreaTreeView.aspx.cs : PopulateTree() ", "Info : Value of IdOfFirstElementInAreaTree from Settings table = " + setValue);
            // When a root Id is configured, its display name comes from SUBGROUPMASTER.
            if (!string.IsNullOrEmpty(setValue))
            {
                strFirstElementInAreaTree = string.Empty;
                strFirstElementInAreaTree = G1.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select Name from SUBGROUPMASTER where GroupId = 'AREA' and Id= '" + setValue + "'");
                exp.WriteToLog("AreaTreeView.aspx.cs : PopulateTree() ", "Info : value for variable strFirstElementInAreaTree = select Name from SUBGROUPMASTER where GroupId = 'AREA' and Id= '" + setValue + "'");
            }

            OdbcConnection conAreaTree = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].ToString());
            Session["ErrorPosition"] = "After  Connection object";

            // A user whose area is the configured root gets a single node labeled with the root
            // name, with no AREATREE query.
            if (!string.IsNullOrEmpty(setValue) && parentID == setValue)
            {
                TreeNode treeNodeAreaTree;

                if (!string.IsNullOrEmpty(setValue))
                {
                    treeNodeAreaTree = new TreeNode(strFirstElementInAreaTree, parentID);
                }
                else
                {

                    treeNodeAreaTree = new TreeNode("INDIA", parentID);

                }
                // The Count check keeps a second call from adding another root.
                if (tvCategories.Nodes.Count == 0)
                {
                    tvCategories.Nodes.Add(treeNodeAreaTree);
                    Session["ErrorPosition"] = "After  Add node object";
                    treeNodeAreaTree.PopulateOnDemand = true;
                    treeNodeAreaTree.Collapse();
                }
            }
            else
            {

                // Otherwise the user's own area row is read from AREATREE and joined to
                // SUBGROUPMASTER for its name.
                OdbcDataAdapter adptAreaTree = new OdbcDataAdapter("select LevelId,ParentId,AreaId,Name from AREATREE,SUBGROUPMASTER where AREATREE.AreaId = SUBGROUPMASTER.Id and AreaId = ?", conAreaTree);
                adptAreaTree.SelectCommand.Parameters.Add(new OdbcParameter("AreaId", OdbcType.VarChar)).Value = parentID ?? string.Empty;
                // 0 means no time limit, so a slow query waits instead of timing out.
                adptAreaTree.SelectCommand.CommandTimeout = 0;
                Session["ErrorPosition"] = "After  adptAreaTree object";
                // Fill opens and closes the connection itself, which is why conAreaTree is never
                // opened explicitly.
                adptAreaTree.Fill(dsAreaTree, "AreaTree");
                dtAreaTree = dsAreaTree.Tables["AreaTree"];
                Session["ErrorPosition"] = "After  Fill object";

                foreach (DataRow myRow in dtAreaTree.Rows)
                {
                    int level = Convert.ToInt32(myRow["LevelId"]);
                    string parentid = Convert.ToString(myRow["ParentId"]);
                    string areatreeid = Convert.ToString(myRow["AreaId"]);
                    string areaname = Convert.ToString(myRow["Name"]);
                    Session["ErrorPosition"] = "Before  treeNode object";
                    TreeNode treeNodeAreaTree = new TreeNode(areaname, areatreeid);
                    // The key joins level and Id, so level 3 with Id "A12" gives "3A12"; a
                    // duplicate key throws and the catch below logs it, leaving the tree empty if
                    // it happens on the first row.
                    htAreaTreeNodes.Add((level.ToString() + areatreeid), treeNodeAreaTree);
                    // Only the first returned row becomes the root; later rows are put into the
                    // table and then discarded by the Clear below.
                    if (tvCategories.Nodes.Count == 0)
                    {
                        tvCategories.Nodes.Add(treeNodeAreaTree);
                        Session["ErrorPosition"] = "After  Add node object";
                        treeNodeAreaTree.PopulateOnDemand = true;
                        treeNodeAreaTree.Collapse();
                    }

                }


                htAreaTreeNodes.Clear();
            }



            Session["ErrorPosition"] = "After  PopulateTree ending";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("AreaTreeView.aspx.cs :PopulateTree", ex.ToString());
        }
    }
    /// <summary>
    /// Raised when a PopulateOnDemand node is first expanded; it loads that node's direct children
    /// by ParentId.
    /// </summary>
    protected void tvCategories_TreeNodePopulate(object sender, TreeNodeEventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        TreeNode node = e.Node;
        string myCodeId;
        myCodeId = node.Value;

        DataTable dtAreaTree = new DataTable();

        DataSet dsAreaTree = new DataSet();

        OdbcConnection conAreaTree = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].ToString());
        Session["ErrorPosition"] = "After  Connection object";
        OdbcDataAdapter adptAreaTree = new OdbcDataAdapter("select LevelId,ParentId,AreaId,Name from AREATREE,SUBGROUPMASTER where AREATREE.AreaId = SUBGROUPMASTER.Id and ParentId = ?", conAreaTree);
        // The expanded node's Value is the area Id, set when the node was created.
        adptAreaTree.SelectCommand.Parameters.Add(new OdbcParameter("ParentId", OdbcType.VarChar)).Value = myCodeId ?? string.Empty;
        adptAreaTree.SelectCommand.CommandTimeout = 0;
        Session["ErrorPosition"] = "After  adptAreaTree object";
        adptAreaTree.Fill(dsAreaTree, "AreaTree");
        dtAreaTree = dsAreaTree.Tables["AreaTree"];
        Session["ErrorPosition"] = "After  Fill object";
        foreach (DataRow myRow in dtAreaTree.Rows)
        {
            int level = Convert.ToInt32(myRow["LevelId"]);
            string parentid = Convert.ToString(myRow["ParentId"]);
            string areatreeid = Convert.ToString(myRow["AreaId"]);
            string areaname = Convert.ToString(myRow["Name"]);
            Session["ErrorPosition"] = "Before  treeNode object";
            TreeNode treeNodeAreaTree = new TreeNode(areaname, areatreeid);
            node.ChildNodes.Add(treeNodeAreaTree);
            Session["ErrorPosition"] = "After  Childrean node object";
            // Only children below level 7 can be expanded further: a level 6 child gets an expand
            // marker, while a level 7 or deeper child is a leaf.
            if (level < 7)
            {
                treeNodeAreaTree.PopulateOnDemand = true;
                treeNodeAreaTree.Collapse();
            }
        }

    }
    protected void tvCategories_CheckChanged(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // With several nodes checked, each pass overwrites the same keys, so session keeps only
        // the last node in CheckedNodes order.
        foreach (TreeNode tn in tvCategories.CheckedNodes)
        {
            Session["popareaname"] = tn.Text;
            Session["popareaid"] = tn.Value;
        }
        // Registered even when no node is checked, in which case the session values from an
        // earlier check remain.
        ClientScript.RegisterStartupScript(GetType(), "alert", "toCheck();", true);

        
    }
    protected void tvCategories_SelectedNodeChanged(object sender, EventArgs e)
    {


    }
}
