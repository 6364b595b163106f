/*
 * Serves a search page that lists purchased item codes that are either still unlinked ("New") or
 * already linked to a master item ("Linked"), filtered by branch, distributor, item code and ERP
 * code, with grid paging and Excel export. Page_Load first checks the user's right to this page's
 * URL through CONTROLMASTER and CONTROLACCESSRIGHTS and sets isAccessDenied, which every event
 * handler tests before doing any work. On the first load it relabels controls, fills the branch
 * list from the user's area mappings and sizes the grid pages from the session; picking a branch
 * fills the distributor list through fillDistributor. FillGrid builds a parameterised ODBC query
 * from the selections, runs it through FillCombo, binds the grid and keeps the DataSet in
 * Session["dsCompanyItemLink"], which btnExcel_Click exports, so a search must come before an
 * export.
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
using System.Data.SqlClient;
using System.Data.Odbc;

namespace pridaTia
{
    public partial class CompanyPurchasesItemLink : System.Web.UI.Page
    {
        #region ' Local Variables '
        /// <summary>
        /// ODBC connection string used by the branch list and FillGrid; it is reloaded from
        /// configuration on every request in Page_Load.
        /// </summary>
        string strConstring = string.Empty;
        GenClass genObj = new GenClass();
        /// <summary>
        /// Page-wide DataSet; FillCombo replaces it on every call, so it holds the result of the
        /// latest query run on this request.
        /// </summary>
        DataSet ds = new DataSet();
        Export exp = new Export();
        /// <summary>
        /// Query text shared by FillGrid and fillDistributor; fillDistributor writes the settings
        /// lookup here while its own local strQuery holds the distributor query.
        /// </summary>
        string strQuery = "";
        /// <summary>
        /// Picks the login page used when Page_Load fails; Convert.ToBoolean turns a missing
        /// setting (null) into false, which leads to DynamicLogin.html.
        /// </summary>
        bool _IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        #endregion ' Local Variables '

        #region ' Web Controls '
        protected global::UserControl_RedirectToLogin ucId;
        protected global::System.Web.UI.WebControls.RadioButtonList rbnType;
        protected global::System.Web.UI.WebControls.Label lblBranch;
        protected global::System.Web.UI.WebControls.DropDownList ddlBranch;
        protected global::System.Web.UI.WebControls.Label lblDistributor;
        protected global::System.Web.UI.WebControls.DropDownList ddlDistributor;
        protected global::System.Web.UI.WebControls.Label lblICode;
        protected global::System.Web.UI.WebControls.TextBox txtCode;
        protected global::System.Web.UI.WebControls.Label lblErpCode;
        protected global::System.Web.UI.WebControls.TextBox txtErpCode;
        protected global::System.Web.UI.WebControls.Button btSearch;
        protected global::System.Web.UI.WebControls.Button btReset;
        protected global::System.Web.UI.WebControls.Button btnExcel;
        protected global::System.Web.UI.WebControls.Label lblErrorMsg;
        /// <summary>
        /// Page_Load relabels grid columns 1, 2 and 4 by index, so reordering the grid's columns in
        /// the markup changes which headers get the item and distributor names.
        /// </summary>
        protected global::System.Web.UI.WebControls.DataGrid dgCompItemLink;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
        /// <summary>
        /// The three navigators have identical handlers and are shown or hidden together through
        /// navigatorsetting.
        /// </summary>
        protected global::Smile.net.DataGridNavigator DataGridNavigator2;
        protected global::Smile.net.DataGridNavigator DataGridNavigator1;
        protected global::Smile.net.DataGridNavigator DataGridNavigator3;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        #endregion ' Web Controls '

        /// <summary>
        /// Reused for the branch query on first load and created again on each FillGrid call, so
        /// parameters from an earlier query never carry over.
        /// </summary>
        private OdbcCommand odbcCommand;
        /// <summary>
        /// Used only for the AreaId lookup on the first load.
        /// </summary>
        private SqlConnection conn;
        /// <summary>
        /// Read on the first load only and used just for the log entry; it is not kept across
        /// postbacks.
        /// </summary>
        private string strAreaId;
        private string strLoginId;
        private string strSqlConn;

        #region ' Profile Properties '
        protected System.Web.Profile.DefaultProfile Profile
        {
            // Casts the request's profile to the default profile type; the cast throws if the
            // configured profile is of another type.
            get { return ((System.Web.Profile.DefaultProfile)(this.Context.Profile)); }
        }
        #endregion ' Profile Properties '

        #region ' Application Properties '
        protected ASP.global_asax ApplicationInstance
        {
            // Casts the running application object to the site's global application class.
            get { return ((ASP.global_asax)(this.Context.ApplicationInstance)); }
        }
        #endregion ' Application Properties '

        /// <summary>
        /// Runs at the user control's Init, which comes before Page_Load and its access check.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }

        /// <summary>
        /// PageCount and Oldds are set only by the navigator handlers to compute Session["Pages"].
        /// </summary>
        private int PageCount;
        private int Oldds;
        private OdbcConnection con;
        private OdbcCommand cm, cmdUrl;
        /// <summary>
        /// A new page object serves each request, so this starts false every time; Page_Load sets
        /// it when access is refused so that postback event handlers, which still run after
        /// CompleteRequest, return at once.
        /// </summary>
        private bool isAccessDenied;
        protected void Page_Load(object sender, System.EventArgs e)
        {
            try
            {
                // Opens a fresh connection for the access check only; it is closed on both the
                // denied and the allowed path.
                con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                String strUrl = HttpContext.Current.Request.FilePath;
                if (con.State == ConnectionState.Closed)
                {
                    con.Open();
                }
                // Returns a row only if the logged-in user holds a right to the first
                // CONTROLMASTER entry whose Url matches this page; the ? markers are ODBC
                // positional parameters, bound in the order they are added below.
                string url = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(url, con);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                // Every slash is removed from the request path, so a path such as
                // "/app/CompanyPurchasesItemLink.aspx" is matched as
                // "appCompanyPurchasesItemLink.aspx"; the CONTROLMASTER Url values must be stored
                // in that form.
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");
                // Tells whether this page is registered at all; ExecuteScalar gives null when no
                // row comes back.
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", con);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");
                // Access is refused only when the page is registered and the user has no right to
                // it; a page missing from CONTROLMASTER is allowed for everyone.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    // Passing false avoids the ThreadAbortException of Response.Redirect, so
                    // CompleteRequest is needed to skip the rest of the pipeline; the return below
                    // skips the remainder of Page_Load.
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    // Set before returning so that button, list and navigator handlers raised
                    // later on this postback skip their work.
                    isAccessDenied = true;
                    con.Close();
                    return;
                }
                con.Close();
                exp.WriteToLog("CompanyPurchasesItemLink.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any failure in the access check, including a failed connection, sends the user
                // back to a login page instead of showing the search page.
                if (_IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("CompanyPurchasesItemLink.aspx.cs :Page Load ", ex.ToString());
            }
            // These settings and the login id are read on every request, postbacks included,
            // because FillGrid and the branch query need them.
            strConstring = ConfigurationManager.AppSettings["connectionstring"];
            strSqlConn = ConfigurationManager.AppSettings["SqlConnectionString"];
            strLoginId = (string)Session["LoginId"];
            if (!Page.IsPostBack)
            {
                odbcCommand = new OdbcCommand();
                string strItm = genObj.getLabelName("ITEM");
                // Drops the last two characters of the label text before adding " Code:"; for a
                // label like "Item :" this yields "Item Code:". A label shorter than two
                // characters would throw here.
                lblICode.Text = strItm.Substring(0, strItm.Length - 2) + " Code:";
                lblDistributor.Text = genObj.getLabelName("DISTRIBUTOR");

                // The same two-character trim builds the grid headers and the radio button
                // captions from the configured item and distributor labels.
                dgCompItemLink.Columns[4].HeaderText = lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2) + " Name";
                dgCompItemLink.Columns[1].HeaderText = strItm.Substring(0, strItm.Length - 2) + " Name";
                dgCompItemLink.Columns[2].HeaderText = strItm.Substring(0, strItm.Length - 2) + " Code";
                rbnType.Items[0].Text = "New " + strItm.Substring(0, strItm.Length - 2) + "";
                rbnType.Items[1].Text = "Linked " + strItm.Substring(0, strItm.Length - 2) + "";

                conn = new SqlConnection(strSqlConn);
                conn.Open();
                // Looks up the user's area with a SQL Server parameterised query; the result is
                // only logged.
                string strArea = "select AreaId from UserMaster where id=@Id";
                SqlCommand cmdArea = new SqlCommand(strArea, conn);
                cmdArea.Parameters.AddWithValue("@Id", strLoginId);
                strAreaId = (string)cmdArea.ExecuteScalar();
                conn.Close();
                exp.WriteToLog("CompanyPurchasesItemLink.aspx.cs :Page Load ", strAreaId.ToString());

                // Lists branches that have users in any area whose AreaParentId contains, as a
                // substring, one of the areas mapped to the logged-in user; the single ? is bound
                // to the login id below.
                string strb = "select Id ,name from SubGroupMaster where groupID='BRANCH' and id in(select distinct branchid from usermaster where areaid in(SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ? ) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%'))";

                odbcCommand.CommandText = strb;
                odbcCommand.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strLoginId;
                // An empty table name makes FillCombo fill the DataSet's default table, which the
                // branch list then binds to.
                ds = FillCombo(strConstring, "", odbcCommand);
                ddlBranch.Items.Clear();
                ddlBranch.DataSource = ds;
                ddlBranch.DataTextField = "Name";
                ddlBranch.DataValueField = "id";
                ddlBranch.DataBind();
                // Inserting a plain string makes its text and value the same, so the placeholder
                // has the value "Select ..." rather than a branch id; FillGrid and fillDistributor
                // treat index 0 as no branch chosen.
                ddlBranch.Items.Insert(0, "Select " + lblBranch.Text.Substring(0, lblBranch.Text.Length - 2));
                ddlDistributor.Items.Clear();
                // The distributor list starts with only the "All ..." entry; real distributors are
                // loaded when a branch is picked.
                ddlDistributor.Items.Insert(0, "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));

                navigatorsetting(false);
                // Grid page size comes from the session; for example 20 shows 20 rows per page,
                // while 0 or a missing value turns paging off and shows every row.
                int num = Convert.ToInt32(Session["RowCount"]);
                if (num > 0)
                {
                    dgCompItemLink.AllowPaging = true;
                    dgCompItemLink.PageSize = num;
                }
                else
                {
                    dgCompItemLink.AllowPaging = false;
                }
            }
            // Runs on every request, postbacks included, so the ERP code box is hidden whenever
            // "Linked" is selected, since FillGrid uses that box only for "New" searches.
            if (Convert.ToString(rbnType.SelectedValue) == "Linked")
            {
                lblErpCode.Visible = false;
                txtErpCode.Visible = false;
            }
            else
            {
                lblErpCode.Visible = true;
                txtErpCode.Visible = true;
            }
        }

        override protected void OnInit(EventArgs e)
        {
            // Attaches the navigator and Load handlers before base.OnInit, so they are in place
            // before the Init and Load events fire.
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
            this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
            this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
            this.Load += new System.EventHandler(this.Page_Load);
        }

        protected void ddlBranch_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Rebuilds the distributor list for the newly selected branch.
            fillDistributor();
        }
        protected void btnExcel_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                string strFileName;
                string strHeader;
                string strExport;
                string strUserName = (string)Session["UserName"];
                // Builds a name such as "<user>_CompanyPurchaseItemLink_<timestamp>.xls", where
                // the timestamp has a three-letter month fixed by the invariant culture so it does
                // not vary with the server locale.
                string strFileSuffix = "_" + "CompanyPurchaseItemLink" + "_";
                strFileName = strUserName + strFileSuffix + DateTime.Now.ToString("yyyyMMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture) + ".xls";
                strHeader = string.Empty;
                // Each of the next four blocks assigns the header rather than appending to it, and
                // one of the last two always matches, so the header always starts with the linked
                // or new phrase.
                if (ddlDistributor.SelectedIndex != 0)
                {
                    strHeader = lblDistributor.Text + " " + ddlDistributor.SelectedItem.ToString() + ", ";
                }
                if (ddlBranch.SelectedIndex != 0)
                {
                    strHeader = lblBranch.Text + " " + ddlBranch.SelectedItem.ToString() + ", ";
                }
                if ((Convert.ToString(rbnType.SelectedValue) == "Linked"))
                {
                    strHeader = "For Linked Items , ";
                }
                if ((Convert.ToString(rbnType.SelectedValue) != "Linked"))
                {
                    strHeader = " For New/Unlinked Items , ";
                }
                strHeader = strHeader + " Search For :" + txtCode.Text.Trim() + ",'" + txtErpCode.Text.Trim() + "' ";
                if (txtCode.Text.Trim() != String.Empty)
                {
                    strHeader = strHeader + lblICode.Text + " " + txtCode.Text.Trim() + ", '" + lblErpCode.Text + "'  '" + txtErpCode.Text + "' ";
                }
                // Clears anything buffered so far so that only the export is sent, as a download
                // named by the content-disposition header.
                Response.Clear();
                Response.AddHeader("content-disposition", "attachment;filename=" + strFileName);
                Response.Charset = "";
                Response.ContentType = "application/ms-excel";
                // Exports the DataSet saved by the last FillGrid call, not the grid's current
                // page, so all result rows are written.
                strExport = exp.Export_Master_Excel((String)Session["CompName"], " CompanyPurchaseItemLink ", "", "", strHeader, (DataSet)Session["dsCompanyItemLink"], true, true);
                Response.Write(strExport);

                // Ends the response so that no page markup follows the exported content.
                Response.End();
            }
            catch (Exception ex)
            {
                exp.WriteToLog("CompanyPurchasesItemLink.aspx.cs:In btnExcel_Click() Function", ex.ToString());
            }
        }
        protected void btReset_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            txtCode.Text = "";
            // Index 0 is the placeholder in both lists, so this returns both to the "no filter"
            // state; the radio selection and the loaded distributor entries are left as they are.
            ddlBranch.SelectedIndex = 0;
            ddlDistributor.SelectedIndex = 0;
            dgCompItemLink.DataSource = null;
            dgCompItemLink.DataBind();
            lblErrorMsg.Text = "";
            txtErpCode.Text = "";
            // Hides the navigators because the grid is now empty.
            navigatorsetting(false);
        }

        protected void btSearch_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                lblErrorMsg.Text = "";
                // A new search starts at the first page; keeping an old page index could point
                // past the last page of a smaller result.
                dgCompItemLink.CurrentPageIndex = 0;
                Session["ItemLinkPgIndex"] = 0;
                FillGrid();
                // Navigators are shown only when the bound grid has rows on its current page.
                if (dgCompItemLink.Items.Count > 0)
                {
                    navigatorsetting(true);
                }
                else
                {
                    navigatorsetting(false);
                }
                dgCompItemLink.Visible = true;
                // Export becomes available only after a search, because the export reads the
                // DataSet that FillGrid puts in the session.
                btnExcel.Enabled = true;
            }
            catch (Exception ex)
            {
                exp.WriteToLog("CompanyPurchasesItemLink.aspx.cs:In btSearch_Click() Function", ex.ToString());
            }
        }

        #region 'Navigator Settings'
        private void DataGridNavigator1_Command(object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // The command argument is cast straight to int and used as the new page index; the
            // grid then shows that page when FillGrid reruns the query and rebinds.
            dgCompItemLink.CurrentPageIndex = (int)e.CommandArgument;
            FillGrid();
            Session["CompItemLinkPgIndex"] = dgCompItemLink.CurrentPageIndex;
            Session["CompItemLinkPgCount"] = dgCompItemLink.PageCount;
            // The row count of the current page is kept in Oldds, so the DataSet that FillGrid
            // stored for the Excel export stays in the session.
            PageCount = Convert.ToInt32(Session["CompItemLinkPgCount"]);
            Oldds = dgCompItemLink.Items.Count;
            // For example, 5 pages with 20 rows on the current page give 100; on a shorter last
            // page the product uses that page's row count.
            Session["Pages"] = PageCount * Oldds;

        }

        private void DataGridNavigator2_Command(object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Same flow as DataGridNavigator1_Command: set the page, requery, then save the page
            // index, page count and row product in the session, with an added log entry.
            dgCompItemLink.CurrentPageIndex = (int)e.CommandArgument;
            FillGrid();
            Session["CompItemLinkPgIndex"] = dgCompItemLink.CurrentPageIndex;
            Session["CompItemLinkPgCount"] = dgCompItemLink.PageCount;
            PageCount = Convert.ToInt32(Session["CompItemLinkPgCount"]);
            Oldds = dgCompItemLink.Items.Count;
            Session["Pages"] = PageCount * Oldds;
            exp.WriteToLog("CompanyPurchasesItemLink.aspx.cs:", "DataGridNavigator2_Command");
        }

        private void DataGridNavigator3_Command(object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Same flow as the other navigators, with its own log entry.
            dgCompItemLink.CurrentPageIndex = (int)e.CommandArgument;
            FillGrid();
            Session["CompItemLinkPgIndex"] = dgCompItemLink.CurrentPageIndex;
            Session["CompItemLinkPgCount"] = dgCompItemLink.PageCount;
            PageCount = Convert.ToInt32(Session["CompItemLinkPgCount"]);
            Oldds = dgCompItemLink.Items.Count;
            Session["Pages"] = PageCount * Oldds;
            exp.WriteToLog("CompanyPurchasesItemLink.aspx.cs:", "DataGridNavigator3_Command");
        }

        #endregion

        #region 'FillGrid'
        /// <summary>
        /// Builds and runs the search for the current radio selection and filters, binds the grid
        /// at its current page index and stores the DataSet for export.
        /// </summary>
        private void FillGrid()
        {
            string strDistributorId = string.Empty;
            string strErpCode = string.Empty;
            string strBranchId = string.Empty;
            // True for "New" searches; it later chooses whether the distributor, item code and ERP
            // code filters refer to UNLINKEDCOMPANYPURCHASES or to COMPANYPURCHASES.
            bool Boolfalg = true;

            if (ddlBranch.SelectedIndex > 0)
            {
                strBranchId = ddlBranch.SelectedValue;
            }
            // The "All ..." entry was inserted as a plain string, so its value equals its text;
            // any other selection is a distributor whose value is "DistributorId_ERPCODE".
            if ((ddlDistributor.SelectedValue != "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2)))
            {
                // Splits at the first underscore; for example "D01_E77" gives distributor id "D01"
                // and ERP code "E77". A value without an underscore makes IndexOf return -1 and
                // Substring throw.
                strDistributorId = ddlDistributor.SelectedValue.Substring(0, ddlDistributor.SelectedValue.IndexOf('_'));
                strErpCode = ddlDistributor.SelectedValue.Substring(ddlDistributor.SelectedValue.IndexOf('_') + 1);
            }
            try
            {
                odbcCommand = new OdbcCommand();
                // Any selection other than "New", including none, runs the linked query.
                if (Convert.ToString(rbnType.SelectedValue) == "New")
                {
                    Boolfalg = true;

                    // Unlinked purchases joined to distributors by ERP code and through
                    // SupplierLink by supplier code, kept only for item codes whose
                    // COMPANYITEMLINK entry has no target; the three empty columns give it the
                    // same columns as the linked query so one grid layout serves both.
                    strQuery = @"   select  distinct itemCode,itemName,UNLINKEDCOMPANYPURCHASES.Erpcode, 
                             CASE WHEN UNLINKEDCOMPANYPURCHASES.Erpcode=pdistributor.erpcode THEN pdistributor.Distributor ELSE ''  END  as DistributorName ,
                             '' as InsertedDate,'' as MasterName,'' as MasterAlias
                             from UNLINKEDCOMPANYPURCHASES,pdistributor, SupplierLink where    UNLINKEDCOMPANYPURCHASES.erpcode=pdistributor.erpcode 
                             and SupplierLink.Code=UNLINKEDCOMPANYPURCHASES.SupplierCode AND SupplierLink.DistributorId=pdistributor.DistributorId
                             and itemCode in (select  distinct code from COMPANYITEMLINK  where targetId is null) ";
                    odbcCommand.CommandText = strQuery;
                    if (!string.IsNullOrEmpty(strBranchId))
                    {
                        // Each condition is appended with its parameter right after it, because
                        // ODBC binds ? markers by position and ignores the parameter names; adding
                        // clauses out of step would bind values to the wrong columns.
                        odbcCommand.CommandText = odbcCommand.CommandText + " and  pdistributor.BranchId =?";
                        odbcCommand.Parameters.Add(new OdbcParameter("pdistributor.BranchId", OdbcType.VarChar)).Value = strBranchId;
                    }
                    if ((!string.IsNullOrEmpty(strDistributorId)))
                    {
                        odbcCommand.CommandText = odbcCommand.CommandText + " and  pdistributor.DistributorID =? ";
                        odbcCommand.Parameters.Add(new OdbcParameter("pdistributor.DistributorID", OdbcType.VarChar)).Value = strDistributorId;
                    }
                }
                else
                {
                    Boolfalg = false;

                    // Purchases whose item code has a COMPANYITEMLINK entry with a target, joined
                    // to the master item and distributor; date style 106 gives day, abbreviated
                    // month and year, and the CASE columns give the master item's name and alias
                    // when it is the link target.
                    strQuery = @"	select distinct  COMPANYPURCHASES.Itemcode,COMPANYITEMLINK.name  as ItemName,pdistributor.ERPCode ,
            CASE WHEN COMPANYPURCHASES.DistributorId=pdistributor.DistributorId
                  THEN pdistributor.Distributor ELSE ''  END  as DistributorName ,
                  convert(char(11),COMPANYITEMLINK.InsertedDate,106)  as InsertedDate,
            CASE WHEN PItemMaster.itemId=COMPANYITEMLINK.TargetId
                  THEN PItemMaster.Item ELSE ''  END as MasterName,
            CASE WHEN PItemMaster.itemId=COMPANYITEMLINK.TargetId
                  THEN PItemMaster.itemalias ELSE ''  END as MasterAlias 
            from COMPANYPURCHASES,PItemMaster,pdistributor,COMPANYITEMLINK where PItemMaster.itemId=COMPANYPURCHASES.itemId and COMPANYPURCHASES.DistributorId=pdistributor.DistributorId 
                  and COMPANYITEMLINK.Code= COMPANYPURCHASES.Itemcode and COMPANYPURCHASES.Itemcode in (select distinct code from  COMPANYITEMLINK where targetId is not null)  ";

                    odbcCommand.CommandText = strQuery;
                    if (!string.IsNullOrEmpty(strBranchId))
                    {
                        odbcCommand.CommandText = odbcCommand.CommandText + " and pdistributor.BranchId=? ";
                        odbcCommand.Parameters.Add(new OdbcParameter("distributor.BranchId", OdbcType.VarChar)).Value = strBranchId;
                    }
                    if ((!string.IsNullOrEmpty(strDistributorId)))
                    {
                        odbcCommand.CommandText = odbcCommand.CommandText + " and  pdistributor.DistributorID=? ";
                        odbcCommand.Parameters.Add(new OdbcParameter("pdistributor.DistributorID", OdbcType.VarChar)).Value = strDistributorId;
                    }
                }
                // Adds the distributor filter again on the purchase table: by ERP code for "New"
                // and by distributor id for "Linked"; its parameter follows those already added so
                // positions stay aligned.
                if ((ddlDistributor.SelectedValue != "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2)))
                {
                    if (Boolfalg == true)
                    {
                        odbcCommand.CommandText = odbcCommand.CommandText + "  and  UNLINKEDCOMPANYPURCHASES.erpcode =? ";
                        odbcCommand.Parameters.Add(new OdbcParameter("UNLINKEDCOMPANYPURCHASES.erpcode", OdbcType.VarChar)).Value = strErpCode;
                    }
                    else
                    {
                        odbcCommand.CommandText = odbcCommand.CommandText + "  and  COMPANYPURCHASES.DistributorId =? ";
                        odbcCommand.Parameters.Add(new OdbcParameter("COMPANYPURCHASES.DistributorId", OdbcType.VarChar)).Value = strDistributorId;
                    }
                }
                // Item code is matched exactly, untrimmed, against the table chosen by Boolfalg.
                if (txtCode.Text != "")
                {
                    if (Boolfalg == true)
                    {
                        odbcCommand.CommandText = odbcCommand.CommandText + " and UNLINKEDCOMPANYPURCHASES.itemCode =? ";
                        odbcCommand.Parameters.Add(new OdbcParameter("UNLINKEDCOMPANYPURCHASES.itemCode", OdbcType.VarChar)).Value = txtCode.Text;
                    }
                    else
                    {
                        odbcCommand.CommandText = odbcCommand.CommandText + " and COMPANYPURCHASES.itemCode=? ";
                        odbcCommand.Parameters.Add(new OdbcParameter("COMPANYPURCHASES.itemCode", OdbcType.VarChar)).Value = txtCode.Text;
                    }
                }
                // The ERP code box filters only "New" searches; it is hidden and ignored for
                // "Linked".
                if (txtErpCode.Text != "")
                {
                    if (Boolfalg == true)
                    {
                        odbcCommand.CommandText = odbcCommand.CommandText + " and UNLINKEDCOMPANYPURCHASES.Erpcode = ?";
                        odbcCommand.Parameters.Add(new OdbcParameter("UNLINKEDCOMPANYPURCHASES.Erpcode", OdbcType.VarChar)).Value = txtErpCode.Text;
                    }
                }
                DataSet ds = FillCombo(strConstring, "UnlinkedItem", odbcCommand);
                // Unbinds the grid first so rows from an earlier search are cleared before the new
                // result is bound.
                dgCompItemLink.DataSource = null;
                dgCompItemLink.DataBind();
                if (ds != null && ds.Tables["UnlinkedItem"].Rows.Count > 0)
                {
                    // The DataSet is saved in both outcomes so that an export always reflects the
                    // latest search, even an empty one.
                    Session["dsCompanyItemLink"] = ds;
                    dgCompItemLink.DataSource = ds.Tables["UnlinkedItem"];
                    dgCompItemLink.DataBind();
                    lblErrorMsg.Text = "";
                }
                else
                {
                    Session["dsCompanyItemLink"] = ds;
                    lblErrorMsg.Text = "No Data Found.";
                    dgCompItemLink.DataSource = null;
                    dgCompItemLink.DataBind();
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("CompanyPurchasesItemLink.aspx.cs:In FillGrid() Function", ex.ToString());
            }
        }
        #endregion

        #region ' DataGrid Navigatior and their Settings '
        /// <summary>
        /// Shows or hides all three grid navigators together.
        /// </summary>
        public void navigatorsetting(bool Value)
        {
            DataGridNavigator1.Visible = Value;
            DataGridNavigator2.Visible = Value;
            DataGridNavigator3.Visible = Value;
        }
        #endregion ' DataGrid Setting '

        protected void rbnType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Switching between "New" and "Linked" clears the grid, the filters and the message,
            // since results and filters from one mode do not fit the other.
            if (rbnType.SelectedValue == "New")
            {
                lblErpCode.Visible = true;
                txtErpCode.Visible = true;
            }
            else if (rbnType.SelectedValue == "Linked")
            {
                lblErpCode.Visible = false;
                txtErpCode.Visible = false;
            }
            dgCompItemLink.DataSource = null;
            dgCompItemLink.DataBind();
            navigatorsetting(false);
            lblErrorMsg.Text = "";
            txtErpCode.Text = "";
            txtCode.Text = "";
            ddlBranch.SelectedIndex = 0;
            // Leaves only the "All ..." entry, so the user must pick a branch again to reload
            // distributors.
            ddlDistributor.Items.Clear();
            ddlDistributor.Items.Insert(0, "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
        }

        /// <summary>
        /// Rebuilds the distributor list, narrowed to the selected branch only when the LinkFilter
        /// setting says so.
        /// </summary>
        public void fillDistributor()
        {
            try
            {
                string strQuery = String.Empty;

                // Each entry's value joins distributor id and ERP code with an underscore, which
                // FillGrid splits apart again.
                strQuery = "select DistributorId+'_'+ERPCODE as Id,distributor from pdistributor";

                string strFilter;
                DataSet ds;
                OdbcCommand cmdDistributor = new OdbcCommand();
                // With the placeholder selected, or with LinkFilter set to anything other than
                // "BRANCH", every distributor is listed regardless of branch.
                if (ddlBranch.SelectedIndex > 0)
                {
                    this.strQuery = "select Name from settings where id='LinkFilter'";
                    strFilter = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], this.strQuery);
                    if (strFilter == "BRANCH")
                    {
                        // Appends "where pdistributor.BRANCHID = ?", built from the setting value,
                        // and binds the selected branch id to the ? marker.
                        strQuery = strQuery + " where pdistributor." + strFilter + "ID = ?";
                        cmdDistributor.Parameters.Add(new OdbcParameter("BranchId", OdbcType.VarChar)).Value = ddlBranch.SelectedValue;
                    }
                }
                strQuery = strQuery + " order by distributor";
                cmdDistributor.CommandText = strQuery;
                ds = FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "Distributor", cmdDistributor);
                ddlDistributor.DataSource = ds;
                ddlDistributor.DataTextField = "distributor";
                ddlDistributor.DataValueField = "Id";
                // DataBind replaces the existing items, so the "All ..." entry is inserted again
                // at index 0 afterwards.
                ddlDistributor.DataBind();
                ddlDistributor.Items.Insert(0, "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
            }
            catch (Exception ex)
            {
                exp.WriteToLog("CompanyPurchasesItemLink.aspx.cs:In fillDistributor() Function", ex.ToString());
            }
        }
        /// <summary>
        /// Runs the given command on a new ODBC connection and fills the page's ds field, which is
        /// also returned; an ODBC error is logged and an empty DataSet is returned, while any other
        /// exception reaches the caller.
        /// </summary>
        public DataSet FillCombo(string connectionString, string tableName, OdbcCommand cmd)
        {
            ds = new DataSet();
            OdbcConnection myConnection;

            myConnection = new OdbcConnection(connectionString);

            try
            {
                // Session markers record how far the method got, so that the last position reached
                // can be read after a failure.
                System.Web.HttpContext.Current.Session["ErrorLocation"] = "CompanyPurchaseItemLink Class, FillCombo Function";
                System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
                myConnection.Open();
                System.Web.HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
                OdbcDataAdapter DataAdapter = new OdbcDataAdapter(cmd);
                // The command may carry no connection, so the adapter's command is pointed at the
                // connection opened here.
                DataAdapter.SelectCommand.Connection = myConnection;

                // A timeout of 0 makes the command wait without limit for long searches.
                DataAdapter.SelectCommand.CommandTimeout = 0;
                // An empty name fills the adapter's default table; callers that read a table by
                // name, as FillGrid does with "UnlinkedItem", must pass that name.
                if (tableName == "")
                {
                    System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before Filling DataSet For Blank TableName";
                    DataAdapter.Fill(ds);
                }
                else
                {
                    System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before Filling DataSet For TableName";
                    DataAdapter.Fill(ds, tableName);
                }
                System.Web.HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
                myConnection.Close();
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("CompanyPurchaseItemLink Class, FillCombo Function", ex.ToString());
            }
            finally
            {
                // Closes the connection when an exception left it open; on success it was already
                // closed above.
                if (myConnection.State == ConnectionState.Open)
                {
                    myConnection.Close();
                }
            }

            return ds;
        }
    }
}
