/*
 * Shows the dashboard graph tabs as a tree in stored sequence order and lets the user reorder
 * them. PopulateTree fills the tree on first load, after saving and on Go. Selecting a node opens
 * its detail page through a registered client script. Change Sequence swaps the tree for a list
 * box loaded through getData. Up and Down move list items through the Report helper, and Save
 * writes each list position back as TabSequence before rebuilding the tree.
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
using System.Configuration;
using System.Data.SqlClient;
public partial class DashboardGraphTabs : System.Web.UI.Page
{
    /// <summary>
    /// Used by PopulateTree to load the tab rows as a DataSet.
    /// </summary>
    GenClass genClass = new GenClass();
    string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
    string strQuery = string.Empty;
    string UserId = string.Empty;
    /// <summary>
    /// Only Up and Down set this, and only to copy it into the session.
    /// </summary>
    string buttonClick = string.Empty;
    DataTable dtTabSequence = new DataTable();
    Report Move = new Report();
    Export exp = new Export();
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!this.Page.IsPostBack)
        {
            PopulateTree();
        }
    }
    protected void TabTree_SelectedNodeChanged(object sender, EventArgs e)
    {
        // Every node PopulateTree creates is top-level, so any selected tab passes this check.
        if (this.TabTree.SelectedNode.Depth == 0)
        {
            string rootValue = this.TabTree.SelectedNode.Value;
            // The node value is the tab Id, which is passed to the client function MyFunction
            // inside the detail-page URL.
            ScriptManager.RegisterStartupScript(this, this.GetType(), "anyName", "MyFunction('DashboardGraphTabDetails.aspx?Id=" + rootValue + "')", true);
        }
    }
    protected void btnChangeSequence_Click(object sender, EventArgs e)
    {
        try
        {
            // Shows the reorder list in place of the tree.
            tdList.Visible = true;
            tdTreeView.Visible = false;
            strQuery = "select Id,TabName,TabSequence from DashboardGraphTabs order by TabSequence";
            dtTabSequence = getData(connectionString, strQuery);
            lstTabSequence.DataSource = dtTabSequence;
            lstTabSequence.DataTextField = "TabName";
            lstTabSequence.DataValueField = "Id";
            lstTabSequence.DataBind();
        }
        catch (Exception k)
        {
            exp.WriteToLog("DashboardGraphTabs.aspx.cs", k.Message.ToString());
        }
    }
    protected void btnNewLink_Click(object sender, EventArgs e)
    {
        tdTreeView.Visible = true;
        tdList.Visible = false;
        string strURL = "DashboardGraphTabDetails.aspx?TabId=";
        // Opens a blank window and then navigates it to the detail page with no TabId value.
        string strScript = "<Script language=javascript>mywin=window.open('','_blank','status=no,width=410,height=160,left=25,location=center,top=220');mywin.location.href='" + strURL + "';mywin.focus()</script>";
        Response.Write(strScript);
    }
    protected void btnUp_Click(object sender, EventArgs e)
    {
        // Reorders lstTabSequence through the Report helper; the flag is true for Up and false for
        // Down.
        Move.reorderList(lstTabSequence, true);
        buttonClick = "Up";
        Session["sessbuttonClick"] = buttonClick;
    }

    protected void btnDown_Click(object sender, EventArgs e)
    {
        Move.reorderList(lstTabSequence, false);
        buttonClick = "Down";
        Session["sessbuttonClick"] = buttonClick;
    }

    protected void btnSaveSeq_Click(object sender, EventArgs e)
    {
        try
        {
            // Sequence numbers start at 1 and follow list order, so a list of A, B, C gets 1, 2,
            // 3.
            int i = 1;
            strQuery = "update DashboardGraphTabs set TabSequence=? where id=?";
            using (OdbcConnection myCon = new OdbcConnection(connectionString))
            {
                myCon.Open();
                foreach (ListItem lstItem in this.lstTabSequence.Items)
                {
                    // ODBC binds the ? markers by position, so TabSequence must be added before
                    // Id.
                    using (OdbcCommand myCmd = new OdbcCommand(strQuery, myCon))
                    {
                        myCmd.Parameters.AddWithValue("@TabSequence", i);
                        myCmd.Parameters.AddWithValue("@Id", lstItem.Value.ToString());
                        myCmd.ExecuteNonQuery();
                    }
                    i = i + 1;
                }
            }
            // Rebuilds the tree from the database so that it shows the order just saved.
            TabTree.Nodes.Clear();
            PopulateTree();
            tdList.Visible = false;
            tdTreeView.Visible = true;
        }
        catch (Exception k)
        {
            exp.WriteToLog("DashboardGraphTabs.aspx.cs", k.Message.ToString());
        }
    }
    public void PopulateTree()
    {
        try
        {

            string query = "select Id,TabName,TabSequence from DashboardGraphTabs order by TabSequence";
            DataSet ds = genClass.FillCombo(connectionString, "", query);
            this.TabTree.Nodes.Clear();
            // Guards against FillCombo returning a DataSet with no tables.
            if (ds.Tables.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {

                    TreeNode tn = new TreeNode(dr["TabName"].ToString(), dr["Id"].ToString());
                    TabTree.Nodes.Contains(tn);
                    tn.PopulateOnDemand = false;
                    tn.ToggleExpandState();
                    this.TabTree.Nodes.Add(tn);
                }
            }
        }
        catch (Exception k)
        {
            exp.WriteToLog("DashboardGraphTabs.aspx.cs", k.Message.ToString());
        }
    }
    /// <summary>
    /// Fills a DataSet through the adapter and returns its first table; on error it logs the
    /// problem and returns the empty DataTable created at the start.
    /// </summary>
    public DataTable getData(string ConnectionString, string query)
    {
        DataSet ds = new DataSet();
        DataTable dt = new DataTable();
        try
        {
            OdbcConnection myCon = new OdbcConnection(ConnectionString);
            OdbcDataAdapter myCmd = new OdbcDataAdapter(query, myCon);
            myCmd.Fill(ds);
            // Throws if the query yields no result set; the catch below then returns the empty
            // table.
            dt = ds.Tables[0];
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";
            if (myCon.State == ConnectionState.Open)
            {
                myCon.Close();
            }

            return dt;
        }
        catch (Exception k)
        {
            exp.WriteToLog("DashboardGraphTabs.aspx.cs", k.Message.ToString());
            return dt;
        }
    }
    /// <summary>
    /// Reloads the tree from the database with no other changes.
    /// </summary>
    public void btnGo_Click(object sender, System.EventArgs e)
    {
        PopulateTree();
    }
}
