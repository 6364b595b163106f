/*
 * Backs an asset search page. On every load it checks the signed-in user's access to this page
 * against CONTROLMASTER and CONTROLACCESSRIGHTS and redirects denied users to the menu; on first
 * load it also fills the asset type list. Both search buttons build the same filtered ODBC query
 * from the name, alias and type inputs, bind the result to the grid and keep the DataSet in
 * Session["ds"]. The three navigator controls page through that stored DataSet via BindGrid and
 * record page figures in session. The isAccessDenied field, set in Page_Load, is checked by every
 * button and navigator handler because control events run after Load.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Configuration;

namespace pridaTia
{
    /// <summary>
    /// Summary description for AssetMaster.
    /// </summary>
    public class AssetMaster : System.Web.UI.Page
    {
        //constructing GenClass object
        GenClass genClass = new GenClass();
        //Constructing export object
        Export export = new Export();
        /// <summary>
        /// Typed access to the current request's profile, cast from Context.Profile.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                return (System.Web.Profile.DefaultProfile)Context.Profile;
            }
        }
        //Casting Page.Application object to global object
        protected ASP.global_asax ApplicationInstance
        {
            get
            {
                return (ASP.global_asax)(this.Context.ApplicationInstance);
            }
        }
        //Declare some string variables
        protected string strLoginId = String.Empty;
        protected string strUserAreaId = String.Empty;
        /// <summary>
        /// Read once per page instance from appSettings; Page_Load and both search handlers read
        /// the same key again directly.
        /// </summary>
        protected string connectionString = ConfigurationManager.AppSettings["ConnectionString"];
        /// <summary>
        /// Picks the login page used when the access check throws; Convert.ToBoolean gives false
        /// when the key is absent and throws on text other than true or false.
        /// </summary>
        protected bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

        protected UserControl_RedirectToLogin ucId;
        protected Label lblAssetName;
        protected TextBox txtAssetName;
        protected Label Label1;
        protected TextBox txtAssetAlias;
        protected Label lblAssetType;
        protected DropDownList ddlAssetType;
        protected Button btnGo;
        protected Button btnSelectedRecord;
        protected DataGrid dgAssetMaster;
        protected HtmlGenericControl DIV1;
        protected Smile.net.DataGridNavigator dgLeftNav;
        protected Smile.net.DataGridNavigator dgCenterNav;
        protected Smile.net.DataGridNavigator dgRightNav;
        protected ListBox lbNodes;
        protected HtmlForm frmAssetMaster;
        /// <summary>
        /// Oldds and PageCount are refilled from session by each navigator handler and multiplied
        /// into Session["Pages"].
        /// </summary>
        protected int Oldds;
        protected int PageCount;
        /// <summary>
        /// cm, conUrl and cmdUrl serve only the access check in Page_Load.
        /// </summary>
        private OdbcCommand cm;
        private OdbcConnection conUrl;
        private OdbcCommand cmdUrl;

        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }

        /// <summary>
        /// Set only when the access check denies the user. Redirect with false leaves the page life
        /// cycle running, so button and navigator events still fire after Load and return early on
        /// this flag.
        /// </summary>
        private bool isAccessDenied;
        protected void Page_Load(object sender, System.EventArgs e)
        {
            try
            {
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                // FilePath has every slash removed below, so "/AssetMaster.aspx" is matched
                // against CONTROLMASTER.Url as "AssetMaster.aspx".
                string strPath = HttpContext.Current.Request.FilePath;
                if (conUrl.State == System.Data.ConnectionState.Closed)
                {
                    conUrl.Open();
                }
                // Returns a row only when the user holds a CONTROLACCESSRIGHTS entry for the first
                // CONTROLMASTER row whose Url matches this page.
                string str = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(str, conUrl);
                // ODBC binds ? markers by position, so the parameters must be added in query
                // order: UserId first, then Url.
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strPath.Replace("/", "");

                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strPath.Replace("/", "");
                
                // Access is granted when the user has a rights row, or when the page has no
                // CONTROLMASTER entry at all; only a registered page without a rights row for this
                // user is denied.
                if (cm.ExecuteScalar() != null || cmdUrl.ExecuteScalar() == null)
                {
                    export.WriteToLog("AssetMaster.aspx.cs :Page Load ", "User have acces rights of DashBoardGraph.aspx.");
                }
                else
                {
                    export.WriteToLog("AssetMaster.aspx.cs :Page Load ", "User do not have acces rights of DashBoardGraph.aspx.");
                    // Passing false and calling CompleteRequest ends the pipeline without throwing
                    // ThreadAbortException, so the return below ends the current method.
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                conUrl.Close();
            }
            catch (Exception err)
            {
                // Any exception from opening the connection or running either query sends the user
                // to the login page that IsOktaLogin selects.
                if (IsOktaLogin)
                    Response.Redirect("DefaultOkta.aspx");
                else
                    Response.Redirect("DynamicLogin.html");
                export.WriteToLog("AssetMaster.aspx.cs :Page Load ", err.ToString());

            }
            // Disables the button on click to stop repeated submits, then calls the postback
            // script explicitly, since a disabled button would not submit the form by itself.
            btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGo, "").ToString());
            // Fills the list only on first load; on postbacks its items and selection come back
            // from ViewState.
            if ( !this.Page.IsPostBack)
            {
                // Asset types are subgroups with group ASSETTYPE; each Id becomes an item value
                // and each name its text.
                ddlAssetType.DataSource = genClass.FillCombo(connectionString, "", "select Id as Id,Name as name from subgroupmaster where groupid = 'ASSETTYPE' order by name");
                ddlAssetType.DataTextField = "Name";
                ddlAssetType.DataValueField = "Id";
                ddlAssetType.DataBind();
                // Placeholder at index 0 with an empty value; the search handlers test
                // SelectedIndex > 0, so it never adds a type filter.
                ListItem list = new ListItem("Select AssetType", "");
                ddlAssetType.Items.Insert(0, list);               
                // Navigators stay hidden until a search returns rows.
                navigatorSetting(false);
               
            }
          
        }

        #region Web Form Designer generated code
        /// <summary>
        /// Handlers are attached in InitializeComponent before base.OnInit raises Init, so they are
        /// in place for Load and the postback events.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            btnGo.Click += new EventHandler(btnGo_Click);//btnGo
            btnSelectedRecord.Click += new EventHandler(btnSelectedRecord_Click);
            dgLeftNav.Command += new CommandEventHandler(dgLeftNav_Command);
            dgCenterNav.Command += new CommandEventHandler(dgCenterNav_Command);
            dgRightNav.Command += new CommandEventHandler(dgRightNav_Command);
            this.Load += new EventHandler(Page_Load);
        }
        #endregion

        protected void btnGo_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                // Starts every new search on the first page, so a page index left from an earlier
                // result set is not reused.
                dgAssetMaster.CurrentPageIndex = 0;
                OdbcConnection odcon = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                DataSet ds = new DataSet();
                OdbcCommand cmdSelect = new OdbcCommand();
                string strassetname = string.Empty;
                string strassetalias = string.Empty;
                string strassettype = string.Empty;
                string strOption = string.Empty;
                string strWhereClause = string.Empty;


                // Filters are optional; each non-empty input adds one clause and one parameter, in
                // the same order, because ODBC matches ? markers by position.
                strassetname = txtAssetName.Text;
                strassetalias = txtAssetAlias.Text;
                strassettype = ddlAssetType.SelectedValue.ToString();
                strOption = "select distinct am.Id,AssetNo,AssetName,AssetAlias,Name from assetmaster am,assetdetails ad ,subgroupmaster sb where am.id=ad.assetid and sb.id =am.assettype";

                if (!String.IsNullOrEmpty(strassetname))
                {
                    strWhereClause = " and assetname like ?";
                    // The input is wrapped in % for a contains match, so "pump" becomes "%pump%".
                    cmdSelect.Parameters.Add(new OdbcParameter("AssetName", OdbcType.VarChar)).Value = "%" + strassetname + "%";
                }
                if (!String.IsNullOrEmpty(strassetalias))
                {
                    strWhereClause = strWhereClause + " and assetalias like ?";
                    cmdSelect.Parameters.Add(new OdbcParameter("AssetAlias", OdbcType.VarChar)).Value = "%" + strassetalias + "%";
                }
                // Index 0 is the placeholder item, so only a real asset type adds a filter.
                if (ddlAssetType.SelectedIndex > 0)
                {
                    strWhereClause = strWhereClause + " and assettypeid = ?";
                    cmdSelect.Parameters.Add(new OdbcParameter("AssetTypeId", OdbcType.VarChar)).Value = strassettype;
                }
                // Example: name "pump", no alias and a type chosen give " and assetname like ? and
                // assettypeid = ?" with values "%pump%" and the type Id.
                if (!String.IsNullOrEmpty(strWhereClause))
                {
                    strOption += strWhereClause;
                }
                cmdSelect.CommandText = strOption;
                cmdSelect.Connection = odcon;
                OdbcDataAdapter da = new OdbcDataAdapter(cmdSelect);
                // A CommandTimeout of 0 places no time limit on the query.
                da.SelectCommand.CommandTimeout = 0;
                // Fill opens the closed connection for the query and closes it again afterwards.
                da.Fill(ds);
                dgAssetMaster.DataSource = ds;
                dgAssetMaster.DataBind();
                // The DataSet is kept in session so the navigator handlers can page without
                // querying again.
                Session["ds"] = dgAssetMaster.DataSource;
                // Items holds only the rows of the current page, which is the first here, so a
                // count of zero means the search found nothing.
                if (dgAssetMaster.Items.Count != 0)
                {
                    navigatorSetting(true);
                }
                else
                {
                    navigatorSetting(false);
                }
                

            }

            catch (Exception err)
            {
                export.WriteToLog("AssetMaster.aspx.cs :btnGo_Click", err.ToString());
            }
        }

        #region class members for pagination

        private void dgLeftNav_Command(Object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                // The argument must be a boxed int; any other type throws InvalidCastException,
                // which the catch below logs.
                dgAssetMaster.CurrentPageIndex = (int)e.CommandArgument;
                BindGrid();
                // Example: on page index 2 of 5 pages showing 10 rows, this stores 2 and 5,
                // OldDataSet 10, and Session["Pages"] becomes 50; on a last page showing 3 rows it
                // becomes 15.
                Session["AssetMasterPgIndex"] = dgAssetMaster.CurrentPageIndex;
                Session["AssetMasterPgCount"] = dgAssetMaster.PageCount;
                Session["OldDataSet"] = dgAssetMaster.Items.Count;
                PageCount = Convert.ToInt32(Session["AssetMasterPgCount"]);
                Oldds = Convert.ToInt32(Session["OldDataSet"]);
                Session["Pages"] = PageCount * Oldds;
                export.WriteToLog("AssetMaster.aspx.cs :dgLeftNav_Command function.", "");
            }
            catch (Exception err)
            {
                export.WriteToLog("AssetMaster.aspx.cs :dgLeftNav_Command", err.ToString());
            }
        }

        private void dgCenterNav_Command(Object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                // Same steps as dgLeftNav_Command: move to the requested page, rebind from session
                // and record the page figures.
                dgAssetMaster.CurrentPageIndex = (int)e.CommandArgument;
                BindGrid();
                Session["AssetMasterPgIndex"] = dgAssetMaster.CurrentPageIndex;
                Session["AssetMasterPgCount"] = dgAssetMaster.PageCount;
                Session["OldDataSet"] = dgAssetMaster.Items.Count;
                PageCount = Convert.ToInt32(Session["AssetMasterPgCount"]);
                Oldds = Convert.ToInt32(Session["OldDataSet"]);
                Session["Pages"] = PageCount * Oldds;
                export.WriteToLog("AssetMaster.aspx.cs :dgCenterNav_Command function.", "");
            }
            catch (Exception err)
            {
                export.WriteToLog("AssetMaster.aspx.cs :dgCenterNav_Command", err.ToString());
            }
        }

        private void dgRightNav_Command(Object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                // Same steps as the other navigator handlers, applied to this navigator's command
                // argument.
                dgAssetMaster.CurrentPageIndex = (int)e.CommandArgument;
                BindGrid();
                Session["AssetMasterPgIndex"] = dgAssetMaster.CurrentPageIndex;
                Session["AssetMasterPgCount"] = dgAssetMaster.PageCount;
                Session["OldDataSet"] = dgAssetMaster.Items.Count;
                PageCount = Convert.ToInt32(Session["AssetMasterPgCount"]);
                Oldds = Convert.ToInt32(Session["OldDataSet"]);
                Session["Pages"] = PageCount * Oldds;
                export.WriteToLog("AssetMaster.aspx.cs :dgRightNav_Command function.", "");
            }
            catch (Exception err)
            {
                export.WriteToLog("AssetMaster.aspx.cs :dgRightNav_Command", err.ToString());
            }
        }

        /// <summary>
        /// Shows or hides all three navigators together; the search handlers pass true only when
        /// the grid has rows.
        /// </summary>
        private void navigatorSetting(bool bVal)
        {
            try
            {
                dgCenterNav.Visible = bVal;
                dgLeftNav.Visible = bVal;
                dgRightNav.Visible = bVal;
            }
            catch (Exception err)
            {
                export.WriteToLog("AssetMaster.aspx.cs :dgRightNav_Command", err.ToString());
            }
        }
        /// <summary>
        /// Rebinds the DataSet stored by the last search; the CurrentPageIndex set by the caller
        /// decides which page renders. If no search has stored one this session, the grid gets no
        /// data.
        /// </summary>
        private void BindGrid()
        {
            try
            {
                dgAssetMaster.DataSource = (DataSet)Session["ds"];
                dgAssetMaster.DataBind();
            }
            catch (Exception err)
            {
                export.WriteToLog("AssetMaster.aspx.cs :BindGrid Function", err.ToString());
            }
        }

        #endregion
  

        /// <summary>
        /// Runs the same filtered query as btnGo_Click, resets to the first page, and stores the
        /// result in Session["ds"] for paging.
        /// </summary>
        protected void btnSelectedRecord_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                dgAssetMaster.CurrentPageIndex = 0;
                OdbcConnection odcon = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                DataSet ds = new DataSet();
                OdbcCommand cmdSelect = new OdbcCommand();
                string strassetname = string.Empty;
                string strassetalias = string.Empty;
                string strassettype = string.Empty;
                string strOption = string.Empty;
                string strWhereClause = string.Empty;


                strassetname = txtAssetName.Text;
                strassetalias = txtAssetAlias.Text;
                strassettype = ddlAssetType.SelectedValue.ToString();
                strOption = "select distinct am.Id,AssetNo,AssetName,AssetAlias,Name from assetmaster am,assetdetails ad ,subgroupmaster sb where am.id=ad.assetid and sb.id =am.assettype";

                if (!String.IsNullOrEmpty(strassetname))
                {
                    strWhereClause = " and assetname like ?";
                    cmdSelect.Parameters.Add(new OdbcParameter("AssetName", OdbcType.VarChar)).Value = "%" + strassetname + "%";
                }
                if (!String.IsNullOrEmpty(strassetalias))
                {
                    strWhereClause = strWhereClause + " and assetalias like ?";
                    cmdSelect.Parameters.Add(new OdbcParameter("AssetAlias", OdbcType.VarChar)).Value = "%" + strassetalias + "%";
                }
                // As in btnGo_Click, the placeholder at index 0 adds no asset type clause.
                if (ddlAssetType.SelectedIndex > 0)
                {
                    strWhereClause = strWhereClause + " and assettypeid = ?";
                    cmdSelect.Parameters.Add(new OdbcParameter("AssetTypeId", OdbcType.VarChar)).Value = strassettype;
                }
                if (!String.IsNullOrEmpty(strWhereClause))
                {
                    strOption += strWhereClause;
                }
                cmdSelect.CommandText = strOption;
                cmdSelect.Connection = odcon;
                OdbcDataAdapter da = new OdbcDataAdapter(cmdSelect);
                da.SelectCommand.CommandTimeout = 0;
                da.Fill(ds);
                dgAssetMaster.DataSource = ds;
                dgAssetMaster.DataBind();
                Session["ds"] = dgAssetMaster.DataSource;
                // A count of zero hides the navigators, since there is nothing to page through.
                if (dgAssetMaster.Items.Count != 0)
                {
                    navigatorSetting(true);
                }
                else
                {
                    navigatorSetting(false);
                }


            }

            catch (Exception err)
            {
                export.WriteToLog("AssetMaster.aspx.cs :btnSelectedRecord_Click", err.ToString());
            }

        }

    }
}
