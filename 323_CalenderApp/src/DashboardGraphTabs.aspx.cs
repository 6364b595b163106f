/*
 * Lists dashboard graph tabs as root nodes of a tree, ordered by their stored sequence, and lets
 * the user reorder them. Opening the reorder view swaps the tree cell for a list box filled from
 * the same table. The up and down buttons move the selected entry through the Report helper, and
 * saving writes positions 1..n back in list order before rebuilding the tree. Selecting a tree
 * node, or clicking the new-link button, opens the tab details page in another window through
 * injected client script.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.OleDb;
using System.Data.Odbc;




public partial class DashboardGraphTabs : System.Web.UI.Page
{
    GenClass genClass = new GenClass();
    
    

    /// <summary>
    /// Read on every request, since ASP.NET builds a new page instance for each one. Every query on
    /// the page uses this value.
    /// </summary>
    string connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
    /// <summary>
    /// Scratch SQL text that each handler overwrites before use; no value carries across requests.
    /// </summary>
    string strQuery=string.Empty;
    string UserId = string.Empty;
    string buttonClick = string.Empty;
    Report Move = new Report();
    /// <summary>
    /// Only the reorder handler fills this. Field values do not survive postbacks, so saving reads
    /// the order back from the list box items instead.
    /// </summary>
    DataTable dtTabSequence = new DataTable();
    
    Export exp = new Export();
    protected void Page_Load(object sender, EventArgs e)
    {

        
       
        // The tree is built only on first load; on postbacks the tree keeps its nodes from view
        // state.
        if (!this.Page.IsPostBack)
        {
            PopulateTree();
            
        }
        
    }
    protected void TabTree_SelectedNodeChanged(object sender, EventArgs e)
    {
        
        // Only root nodes open the details page, and PopulateTree adds nothing but roots, so each
        // tab node qualifies.
        if (TabTree.SelectedNode.Depth == 0)
        {
           string nodeValue = TabTree.SelectedNode.Value;

           // The node value is the tab Id. The script calls a client-side MyFunction with the
           // details URL once the page has loaded.
           System.Web.UI.ScriptManager.RegisterStartupScript(this, this.GetType(), "anyName", "MyFunction('DashboardGraphTabDetails.aspx?Id=" + nodeValue + "')", true);
            
        }
        
    }

    protected void btnChangeSequence_Click(object sender, EventArgs e)
    {
        try
        {
            // Swaps the visible cell, so the list box replaces the tree until the sequence is
            // saved.
            tdList.Visible = true;
            tdTreeView.Visible = false;

            strQuery = "select Id,TabName,TabSequence from DashboardGraphTabs order by TabSequence";
            dtTabSequence = getData(connectionString, strQuery);
            lstTabSequence.DataSource = dtTabSequence;
            lstTabSequence.DataTextField = "TabName";
            lstTabSequence.DataValueField = "Id";
            lstTabSequence.DataBind();
        }
        catch (Exception ex)
        {

            exp.WriteToLog("DashboardGraphTabs.aspx.cs", ex.Message.ToString());

        }

    }

    protected void btnNewLink_Click(object sender, EventArgs e)
    {
        tdTreeView.Visible = true;
        tdList.Visible = false;
        // The TabId parameter is left without a value here.
        string path = "DashboardGraphTabDetails.aspx?TabId=";
        String strScript = "<Script language=javascript>" + "mywin=window.open('','_blank'," + "'status=no,width=410,height=160,left=25,location=center,top=220');" + "mywin.location.href='" + path + "';" + "mywin.focus()" + "</script>";
        // Response.Write puts the script ahead of the page markup in the response, so the window
        // opens as soon as the browser parses it.
        Response.Write(strScript);


    }
    protected void btnUp_Click(object sender, EventArgs e)
    {
        // Moves the selected list item up (true) or down (false). The new order lives only in the
        // list box until btnSaveSeq_Click writes it.
        Move.reorderList(lstTabSequence, true);
        buttonClick = "Up";
        // The last direction is kept in session under sessbuttonClick for later requests.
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
            // Positions are numbered from 1 in the current list order. For a list showing C, A, B,
            // tab C gets 1, A gets 2 and B gets 3.
            int sequenceNo = 1;
            foreach (ListItem item in lstTabSequence.Items)
            {
                strQuery = "update DashboardGraphTabs set TabSequence=" + sequenceNo + " where id=?";
                // Each update opens and disposes its own connection, so an error part way leaves
                // earlier rows already renumbered, and the catch only logs it.
                using (OdbcConnection seqConnection = new OdbcConnection(connectionString))
                using (OdbcCommand seqCommand = new OdbcCommand(strQuery, seqConnection))
                {
                    seqCommand.Parameters.AddWithValue("@id", item.Value.ToString());
                    seqConnection.Open();
                    seqCommand.ExecuteNonQuery();
                }
                sequenceNo = sequenceNo + 1;
            }
            // Rebuilds the tree from the new sequence and returns to the tree view.
            TabTree.Nodes.Clear();
            PopulateTree();
            tdList.Visible = false;
            tdTreeView.Visible = true;
        }
        catch (Exception ex)
        {

            exp.WriteToLog("DashboardGraphTabs.aspx.cs", ex.Message.ToString());

        }
    }
    public void PopulateTree()
    {
        try
        {

            TreeNode tDetail;
            strQuery = "select Id,TabName,TabSequence from DashboardGraphTabs order by TabSequence";
            // FillCombo returns a DataSet, and the tree is built from its first table when one is
            // present.
            DataSet DS1 = genClass.FillCombo(connectionString, "", strQuery);
            TabTree.Nodes.Clear();
            if (DS1.Tables.Count > 0)
            {

                foreach (DataRow DR in DS1.Tables[0].Rows)
                {


                    // Node text shows the tab name and the value carries its Id, which the
                    // selection handler passes to the details page.
                    tDetail = new TreeNode(DR["TabName"].ToString(), DR["Id"].ToString());
                    TabTree.Nodes.Contains(tDetail);
                    tDetail.PopulateOnDemand = false;
                    tDetail.ToggleExpandState();
                    TabTree.Nodes.Add(tDetail);

                }
            }
        }
        catch (Exception ex)
        {

            exp.WriteToLog("DashboardGraphTabs.aspx.cs", ex.Message.ToString());

        }
    }
    /// <summary>
    /// Runs a select through an ODBC data adapter and returns its first table. On any error it logs
    /// the message and returns the table it holds, which is still the empty one created above if
    /// the fill failed.
    /// </summary>
    public DataTable getData(string ConnectionString, string query)
    {

        DataSet ds = new DataSet();
        DataTable dt = new DataTable();
        try
        {

            OdbcConnection myConnection = new OdbcConnection(ConnectionString);
            OdbcDataAdapter scheme = new OdbcDataAdapter(query, myConnection);
            scheme.Fill(ds);
            dt = ds.Tables[0];
            // Marks in session how far the call got; this value is written only after a successful
            // fill.
            Context.Session["ErrorPosition"] = "After ExecuteReader";

            if (myConnection.State == ConnectionState.Open)
            {
                myConnection.Close();
            }
            return dt;
        }
        catch (Exception ex)
        {

            exp.WriteToLog("DashboardGraphTabs.aspx.cs", ex.Message.ToString());
            return dt;
        }

    }
    /// <summary>
    /// Reloads the tree from the database without touching the list view.
    /// </summary>
    public void btnGo_Click(object sender, EventArgs e)
    {
        PopulateTree();
    }


}
