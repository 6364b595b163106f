/*
 * Serves a page that lists customer, division and salesman links, lets the user filter them as
 * linked or unlinked, and pages through the result. Page_Load first checks the user's right to
 * this page against CONTROLMASTER and CONTROLACCESSRIGHTS and sets isAccessDenied, which each
 * button and navigator handler checks before doing any work. On first load it fills the division
 * and salesman lists and sets grid paging from Session["RowCount"]. Search binds the grid through
 * the CustomerDivSalesman helper and keeps the view in Session["Data"]. The navigators page over
 * that stored view and leave the page index, page count and a page product in session, which
 * btnSelectedRecord reads to choose a page after refetching.
 */
using System;

namespace pridaTia {
    
    
    /// <summary>
    /// SalesmanDivision class.
    /// </summary>
    /// <remarks>
    /// Auto-generated class.
    /// </remarks>
    public class SalesmanDivision : global::System.Web.UI.Page, global::System.Web.SessionState.IRequiresSessionState {
        
        /// <summary>
        /// Head1 control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        
        /// <summary>
        /// ucId control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::UserControl_RedirectToLogin ucId;
        
        /// <summary>
        /// Scriptmanager1 control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.ScriptManager Scriptmanager1;
        
        /// <summary>
        /// lblCustomer control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label lblCustomer;
        
        /// <summary>
        /// txt_customer control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.TextBox txt_customer;
        
        /// <summary>
        /// CustAutoCompleteExtender1 control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::AjaxControlToolkit.AutoCompleteExtender CustAutoCompleteExtender1;
        
        /// <summary>
        /// TextBoxWatermarkExtender1 control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::AjaxControlToolkit.TextBoxWatermarkExtender TextBoxWatermarkExtender1;
        
        /// <summary>
        /// hdfCustomerid control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.HiddenField hdfCustomerid;
        
        /// <summary>
        /// lblDivision control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label lblDivision;
        
        /// <summary>
        /// cmbDivision control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.DropDownList cmbDivision;
        
        /// <summary>
        /// lblSalesman control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label lblSalesman;
        
        /// <summary>
        /// cmbSalesman control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.DropDownList cmbSalesman;
        
        /// <summary>
        /// lblOption control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label lblOption;
        
        /// <summary>
        /// cmbOption control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.DropDownList cmbOption;
        
        /// <summary>
        /// btSearch control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Button btSearch;
        
        /// <summary>
        /// btReset control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Button btReset;
        
        /// <summary>
        /// btnSelectedRecord control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Button btnSelectedRecord;
        
        /// <summary>
        /// dgCustomerDivSalesman control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.DataGrid dgCustomerDivSalesman;
        
        /// <summary>
        /// DIV1 control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
        
        /// <summary>
        /// DataGridNavigator2 control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::Smile.net.DataGridNavigator DataGridNavigator2;
        
        /// <summary>
        /// DataGridNavigator1 control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::Smile.net.DataGridNavigator DataGridNavigator1;
        
        /// <summary>
        /// DataGridNavigator3 control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::Smile.net.DataGridNavigator DataGridNavigator3;
        
        /// <summary>
        /// Form1 control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
        
        /// <summary>
        /// Becomes a WHERE clause built from Session["ItemClassificationCriteria"] for the division
        /// query; it stays empty when that criteria is empty, so the query then reads all of Pitem.
        /// </summary>
        private string strDivision = "";
        
        /// <summary>
        /// Read from the ConnectionString app setting on every load and passed to each helper call
        /// below.
        /// </summary>
        private string connectionString;
        
        private string query;
        
        /// <summary>
        /// Filter ids handed to the helper calls; each is set to an empty string when its control
        /// holds no choice, and all three are rebuilt from the controls on every search.
        /// </summary>
        private string CustomerId;
        
        private string DivisionId;
        
        private string SalesmanId;
        
        private string strLoginId;
        
        private string strAreaId;
        
        /// <summary>
        /// Scratch values in the navigator handlers; only their product, stored as
        /// Session["Pages"], is read again later.
        /// </summary>
        private int Oldds;
        
        private int PageCount;
        
