using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using System.Data;
using System.Data.Odbc;

namespace pridaTia
{
    public partial class DashboardGraphTabs : System.Web.UI.Page
    {
        GenClass genClass = new GenClass();
        string connectionString = ConfigurationManager.AppSettings["ConnectionString"];
        string query = string.Empty;
        String buttonClick = string.Empty;
        Report Move = new Report();
        DataTable dtTabSequence = new DataTable();
        Export exp = new Export();
        bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        private string strQuery;
        protected bool abc;
        private OdbcCommand cm;
        private OdbcConnection conUrl;
        private OdbcCommand cmdUrl;
        private bool isAccessDenied;

        #region Page Methods

        protected void ucId_Init(object sender, EventArgs e)
        {
            //Redirects to LoginPage when session timed out 
            ucId.Redirect();
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                this.conUrl = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);
                string filename = HttpContext.Current.Request.FilePath;

                // A new connection is created just above, so this is always closed here and Open
                // always runs.
                if (conUrl.State == ConnectionState.Closed)
                {

                    conUrl.Open();


                }

                query = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(query, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (String)Session["LoginId"];
                // The Url column is matched against the request path with every slash removed, so
                // "/DashboardGraphTabs.aspx" is looked up as "DashboardGraphTabs.aspx".
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = filename.Replace("/", "");

                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = filename.Replace("/", "");

                // Access is granted when the user has a rights row for this page's control, or
                // when the page's Url has no CONTROLMASTER row at all; only a registered page
                // without a matching right redirects.
                if (cm.ExecuteScalar() != null || cmdUrl.ExecuteScalar() == null)
                {
                    exp.WriteToLog("DashboardGraphTabs.aspx.cs :Page Load ", "User have access rights");
                }
                else
                {
                    // Passing false avoids the thread abort, so the log and close below still run;
                    // isAccessDenied then keeps the rest of Page_Load and every event handler from running.
                    Response.Redirect("Menu.aspx", false);
                    this.Context.ApplicationInstance.CompleteRequest();

                    exp.WriteToLog("DashboardGraphTabs.aspx.cs :Page Load ", "User do not have access rights");
                    isAccessDenied = true;
                    conUrl.Close();
                    return;

                }
                // conUrl stays assigned after closing; btnSaveSeq_Click reopens it for each
                // update, and relies on this Page_Load having run first in the same request.
                conUrl.Close();
                exp.WriteToLog("DashboardGraphTabs.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any failure in the access check, including a missing LoginId in session or an
                // unreachable database, sends the user to a login page instead of showing this
                // page.
                if (IsOktaLogin==true)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                // Response.Redirect without false ends the request, so this log line is not
                // reached after either redirect.
                exp.WriteToLog("DashboardGraphTabs.aspx.cs :Page Load ", ex.ToString());
            }
            //Populate all nodes on page_load for the first time, not on post backs      
            if (!Page.IsPostBack)
            {               
                PopulateTree();
            }
        }
        
            /// <summary>
            /// Opens the details of the selected tab when a tab (root node) in the treeview is selected.
            /// </summary>
            /// <param name="sender">
            /// object
            /// </param>
            /// <param name="e">
            /// EventArgs
            /// </param>
        protected void TabTree_SelectedNodeChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Only top-level nodes are tabs; the node Value carries the DashboardGraphTabs Id used
            // in the details URL.
            if (TabTree.SelectedNode.Depth == 0)
            {
                string Id = TabTree.SelectedNode.Value;
                ScriptManager.RegisterStartupScript(this, this.GetType(), "anyName", "MyFunction('DashboardGraphTabDetails.aspx?Id=" + Id + "')", true);
            }
        }

        /// <summary>
        /// Shows the list of tabs so the user can change their sequence.
        /// </summary>
        /// <param name="sender">
        /// object
        /// </param>
        /// <param name="e">
        /// Click()
        /// </param>
        protected void btnChangeSequence_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                tdList.Visible = true;
                tdTreeView.Visible = false;