        /// <summary>
        /// Connection and the two commands below serve only the access check at the top of
        /// Page_Load and are closed on both of its exits.
        /// </summary>
        private System.Data.Odbc.OdbcConnection conUrl;
        
        private System.Data.Odbc.OdbcCommand cmdUrl;
        
        private System.Data.Odbc.OdbcCommand cm;
        
        /// <summary>
        /// Data-access helper that supplies the drop-down lists and the linked and unlinked grid
        /// rows.
        /// </summary>
        private CustomerDivSalesman Customerdivsalesman = new CustomerDivSalesman();
        
        private Export exp = new Export();
        
        private GenClass objGen = new GenClass();
        /// <summary>
        /// Convert.ToBoolean returns false for a missing setting, so the non-Okta login page is the
        /// default; a value that is not a boolean text throws while the page object is built.
        /// </summary>
        private bool IsOktaLogin = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["IsOktaLogin"]);
        
        /// <summary>
        /// Profile property.
        /// </summary>
        /// <remarks>
        /// Auto-generated property.
        /// </remarks>
        protected new System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// ApplicationInstance property.
        /// </summary>
        /// <remarks>
        /// Auto-generated property.
        /// </remarks>
        protected new ASP.global_asax ApplicationInstance {
            get {
                return ((ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        /// ucId_Init method.
        /// </summary>
        /// <remarks>
        /// Auto-generated method.
        /// </remarks>
        protected void ucId_Init(object sender, System.EventArgs e) {
            ucId.Redirect();
        }
        
        /// <summary>
        /// Set by Page_Load when the access check redirects; postback events still run later in the
        /// same request on this page instance, so each handler returns early on it.
        /// </summary>
        private bool isAccessDenied;
        private void Page_Load(object sender, System.EventArgs e) {
            
            try {
                conUrl = new System.Data.Odbc.OdbcConnection();
                conUrl.ConnectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
                // FilePath is the request path without query string, e.g.
                // "/SalesmanDivision.aspx".
                String strUrl = @System.Web.HttpContext.Current.Request.FilePath;
                if ((conUrl.State == System.Data.ConnectionState.Closed)) {
                    conUrl.Open();
                }
                
                // Returns a row only when the user in Session["LoginId"] holds a right on the
                // first CONTROLMASTER entry whose Url matches this page.
                query = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS " +
"where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = " +
"? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new System.Data.Odbc.OdbcCommand(query, conUrl);
                cm.Parameters.Add(new System.Data.Odbc.OdbcParameter("UserId", System.Data.Odbc.OdbcType.VarChar)).Value = ((string)(Session["LoginId"]));
                // Removing every slash turns "/SalesmanDivision.aspx" into
                // "SalesmanDivision.aspx"; a nested path such as "/a/B.aspx" becomes "aB.aspx",
                // which must match Url as stored.
                cm.Parameters.Add(new System.Data.Odbc.OdbcParameter("Url", System.Data.Odbc.OdbcType.VarChar)).Value = strUrl.Replace("/", "");
                
                cmdUrl = new System.Data.Odbc.OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new System.Data.Odbc.OdbcParameter("Url", System.Data.Odbc.OdbcType.VarChar)).Value = strUrl.Replace("/", "");
                // Access is denied only when the page is registered in CONTROLMASTER but the user
                // has no right on it; a page with no CONTROLMASTER row passes.
                if (((cm.ExecuteScalar() == null) 
                            && (cmdUrl.ExecuteScalar() != null))) {
                    // Passing false and then calling CompleteRequest avoids a thread abort, so the
                    // return below skips the rest of Page_Load.
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    // Lets the event handlers, which still fire after this return, skip their
                    // work.
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                // Logged only on the allowed path; the denied path has already returned.
                conUrl.Close();
                exp.WriteToLog(@"SalesmanDivision.aspx.cs :Page Load ", "");
            }
            catch (Exception exc) {
                // Any failure during the access check, including a database error, sends the user
                // to a login page chosen by the IsOktaLogin setting.
                if(IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }else{
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog(@"SalesmanDivision.aspx.cs :Page Load ", exc.ToString());
            }
            // The script disables the button on click and then posts back explicitly, because a
            // disabled submit button would not post itself; this stops a second click from sending
            // a second request.
            btSearch.Attributes.Add("onclick", ("this.disabled=true;" + btSearch.Page.ClientScript.GetPostBackEventReference(btSearch, "").ToString()));
            btReset.Attributes.Add("onclick", ("this.disabled=true;" + btReset.Page.ClientScript.GetPostBackEventReference(btReset, "").ToString()));
            // Read on every request, postbacks included, because Search and btnSelectedRecord pass
            // these values to the helper.
            strLoginId = ((string)(Session["LoginId"]));
            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            strAreaId = ((string)(Session["UserAreaID"]));
            // The lists, labels and paging are set only on first load; on postback the controls
            // keep their items and selection through view state.
            if (!IsPostBack) {
                lblCustomer.Text = objGen.getLabelName("PARTY");
                lblDivision.Text = objGen.getLabelName("DIVISION");
                lblSalesman.Text = objGen.getLabelName("SALESMAN");
                // Drops the last two characters of each configured label to form column headers,
                // e.g. a 10-character label keeps its first 8; a label shorter than two characters
                // makes Substring throw.
                dgCustomerDivSalesman.Columns[1].HeaderText = lblCustomer.Text.Substring(0, (lblCustomer.Text.Length - 2)) + " Name";
                dgCustomerDivSalesman.Columns[2].HeaderText = lblDivision.Text.Substring(0, (lblDivision.Text.Length - 2));
                dgCustomerDivSalesman.Columns[3].HeaderText = lblSalesman.Text.Substring(0, (lblSalesman.Text.Length - 2));
                Session["ErrorLocation"] = "Error in SalesmanDivision.aspx.cs :Page_Load()";
                Session["ErrorPosition"] = "Before Fill Customer DropDownList";
                try {
                    // Double quotes in the stored criteria become single quotes so it can be
                    // appended to the SQL text as a WHERE clause.
                    if (Session["ItemClassificationCriteria"].ToString() != "") {
                        strDivision = " where " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'");
                    }
                    // The "subgroupmaster" argument names the result for the helper; Id and Name
                    // aliases match the DataValueField and DataTextField set next.
                    query = "SELECT distinct DIVISIONID as Id, DIVISION as Name FROM Pitem  " + strDivision + " order by name";
                    cmbDivision.DataSource = Customerdivsalesman.FillDropDown(connectionString, query, "subgroupmaster");
                    cmbDivision.DataTextField = "Name";
                    cmbDivision.DataValueField = "id";
                    cmbDivision.DataBind();
                    // The prompt item sits at index 0, which Search and btnSelectedRecord treat as
                    // no division chosen.
                    cmbDivision.Items.Insert(0, ("Select " + lblDivision.Text.Substring(0, (lblDivision.Text.Length - 2))));
                    Session["ErrorPosition"] = "Before Fill  Salesman DropDownList";
                    // One batch: drop any leftover #UserIds, recreate it, fill it from
                    // prGetUserChildrenOnly, select matching usermaster rows of type '2', then
                    // drop it; the table must exist before the INSERT ... EXEC fills it.
                    query = @"IF OBJECT_ID('tempdb..#UserIds') IS NOT NULL 
                             Drop TABLE #UserIds
                          
                            CREATE TABLE #UserIds
                            (
                               UserCode varchar(15)
                            ) ";
                    // Doubling each single quote keeps the login id inside its quoted literal,
                    // e.g. O'Neil becomes O''Neil; a null login id becomes an empty string.
                    query = query + @" Insert into #UserIds exec prGetUserChildrenOnly '" + (strLoginId ?? "").Replace("'", "''") + @"' ";
                    query = query + "select name,id from usermaster,#UserIds where type='2' And usermaster.id = #UserIds.UserCode ";
                    query = query + @"IF OBJECT_ID('tempdb..#UserIds') IS NOT NULL 
                             Drop TABLE #UserIds ";
                    cmbSalesman.DataSource = Customerdivsalesman.FillDropDown(connectionString, query, "UserChildren");
                    cmbSalesman.DataTextField = "Name";
                    cmbSalesman.DataValueField = "id";
                    cmbSalesman.DataBind();
                    cmbSalesman.Items.Insert(0, ("Select " + lblSalesman.Text.Substring(0, (lblSalesman.Text.Length - 2))));
                    // Linked is added first, so index 0 means Linked; Search tests the index while
                    // btnSelectedRecord tests the value, and both rely on this order.
                    cmbOption.Items.Add("Linked");
                    cmbOption.Items.Add("Unlinked");
                    // Navigators stay hidden until a search returns rows.
                    navigatorsetting(false);
                    // "Linked" on first load, as the first item is selected by default.
                    Session["Option"] = cmbOption.SelectedValue;
                    // A missing or zero RowCount gives 0 and turns paging off; e.g. 10 turns
                    // paging on with ten rows per page.
                    int modNo = Convert.ToInt32(Session["RowCount"]);
                    if ((modNo > 0)) {
                        dgCustomerDivSalesman.AllowPaging = true;
                        dgCustomerDivSalesman.PageSize = modNo;
                    }
                    else {
                        dgCustomerDivSalesman.AllowPaging = false;
                    }
                }
                catch (System.Data.Odbc.OdbcException exOdbc) {
                    exp.WriteToLog("SalesmanDivision.aspx.cs :Page_Load()", exOdbc.ToString());
                }
            }
            // Cleared on every request, postbacks included.
            CustAutoCompleteExtender1.ContextKey = "";
        }
        
        /// <summary>
        /// InitializeComponent wires Page_Load and the click handlers before base.OnInit, so they
        /// are attached before the Load event fires.
        /// </summary>
        protected override void OnInit(EventArgs e) {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }
        
        /// <summary>
        ///Required method for Designer support - do not modify
        ///the contents of this method with the code editor.
        ///</summary>
        private void InitializeComponent() {
            this.btSearch.Click += new System.EventHandler(this.btSearch_Click);
            this.btReset.Click += new System.EventHandler(this.btReset_Click);
            this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
            this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
            this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
            this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
            this.Load += new System.EventHandler(this.Page_Load);
        }
        
        /// <summary>
        /// Runs after Page_Load in the same postback, so strLoginId, strAreaId and connectionString
        /// are already set.
        /// </summary>
        private void btSearch_Click(object sender, System.EventArgs e) {
            if (isAccessDenied)
            {
                return;
            }
            // Resetting to page 0 keeps a stale index from an earlier, longer result from pointing
            // past the new result.
            dgCustomerDivSalesman.CurrentPageIndex = 0;
            Session["Option"] = cmbOption.SelectedValue;
            Search();
            // Counts rows bound on the current page only; a search with no rows hides the
            // navigators.
            if ((dgCustomerDivSalesman.Items.Count > 0)) {
                navigatorsetting(true);
            }
            else {
                navigatorsetting(false);
            }
        }
        
        /// <summary>
        /// Builds the three filter ids from the controls, then binds either linked rows (FillGrid,
        /// with login id, area and Session["SelDevision"]) or unlinked rows (FillGridUnlinked, with
        /// Session["UserId"] and Session["UserAreaID"]), and keeps the view in Session["Data"] for
        /// the navigators.
        /// </summary>
        public void Search() {
            System.Data.DataView dv = null;
            // Index 0 is "Linked", as set on first load.
            if ((cmbOption.SelectedIndex == 0)) {
                if ((txt_customer.Text == "")) {
                    CustomerId = "";
                }
                else {
                    // The hidden field is read only when the text box is not empty, so clearing
                    // the text drops a stale customer id.
                    CustomerId = hdfCustomerid.Value.ToString();
                }
                if ((cmbDivision.SelectedIndex == 0)) {
                    DivisionId = "";
                }
                else {
                    DivisionId = cmbDivision.SelectedValue;
                }
                if ((cmbSalesman.SelectedIndex == 0)) {
                    SalesmanId = "";
                }
                else {
                    SalesmanId = cmbSalesman.SelectedValue;
                }
                // Stored in Session["Data"] so the navigators can page over this view without
                // querying again.
                dv = Customerdivsalesman.FillGrid(connectionString, CustomerId, DivisionId, SalesmanId, strLoginId, strAreaId, ((string)(Session["SelDevision"])));
                dgCustomerDivSalesman.DataSource = dv;
                dgCustomerDivSalesman.DataBind();
                Session["Data"] = dv;
            }
            else {
                if ((txt_customer.Text == "")) {
                    CustomerId = "";
                }
                else {
                    // The unlinked branch drops the first character of the hidden value, e.g.
                    // "X42" becomes "42"; an empty hidden value with text in the box makes Remove
                    // throw.
                    CustomerId = hdfCustomerid.Value.ToString().Remove(0, 1);
                }
                if ((cmbDivision.SelectedIndex == 0)) {
                    DivisionId = "";
                }
                else {
                    DivisionId = cmbDivision.SelectedValue;
                }
                if ((cmbSalesman.SelectedIndex == 0)) {
                    SalesmanId = "";
                }
                else {
                    SalesmanId = cmbSalesman.SelectedValue;
                }
                // The unlinked call takes the user id from Session["UserId"], not the login id
                // used by the linked call.
                dv = Customerdivsalesman.FillGridUnlinked(connectionString, CustomerId, DivisionId, SalesmanId, ((string)(Session["UserId"])), ((string)(Session["UserAreaID"])));
                dgCustomerDivSalesman.DataSource = dv;
                dgCustomerDivSalesman.DataBind();
                Session["Data"] = dv;
            }
        }
        
        /// <summary>
        /// Computes the same three filter ids as Search, including the first-character drop in the
        /// unlinked branch, and binds the grid and stores Session["DataSet"] only when dsUCOFA
        /// holds at least one table.
        /// </summary>
        public void Search1() {
            System.Data.DataSet dsUCOFA = null;
            System.Data.DataView dv = null;
            if ((cmbOption.SelectedIndex == 0)) {
                CustomerId = ((txt_customer.Text == "") 
                            ? "" : hdfCustomerid.Value.ToString());
                DivisionId = ((cmbDivision.SelectedIndex == 0) 
                            ? "" : cmbDivision.SelectedValue);
                SalesmanId = ((cmbSalesman.SelectedIndex == 0) 
                            ? "" : cmbSalesman.SelectedValue);
            }
            else {
                CustomerId = ((txt_customer.Text == "") 
                            ? "" : hdfCustomerid.Value.ToString().Remove(0, 1));
                DivisionId = ((cmbDivision.SelectedIndex == 0) 
                            ? "" : cmbDivision.SelectedValue);
                SalesmanId = ((cmbSalesman.SelectedIndex == 0) 
                            ? "" : cmbSalesman.SelectedValue);
            }
            if (((dsUCOFA != null) 
                        && (dsUCOFA.Tables.Count > 0))) {
                dv = dsUCOFA.Tables[0].DefaultView;
                dgCustomerDivSalesman.DataSource = dv;
                dgCustomerDivSalesman.DataBind();
                Session["DataSet"] = dsUCOFA;
            }
        }
        
        /// <summary>
        /// Shows or hides all three navigators together so they always agree.
        /// </summary>
        public void navigatorsetting(bool Value) {
            DataGridNavigator1.Visible = Value;
            DataGridNavigator2.Visible = Value;
            DataGridNavigator3.Visible = Value;
        }
        
        /// <summary>
        /// Clears the customer text but not hdfCustomerid; Search ignores the hidden value while
        /// the text box is empty.
        /// </summary>
        private void btReset_Click(object sender, System.EventArgs e) {
            if (isAccessDenied)
            {
                return;
            }
            txt_customer.Text = "";
            cmbDivision.SelectedIndex = 0;
            cmbSalesman.SelectedIndex = 0;
            cmbOption.SelectedIndex = 0;
            // Binding to null empties the grid; Session["Data"] still holds the last search
            // result.
            dgCustomerDivSalesman.DataSource = null;
            dgCustomerDivSalesman.DataBind();
            navigatorsetting(false);
            btnSelectedRecord.Visible = false;
        }
        
        private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e) {
            if (isAccessDenied)
            {
                return;
            }
            // CommandArgument must hold a boxed int, as the cast fails for any other type.
            dgCustomerDivSalesman.CurrentPageIndex = ((int)(e.CommandArgument));
            // Pages over the view stored by Search; before any search this is null and the grid
            // binds empty.
            dgCustomerDivSalesman.DataSource = ((System.Data.DataView)(Session["Data"]));
            dgCustomerDivSalesman.DataBind();
            Session["SalesmanDivPgIndex"] = dgCustomerDivSalesman.CurrentPageIndex;
            Session["SalesmanDivPgCount"] = dgCustomerDivSalesman.PageCount;
            // Counts rows on the page just shown, which is the full page size except possibly on
            // the last page.
            Session["OldDataSet"] = dgCustomerDivSalesman.Items.Count;
            PageCount = Convert.ToInt32(Session["SalesmanDivPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            // Product of page count and rows on the current page, e.g. 3 pages with 10 rows shown
            // gives 30, but showing a 5-row last page gives 15; btnSelectedRecord compares it with
            // a fresh row count.
            Session["Pages"] = (PageCount * Oldds);
        }
        
        private void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e) {
            if (isAccessDenied)
            {
                return;
            }
            dgCustomerDivSalesman.CurrentPageIndex = ((int)(e.CommandArgument));
            dgCustomerDivSalesman.DataSource = ((System.Data.DataView)(Session["Data"]));
            dgCustomerDivSalesman.DataBind();
            Session["SalesmanDivPgIndex"] = dgCustomerDivSalesman.CurrentPageIndex;
            Session["SalesmanDivPgCount"] = dgCustomerDivSalesman.PageCount;
            Session["OldDataSet"] = dgCustomerDivSalesman.Items.Count;
            PageCount = Convert.ToInt32(Session["SalesmanDivPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = (PageCount * Oldds);
        }
        
        private void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e) {
            if (isAccessDenied)
            {
                return;
            }
            dgCustomerDivSalesman.CurrentPageIndex = ((int)(e.CommandArgument));
            dgCustomerDivSalesman.DataSource = ((System.Data.DataView)(Session["Data"]));
            dgCustomerDivSalesman.DataBind();
            Session["SalesmanDivPgIndex"] = dgCustomerDivSalesman.CurrentPageIndex;
            Session["SalesmanDivPgCount"] = dgCustomerDivSalesman.PageCount;
            Session["OldDataSet"] = dgCustomerDivSalesman.Items.Count;
            PageCount = Convert.ToInt32(Session["SalesmanDivPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = (PageCount * Oldds);
        }
        
        /// <summary>
        /// Refetches with the current filters, then picks a page index from values the navigators
        /// stored, and binds only after that index is set so it is chosen against the new row
        /// count.
        /// </summary>
        private void btnSelectedRecord_Click(object sender, System.EventArgs e) {
            if (isAccessDenied)
            {
                return;
            }
            System.Data.DataView dv;
            
            // Matches index 0 as tested in Search, since "Linked" is the first item.
            if (cmbOption.SelectedValue == "Linked") {
                if ((txt_customer.Text == "")) {
                    CustomerId = "";
                }
                else {
                    // As in Search, the linked branch takes the hidden value whole.
                    CustomerId = hdfCustomerid.Value.ToString();
                }
                if ((cmbDivision.SelectedIndex == 0)) {
                    DivisionId = "";
                }
                else {
                    DivisionId = cmbDivision.SelectedValue;
                }
                if ((cmbSalesman.SelectedIndex == 0)) {
                    SalesmanId = "";
                }
                else {
                    SalesmanId = cmbSalesman.SelectedValue;
                }
                dv = Customerdivsalesman.FillGrid(connectionString, CustomerId, DivisionId, SalesmanId, strLoginId, strAreaId, ((string)(Session["SelDevision"])));
                dgCustomerDivSalesman.DataSource = dv;
                // The fresh total row count, read back below as recordCount.
                Session["SessiondsSELECT"] = dv.Table.Rows.Count;
            }
            else {
                if ((txt_customer.Text == "")) {
                    CustomerId = "";
                }
                else {
                    CustomerId = hdfCustomerid.Value.ToString().Remove(0, 1);
                }
                if ((cmbDivision.SelectedIndex == 0)) {
                    DivisionId = "";
                }
                else {
                    DivisionId = cmbDivision.SelectedValue;
                }
                if ((cmbSalesman.SelectedIndex == 0)) {
                    SalesmanId = "";
                }
                else {
                    SalesmanId = cmbSalesman.SelectedValue;
                }
                dv = Customerdivsalesman.FillGridUnlinked(connectionString, CustomerId, DivisionId, SalesmanId, ((string)(Session["UserId"])), ((string)(Session["UserAreaID"])));
                dgCustomerDivSalesman.DataSource = dv;
                Session["SessiondsSELECT"] = dv.Table.Rows.Count;
            }

            // Session values not yet set convert to 0, so before any navigation pgIndex, pagCount
            // and Pages are 0.
            int recordCount = Convert.ToInt32(Session["SessiondsSELECT"]);
            int pgIndex = Convert.ToInt32(Session["SalesmanDivPgIndex"]);
            // The same page size Page_Load gave the grid.
            int modNo = Convert.ToInt32(Session["RowCount"]);
            int pagCount = Convert.ToInt32(Session["SalesmanDivPgCount"]);
            // Index of the last page as it stood when a navigator last bound the grid, e.g. 3
            // pages gives 2.
            int lessCount = (pagCount - 1);
            int rem;

            // Guards the modulo below against a zero page size.
            if (modNo == 0)
                rem = 0;
            else
                rem = (recordCount % modNo);

            // The page product stored by a navigator handler, compared below with the fresh row
            // count.
            int currentchnages = Convert.ToInt32(Session["Pages"]);

            // Fewer rows than one page fit on page 0, e.g. 7 rows with page size 10.
            if (recordCount < modNo) {
                dgCustomerDivSalesman.CurrentPageIndex = 0;
                dgCustomerDivSalesman.DataBind();
            }
            else {
                // When the stored page was not the last one, it is kept.
                if ((pgIndex < lessCount)) {
                    dgCustomerDivSalesman.CurrentPageIndex = Convert.ToInt32(Session["SalesmanDivPgIndex"]);
                    dgCustomerDivSalesman.DataBind();
                }
                else {
                    // On the last page with the rows dividing evenly into pages, the index may
                    // need to step back, e.g. 20 rows at 10 per page where page 2 was shown
                    // before.
                    if ((rem == 0)) {
                        int lastPage = (pgIndex - 1);
                        // pgIndex 0 has no earlier page, so page 0 is kept.
                        if (lastPage < 0) {
                            dgCustomerDivSalesman.CurrentPageIndex = Convert.ToInt32(Session["SalesmanDivPgIndex"]);
                            dgCustomerDivSalesman.DataBind();
                        }
                        else {
                            // Equal counts mean the row total still matches the earlier full
                            // pages, e.g. 30 rows against 3 pages of 10, so the stored page is
                            // kept.
                            if ((recordCount == currentchnages)) {
                                dgCustomerDivSalesman.CurrentPageIndex = pgIndex;
                                dgCustomerDivSalesman.DataBind();
                                Session["SalesmanDivPgIndex"] = dgCustomerDivSalesman.CurrentPageIndex;
                            }
                            else {
                                // Otherwise steps back one page, e.g. stored index 2 with 20 rows
                                // now at 10 per page gives index 1, the new last page.
                                dgCustomerDivSalesman.CurrentPageIndex = (pgIndex - 1);
                                dgCustomerDivSalesman.DataBind();
                                Session["SalesmanDivPgIndex"] = dgCustomerDivSalesman.CurrentPageIndex;
                            }
                        }
                    }
                    else {
                        // A partly filled last page, e.g. 25 rows at 10 per page, keeps the stored
                        // index.
                        dgCustomerDivSalesman.CurrentPageIndex = Convert.ToInt32(Session["SalesmanDivPgIndex"]);
                        dgCustomerDivSalesman.DataBind();
                    }
                }
            }
        }
    }
}