                // Ordered by TabSequence so the list starts in the same order as the tree.
                strQuery = "select Id,TabName,TabSequence from DashboardGraphTabs order by TabSequence";
                dtTabSequence = getData(connectionString, strQuery); // Get the data from the database
                lstTabSequence.DataSource = dtTabSequence;
                lstTabSequence.DataTextField = "TabName";
                lstTabSequence.DataValueField = "Id";
                lstTabSequence.DataBind(); // Binding the data to the listbox
            }
            catch (Exception ex)
            {
                exp.WriteToLog("DashboardGraphTabs.aspx.cs", ex.Message.ToString());
            }
        }
        /// <summary>
        /// this event is called when a user clicks the “New” button
        /// </summary>
        /// <param name="sender">
        /// object
        /// </param>
        /// <param name="e">
        /// Click()
        /// </param>
        protected void btnNewLink_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
          
                tdTreeView.Visible = true;
                tdList.Visible = false;
                // Opens the details page with an empty TabId, which that page is given for
                // creating a new tab.
                string tSubId = "DashboardGraphTabDetails.aspx?TabId=";
                string n = "<Script language=javascript>mywin=window.open('','_blank','status=no,width=410,height=160,left=25,location=center,top=220');mywin.location.href='" + tSubId + "';mywin.focus()</script>";
                // The script is written straight into the response, ahead of the page markup, so
                // it runs as the page loads.
                Response.Write(n);
           
        }

        /// <summary>
        /// for moving the item up in list box 
        /// </summary>
        /// <param name="sender">
        /// object
        /// </param>
        /// <param name="e">
        /// EventArgs
        /// </param>
        protected void btnUp_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Moves the selected list item up; the list keeps its order across postbacks through
            // view state, and btnSaveSeq_Click persists it.
            Move.reorderList(lstTabSequence, true);
            buttonClick = "Up";
            // The last direction is kept in session so it outlives this request.
            Session["sessbuttonClick"] = buttonClick;
        }

        /// <summary>
        /// for moving the item down in list box 
        /// </summary>
        /// <param name="sender">
        /// object
        /// </param>
        /// <param name="e">
        /// EventArgs
        /// </param>
        protected void btnDown_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            Move.reorderList(lstTabSequence, false);
            buttonClick = "Down";
            Session["sessbuttonClick"] = buttonClick;
        }

        /// <summary>
        /// save the record to the table data after chnaging the sequence
        /// </summary>
        /// <param name="sender">
        /// object
        /// </param>
        /// <param name="e">
        /// EventArgs
        /// </param>
        protected void btnSaveSeq_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                // Sequence numbers are reassigned from 1 in the current list order, so three items
                // become 1, 2 and 3 whatever values they held before.
                Int32 visualOrder = 1;
                foreach (ListItem item in this.lstTabSequence.Items)
                {
                    strQuery = "update DashboardGraphTabs set TabSequence=? where id=?";
                    // One update per item, each opening and closing the connection; a failure
                    // midway leaves earlier rows already renumbered, as there is no transaction.
                    cm = new OdbcCommand(strQuery, conUrl);
                    cm.Parameters.Add(new OdbcParameter("TabSequence", OdbcType.VarChar)).Value = visualOrder;
                    cm.Parameters.Add(new OdbcParameter("id", OdbcType.Int)).Value = item.Value.ToString();
                    conUrl.Open();
                    cm.ExecuteNonQuery();
                    conUrl.Close();
                    visualOrder++;
                }
                // The tree is rebuilt from the database so it reflects the saved order.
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
        #endregion
        #region functions
        /// <summary>
        /// This function is for populating the treeview on the left of the page.
        /// </summary>
        public void PopulateTree()
        {
            try
            {
                string sqlstr = "select Id,TabName,TabSequence from DashboardGraphTabs order by TabSequence";
                DataSet ds = genClass.FillCombo(connectionString, "", sqlstr);
                // Clears existing nodes first so calling this again, as after saving or from
                // btnGo_Click, does not duplicate tabs.
                TabTree.Nodes.Clear();
                if (ds.Tables.Count > 0)
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        TreeNode TabNode = new TreeNode(dr["TabName"].ToString(), dr["Id"].ToString());
                        abc  = TabTree.Nodes.Contains(TabNode);
                        //This property gets or sets a value that determines whether a tree node has child nodes that have not yet
                        //been populated from the data source. The default is false.
                        TabNode.PopulateOnDemand = false;
                        // Toggles the node's expand state once on creation; tab nodes have no
                        // children added here.
                        TabNode.ToggleExpandState();
                        TabTree.Nodes.Add(TabNode);
                    }
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("DashboardGraphTabs.aspx.cs", ex.Message.ToString());
            }
        }
        /// <summary>
        /// Function to get the Data from database by executing an sql query passed to it along with the connectionString.
        /// </summary>
        /// <param name="ConnectionString">
        /// Connection string
        /// </param>
        /// <param name="query">
        /// SQL query                    
        /// </param>
        /// <returns>
        /// DataTable
        /// </returns>
        public DataTable getData(string ConnectionString, string query)
        {
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();
            try
            {
                OdbcConnection con = new OdbcConnection(ConnectionString);
                OdbcDataAdapter dr = new OdbcDataAdapter(query, con);
                dr.Fill(ds);
                // Throws if the query returned no result set; the catch then returns the empty
                // table created above.
                dt = ds.Tables[0];// read all the records from the query in datatable
                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";
                // Fill opens and closes the connection itself when it starts closed, so this check
                // normally finds it already closed.
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
                return dt;
            }
            catch (Exception ex)
            {
                exp.WriteToLog("DashboardGraphTabs.aspx.cs", ex.Message.ToString());
                // Errors are logged and an empty DataTable is returned, so callers bind an empty
                // list rather than failing.
                return dt;
            }
        }
        #endregion
        #region Events
        /// <summary>
        /// Populating the treeview once the user has  sucessfully changed the sequence of the tabs 
        /// </summary>
        /// <param name="sender">
        /// Object
        /// </param>
        /// <param name="e">
        /// Event
        /// </param>
        public void btnGo_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
           
            PopulateTree();
            exp.WriteToLog("DashboardGraphTabs.aspx.cs", "btnGo_Click()");
        }

        #endregion
    }
}
