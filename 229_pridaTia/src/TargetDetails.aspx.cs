/*
 * Lets a user create, edit or delete a sales target with its settings, include and exclude filters
 * and a grid of values per entity and period. Page_Load checks page access, caches lookup tables
 * in session and, for an ID in the query string, reloads the saved target and its filters into
 * Session["grpList"] and Session["grpListEx"]. FillDataGrid finds the periods and the
 * classification's source table, builds SQL through CreateQuery and its siblings, pivots the rows
 * with LoadFromDB and caches the grid in Session["dgTargetDetails"]. btnUpdate_Click saves
 * TargetMaster, TargetDetails and TargetFilterApplicability from that cache and the filter tables,
 * and btnDelete_Click removes all three.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration;
using System.Data.Odbc;
using System.Xml;
using AjaxControlToolkit;

namespace pridaTia
{
    public partial class TargetDetails : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        #region Globals
        /// <summary>
        /// Helper whose FillCombo calls supply the data sets bound to the dropdowns and whose
        /// ReturnScaler calls supply single strings, such as the output-column setting here and the
        /// level name lists read in FindNameById.
        /// </summary>
        GenClass dmGen = new GenClass();
        /// <summary>
        /// Command shared across the request. Page_Load first builds it for the access check on
        /// conUrl, then points it at con to read the saved target and its filters, and
        /// btnUpdate_Click replaces it with a new command for each statement it runs, so its state
        /// never carries over between those uses.
        /// </summary>
        OdbcCommand cm = new OdbcCommand();
        /// <summary>
        /// Logger for caught exceptions. Most handlers log and carry on, so a failed statement
        /// usually leaves the page running with partial results instead of showing an error to the
        /// user.
        /// </summary>
        Export exp = new Export();
        /// <summary>
        /// Field of the page instance, so it is empty again on every request; the AREA branches of
        /// the add-criteria handlers only add a row while it is still empty.
        /// </summary>
        string areaViewId = "";
        /// <summary>
        /// Text snapshot of the name, distribution level and target-of values as loaded, saved in
        /// Session["valuesBeforeOperation"] and removed again by the cancel handlers.
        /// </summary>
        string valuesBeforeOperation = "";
        string strQuery = "";
        /// <summary>
        /// These tables receive the stored procedure's result sets by position in Page_Load; each
        /// is then stored under its own session key on the first request.
        /// </summary>
        DataTable dt = new DataTable();
        DataTable dataTable = new DataTable();
        /// <summary>
        /// newDataTable keeps the full include rows read from session, while dataTable is
        /// reassigned to the distinct GroupID projection when the filters are grouped, so both
        /// views are needed at the same time.
        /// </summary>
        DataTable newDataTable = new DataTable();

        /// <summary>
        /// dataTableEx and newDataTableEx play the same two roles for the exclude list kept in
        /// Session["grpListEx"].
        /// </summary>
        DataTable dataTableEx = new DataTable();
        DataTable newDataTableEx = new DataTable();
        DataTable dtItem = new DataTable();
        DataTable dtCustArea = new DataTable();
        DataTable dtDistArea = new DataTable();
        DataTable dtUsermst = new DataTable();
        DataTable dtCustomermst = new DataTable();
        DataTable dtDefaultDist = new DataTable();
        DataTable dtFirmName = new DataTable();
        DataTable dtArea = new DataTable();
        DataTable dtCity = new DataTable();
        DataTable dtDistrict = new DataTable();
        DataTable dtCountry = new DataTable();
        DataTable dtState = new DataTable();
        DataTable dtSubzone = new DataTable();
        DataTable dtZone = new DataTable();
        DataTable dtManager = new DataTable();
        DataTable dtDistGroup = new DataTable();
        DataTable dtUOM = new DataTable();
        DataTable dtDistBranch = new DataTable();
        DataTable dtCustBranch = new DataTable();
        DataTable dtSurgeon = new DataTable();
        DataTable dtProductTree = new DataTable();
        DataTable dtRoute = new DataTable();
        DataTable dtDistERPCode = new DataTable();
        DataTable dtDistERPCodeValid = new DataTable();
        DataTable dtItemAlias = new DataTable();
        DataTable dtDistValid = new DataTable();
        DataTable dtDivisionValid = new DataTable();
        DataTable dtDistributorType = new DataTable();
        DataTable dtYear = new DataTable();
        DataTable dtMonth = new DataTable();
        DataTable dtDay = new DataTable();


        DataTable dtUserCust = new DataTable();
        DataTable dtUserDiv = new DataTable();

        /// <summary>
        /// Working values while saved filters are rebuilt in Page_Load: the criteria control id,
        /// the entity id and the entity display name split out of FindNameById's result.
        /// </summary>
        string criteriaValue = string.Empty;
        string criteriaControlId = string.Empty;
        string criteriaValueName = string.Empty;

        /// <summary>
        /// Settings value holding the comma-separated control ids offered as output columns;
        /// fillCombo strips spaces and single quotes from each piece before querying their names.
        /// </summary>
        string strTargetOutputColumns = "";
        /// <summary>
        /// Classification source described by TargetClassification: the table, its name column, its
        /// id column and an optional criteria clause. FillDataGrid sets them on every call before
        /// choosing any branch, and the query builders and getWhereClauseFromCriteria read them, so
        /// they only hold values after FillDataGrid has run in the same request.
        /// </summary>
        string targetTable = "";
        string targetColName = "";
        string targetColId = "";
        string targetCriteriaClause = "";

        /// <summary>
        /// Chooses which login entry page receives the user when the access check in Page_Load
        /// throws.
        /// </summary>
        bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

        string strConn;
        string strLoginId;
        string strAreaId;
        string strSql;
        OdbcConnection con;
        /// <summary>
        /// distId, year and strDivision are passed to the query builders; strDivision is only
        /// filled from Session["ItemClassificationCriteria"] in FillDataGrid's non-Total query
        /// path.
        /// </summary>
        string distId;
        string connectionString;
        string year;
        string BrandId;
        int Oldds;
        int PageCount;
        string strDivision;
        string query;
        string strDateDiff;
        /// <summary>
        /// Period labels for the grid, one per period column. The text after '}' becomes the column
        /// header, so "{0}Target" shows as "Target", and the array's length decides how many of the
        /// grid's twelve period columns are kept.
        /// </summary>
        string[] month;
        DataTable dtCr;
        DataSet dsCriteria;
        OdbcDataAdapter daCriteria;
        DataSet dtset;
        /// <summary>
        /// Copy of month that LoadFromDB compares with each row's month label; every caller sets it
        /// just before calling LoadFromDB.
        /// </summary>
        string[] strArrayMonth;
        OdbcCommand cmdUrl;
        OdbcConnection conUrl;

        #endregion

        #region WebFormDesignerGeneratedCode
        /// <summary>
        /// Wires the button and Load handlers before the base Init runs, so Page_Load and the click
        /// handlers are attached on every request.
        /// </summary>
        override protected void OnInit(EventArgs e)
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
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion
        /// <summary>
        /// Init handler of the ucId control; its Redirect call runs during control initialisation,
        /// before Page_Load and the access check.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }
        /// <summary>
        /// Set when Page_Load redirects a user without rights. ASP.NET runs Page_Load before
        /// postback event handlers, so each handler below tests this flag first and returns without
        /// acting.
        /// </summary>
        private bool isAccessDenied;
        /// <summary>
        /// Runs on every request. The access check comes first; on the first request it then loads
        /// lookups, fills dropdowns and, in edit mode, restores the target, while on a postback
        /// with a cached grid it rebuilds the grid before event handlers run. Button permissions
        /// from the role XML are applied on every request, and con is closed in the finally block
        /// whatever happens.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
            try
            {
                // The access check uses its own connection, separate from con, and closes it on
                // both the denied and the allowed path.
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                string currentURL = HttpContext.Current.Request.FilePath;
                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }
                // Returns a row only when the user holds a right on the control whose Url equals
                // this page's path; the subquery takes the first matching control id when several
                // rows share a Url.
                string str = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(str, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                // Every slash is removed from the request path, so "/TargetDetails.aspx" is
                // compared as "TargetDetails.aspx", and a page under "/app/" would be compared as
                // "appTargetDetails.aspx".
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = currentURL.Replace("/", "");

                // Second query tells whether the page is registered in CONTROLMASTER at all.
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = currentURL.Replace("/", "");
                // Access is refused only when the page is registered but the user has no right on
                // it; a page with no CONTROLMASTER row stays open to any logged-in user who
                // reaches it.
                if (cm.ExecuteScalar() == null)
                {
                    if (cmdUrl.ExecuteScalar() != null)
                    {
                        // Redirect with false does not end the request thread, so CompleteRequest,
                        // the flag and the early return together keep the rest of Page_Load from
                        // running and make the event handlers return at once.
                        Response.Redirect("Menu.aspx", false);
                        this.Context.ApplicationInstance.CompleteRequest();
                        isAccessDenied = true;
                        conUrl.Close();
                        return;

                    }
                }
                conUrl.Close();
                exp.WriteToLog("TargetDetails.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any error during the access check, such as an unreachable database or a missing
                // session value, sends the user to the login entry chosen by IsOktaLogin.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("TargetDetails.aspx.cs :Page Load ", ex.ToString());
            }


            // Main connection for this request, opened below and closed in the finally block; the
            // login id and area id come from session and are used later in the stored procedure
            // call and in FillDataGrid's clause placeholders.
            strConn = ConfigurationSettings.AppSettings["connectionstring"];
            strLoginId = (string)Session["LoginId"];
            strAreaId = (string)Session["UserAreaID"];
            con = new OdbcConnection(strConn);
            try
            {
                con.Open();

                // On a postback with a cached grid the grid is rebuilt from session before any
                // click handler runs, which trims its period columns and sets the headers; the
                // handlers that change columns rely on this and first add the trimmed columns
                // back.
                if (this.Page.IsPostBack && Session["dgTargetDetails"] != null)
                {
                    FillDataGrid();
                }

                // First request only: reset the cached grid and hide the controls that appear once
                // a criteria type or filter mode is chosen.
                if (!this.Page.IsPostBack)
                {
                    Session["dgTargetDetails"] = null;
                    txtAreaName.Visible = false;
                    MyLnkButton.Visible = false;
                    txt_customer.Visible = false;
                    UplCriteria.Visible = false;


                    // Client-side script checks run on change of period type, classification and
                    // criteria before any postback is made.
                    rbtlPeriodType.Attributes.Add("onchange", "return GetDataTableLength();");

                    ddlClassification.Attributes.Add("onchange", "return GetClassification();");
                    ddlCriteria.Attributes.Add("onchange", "return Validate();");

                    // Dates are locked on open; they are unlocked for a new target and after
                    // clearing the grid, and locked again once btnFillTarget_Click builds a grid.
                    txtFromDt.Enabled = false;
                    txtToDt.Enabled = false;
                    

                    // Default period is the current month: the first day, and
                    // AddMonths(1).AddDays(-1) from it, which lands on the month's last day
                    // whatever its length. Both use the dd-MMM-yyyy text that FillDataGrid later
                    // parses back with DateTime.Parse.
                    DateTime firstDayOfTheMonth = new DateTime(System.DateTime.Today.Year, System.DateTime.Today.Month, 1);
                    txtFromDt.Text = firstDayOfTheMonth.ToString("dd-MMM-yyyy");
                    txtToDt.Text = firstDayOfTheMonth.AddMonths(1).AddDays(-1).ToString("dd-MMM-yyyy");

                   
                    // A period list left in session from an earlier use of the page is cleared,
                    // together with the page index and cached grid, and the grid is bound empty so
                    // nothing stale is shown.
                    if (Session["strDateDiff"] != null)
                    {
                        strDateDiff = Session["strDateDiff"].ToString();
                        month = (strDateDiff.Substring(0, strDateDiff.Length - 1)).Split(',');
                        Session["strDateDiff"] = null;
                        month = null;
                        strDateDiff = "";
                        strArrayMonth = null;
                        Session["DistTargetPgIndex"] = 0;
                        Session["dgTargetDetails"] = null;
                        dgTargetDetails.DataSource = null;
                        dgTargetDetails.DataBind();
                    }

                    // Output-column ids for fillCombo; read here because fillCombo runs later in
                    // this same first request and the field does not survive to postbacks.
                    strQuery = "Select name from settings where id='TargetOutputColumns'";
                    strTargetOutputColumns = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                    // Criteria types offered as filters, kept in Session["dtCra"] so that saved
                    // filters can be turned back into their display names further down.
                    query = "select ControlName,ControlId from reportcontrolmaster where isCriteria='1' order by controlname";
                    dsCriteria = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Criteria", query);
                    dtCr = dsCriteria.Tables["Criteria"];
                    Session["dtCra"] = dtCr;

                    ddlCriteria.DataSource = dtCr;
                    ddlCriteria.DataTextField = "ControlName";
                    ddlCriteria.DataValueField = "ControlId";
                    ddlCriteria.DataBind();
                    // Placeholder items sit at index 0 ahead of the bound rows.
                    ddlCriteria.Items.Insert(0, "Select Filter");
                    ddlValue.Items.Insert(0, "Select Value");

                    Session["ErrorPosition"] = "After select query  for ITEMMASTER";

                    // Include-filter table: GroupID is the criteria control id, Name is the
                    // display text "Criteria:  Value" and ID is the entity id. Name is the primary
                    // key, so Rows.Contains and Rows.Find look rows up by the list box text and
                    // adding the same text twice throws a constraint error.
                    dtset = new DataSet();
                    dataTable = dtset.Tables.Add("GroupList");
                    dataTable.Columns.Add("GroupId", typeof(string));
                    dataTable.Columns.Add("Name", typeof(string));
                    dataTable.Columns.Add("ID", typeof(string));
                    DataColumn[] columns = new DataColumn[1];
                    columns[0] = dataTable.Columns[1];
                    dataTable.PrimaryKey = columns;


                    Session["grpList"] = dataTable;

                    // Exclude-filter table with the same three columns and the same Name key, kept
                    // in Session["grpListEx"].
                    dtset = new DataSet();
                    dataTableEx = dtset.Tables.Add("GroupList");
                    dataTableEx.Columns.Add("GroupId", typeof(string));
                    dataTableEx.Columns.Add("Name", typeof(string));
                    dataTableEx.Columns.Add("ID", typeof(string));
                    columns = new DataColumn[1];
                    columns[0] = dataTableEx.Columns[1];
                    dataTableEx.PrimaryKey = columns;

                    Session["grpListEx"] = dataTableEx;

                    query = "";
                    // Stored procedure given the login id, the user's area id, the selected
                    // division from session and an empty fourth value. It must return its result
                    // sets in the fixed order read below; a missing session value makes ToString
                    // throw, which the outer catch logs.
                    query = "{CALL prSalesanalysisLoadForTarget (?, ?, ?, ?)}";
                    OdbcCommand cmdLoad = new OdbcCommand(query, con);
                    cmdLoad.Parameters.Add("?", OdbcType.VarChar).Value = strLoginId;
                    cmdLoad.Parameters.Add("?", OdbcType.VarChar).Value = Session["UserAreaID"].ToString();
                    cmdLoad.Parameters.Add("?", OdbcType.VarChar).Value = Session["SelDevision"].ToString();
                    cmdLoad.Parameters.Add("?", OdbcType.VarChar).Value = "";

                    daCriteria = new OdbcDataAdapter(cmdLoad);
                    // A CommandTimeout of 0 lets the fill wait without limit for the procedure to
                    // finish.
                    daCriteria.SelectCommand.CommandTimeout = 0;
                    dsCriteria = new DataSet();
                    daCriteria.Fill(dsCriteria);

                    // Result sets 0 to 24 have fixed positions whatever the item classification
                    // setting.
                    dtUserCust = dsCriteria.Tables[0];

                    dtUsermst = dsCriteria.Tables[1];
                    dtCustomermst = dsCriteria.Tables[2];
                    dtDefaultDist = dsCriteria.Tables[3];
                    dtFirmName = dsCriteria.Tables[4];
                    dtArea = dsCriteria.Tables[5];
                    dtCity = dsCriteria.Tables[6];
                    dtDistrict = dsCriteria.Tables[7];
                    dtCountry = dsCriteria.Tables[8];
                    dtState = dsCriteria.Tables[9];
                    dtSubzone = dsCriteria.Tables[10];
                    dtZone = dsCriteria.Tables[11];
                    dtCustArea = dsCriteria.Tables[12];
                    dtDistArea = dsCriteria.Tables[13];
                    dtDistGroup = dsCriteria.Tables[14];
                    dtUOM = dsCriteria.Tables[15];
                    dtDistBranch = dsCriteria.Tables[16];
                    dtCustBranch = dsCriteria.Tables[17];
                    dtSurgeon = dsCriteria.Tables[18];
                    dtRoute = dsCriteria.Tables[19];
                    dtDistERPCode = dsCriteria.Tables[20];
                    dtDistERPCodeValid = dsCriteria.Tables[21];
                    dtYear = dsCriteria.Tables[22];
                    dtMonth = dsCriteria.Tables[23];
                    dtDay = dsCriteria.Tables[24];

                    // The layout of the later result sets depends on the item classification
                    // criteria. With none, set 25 feeds both dt and dtUserDiv, dtItem is set 26
                    // and set 32 is the distributor type list; with a criteria, dtUserDiv is set
                    // 26, dtItem set 27 and so on up to set 32, and dtDistributorType stays the
                    // empty table made at construction.
                    if (Session["ItemClassificationCriteria"].ToString() == "")
                    {
                        dt = dsCriteria.Tables[25];
                        dtUserDiv = dsCriteria.Tables[25];
                        dtItem = dsCriteria.Tables[26];
                        dtManager = dsCriteria.Tables[27];
                        dtProductTree = dsCriteria.Tables[28];
                        dtDistValid = dsCriteria.Tables[29];
                        dtDivisionValid = dsCriteria.Tables[30];
                        dtItemAlias = dsCriteria.Tables[31];
                        dtDistributorType = dsCriteria.Tables[32];
                    }
                    else
                    {
                        dt = dsCriteria.Tables[25];
                        dtUserDiv = dsCriteria.Tables[26];
                        dtItem = dsCriteria.Tables[27];
                        dtManager = dsCriteria.Tables[28];
                        dtProductTree = dsCriteria.Tables[29];
                        dtDistValid = dsCriteria.Tables[30];
                        dtDivisionValid = dsCriteria.Tables[31];
                        dtItemAlias = dsCriteria.Tables[32];
                    }




                    // Each result set is stored in session under a fixed key so later requests can
                    // read it without calling the procedure again.
                    Session["table1"] = dtUserCust;

                    Session["UserMst"] = dtUsermst;
                    Session["Customermst"] = dtCustomermst;
                    Session["DefaultDist"] = dtDefaultDist;
                    Session["GroupFirmMaster"] = dtFirmName;
                    Session["Area"] = dtArea;
                    Session["City"] = dtCity;
                    Session["District"] = dtDistrict;
                    Session["Country"] = dtCountry;
                    Session["State"] = dtState;
                    Session["Subzone"] = dtSubzone;
                    Session["Zone"] = dtZone;
                    Session["CustAreaMst"] = dtCustArea;
                    Session["DistAreaMst"] = dtDistArea;
                    Session["table"] = dt;
                    Session["table2"] = dtUserDiv;
                    Session["ItemMst"] = dtItem;
                    Session["Manager"] = dtManager;
                    Session["DistGroup"] = dtDistGroup;
                    Session["dtUOM"] = dtUOM;
                    Session["DistBranch"] = dtDistBranch;
                    Session["CustBranch"] = dtCustBranch;
                    Session["Surgeon"] = dtSurgeon;
                    Session["Route"] = dtRoute;
                    Session["dtProductTree"] = dtProductTree;
                    Session["dtDistValid"] = dtDistValid;
                    Session["dtDivisionValid"] = dtDivisionValid;
                    Session["dtDistERPCode"] = dtDistERPCode;
                    Session["dtDistERPCodeValid"] = dtDistERPCodeValid;
                    Session["dtItemAlias"] = dtItemAlias;
                    Session["dtDistributorType"] = dtDistributorType;
                    Session["dtYear"] = dtYear;
                    Session["dtMonth"] = dtMonth;
                    Session["dtDay"] = dtDay;
                   
                    // fillCombo must run before a saved target is loaded, because assigning
                    // SelectedValue below needs the list items to be present already.
                    txtName.Focus();
                    fillCombo();

                    try
                    {
                        // Edit mode: the saved target's master fields, overall period and filters
                        // are read back, then the grid is filled from stored values.
                        if (Request.QueryString["ID"] != "")
                        {
                            cm.Connection = con;
                            Session["ErrorPosition"] = "Before SELECT Query";

                            // One row per target: the smallest FromDate and largest ToDate over
                            // its details give the overall period. Style 113 begins with "dd mon
                            // yyyy", varchar(11) keeps just that part and the spaces become
                            // dashes, giving the same dd-Mon-yyyy shape as the date text boxes.
                            cm.CommandText = "SELECT Id ,Name,DistributionLevel ,TargetOf,Classification,UOM ,TargetType,ItemFilterApplicable, DatePeriodType, OutputColumns, replace(convert(varchar(11),min(TargetDetails.Fromdate),113),' ','-') as FromDate, replace(convert(varchar(11),Max(TargetDetails.ToDate),113),' ','-') as ToDate from TargetMaster, TargetDetails where TargetMaster.Id=TargetDetails.TargetMasterId and TargetMaster.Id = ? group by Id ,Name,DistributionLevel ,TargetOf,Classification,UOM ,TargetType,ItemFilterApplicable,DatePeriodType,OutputColumns ";
                            cm.Parameters.Clear();
                            cm.Parameters.AddWithValue("?", Request.QueryString["ID"]);

                            OdbcDataReader dr1 = cm.ExecuteReader();
                            if (dr1.Read())
                            {
                                try
                                {
                                    if (dr1["Name"] != System.DBNull.Value)
                                    {
                                        txtName.Text = dr1["Name"].ToString();
                                    }
                                    if (dr1["DistributionLevel"] != System.DBNull.Value)
                                    {
                                        // The TargetOf list depends on the distribution level: 1
                                        // offers the distributor entry, 2 the distributor,
                                        // salesman and party entries, 3 only the party entry, with
                                        // ids 1, 2 and 3. It is rebound here before the saved
                                        // TargetOf is selected, and
                                        // ddlDistributionLevel_SelectedIndexChanged uses the same
                                        // mapping.
                                        ddlDistributionLevel.SelectedValue = dr1["DistributionLevel"].ToString();
                                        if (Request.QueryString["ID"] != null)
                                        {
                                            if (ddlDistributionLevel.SelectedValue.ToString() == "1")
                                            {
                                                query = "select 1 as id,controlname as name from REPORTCONTROLMASTER where controlid='DISTRIBUTOR' order by name";
                                            }
                                            if (ddlDistributionLevel.SelectedValue.ToString() == "2")
                                            {
                                                query = "select 1 as id,controlname as name from REPORTCONTROLMASTER where controlid='DISTRIBUTOR' union select 2 as id,controlname as name from REPORTCONTROLMASTER where controlid='SALESMAN' union select 3 as id,controlname as name from REPORTCONTROLMASTER where controlid='PARTY' order by name";
                                            }
                                            if (ddlDistributionLevel.SelectedValue.ToString() == "3")
                                            {
                                                query = " select 3 as id,controlname as name from REPORTCONTROLMASTER where controlid='PARTY' order by name";
                                            }
                                            if (query != "")
                                            {
                                                ddlTargetOf.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                                                ddlTargetOf.DataTextField = "Name";
                                                ddlTargetOf.DataValueField = "id";
                                                ddlTargetOf.DataBind();
                                                ddlTargetOf.Items.Insert(0, "Select TargetOf");
                                            }
                                        }
                                    }
                                    if (dr1["TargetOf"] != System.DBNull.Value)
                                    {
                                        ddlTargetOf.SelectedValue = dr1["TargetOf"].ToString();
                                    }
                                    if (dr1["Classification"] != System.DBNull.Value)
                                    {
                                        ddlClassification.SelectedValue = dr1["Classification"].ToString();
                                        // Index of the saved classification is kept in session
                                        // alongside the selected value.
                                        Session["currClassification"] = ddlClassification.SelectedIndex;
                                    }
                                    if (dr1["UOM"] != System.DBNull.Value)
                                    {
                                        ddlUOM.SelectedValue = dr1["UOM"].ToString();
                                    }
                                    if (dr1["TargetType"] != System.DBNull.Value)
                                    {
                                        ddlTargetType.SelectedValue = dr1["TargetType"].ToString();
                                    }
                                    if (dr1["ItemFilterApplicable"] != System.DBNull.Value)
                                    {
                                        // Bit columns read through ODBC give the text "True" or
                                        // "False"; "True" maps to radio value 1 and also shows the
                                        // criteria panel.
                                        if (dr1["ItemFilterApplicable"].ToString() == "True")
                                        {
                                            rbtlFilterApp.SelectedValue = "1";
                                            UplCriteria.Visible = true;
                                        }
                                        else
                                        {
                                            rbtlFilterApp.SelectedValue = "0";
                                        }
                                    }
                                    if (dr1["DatePeriodType"] != System.DBNull.Value)
                                    {
                                        if (dr1["DatePeriodType"].ToString() == "True")
                                        {
                                            rbtlPeriodType.SelectedValue = "1";
                                        }
                                        else
                                        {
                                            rbtlPeriodType.SelectedValue = "0";

                                        }
                                        // Saved period type, later compared by FillDataGrid with
                                        // the current radio choice: only when they match are
                                        // stored values loaded, otherwise a blank grid for the new
                                        // period type is built.
                                        Session["CurrDatePeriodType"] = rbtlPeriodType.SelectedValue;
                                    }
                                    txtFromDt.Text = dr1["FromDate"].ToString();
                                    txtToDt.Text = dr1["ToDate"].ToString();
                                    if (dr1["OutputColumns"] != System.DBNull.Value)
                                    {
                                        string strOutputColumnIds = "";
                                        strOutputColumnIds = dr1["OutputColumns"].ToString();
                                        // OutputColumns is stored with a trailing comma, for
                                        // example "ITEM,BRAND,"; cutting the last character and
                                        // splitting gives ITEM and BRAND, and each id's name is
                                        // appended with its own comma, so the names text keeps the
                                        // same trailing-comma form.
                                        strOutputColumnIds = strOutputColumnIds.Substring(0, strOutputColumnIds.Length - 1);
                                        string[] colArray = strOutputColumnIds.Split(',');
                                        for (int i = 0; i < colArray.Length; i++)
                                        {
                                            txtOutputColumnsName.Text = txtOutputColumnsName.Text + this.FindControlNameById(colArray[i]) + ",";
                                        }
                                        txtOutputColumns.Text = dr1["OutputColumns"].ToString();
                                    }
                                    // Snapshot of the loaded values, stored for the rest of the
                                    // session.
                                    valuesBeforeOperation = "Before Changes In TargetDetails Record with Name=" + this.txtName.Text + ",DistributionLevel=" + ddlDistributionLevel.SelectedValue.ToString() + ",TargetOf=" + ddlTargetOf.SelectedValue.ToString();
                                    Session["valuesBeforeOperation"] = valuesBeforeOperation;
                                }
                                catch (Exception e1)
                                {
                                    exp.WriteToLog("TargetDetails.aspx.cs  ", e1.ToString());
                                }
                            }
                            dr1.Dispose();
                            dr1.Close();
                            // Criteria list saved earlier in this request, used to map a control
                            // id to its display name.
                            DataTable dtCrName = (DataTable)Session["dtCra"];

                            string criteriaName = "";
                            // Each filter row holds one criteria type, its entity ids and whether
                            // they are included or excluded.
                            cm.CommandText = "SELECT ApplicableFor, EntityId, Include from TargetFilterApplicability where TargetMasterId = ? order by ApplicableFor ";
                            cm.Parameters.Clear();
                            cm.Parameters.AddWithValue("?", Request.QueryString["ID"]);
                            OdbcDataReader dr2 = cm.ExecuteReader();
                            while (dr2.Read())
                            {
                                // EntityId uses the format written by btnUpdate_Click, each id
                                // quoted and followed by ", ". For "'5', '7', " cutting two
                                // characters gives "'5', '7'", splitting on commas gives "'5'" and
                                // " '7'", and the quote replacement and Trim below turn them into
                                // 5 and 7.
                                string x = dr2["EntityId"].ToString().Substring(0, dr2["EntityId"].ToString().Length - 2);
                                string[] strController = x.Split(',');
                                criteriaControlId = dr2["ApplicableFor"].ToString();

                                // Include true rebuilds the include list and grpList; false
                                // rebuilds the exclude list and grpListEx.
                                if (bool.Parse(dr2["Include"].ToString()))
                                {

                                    for (int i = 0; i < strController.Length; i++)
                                    {
                                        // Only criteria types still offered in ddlCriteria are
                                        // restored; rows for other types are passed over.
                                        if (ddlCriteria.Items.FindByValue(dr2["ApplicableFor"].ToString()) != null)
                                        {
                                            // FindNameById returns "paddedId:name", or an empty
                                            // string when nothing is found; the split separates
                                            // the id stored in the row from the name shown in the
                                            // list.
                                            criteriaValueName = this.FindNameById(criteriaControlId, strController[i].ToString().Replace("'", " ").Trim());
                                            // The first column of the criteria table is
                                            // ControlName, so this is the display name of the
                                            // criteria type.
                                            criteriaName = dtCrName.Select("ControlId='" + criteriaControlId + "'")[0][0].ToString();
                                            if (criteriaValueName != "")
                                            {
                                                string[] arrValue = criteriaValueName.Split(':');
                                                criteriaValue = arrValue[0].ToString();
                                                criteriaValueName = arrValue[1].ToString();
                                                // Display text uses the same "Criteria:  Value"
                                                // form, with two spaces, as the add handlers, so
                                                // removal by list text later finds this row through
                                                // its Name key.
                                                lstIncludeCriteria.Items.Add(criteriaName + ":  " + criteriaValueName);
                                                dataTable = (DataTable)Session["grpList"];
                                                DataRow newCatRow = dataTable.NewRow();
                                                newCatRow["GroupID"] = criteriaControlId;
                                                newCatRow["Name"] = criteriaName + ":  " + criteriaValueName;
                                                // Quotes are stripped from the id so it matches the
                                                // unquoted ids the add handlers store.
                                                newCatRow["id"] = criteriaValue.Replace("'", "");
                                                dataTable.Rows.Add(newCatRow);
                                                Session["grpList"] = dataTable;
                                            }
                                        }
                                    }
                                }
                                else
                                {

                                    for (int i = 0; i < strController.Length; i++)
                                    {
                                        if (ddlCriteria.Items.FindByValue(dr2["ApplicableFor"].ToString()) != null)
                                        {
                                            criteriaValueName = this.FindNameById(criteriaControlId, strController[i].ToString().Replace("'", " ").Trim());
                                            criteriaName = dtCrName.Select("ControlId='" + criteriaControlId + "'")[0][0].ToString();
                                            if (criteriaValueName != "")
                                            {

                                                string[] arrValue = criteriaValueName.Split(':');
                                                criteriaValue = arrValue[0].ToString();
                                                criteriaValueName = arrValue[1].ToString();
                                                // Same rebuild as the include branch, into the
                                                // exclude list box and grpListEx.
                                                lstExcludeCriteria.Items.Add(criteriaName + ":  " + criteriaValueName);
                                                dataTableEx = (DataTable)Session["grpListEx"];
                                                DataRow newCatRow = dataTableEx.NewRow();
                                                newCatRow["GroupID"] = criteriaControlId;
                                                newCatRow["Name"] = criteriaName + ":  " + criteriaValueName;
                                                newCatRow["id"] = criteriaValue.Replace("'", "");
                                                dataTableEx.Rows.Add(newCatRow);
                                                Session["grpListEx"] = dataTableEx;
                                            }

                                        }
                                    }
                                }
                            }
                            dr2.Dispose();
                            dr2.Close();

                            // Builds the grid from stored values; the table it caches in session
                            // is then counted for rows with a positive Total.
                            FillDataGrid();
                            lblMode.Text = "Update : " + txtName.Text;
                            DataTable dtTargetSumLength = (DataTable)Session["dgTargetDetails"];
                            // Number of entities with a positive Total, stored in
                            // Session["dtSumLength"].
                            DataRow[] dr = dtTargetSumLength.Select(" Total > 0");
                            Session["dtSumLength"] = dr.Length;

                        }
                        else
                        {
                            // Add mode: the save, delete and cancel buttons and the pagers stay
                            // hidden until btnFillTarget_Click builds a grid, the save button
                            // reads "Save", and the dates can be edited.
                            btnUpdate.Visible = false;
                            btnDelete.Visible = false;
                            btnCancel.Visible = false;
                            this.DataGridNavigator2.Visible = false;
                            this.DataGridNavigator1.Visible = false;
                            this.DataGridNavigator3.Visible = false;
                            btnUpdate.Text = "Save";
                            lblMode.Text = "Add: New ";
                            Session["dtSumLength"] = 0;
                            txtFromDt.Enabled = true;
                            txtToDt.Enabled = true;
                            btnClearTarget.Enabled = false;
                            
                        }
                    }
                    catch (Exception ex)
                    {
                        exp.WriteToLog("TargetDetails.aspx.cs :Page_Load()", ex.ToString());
                    }

                }
                // Permissions come from a per-login XML file under treeimgs; with XmlResolver set
                // to null no external entities or DTDs are fetched while it loads.
                XmlTextReader reader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
                reader.WhitespaceHandling = WhitespaceHandling.None;
                reader.XmlResolver = null;
                XmlDocument doc = new XmlDocument();
                doc.Load(reader);
                reader.Close();
                XmlNode node = doc.DocumentElement;
                // AddWithChildren lists text values from the file in lbNodes, and the loop below
                // matches those texts to permission names.
                AddWithChildren(node, 1);
                foreach (ListItem li in lbNodes.Items)
                {
                    // Each permission name enables one button: Edit enables save only in edit
                    // mode, Add only when the id is empty, and Delete enables delete. As Page_Load
                    // runs on every request, these settings are reapplied on each postback.
                    switch (li.ToString())
                    {
                        case "Target - Edit":
                            if (Request.QueryString["id"] != "")
                                btnUpdate.Enabled = true;
                            break;
                        case "Target - Add":
                            if (Request.QueryString["id"] == "")
                                btnUpdate.Enabled = true;
                            break;
                        case "Target - Delete":
                            btnDelete.Enabled = true;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("TargetDetails.aspx.cs :Page_Load()", ex.ToString());
            }
            finally
            {
                // con is closed here whatever happened above; btnUpdate_Click closes it again only
                // if it is still open.
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            }
        }
        /// <summary>
        /// Looks up a control's display name by control id through its own short-lived connection;
        /// returns null when no row matches.
        /// </summary>
        private string FindControlNameById(string strControlId)
        {
            // Writes the shared strQuery field, so no caller can rely on strQuery keeping an
            // earlier value across this call.
            strQuery = "Select controlname from reportcontrolmaster where controlid=?";
          
            using (OdbcConnection myConnection = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
            {
                using (OdbcCommand command = new OdbcCommand(strQuery, myConnection))
                {
                    command.Parameters.AddWithValue("?", strControlId);
                    myConnection.Open();
                    object obj = command.ExecuteScalar();
                    return (obj != null) ? obj.ToString() : null;
                }
            }
        }
        /// <summary>
        /// Reverse of FindControlNameById: the control id for a display name, or null when none
        /// matches.
        /// </summary>
        private string FindControlIdByName(string strControlName)
        {
            strQuery = "Select controlId from reportcontrolmaster where controlName= ?";
            using (OdbcConnection myConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]))
            {
                using (OdbcCommand command = new OdbcCommand(strQuery, myConnection))
                {
                    command.Parameters.AddWithValue("?", strControlName);
                    myConnection.Open();
                    object obj = command.ExecuteScalar();
                    return obj != null ? obj.ToString() : null;
                }
            }
        }
        /// <summary>
        /// Builds a query with one placeholder per word, for example three words give "in (?,?,?)";
        /// the caller adds the values as parameters in the same order.
        /// </summary>
        public string getInQuery(string[] words)
        {
            String strQuery = "";


            strQuery = "select ControlId as Id,ControlName as Name from reportcontrolmaster where isCriteria='1' and controlid in (";
            for (int i = 0; i < words.Length; i++)
            {
                strQuery += "?" + ",";
            }
            strQuery = strQuery.TrimEnd(',');
            strQuery += ") order by controlname";
            return strQuery;
        }
        /// <summary>
        /// Fills the classification, UOM, target type, TargetOf and output-column lists. The
        /// classification list gets a "Total" item at index 0 whose text and value are both
        /// "Total", which FillDataGrid and CreateClearQuery test for to build a single total row
        /// instead of per-entity rows.
        /// </summary>
        private void fillCombo()
        {
            strQuery = "SELECT distinct reportcontrolmaster.ControlId as Id, reportcontrolmaster.ControlName as Name" +
                        " FROM  REPORTCONTROLMASTER  ";
            strQuery += " where ControlId in ( select controlid from TargetClassification)";
            strQuery += " order by name";

            ddlClassification.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            ddlClassification.DataTextField = "Name";
            ddlClassification.DataValueField = "id";
            ddlClassification.DataBind();
            ddlClassification.Items.Insert(0, "Total");

            // UOM and target type lists come from their master tables, each with a placeholder at
            // index 0.
            ddlUOM.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "SELECT Id as Id, UOMDescription as Name FROM UOMMASTER order by name");
            ddlUOM.DataTextField = "Name";
            ddlUOM.DataValueField = "id";
            ddlUOM.DataBind();
            ddlUOM.Items.Insert(0, "Select UOM");

            ddlTargetType.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "SELECT Id as Id, Name as Name FROM SUBGROUPMASTER WHERE GROUPID='TARGETTYPE' order by name");
            ddlTargetType.DataTextField = "Name";
            ddlTargetType.DataValueField = "id";
            ddlTargetType.DataBind();
            ddlTargetType.Items.Insert(0, "Select TargetType");

            // TargetOf starts with the distributor-only list, matching distribution level 1.
            query = "select 1 as id,controlname as name from REPORTCONTROLMASTER where controlid='DISTRIBUTOR' order by name";
            if (query != "")
            {
                ddlTargetOf.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlTargetOf.DataTextField = "Name";
                ddlTargetOf.DataValueField = "id";
                ddlTargetOf.DataBind();
                ddlTargetOf.Items.Insert(0, "Select TargetOf");
            }

            //For Fill Output Column
            DataSet dsoutput = new DataSet();
            try
            {
                // Each setting piece is trimmed of spaces and single quotes, so " 'ITEM'" becomes
                // ITEM before being bound as a parameter.
                string[] colarray = strTargetOutputColumns.Split(',');
                for (int i = 0; i < colarray.Length; i++)
                {
                    colarray[i] = colarray[i].Trim().Trim('\'');
                }
                strQuery = getInQuery(colarray);
                OdbcConnection myConnectiont;
                OdbcCommand cmd;
                myConnectiont = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                myConnectiont.Open();
                cmd = new OdbcCommand(strQuery, myConnectiont);
                for (int i = 0; i < colarray.Length; i++)
                {
                    // Parameters are added in array order, filling the placeholders getInQuery
                    // wrote one for one.
                    cmd.Parameters.Add("?", OdbcType.VarChar).Value = colarray[i];
                }
                OdbcDataAdapter da = new OdbcDataAdapter(cmd);
                da.Fill(dsoutput);
                myConnectiont.Close();
            }
            catch (Exception e)
            {
                // A failure is logged and the binding below still runs with whatever dsoutput
                // holds.
                exp.WriteToLog("TargetDetails.aspx.cs  ", e.ToString());
            }
            ddlOutputColumns.DataSource = dsoutput;
            ddlOutputColumns.DataTextField = "Name";
            ddlOutputColumns.DataValueField = "id";
            ddlOutputColumns.DataBind();
        }
        /// <summary>
        /// Walks the node tree depth first, children in document order, and adds each node whose
        /// Value is not null to lbNodes; elements have a null Value, so only their text-like child
        /// nodes are listed.
        /// </summary>
        private void AddWithChildren(XmlNode xnod, int intLevel)
        {

            if (xnod.Value != null)
                lbNodes.Items.Add(xnod.Value);
            if (xnod.NodeType == XmlNodeType.Element)
            {
                XmlNamedNodeMap xnodAttribs = xnod.Attributes;
                foreach (XmlNode xnodAttrib in xnodAttribs)
                {
                }
                // recurse into child nodes
                if (xnod.HasChildNodes)
                {
                    for (XmlNode xnodWorking = xnod.FirstChild; xnodWorking != null; xnodWorking = xnodWorking.NextSibling)
                    {
                        AddWithChildren(xnodWorking, intLevel + 1);
                    }
                }
            }
        }
        /// <summary>
        /// Saves the target. It checks the name is unique, works out the output column ids, then
        /// updates or inserts TargetMaster. In both cases, when a grid is cached, it writes
        /// TargetDetails rows per entity and period for entities with a non-zero Total and one
        /// TargetFilterApplicability row per criteria type and filter mode; on success it closes
        /// the popup.
        /// </summary>
        private void btnUpdate_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string strTargetMasterId = "0";
            DataRow[] strKeys = null;
            DataRow[] strKeysEx = null;
            string strSql = "";

            string strOutputColumns = "";
            int x, y, z;
            string inCriteria = "";
            string gIDList = "";
            string itemList = "";
            string incList = "";
            string exList = "";
           
            string strOutputColumnsName = "";

            try
            {
                // Both names point at the same session table; dataTable is then replaced by its
                // distinct GroupID projection, sorted, giving one key row per criteria type, while
                // newDataTable keeps every row for the per-group selects.
                newDataTable = (DataTable)Session["grpList"];
                dataTable = (DataTable)Session["grpList"];

                string[] strGroupColumn = { "GroupID" };

                if (dataTable != null)
                {
                    dataTable = dataTable.DefaultView.ToTable(true, strGroupColumn);
                    strKeys = dataTable.Select(null, "GroupID ASC");
                }

                newDataTableEx = (DataTable)Session["grpListEx"];
                dataTableEx = (DataTable)Session["grpListEx"];


                if (dataTableEx != null)
                {
                    dataTableEx = dataTableEx.DefaultView.ToTable(true, strGroupColumn);
                    strKeysEx = dataTableEx.Select(null, "GroupID ASC");
                }

                lblErrorMsg.Text = "";
                errLabel.Text = "";
                char status = '0';

                // Status 1 means edit: the query-string id is the TargetMaster row to update.
                if (Request.QueryString["Id"] != "" && Request.QueryString["ID"] != "")
                {
                    status = '1';
                    strTargetMasterId = Request.QueryString["Id"];
                }

                OdbcDataReader dr = null;
                bool nameExists = false;

                // The name must be unique among targets; in edit mode the target's own row is left
                // out of the check.
                if (status == '1')
                {
                    strSql = "SELECT ID FROM TARGETMASTER WHERE NAME = ? AND ID <> ?";
                }
                else
                {
                    strSql = "SELECT ID FROM TARGETMASTER WHERE NAME = ?";
                }



                OdbcConnection myConnection = new OdbcConnection(strConn);
                OdbcCommand cmd = new OdbcCommand(strSql, myConnection);

                try
                {
                    cmd.Parameters.AddWithValue("?", txtName.Text.Trim());

                    if (status == '1')
                    {
                        cmd.Parameters.AddWithValue("?", strTargetMasterId);
                    }

                    myConnection.Open();
                    dr = cmd.ExecuteReader();
                    // HasRows is read while the connection is open; closing the connection in the
                    // finally block also ends the reader.
                    nameExists = dr.HasRows;
                }
                catch (Exception e1)
                {
                    exp.WriteToLog("TargetDetails.aspx.cs  ", e1.ToString());
                    // Rethrown so the outer catch shows the message and skips all writes.
                    throw;
                }
                finally
                {
                    if (cmd != null)
                    {
                        cmd.Dispose();
                    }
                    if (myConnection != null)
                    {
                        if (myConnection.State == System.Data.ConnectionState.Open)
                        {
                            myConnection.Close();
                        }
                    }
                }
                // The chosen classification's name is added to the output columns unless it
                // already appears in the names text or is "Total". Contains is a substring test,
                // so a name found inside another listed name counts as present.
                if (txtOutputColumnsName.Text.Contains(ddlClassification.SelectedItem.ToString()) == false)
                {
                    if (ddlClassification.SelectedItem.ToString() != "Total")
                    {
                        strOutputColumnsName = txtOutputColumnsName.Text + ddlClassification.SelectedItem.ToString() + ",";
                    }
                    else
                    {
                        strOutputColumnsName = txtOutputColumnsName.Text;
                    }
                }
                else
                {
                    strOutputColumnsName = txtOutputColumnsName.Text;
                }
                // Names end with a comma, so Split leaves an empty last element that the loop
                // skips; "A,B," gives A and B, and their ids are joined back as "idA,idB,".
                string[] colArray = strOutputColumnsName.Split(',');
                for (x = 0; x < colArray.Length - 1; x++)
                {
                    strOutputColumns = strOutputColumns + this.FindControlIdByName(colArray[x]) + ",";
                }
                // A duplicate name only sets the message; with errLabel filled, the finally block
                // leaves the window open.
                if (nameExists)
                {
                    this.errLabel.Text = "ERPCode Already Exist";
                }
                else if (strTargetMasterId != null && strTargetMasterId != "" && strTargetMasterId != "0") // If Command is for Update 
                {
                    OdbcConnection myConnectiont = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                    myConnectiont.Open();
                    // ODBC parameters are positional, so the ten values below must stay in the
                    // order of the placeholders, with the id last.
                    strSql = "update dbo.TARGETMASTER set Name =  ?, DistributionLevel= ?, TargetOf = ?, Classification=?, UOM= ?, TargetType= ?, ItemFilterApplicable= ?,DatePeriodType= ?,OutputColumns=?, LastEditDate=getdate() where Id = ?";
                    try
                    {
                        cm = new OdbcCommand(strSql, myConnectiont);
                        cm.Parameters.AddWithValue("?", txtName.Text);
                        cm.Parameters.AddWithValue("?", ddlDistributionLevel.SelectedValue.ToString());
                        cm.Parameters.AddWithValue("?", ddlTargetOf.SelectedValue.ToString());
                        cm.Parameters.AddWithValue("?", ddlClassification.SelectedValue.ToString());
                        cm.Parameters.AddWithValue("?", ddlUOM.SelectedValue.ToString());
                        cm.Parameters.AddWithValue("?", ddlTargetType.SelectedValue.ToString());
                        cm.Parameters.AddWithValue("?", rbtlFilterApp.SelectedValue.ToString());
                        cm.Parameters.AddWithValue("?", rbtlPeriodType.SelectedValue.ToString());
                        cm.Parameters.AddWithValue("?", strOutputColumns);
                        cm.Parameters.AddWithValue("?", strTargetMasterId);
                        cm.ExecuteNonQuery();
                        myConnectiont.Close();
                    }
                    catch (Exception e1)
                    {
                        // A failed update is logged and the detail and filter rewrite below still
                        // runs.
                        exp.WriteToLog("TargetDetails.aspx.cs  ", e1.ToString());
                    }
                    // Details are replaced, not merged: every detail row of the target is deleted
                    // and the cached grid is written back in full.
                    if (Session["dgTargetDetails"] != null)
                    {
                        strSql = "Delete dbo.TARGETDetails Where TargetMasterId = ?";
                        try
                        {
                            cm = new OdbcCommand(strSql, myConnectiont);
                            cm.Parameters.AddWithValue("?", strTargetMasterId);
                            if (myConnectiont.State == System.Data.ConnectionState.Closed)
                            {
                                myConnectiont.Open();
                            } cm.ExecuteNonQuery();
                            myConnectiont.Close();
                        }
                        catch (Exception e1)
                        {
                            exp.WriteToLog("TargetDetails.aspx.cs  ", e1.ToString());
                        }
                        // The period list saved with the grid gives the label of each period
                        // column, in column order.
                        strDateDiff = Session["strDateDiff"].ToString();
                        month = (strDateDiff.Substring(0, strDateDiff.Length - 1)).Split(',');
                        DataTable dtTest = (DataTable)Session["dgTargetDetails"];
                        //For Maintaining month and for Insertining data
                        for (int j = 0; j <= dtTest.Rows.Count - 1; j++)
                        {
                            // Cached grid layout: column 0 Name, column 1 Total, then one column
                            // per period, and the last column the entity id. k walks the period
                            // columns while i walks month in step, so column 2 pairs with month[0]
                            // and column 3 with month[1].
                            int i = 0;
                            for (int k = 2; k < dtTest.Columns.Count - 1; k++)
                            {

                                // The label after '}' names the period. "Target" from "{0}Target"
                                // means one period covering the date text boxes; any other label
                                // is prefixed with "01-" and parsed as the first day of that
                                // month, and todt is the last day of the same month.
                                string strMnth = month[i].ToString().Substring(month[i].ToString().IndexOf('}') + 1);
                                string strValue = dtTest.Rows[j][k].ToString();
                                string trgetMastrID = dtTest.Rows[j][dtTest.Columns.Count - 1].ToString();
                                DateTime fromdt;
                                DateTime todt;
                                if (strMnth == "Target")
                                {
                                    fromdt = DateTime.Parse(txtFromDt.Text);
                                    todt = DateTime.Parse(txtToDt.Text);
                                }
                                else
                                {
                                    string fromdate = "01-" + strMnth;
                                    fromdt = DateTime.Parse(fromdate);
                                    todt = fromdt.AddMonths(1).AddDays(-1);
                                }

                                // Column 1 is the Total; entities whose total text is "0" get no
                                // detail rows at all.
                                String strMonth = dtTest.Rows[j][1].ToString();
                                if (strMonth != "0")
                                {
                                    // An empty period cell is written with a literal 0 in place of
                                    // the fifth parameter.
                                    if (strValue != "")
                                    {
                                        strSql = "Insert Into TARGETDETAILS values (?,?,?,?,?)";
                                    }
                                    else
                                    {
                                        strSql = "Insert Into TARGETDETAILS values (?,?,?,?,0)";
                                    }
                                    try
                                    {

                                        cm = new OdbcCommand(strSql, myConnectiont);
                                        if (strValue != "")
                                        {
                                            cm.Parameters.AddWithValue("?", strTargetMasterId);
                                            cm.Parameters.AddWithValue("?", trgetMastrID);
                                            // Dates are sent as dd/MMM/yyyy text.
                                            cm.Parameters.AddWithValue("?", fromdt.ToString("dd/MMM/yyyy"));
                                            cm.Parameters.AddWithValue("?", todt.ToString("dd/MMM/yyyy"));
                                            cm.Parameters.AddWithValue("?", strValue);
                                        }
                                        else
                                        {
                                            cm.Parameters.AddWithValue("?", strTargetMasterId);
                                            cm.Parameters.AddWithValue("?", trgetMastrID);
                                            cm.Parameters.AddWithValue("?", fromdt.ToString("dd/MMM/yyyy"));
                                            cm.Parameters.AddWithValue("?", todt.ToString("dd/MMM/yyyy"));
                                        }
                                        if (myConnectiont.State == System.Data.ConnectionState.Closed)
                                        {
                                            myConnectiont.Open();
                                        }
                                        cm.ExecuteNonQuery();
                                        myConnectiont.Close();
                                    }
                                    catch (Exception e1)
                                    {
                                        exp.WriteToLog("TargetDetails.aspx.cs  ", e1.ToString());
                                    }
                                }
                                i++;

                            }
                        }
                    }
                    // Filters are replaced only when a grid is cached, in the same way as the
                    // details.
                    if (Session["dgTargetDetails"] != null)
                    {
                        strSql = "Delete dbo.TargetFilterApplicability Where TargetMasterId = ?";
                        try
                        {
                            cm = new OdbcCommand(strSql, myConnectiont);
                            cm.Parameters.AddWithValue("?", strTargetMasterId);
                            if (myConnectiont.State == System.Data.ConnectionState.Closed)
                            {
                                myConnectiont.Open();
                            } cm.ExecuteNonQuery();
                            myConnectiont.Close();
                        }
                        catch (Exception e1)
                        {
                            exp.WriteToLog("TargetDetails.aspx.cs  ", e1.ToString());
                        }

                        // For each criteria type its rows, sorted by Name, are joined into
                        // itemList as "'id', " pieces; ids 5 and 7 give "'5', '7', ", the format
                        // Page_Load later parses back.
                        for (x = 0; x <= strKeys.GetUpperBound(0); x++)
                        {
                            DataRow[] dr1 = newDataTable.Select("GroupID = '" + strKeys[x][0] + "'", "Name ASC");
                            for (y = 0; y <= dr1.GetUpperBound(0); y++)
                            {
                                inCriteria = dr1[y][1].ToString();
                                inCriteria = inCriteria.Substring(0, inCriteria.IndexOf(":"));
                                itemList += "'" + dr1[y][2].ToString() + "', ";
                                // IndexOf returns 0 only if gIDList starts with the key in double
                                // quotes, which the unquoted GroupID it holds does not, so gIDList
                                // takes the row's GroupID on each pass and holds the criteria
                                // control id when the insert runs.
                                int gID = gIDList.IndexOf("\"" + strKeys[x][0] + "\"");
                                if (gID != 0)
                                {
                                    gIDList = dr1[y][0].ToString();
                                }
                                z = incList.IndexOf(inCriteria + ": ");
                                if (z != 0)
                                {
                                    incList = incList + dr1[y][1] + ", ";
                                }
                                else
                                {
                                    incList = incList + dr1[y][1].ToString().Replace(inCriteria + ": ", "") + ", ";
                                }
                            }
                            // One row per criteria type with Include 'true'; the builders are then
                            // reset for the next type.
                            if (itemList != "")
                            {
                                try
                                {

                                    strSql = "Insert Into TargetFilterApplicability values (?,?,?,'true')";
                                    cm = new OdbcCommand(strSql, myConnectiont);
                                    if (myConnectiont.State == System.Data.ConnectionState.Closed)
                                    {
                                        myConnectiont.Open();
                                    }
                                    cm.Parameters.AddWithValue("?", strTargetMasterId);
                                    cm.Parameters.AddWithValue("?", gIDList);
                                    cm.Parameters.AddWithValue("?", itemList);
                                    cm.ExecuteNonQuery();
                                    myConnectiont.Close();
                                }
                                catch (Exception e1)
                                {
                                    exp.WriteToLog("TargetDetails.aspx.cs  ", e1.ToString());
                                }
                                itemList = "";
                                gIDList = "";
                                incList = "";
                            }
                        }
                        // Exclude filters follow the same steps with Include 'false'.
                        for (x = 0; x <= strKeysEx.GetUpperBound(0); x++)
                        {
                            DataRow[] dr2 = newDataTableEx.Select("GroupID = '" + strKeysEx[x][0] + "'", "Name ASC");
                            for (y = 0; y <= dr2.GetUpperBound(0); y++)
                            {
                                inCriteria = dr2[y][1].ToString();
                                inCriteria = inCriteria.Substring(0, inCriteria.IndexOf(":"));
                                itemList += "'" + dr2[y][2].ToString() + "', ";
                                int gID = gIDList.IndexOf("\"" + strKeysEx[x][0] + "\"");
                                if (gID != 0)
                                {
                                    gIDList = dr2[y][0].ToString();
                                }
                                z = exList.IndexOf(inCriteria + ": ");
                                if (z != 0)
                                {
                                    exList = exList + dr2[y][1] + ", ";
                                }
                                else
                                {
                                    exList = exList + dr2[y][1].ToString().Replace(inCriteria + ": ", "") + ", ";
                                }
                            }
                            if (itemList != "")
                            {
                                strSql = "Insert Into TargetFilterApplicability values (?,?,?,'false')";
                                try
                                {

                                    cm = new OdbcCommand(strSql, myConnectiont);
                                    if (myConnectiont.State == System.Data.ConnectionState.Closed)
                                    {
                                        myConnectiont.Open();
                                    }
                                    cm.Parameters.AddWithValue("?", strTargetMasterId);
                                    cm.Parameters.AddWithValue("?", gIDList);
                                    cm.Parameters.AddWithValue("?", itemList);
                                    cm.ExecuteNonQuery();
                                    myConnectiont.Close();
                                }
                                catch (Exception e1)
                                {
                                    exp.WriteToLog("TargetDetails.aspx.cs  ", e1.ToString());
                                }
                                itemList = "";
                                gIDList = "";
                                exList = "";
                            }
                        }

                    }

                }
                else
                {
                    // Insert branch for a new target.
                    int intTargetMasterId = 0;
                    OdbcConnection myConnectiont = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                    // SCOPE_IDENTITY in the same batch returns the new TargetMaster id, which
                    // links the detail and filter rows below; a null result leaves the id 0. The
                    // nine values must follow the table's column order, with the two getdate()
                    // values last.
                    strSql = "Insert Into TARGETMASTER Values(?,?,?,?,?,?,?,?,?,getdate(),getdate()) ; SELECT SCOPE_IDENTITY();";
                    try
                    {
                        cm = new OdbcCommand(strSql, myConnectiont);
                        if (myConnectiont.State == System.Data.ConnectionState.Closed)
                        {
                            myConnectiont.Open();
                        } cm.Parameters.AddWithValue("?", txtName.Text);
                        cm.Parameters.AddWithValue("?", ddlDistributionLevel.SelectedValue.ToString());
                        cm.Parameters.AddWithValue("?", ddlTargetOf.SelectedValue.ToString());
                        cm.Parameters.AddWithValue("?", ddlClassification.SelectedValue.ToString());
                        cm.Parameters.AddWithValue("?", ddlUOM.SelectedValue.ToString());
                        cm.Parameters.AddWithValue("?", ddlTargetType.SelectedValue.ToString());
                        cm.Parameters.AddWithValue("?", rbtlFilterApp.SelectedValue.ToString());
                        cm.Parameters.AddWithValue("?", rbtlPeriodType.SelectedValue.ToString());
                        cm.Parameters.AddWithValue("?", strOutputColumns);
                        object obj = cm.ExecuteScalar();
                        intTargetMasterId = obj != null && obj != System.DBNull.Value ? Convert.ToInt32(obj) : 0;
                    }
                    catch (Exception e1)
                    {
                        exp.WriteToLog("TargetDetails.aspx.cs  ", e1.ToString());
                        // Rethrown, so no detail or filter rows are written when the master row
                        // could not be inserted.
                        throw;
                    }
                    // Same detail loop as the update branch, keyed by the new id.
                    if (Session["dgTargetDetails"] != null)
                    {
                        strDateDiff = Session["strDateDiff"].ToString();
                        month = (strDateDiff.Substring(0, strDateDiff.Length - 1)).Split(',');
                        DataTable dtTest = (DataTable)Session["dgTargetDetails"];
                        //For Maintaining month and for Inserting data
                        for (int j = 0; j <= dtTest.Rows.Count - 1; j++)
                        {
                            int i = 0;
                            for (int k = 2; k < dtTest.Columns.Count - 1; k++)
                            {
                                string strMnth = month[i].ToString().Substring(month[i].ToString().IndexOf('}') + 1);
                                string strValue = dtTest.Rows[j][k].ToString();
                                string trgetMastrID = dtTest.Rows[j][dtTest.Columns.Count - 1].ToString();
                                DateTime fromdt;
                                DateTime todt;
                                if (strMnth == "Target")
                                {
                                    fromdt = DateTime.Parse(txtFromDt.Text);
                                    todt = DateTime.Parse(txtToDt.Text);
                                }
                                else
                                {
                                    string fromdate = "01-" + strMnth;
                                    fromdt = DateTime.Parse(fromdate);
                                    todt = fromdt.AddMonths(1).AddDays(-1);
                                }

                                String strMonth = dtTest.Rows[j][1].ToString();
                                if (strMonth != "0")
                                {
                                    try
                                    {
                                        cm = new OdbcCommand();
                                        cm.Connection = myConnectiont;
                                        // CommandTimeout 0 lets each insert wait without limit.
                                        cm.CommandTimeout = 0;
                                        if (strValue != "")
                                        {
                                            strSql = "Insert Into TARGETDETAILS values (?,?,?,?,?)";
                                            cm.CommandText = strSql;
                                            cm.Parameters.AddWithValue("?", intTargetMasterId.ToString());
                                            cm.Parameters.AddWithValue("?", trgetMastrID);
                                            cm.Parameters.AddWithValue("?", fromdt.ToString("dd/MMM/yyyy"));
                                            cm.Parameters.AddWithValue("?", todt.ToString("dd/MMM/yyyy"));
                                            // Here the value is parsed as decimal first; a
                                            // non-numeric cell throws, the catch below logs it and
                                            // that cell's row is not inserted.
                                            cm.Parameters.AddWithValue("?", decimal.Parse(strValue));
                                        }
                                        else
                                        {
                                            strSql = "Insert Into TARGETDETAILS values (?,?,?,?,0)";
                                            cm.CommandText = strSql;

                                            cm.Parameters.AddWithValue("?", intTargetMasterId.ToString());
                                            cm.Parameters.AddWithValue("?", trgetMastrID);
                                            cm.Parameters.AddWithValue("?", fromdt.ToString("dd/MMM/yyyy"));
                                            cm.Parameters.AddWithValue("?", todt.ToString("dd/MMM/yyyy"));
                                        }
                                        if (myConnectiont.State == System.Data.ConnectionState.Closed)
                                        {
                                            myConnectiont.Open();
                                        }
                                        cm.ExecuteNonQuery();
                                        myConnectiont.Close();
                                    }
                                    catch (Exception e1)
                                    {
                                        exp.WriteToLog("TargetDetails.aspx.cs  ", e1.ToString());
                                    }
                                }
                                i++;
                            }
                        }
                        // Filter rows for the new target, built the same way as in the update
                        // branch.
                        for (x = 0; x <= strKeys.GetUpperBound(0); x++)
                        {
                            DataRow[] dr1 = newDataTable.Select("GroupID = '" + strKeys[x][0] + "'", "Name ASC");
                            for (y = 0; y <= dr1.GetUpperBound(0); y++)
                            {
                                inCriteria = dr1[y][1].ToString();
                                inCriteria = inCriteria.Substring(0, inCriteria.IndexOf(":"));
                                itemList += "'" + dr1[y][2].ToString() + "', ";
                                int gID = gIDList.IndexOf("\"" + strKeys[x][0] + "\"");
                                if (gID != 0)
                                {
                                    gIDList = dr1[y][0].ToString();
                                }
                                z = incList.IndexOf(inCriteria + ": ");
                                if (z != 0)
                                {
                                    incList = incList + dr1[y][1] + ", ";
                                }
                                else
                                {
                                    incList = incList + dr1[y][1].ToString().Replace(inCriteria + ": ", "") + ", ";
                                }
                            }
                            if (itemList != "")
                            {
                                strSql = "Insert Into TargetFilterApplicability values (?,?,?,'true')";
                                try
                                {

                                    cm = new OdbcCommand(strSql, myConnectiont);
                                    if (myConnectiont.State == System.Data.ConnectionState.Closed)
                                    {
                                        myConnectiont.Open();
                                    }
                                    cm.Parameters.AddWithValue("?", intTargetMasterId.ToString());
                                    cm.Parameters.AddWithValue("?", gIDList);
                                    cm.Parameters.AddWithValue("?", itemList);
                                    cm.ExecuteNonQuery();
                                    myConnectiont.Close();
                                }
                                catch (Exception e1)
                                {
                                    exp.WriteToLog("TargetDetails.aspx.cs  ", e1.ToString());
                                }
                                itemList = "";
                                gIDList = "";
                                incList = "";
                            }
                        }
                        for (x = 0; x <= strKeysEx.GetUpperBound(0); x++)
                        {
                            DataRow[] dr2 = newDataTableEx.Select("GroupID = '" + strKeysEx[x][0] + "'", "Name ASC");
                            for (y = 0; y <= dr2.GetUpperBound(0); y++)
                            {
                                inCriteria = dr2[y][1].ToString();
                                inCriteria = inCriteria.Substring(0, inCriteria.IndexOf(":"));
                                itemList += "'" + dr2[y][2].ToString() + "', ";
                                int gID = gIDList.IndexOf("\"" + strKeysEx[x][0] + "\"");
                                if (gID != 0)
                                {
                                    gIDList = dr2[y][0].ToString();
                                }
                                z = exList.IndexOf(inCriteria + ": ");
                                if (z != 0)
                                {
                                    exList = exList + dr2[y][1] + ", ";
                                }
                                else
                                {
                                    exList = exList + dr2[y][1].ToString().Replace(inCriteria + ": ", "") + ", ";
                                }
                            }
                            if (itemList != "")
                            {
                                strSql = "Insert Into TargetFilterApplicability values (?,?,?,'false')";
                                try
                                {
                                    cm = new OdbcCommand(strSql, myConnectiont);
                                    if (myConnectiont.State == System.Data.ConnectionState.Closed)
                                    {
                                        myConnectiont.Open();
                                    }
                                    cm.Parameters.AddWithValue("?", intTargetMasterId.ToString());
                                    cm.Parameters.AddWithValue("?", gIDList);
                                    cm.Parameters.AddWithValue("?", itemList);
                                    cm.ExecuteNonQuery();
                                    myConnectiont.Close();
                                }
                                catch (Exception e1)
                                {
                                    exp.WriteToLog("TargetDetails.aspx.cs  ", e1.ToString());
                                }
                                itemList = "";
                                gIDList = "";
                                exList = "";
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any error that reaches here, including a rethrown one, is shown in errLabel, and
                // the SQL text last assigned to strSql is logged.
                errLabel.Text = ex.Message;
                exp.WriteToLog("TargetDetails Error Query ", strSql);
            }
            finally
            {
                // con was opened in Page_Load and is closed there too, so this check finds it open
                // only in unusual cases.
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
                // With no error shown, script clicks btnSelectedRecord on the opener window and
                // then closes this popup.
                if (errLabel.Text == "")
                {
                    Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                    Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                }
            }
        }
        /// <summary>
        /// Closes the popup through script and drops the before-edit snapshot from session.
        /// </summary>
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            Response.Write("<script language='javascript'> {self.close();} </script>");
            Session.Remove("valuesBeforeOperation");
        }
        /// <summary>
        /// Deletes the target in the query string over one open connection: filter rows first, then
        /// detail rows, then the master row, so no child row is left pointing at a missing master.
        /// </summary>
        public void btnDelete_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Session markers record the current step for error reporting.
            Session["ErrorLocation"] = "Error in DistributorDetails.aspx.cs :fillCombo()";
            Session["ErrorPosition"] = "Before OdbcConnection()";
            OdbcConnection myConnection = new OdbcConnection(strConn);
            OdbcCommand myCommand = new OdbcCommand();

            try
            {
                myConnection.Open();
                myCommand.Connection = myConnection;

                #region Removes target based on target id
                strSql = "DELETE FROM TargetFilterApplicability WHERE TargetMasterID= ?";
                myCommand.CommandText = strSql;
                myCommand.Parameters.Clear();
                myCommand.Parameters.AddWithValue("?", Request.QueryString["Id"]);
                myCommand.ExecuteNonQuery();

                strSql = "DELETE FROM TargetDetails WHERE TargetMasterID= ?";
                myCommand.CommandText = strSql;
                myCommand.Parameters.Clear();
                myCommand.Parameters.AddWithValue("?", Request.QueryString["Id"]);
                myCommand.ExecuteNonQuery();

                strSql = "DELETE FROM TargetMaster WHERE ID= ?";
                myCommand.Parameters.Clear();
                myCommand.Parameters.AddWithValue("?", Request.QueryString["Id"]);
                myCommand.CommandText = strSql;
                myCommand.ExecuteNonQuery();

                #endregion

                #region Closing Window

                // Written only after all three deletes succeed; an OdbcException skips this,
                // leaving the window open.
                Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");

                #endregion
            }
            catch (OdbcException e1)
            {
                // Only OdbcException is caught here; other exception types leave the handler after
                // the finally block closes the connection.
                exp.WriteToLog("TargetDetails.aspx.cs :btnDelete_Click()", e1.ToString());
            }
            finally
            {
                if (myConnection.State == ConnectionState.Open)
                {
                    myConnection.Close();
                }
            }
        }
        /// <summary>
        /// Writes script that opens a small popup window and points it at the given URL.
        /// </summary>
        private void GetScript(string contents)
        {
            string str = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,width=400,height=200,left=280,top=220');mywin.location.href='" + contents + "';mywin.focus();</script>";
            Response.Write(str);
        }

        private void btnAddArea_Click(object sender, System.EventArgs e)
        {
            string contents;
            // Opens AddNewArea.aspx for the AREA group with an empty ID.
            contents = "AddNewArea.aspx?Group=AREA&ID=";
            GetScript(contents);
        }

        protected void btnAddArea_Click1(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }

        }

        /// <summary>
        /// Builds a fresh grid for the current classification, type and period. Page_Load already
        /// rebuilt and trimmed the cached grid in this request, so the trimmed period columns are
        /// added back first, then the cache is dropped and FillDataGrid queries anew.
        /// </summary>
        protected void btnFillTarget_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            //Enabling DataGrid
            btnUpdate.Visible = true;
            btnDelete.Visible = true;
            btnCancel.Visible = true;
            this.DataGridNavigator2.Visible = true;
            this.DataGridNavigator1.Visible = true;
            this.DataGridNavigator3.Visible = true;

            //Creating Columns Based on Month
            if (Session["dgTargetDetails"] != null)
            {
                // month was set by that Page_Load call, which removed 12 minus its length columns,
                // so the same number is added back at the first position past the kept periods.
                for (int i = month.Length; i < 12; i++)
                {
                    int z = month.Length + 2;
                    dgTargetDetails.Columns.Add(dgTargetDetails.Columns[z]);
                }
            }
            // Dropping the period list and cached grid makes FillDataGrid take its query path
            // instead of the cached one.
            if (Session["strDateDiff"] != null)
            {
                strDateDiff = Session["strDateDiff"].ToString();
                month = (strDateDiff.Substring(0, strDateDiff.Length - 1)).Split(',');
                Session["strDateDiff"] = null;
                month = null;
                strDateDiff = "";
                strArrayMonth = null;
                Session["DistTargetPgIndex"] = 0;
                Session["dgTargetDetails"] = null;
                dgTargetDetails.DataSource = null;
                dgTargetDetails.DataBind();
            }


            // Shows the first page of the new grid and locks the dates until the grid is cleared.
            FillDataGrid();
            int p = 0;
            dgTargetDetails.CurrentPageIndex = p;
            dgTargetDetails.DataBind();
            txtFromDt.Enabled = false;
            txtToDt.Enabled = false;
        }
        /// <summary>
        /// Turns the include and exclude filters into SQL conditions on the classification table.
        /// For each criteria type whose id column exists in targetTable it appends " and XID in
        /// (...) " for includes and " and XID not in (...) " for excludes; include DISTRIBUTOR with
        /// ids 5 and 7 gives " and DISTRIBUTORID in ('5', '7') ". targetTable must already be set
        /// by FillDataGrid.
        /// </summary>
        private string getWhereClauseFromCriteria()
        {

            DataRow[] strGKeys = null;
            DataRow[] strGKeysEx = null;
            int x, y, z;
            string inCriteria = "";
            string gIDList = "";
            string itemList = "";
            string incList = "";
            string exList = "";
            string inQuery = "";
            string tableColumns = "";
            string whereClause = "";

            newDataTable = (DataTable)Session["grpList"];
            dataTable = (DataTable)Session["grpList"];

            string[] strGroupColumn = { "GroupID" };

            if (dataTable != null)
            {
                dataTable = dataTable.DefaultView.ToTable(true, strGroupColumn);
                strGKeys = dataTable.Select(null, "GroupID ASC");
            }

            newDataTableEx = (DataTable)Session["grpListEx"];
            dataTableEx = (DataTable)Session["grpListEx"];


            if (dataTableEx != null)
            {
                dataTableEx = dataTableEx.DefaultView.ToTable(true, strGroupColumn);
                strGKeysEx = dataTableEx.Select(null, "GroupID ASC");
            }

            // Gets the table's column names as one comma-joined string through FOR XML PATH, in
            // column order and capped at 4000 characters.
            inQuery = "SELECT SUBSTRING((SELECT COLUMN_NAME + ',' FROM INFORMATION_SCHEMA.COLUMNS  WHERE TABLE_NAME = ? order by ORDINAL_POSITION FOR XML PATH('')),0,4000)";
            OdbcConnection myConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            OdbcCommand myCommand = new OdbcCommand(inQuery, myConnection);
            try
            {
                myConnection.Open();
                // The table name is bound as a parameter; a failure leaves tableColumns empty, so
                // no filter condition is added.
                myCommand.Parameters.Add("?", OdbcType.NVarChar, 128).Value = targetTable;
                object obj = myCommand.ExecuteScalar();
                tableColumns = obj != null && obj != System.DBNull.Value ? obj.ToString() : string.Empty;
                myConnection.Close();

            }
            catch (Exception e1)
            {
                exp.WriteToLog("TargetDetails.aspx.cs  ", e1.ToString());
            }

            if (strGKeys != null)
            {
                for (x = 0; x <= strGKeys.GetUpperBound(0); x++)
                {
                    // The roles differ from btnUpdate_Click: here gIDList gathers the quoted ids
                    // and itemList holds the criteria control id.
                    gIDList = "";
                    DataRow[] dr1 = newDataTable.Select("GroupID = '" + strGKeys[x][0] + "'", "Name ASC");
                    for (y = 0; y <= dr1.GetUpperBound(0); y++)
                    {



                        inCriteria = dr1[y][1].ToString();
                        inCriteria = inCriteria.Substring(0, inCriteria.IndexOf(":"));
                        // Single quotes inside an id are doubled so the literal stays intact in
                        // the SQL text.
                        gIDList = gIDList + "'" + dr1[y][2].ToString().Replace("'", "''") + "', ";
                        int gID = itemList.IndexOf("\"" + strGKeys[x][0] + "\"");
                        if (gID != 0)
                        {
                            itemList = dr1[y][0].ToString();
                        }
                        z = incList.IndexOf(inCriteria + ": ");
                        if (z != 0)
                        {
                            incList = incList + dr1[y][1] + ", ";
                        }
                        else
                        {
                            incList = incList + dr1[y][1].ToString().Replace(inCriteria + ": ", "") + ", ";
                        }
                    }
                    // Both branch criteria map to the BRANCH column, so DISTBRANCH and CUSTBRANCH
                    // filters become BRANCHID conditions.
                    if (itemList == "DISTBRANCH")
                        itemList = "BRANCH";
                    if (itemList == "CUSTBRANCH")
                        itemList = "BRANCH";
                    // Contains is a substring test on the comma-joined column list, and a criteria
                    // whose column is absent adds no condition. The last two characters, ", ", are
                    // cut before the list goes into the parentheses.
                    if (tableColumns.Contains(itemList))
                        whereClause = whereClause + " and " + itemList + "ID in (" + gIDList.Substring(0, gIDList.Length - 2) + ") ";
                }
            }
            if (strGKeysEx != null)
            {
                for (x = 0; x <= strGKeysEx.GetUpperBound(0); x++)
                {
                    gIDList = "";
                    DataRow[] dr2 = newDataTableEx.Select("GroupID = '" + strGKeysEx[x][0] + "'", "Name ASC");
                    for (y = 0; y <= dr2.GetUpperBound(0); y++)
                    {



                        inCriteria = dr2[y][1].ToString();
                        inCriteria = inCriteria.Substring(0, inCriteria.IndexOf(":"));
                        gIDList = gIDList + "'" + dr2[y][2].ToString().Replace("'", "''") + "', ";
                        int gID = itemList.IndexOf("\"" + strGKeysEx[x][0] + "\"");
                        if (gID != 0)
                        {
                            itemList = dr2[y][0].ToString();
                        }
                        z = exList.IndexOf(inCriteria + ": ");
                        if (z != 0)
                        {
                            exList = exList + dr2[y][1] + ", ";
                        }
                        else
                        {
                            exList = exList + dr2[y][1].ToString().Replace(inCriteria + ": ", "") + ", ";
                        }
                    }
                    if (itemList == "DISTBRANCH")
                        itemList = "BRANCH";
                    if (itemList == "CUSTBRANCH")
                        itemList = "BRANCH";
                    if (tableColumns.Contains(itemList))
                        whereClause = whereClause + " and " + itemList + "ID not in (" + gIDList.Substring(0, gIDList.Length - 2) + ") ";

                }
            }
            return whereClause;
        }
        /// <summary>
        /// Query for a blank grid: each named entity in the classification table with target 0 and
        /// month "{0}Target", narrowed by the filters. targetCriteriaClause must end so that a
        /// condition can follow, such as " where ". With monthly periods the "{0}Target" label
        /// matches none of the period labels in LoadFromDB, so every period cell stays empty and
        /// each Total is 0.
        /// </summary>
        private string CreateAddNewQuery(string Name, int Type, string DistId, string Year, string strDiv)
        {
            try
            {
                string whereClause = this.getWhereClauseFromCriteria();

                strQuery = " select distinct " + targetTable + "." + targetColName + " Name," + targetTable + "." + targetColId + " id, 0 as Target , '' as Year, '{0}Target' as Month, '' displayorder  from " + targetTable + " " + targetCriteriaClause + " " + targetColName + " is not null and " + targetColName + " !='' " + whereClause + " order by Name,[month]";
                return strQuery;
            }
            catch (Exception ex)
            {
                exp.WriteToLog("TargetDetails.aspx.cs :CreateAddNewQuery()", ex.ToString());
                return "";
            }
        }
        /// <summary>
        /// Query for stored targets, as two statements joined by ';' which LoadFromDB runs in turn.
        /// The first returns saved values of this classification and target type within the dates,
        /// limited to the target in the query string if one is given; the second returns the
        /// remaining entities with target 0. LoadFromDB fills period columns by position, so rows
        /// must arrive grouped per entity and in period order.
        /// </summary>
        private string CreateQuery(string Name, int Type, string DistId, string Year, string strDiv)
        {
            try
            {
                string strQuery = "";
                string whereClause = this.getWhereClauseFromCriteria();
                if (rbtlPeriodType.SelectedValue == "0")
                {
                    // Monthly form: the month label is the part of pdate.MonthYear before its
                    // first '-' joined to the year of FromDate, built to match the labels
                    // FillDataGrid took from pdate. Quotes in the date texts are doubled before
                    // they go into the SQL.
                    strQuery = "select distinct " + targetTable + "." + targetColName + " Name," + targetTable + "." + targetColId + " id, Target, YEAR(fromdate) as [YEAR], SUBSTRING(pdate.MonthYear,0,charindex('-',pdate.MonthYear)) + '-' +cast(YEAR(fromdate) as varchar) as [MONTH], '' DISPLAYORDER from TargetMaster, TargetDetails, " + targetTable + ", pdate where TargetMaster.ID = TargetDetails.TargetMasterId AND targetdetails.Fromdate >='" + txtFromDt.Text.Replace("'", "''") + "' and" +
                              " targetdetails.Todate<='" + txtToDt.Text.Replace("'", "''") + "'  AND targetdetails.Fromdate =pdate.[date]   and TARGETTYPE = " + Type + " and EntityID = " + targetTable + "." + targetColId + "   and CLASSIFICATION='" + Name.Replace("'", "''") + "'";

                    if (Request.QueryString["ID"] != null && Request.QueryString["ID"] != "")
                    {
                        // Convert.ToInt64 lets only a numeric id into the SQL text; any other id
                        // throws, the catch logs it and an empty query is returned, which callers
                        // treat as nothing to load.
                        strQuery += " And TargetMaster.Id = " + Convert.ToInt64(Request.QueryString["ID"]);
                    }

                    strQuery += whereClause + " order by Name,[month] ; select distinct " + targetTable + "." + targetColName + " Name," + targetTable + "." + targetColId + " id, 0 as Target , '' as Year, '' as Month, '' displayorder ";
                    strQuery += " from " + targetTable + " " + targetCriteriaClause + " " + targetColName + " is not null and " + targetColName + " !='' and " + targetColId + " Not in (select EntityID from TargetMaster, TargetDetails where TargetMaster.ID = TargetDetails.TargetMasterId and CLASSIFICATION='" + Name.Replace("'", "''") + "' and TARGETTYPE = " + Type;
                    
                    if (Request.QueryString["ID"] != null && Request.QueryString["ID"] != "")
                    {
                        strQuery += " And TargetMaster.Id = " + Convert.ToInt64(Request.QueryString["ID"]);
                    }

                    // The second statement adds strDiv and the same filter conditions, and leaves
                    // out entities already holding saved targets for this classification and type
                    // so they are not listed twice.
                    strQuery += " ) " + strDiv  + whereClause;

                    strQuery += " order by Name,[month]";

                }
                else
                {
                    // Single-period form: every saved row is labelled "{0}Target", matching the
                    // one-entry period list.
                    strQuery = "select distinct " + targetTable + "." + targetColName + " Name," + targetTable + "." + targetColId + " id, Target, '' as [YEAR], '{0}Target' as [MONTH], '' DISPLAYORDER from TargetMaster, TargetDetails, " + targetTable + ", pdate where TargetMaster.ID = TargetDetails.TargetMasterId AND targetdetails.Fromdate >='" + txtFromDt.Text.Replace("'", "''") + "' and" +
                              " targetdetails.Todate<='" + txtToDt.Text.Replace("'", "''") + "'  AND targetdetails.Fromdate =pdate.[date]   and TARGETTYPE = " + Type + " and EntityID = " + targetTable + "." + targetColId + "   and CLASSIFICATION='" + Name.Replace("'", "''") + "'";

                    if (Request.QueryString["ID"] != null && Request.QueryString["ID"] != "")
                    {
                        strQuery += " And TargetMaster.Id = " + Convert.ToInt64(Request.QueryString["ID"]);
                    }

                    strQuery += whereClause + " order by Name,[month]; select distinct " + targetTable + "." + targetColName + " Name," + targetTable + "." + targetColId + " id, 0 as Target , '' as Year, '' as Month, '' displayorder ";

                    strQuery += " from " + targetTable + " " + targetCriteriaClause + " " + targetColName + " is not null and " + targetColName + " !='' and  " +  targetColId + " Not in (select EntityID from TargetMaster, TargetDetails where TargetMaster.ID = TargetDetails.TargetMasterId and CLASSIFICATION='" + Name.Replace("'", "''") + "' and TARGETTYPE = " + Type;
                    
                    if (Request.QueryString["ID"] != null && Request.QueryString["ID"] != "")
                    {
                        strQuery += " And TargetMaster.Id = " + Convert.ToInt64(Request.QueryString["ID"]);
                    }

                    strQuery += " ) " + strDiv + whereClause;
                    
                    strQuery += " order by Name,[month]";
                }
                return strQuery;
            }
            catch (Exception ex)
            {
                exp.WriteToLog("TargetDetails.aspx.cs :CreateQuery()", ex.ToString());
                return "";
            }
        }
        /// <summary>
        /// Query for a cleared grid with all targets 0. Total gives one row named Total with id 0;
        /// otherwise each entity of the classification table appears once through the group by,
        /// with a month label matching the period type.
        /// </summary>
        private string CreateClearQuery(string Name, int Type, string DistId, string Year, string strDiv)
        {
            try
            {
                string strQuery = "";
                if (ddlClassification.SelectedItem.ToString() == "Total")
                {
                    if (rbtlPeriodType.SelectedValue == "0")
                    {
                        strQuery = "select distinct 'Total' Name,0 id,0 as Target,'' as [YEAR], '' as [MONTH], '' DISPLAYORDER   ";
                    }
                    else
                    {
                        strQuery = " select distinct 'Total' Name,0 Id, 0 as Target ,'' as [YEAR],'{0}Target' as [MONTH], '' DISPLAYORDER  ";
                    }
                }
                else
                {
                    if (rbtlPeriodType.SelectedValue == "0")
                    {
                        strQuery += "  select distinct " + targetTable + "." + targetColName + " Name," + targetTable + "." + targetColId + " id, 0 as Target , '' as Year, '' as Month, '' displayorder ";
                    }
                    else
                    {
                        strQuery += "  select distinct " + targetTable + "." + targetColName + " Name," + targetTable + "." + targetColId + " id, 0 as Target , '' as Year,  '{0}Target' as Month, '' displayorder ";
                    }
                    strQuery += " from " + targetTable + " " + targetCriteriaClause + " " + targetColName + " is not null and " + targetColName + " !='' ";
                    strQuery += strDiv;
                    strQuery += " group by " + targetTable + "." + targetColName + "," + targetTable + "." + targetColId + "  order by Name,[month]";

                }

                return strQuery;
            }
            catch (Exception ex)
            {
                exp.WriteToLog("TargetDetails.aspx.cs :CreateQuery()", ex.ToString());
                return "";
            }
        }
        /// <summary>
        /// Builds the grid. It sets the period list and the classification source fields on every
        /// call, then either queries and pivots fresh data when no grid is cached or rebinds the
        /// cached table. In both paths it trims the twelve period columns to the number of periods,
        /// sets headers, and stores the table and the period list in session.
        /// </summary>
        private void FillDataGrid()
        {
            try
            {
                connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
                DataView dv;
                OdbcConnection con = new OdbcConnection(connectionString);

                // Unparseable date text throws into the outer catch, which logs it and leaves the
                // grid as it was.
                DateTime strFromDate =  DateTime.Parse(txtFromDt.Text);
                DateTime strToDate = DateTime.Parse(txtToDt.Text);

                // Single period: the list is just "{0}Target", giving one period column headed
                // "Target".
                if (rbtlPeriodType.SelectedValue == "1")
                {
                    strDateDiff = "{0}Target,";
                    month = (strDateDiff.Substring(0, strDateDiff.Length - 1)).Split(',');
                }
                else
                {
                    // Monthly: pdate's month-year labels between the two dates, joined with
                    // commas. A result such as "A,B,C," loses its last comma and splits into three
                    // labels, one per period column.
                    strQuery = "SELECT SUBSTRING((SELECT distinct monthyear + ',' FROM pdate where date>= ? and date<= ?  FOR XML PATH('')),0,200000)";
                    OdbcCommand myCommand = new OdbcCommand(strQuery, con);
                    try
                    {
                        con.Open();
                        myCommand.Parameters.AddWithValue("?", strFromDate.ToString("dd/MMM/yyyy"));
                        myCommand.Parameters.AddWithValue("?", strToDate.ToString("dd/MMM/yyyy"));
                        object obj = myCommand.ExecuteScalar();
                        strDateDiff = obj != null && obj != System.DBNull.Value ? obj.ToString() : string.Empty;
                        con.Close();
                    }
                    catch (Exception e1)
                    {
                        exp.WriteToLog("TargetDetails.aspx.cs  ", e1.ToString());
                    }
                    month = (strDateDiff.Substring(0, strDateDiff.Length - 1)).Split(',');
                }
                // Saved so later postbacks, the pager handlers and btnUpdate_Click use the same
                // period list as the grid.
                Session["strDateDiff"] = strDateDiff;
                #region getting query string from targetclassification database+I used static query,if requirement will change we have to change classification
                string strClass = "";
                if (ddlClassification.SelectedValue.ToString() != "Total")
                {
                    // TargetClassification gives "table,column,idcolumn,criteria" in one string;
                    // splitting on commas takes the four parts by position, so a criteria clause
                    // containing a comma is cut at it.
                    strQuery = "select tablename +','+columnname+','+columnid +','+isnull(criteriaclause,'') from TargetClassification where controlid = ?";
                    OdbcCommand myCommand = new OdbcCommand(strQuery, con);
                    try
                    {
                        con.Open();
                        myCommand.Parameters.AddWithValue("?", ddlClassification.SelectedValue.ToString());
                        object obj = myCommand.ExecuteScalar();
                        strClass = obj != null && obj != System.DBNull.Value ? obj.ToString() : string.Empty;
                        con.Close();
                    }
                    catch (Exception e1)
                    {
                        exp.WriteToLog("TargetDetails.aspx.cs  ", e1.ToString());
                    }
                    string[] strColumns = strClass.Split(',');
                    targetTable = strColumns[0];
                    targetColName = strColumns[1];
                    targetColId = strColumns[2];
                    targetCriteriaClause = strColumns[3];
                    // An empty clause becomes " where " so the builders can append "Name is not
                    // null" directly after it.
                    if (targetCriteriaClause == "")
                    {
                        targetCriteriaClause = " where ";
                    }
                    // Placeholders in the clause are replaced with the user's area id and login id
                    // from session.
                    if (targetCriteriaClause.Contains("AREAIDKEY"))
                    {
                        targetCriteriaClause = targetCriteriaClause.Replace("AREAIDKEY", strAreaId);
                    }
                    if (targetCriteriaClause.Contains("USERIDKEY"))
                    {
                        targetCriteriaClause = targetCriteriaClause.Replace("USERIDKEY", strLoginId);
                    }
                }

                #endregion

                year = (string)Session["year"];
                string fyear = (string)Session["FYear"];
                // No cached grid: query and pivot; otherwise the cached table is rebound.
                if (Session["dgTargetDetails"] == null)
                {

                    // Total classification: a single row named Total with id 0.
                    if (ddlClassification.SelectedItem.ToString() == "Total")
                    {

                        string strQuery = "";
                        if (Request.QueryString["ID"] != "")
                        {
                            // In edit mode with the saved period type the saved totals are loaded;
                            // after a period type change, or in add mode, the row starts at 0
                            // under "{0}Target".
                            if (rbtlPeriodType.SelectedValue == Session["CurrDatePeriodType"].ToString())
                            {
                                if (rbtlPeriodType.SelectedValue == "0")
                                {
                                    strQuery = "select distinct 'Total' Name,0 id, Target,year(fromdate) as [YEAR], SUBSTRING(pdate.MonthYear,0,charindex('-',pdate.MonthYear))  + '-' +cast(YEAR(fromdate) as varchar) as [MONTH], '' DISPLAYORDER from TargetMaster, TargetDetails, PItem, pdate where TargetMaster.ID = TargetDetails.TargetMasterId AND targetdetails.Fromdate >='" 
                                        + (DateTime.Parse(txtFromDt.Text)).ToString("dd/MMM/yyyy") 
                                        + "' and" 
                                        + " targetdetails.Todate<='" 
                                        + (DateTime.Parse(txtToDt.Text)).ToString("dd/MMM/yyyy") 
                                        + "'  AND targetdetails.Fromdate =pdate.[date]  ";
                                    if (Request.QueryString["ID"] != null && Request.QueryString["ID"] != "")
                                    {
                                        strQuery += " And TargetMaster.Id = " + Convert.ToInt64(Request.QueryString["ID"]);
                                    }

                                    // Rows are ordered by their month label text, and LoadFromDB
                                    // pairs them with period columns by position.
                                    strQuery += " order by month";
                                }
                                else
                                {
                                    strQuery = "select distinct 'Total' Name,0 id, Target,year(fromdate) as [YEAR], '{0}Target' as [MONTH], '' DISPLAYORDER from TargetMaster, TargetDetails, PItem, pdate where TargetMaster.ID = TargetDetails.TargetMasterId AND targetdetails.Fromdate >='" 
                                        + (DateTime.Parse(txtFromDt.Text)).ToString("dd/MMM/yyyy") 
                                        + "' and" 
                                        + " targetdetails.Todate<='" + (DateTime.Parse(txtToDt.Text)).ToString("dd/MMM/yyyy") 
                                        + "'  AND targetdetails.Fromdate =pdate.[date]  ";
                                    if (Request.QueryString["ID"] != null && Request.QueryString["ID"] != "")
                                    {
                                        strQuery += " And TargetMaster.Id = " + Convert.ToInt64(Request.QueryString["ID"]);
                                    }

                                    strQuery += " order by month";
                                }
                            }
                            else
                            {
                                strQuery = " select distinct 'Total' Name,0 Id, 0 as Target ,'' as [YEAR],'{0}Target' as [MONTH], '' DISPLAYORDER  ";
                            }
                        }
                        else
                        {
                            strQuery = " select distinct 'Total' Name,0 Id, 0 as Target ,'' as [YEAR],'{0}Target' as [MONTH], '' DISPLAYORDER  ";
                        }


                        if (strQuery != "")
                        {
                            strArrayMonth = month;
                            // LoadFromDB pivots the rows into Name, Total, one column per period
                            // and BrandId.
                            dv = LoadFromDB(strQuery, connectionString, fyear, month.Length);
                            dgTargetDetails.DataSource = dv.Table;
                            Session["ErrorPosition"] = "After select query";
                            // The grid is taken to define two leading columns followed by twelve
                            // period columns; removing the column just past the kept periods 12
                            // minus month.Length times leaves one per period. With three periods,
                            // index 5 is removed nine times.
                            for (int x = month.Length; x < 12; x++)
                            {
                                int y = month.Length + 2;
                                dgTargetDetails.Columns.Remove(dgTargetDetails.Columns[y]);
                            }
                        }

                        dgTargetDetails.DataBind();
                        int j = 0;
                        int k = 0;
                        // Headers for columns 2 onward come from the period labels, text after '}'
                        // only.
                        for (int i = 1; i <= month.Length; i++)
                        {
                            j = i + 1;
                            k = i - 1;
                            dgTargetDetails.Columns[j].HeaderText = month[k].ToString().Substring(month[k].ToString().IndexOf('}') + 1);

                        }
                        dgTargetDetails.DataBind();
                        // The bound table is cached; its presence switches later calls to the
                        // cached path.
                        Session["dgTargetDetails"] = dgTargetDetails.DataSource;
                    }
                    else
                    {
                        Session["ErrorLocation"] = "Error in TargetDetails.aspx.cs :FillDataGrid()";
                        Session["ErrorPosition"] = "Before select query";
                        try
                        {
                            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];

                            // Item classification criteria from session become an extra " and ..."
                            // condition, with double quotes turned into single quotes.
                            if (Session["ItemClassificationCriteria"].ToString() != "")
                            {
                                strDivision = " and " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'");
                            }

                            // Edit mode with the saved period type loads stored values; otherwise
                            // a blank grid is built.
                            if (Request.QueryString["ID"] != "")
                            {
                                if (rbtlPeriodType.SelectedValue == Session["CurrDatePeriodType"].ToString())
                                {

                                    query = CreateQuery(ddlClassification.SelectedValue.ToString(), Convert.ToInt32(ddlTargetType.SelectedValue), distId, year, strDivision);
                                }
                                else
                                {
                                    query = CreateAddNewQuery(ddlClassification.SelectedValue.ToString(), Convert.ToInt32(ddlTargetType.SelectedValue), distId, year, strDivision);
                                }
                            }
                            else
                            {
                                query = CreateAddNewQuery(ddlClassification.SelectedValue.ToString(), Convert.ToInt32(ddlTargetType.SelectedValue), distId, year, strDivision);
                            }

                            if (query != "")
                            {
                                strArrayMonth = month;
                                dv = LoadFromDB(query, connectionString, fyear, month.Length);
                                dgTargetDetails.DataSource = dv.Table;
                                Session["ErrorPosition"] = "After select query";
                                for (int x = month.Length; x < 12; x++)
                                {
                                    int y = month.Length + 2;
                                    dgTargetDetails.Columns.Remove(dgTargetDetails.Columns[y]);
                                }
                            }

                            dgTargetDetails.DataBind();
                            int j = 0;
                            int k = 0;
                            for (int i = 1; i <= month.Length; i++)
                            {
                                j = i + 1;
                                k = i - 1;
                                dgTargetDetails.Columns[j].HeaderText = month[k].ToString().Substring(month[k].ToString().IndexOf('}') + 1);

                            }
                            dgTargetDetails.DataBind();
                            Session["dgTargetDetails"] = dgTargetDetails.DataSource;

                        }
                        catch (OdbcException e2)
                        {
                            exp.WriteToLog("TargetDetails.aspx.cs :FillDataGrid()", e2.ToString());
                        }
                    }
                }
                else
                {
                    // Cached path: the period list comes back from session and the same trimming
                    // and headers are applied to the cached table.
                    strDateDiff = Session["strDateDiff"].ToString();
                    month = (strDateDiff.Substring(0, strDateDiff.Length - 1)).Split(',');
                    dgTargetDetails.DataSource = (DataTable)Session["dgTargetDetails"];
                    for (int i = month.Length; i < 12; i++)
                    {
                        int y = month.Length + 2;
                        dgTargetDetails.Columns.Remove(dgTargetDetails.Columns[y]);
                    }
                    int t = 0;
                    int k = 0;
                    for (int i = 1; i <= month.Length; i++)
                    {
                        t = i + 1;
                        k = i - 1;

                        dgTargetDetails.Columns[t].HeaderText = month[k].ToString().Substring(month[k].ToString().IndexOf('}') + 1);
                    }


                    // Restores the page chosen through a pager, saved in
                    // Session["DistTargetPgIndex"].
                    int p = Convert.ToInt32(Session["DistTargetPgIndex"]);
                    if (p > 0)
                    {
                        dgTargetDetails.CurrentPageIndex = p;
                    }
                    dgTargetDetails.DataBind();
                    Session["dgTargetDetails"] = dgTargetDetails.DataSource;
                }
            }
            catch (Exception e1)
            {
                exp.WriteToLog("TargetDetails.aspx.cs :CreateQuery()", e1.ToString());
                exp.WriteToLog("TargetDetails Error Query ", query);
            }
        }
        /// <summary>
        /// Pager handler: CommandArgument holds the target page index. Page_Load already trimmed
        /// the columns this request, so they are added back, the page index is saved to session
        /// before FillDataGrid reads it, and FillDataGrid trims again and binds the cached grid on
        /// that page.
        /// </summary>
        public void DataGridNavigator3_Command(Object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgTargetDetails.CurrentPageIndex = (int)e.CommandArgument;


            for (int i = month.Length; i < 12; i++)
            {
                int y = month.Length + 2;
                dgTargetDetails.Columns.Add(dgTargetDetails.Columns[y]);
            }
            Session["DistTargetPgIndex"] = dgTargetDetails.CurrentPageIndex;
            Session["DistTargetPgCount"] = dgTargetDetails.PageCount;
            Session["OldDataSet"] = dgTargetDetails.Items.Count;
            PageCount = Convert.ToInt32(Session["DistTargetPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            // Pages is the page count times the number of rows shown on the current page.
            Session["Pages"] = (PageCount * Oldds);
            FillDataGrid();
        }
        /// <summary>
        /// Same steps as DataGridNavigator3_Command, with a log entry after the rebind.
        /// </summary>
        public void DataGridNavigator2_Command(Object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgTargetDetails.CurrentPageIndex = (int)e.CommandArgument;
            for (int i = month.Length; i < 12; i++)
            {
                int y = month.Length + 2;
                dgTargetDetails.Columns.Add(dgTargetDetails.Columns[y]);
            }
            Session["DistTargetPgIndex"] = dgTargetDetails.CurrentPageIndex;
            Session["DistTargetPgCount"] = dgTargetDetails.PageCount;
            Session["OldDataSet"] = dgTargetDetails.Items.Count;
            PageCount = Convert.ToInt32(Session["DistTargetPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = (PageCount * Oldds);
            FillDataGrid();
            exp.WriteToLog("DataGridNavigator2_Command", "");

        }
        /// <summary>
        /// Same steps again for the third pager.
        /// </summary>
        public void DataGridNavigator1_Command(Object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgTargetDetails.CurrentPageIndex = (int)e.CommandArgument;
            for (int i = month.Length; i < 12; i++)
            {
                int y = month.Length + 2;
                dgTargetDetails.Columns.Add(dgTargetDetails.Columns[y]);
            }
            Session["DistTargetPgIndex"] = dgTargetDetails.CurrentPageIndex;
            Session["DistTargetPgCount"] = dgTargetDetails.PageCount;
            Session["OldDataSet"] = dgTargetDetails.Items.Count;
            PageCount = Convert.ToInt32(Session["DistTargetPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = (PageCount * Oldds);
            FillDataGrid();
            exp.WriteToLog("DataGridNavigator1_Command", "");
        }
        /// <summary>
        /// Any grid command other than paging opens InsertTarget.aspx in a popup for the clicked
        /// entity: CommandArgument gives the entity id and CommandName is kept in session as
        /// TargetBrandName.
        /// </summary>
        protected void dgTargetDetails_ItemCommand(object source, DataGridCommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            if (e.CommandName != "Page")
            {
                BrandId = (string)e.CommandArgument;
                distId = "0";

                string CustName = "";
                string typeid = e.CommandName;
                Session["TargetBrandName"] = typeid;
                // The query-string ID is URL-encoded and any apostrophe written as %27, so the
                // value cannot end the quoted URL string inside the script.
                string strLocation = "InsertTarget.aspx?" + "ID=" + HttpUtility.UrlEncode(Request.QueryString["ID"] ?? "").Replace("'", "%27") + "&ClassType=" +
                    ddlClassification.SelectedItem.ToString() + "&ClassTypeId=" + BrandId + "&Year=" + (string)Session["Year"] +
                     "&TargetType=" + ddlTargetType.SelectedValue + "&DB=" + "SalesmanTarget" + "&Field=" + "SalesmanId" + "&CustName=" + CustName +
                    "&VendorID=" + distId + "&UOM=" + ddlUOM.SelectedItem;
                string strWindowScript = "<Script language=javascript>mywin=window.open('','insert','status=no,scrollbars=1,width=430,height=225,left=270,top=220');mywin.location.href='" + strLocation + "';mywin.focus();</script>";
                Response.Write(strWindowScript);

            }
        }
        /// <summary>
        /// Rebinds TargetOf for the chosen distribution level using the same 1, 2, 3 mapping as
        /// Page_Load.
        /// </summary>
        protected void ddlDistributionLevel_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            if (ddlDistributionLevel.SelectedValue.ToString() == "1")
            {
                query = "select 1 as id,controlname as name from REPORTCONTROLMASTER where controlid='DISTRIBUTOR' order by name";
            }
            if (ddlDistributionLevel.SelectedValue.ToString() == "2")
            {
                query = "select 1 as id,controlname as name from REPORTCONTROLMASTER where controlid='DISTRIBUTOR' union select 2 as id,controlname as name from REPORTCONTROLMASTER where controlid='SALESMAN' union select 3 as id,controlname as name from REPORTCONTROLMASTER where controlid='PARTY' order by name";
            }
            if (ddlDistributionLevel.SelectedValue.ToString() == "3")
            {
                query = " select 3 as id,controlname as name from REPORTCONTROLMASTER where controlid='PARTY' order by name";
            }
            if (query != "")
            {
                ddlTargetOf.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlTargetOf.DataTextField = "Name";
                ddlTargetOf.DataValueField = "id";
                ddlTargetOf.DataBind();
                ddlTargetOf.Items.Insert(0, "Select TargetOf");
            }
        }

        protected void ddlClassification_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
        }
        /// <summary>
        /// AREA shows the area text box and link; any other criteria shows the customer text box
        /// and clears it and its hidden id, so an earlier pick's id is not reused.
        /// </summary>
        protected void ddlCriteria_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }

            try
            {
                lblDateMessage1.Text = "";
                if (ddlCriteria.SelectedValue == "AREA")
                {
                    ddlValue.Visible = false;
                    txtAreaName.Visible = true;
                    MyLnkButton.Visible = true;
                    txt_customer.Visible = false;
                    return;
                }

                else
                {
                    ddlValue.Visible = false;
                    txtAreaName.Visible = false;
                    MyLnkButton.Visible = false;
                    txt_customer.Visible = true;
                    txt_customer.Text = "";
                    hdfCustomerid.Value = "";
                    return;
                }

            }
            catch (Exception e1)
            {
                exp.WriteToLog("SalesAnalysis.aspx.cs :ddlCriteria_SelectedIndexChanged()", e1.ToString());
            }

        }


        /// <summary>
        /// Adds the chosen value to the include list and to grpList. For AREA the row's id comes
        /// from txtAreaID; for other criteria the list box is checked for the same text and the id
        /// comes from hdfCustomerid.
        /// </summary>
        protected void btnAddIncludeCriteria_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                if (ddlCriteria.SelectedValue.ToString() == "AREA")
                {
                    if (areaViewId == "")
                    {

                        dataTable = (DataTable)Session["grpList"];
                        // Rows.Contains searches the Name primary key, so the same area text is
                        // not added twice.
                        if (!dataTable.Rows.Contains(ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text))
                        {
                            lstIncludeCriteria.Items.Add(ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text);
                            DataRow newCatRow = dataTable.NewRow();
                            newCatRow["GroupID"] = ddlCriteria.SelectedValue.ToString();
                            newCatRow["Name"] = ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text;
                            areaViewId = txtAreaID.Text;
                            newCatRow["id"] = areaViewId;
                            dataTable.Rows.Add(newCatRow);
                            Session["grpList"] = dataTable;
                        }
                    }
                }
                else
                {
                    // The list box text check keeps duplicate Name keys out of the table, which
                    // Rows.Add would reject with an exception.
                    if (lstIncludeCriteria.Items.FindByText(ddlCriteria.SelectedItem.Text + ":  " + txt_customer.Text) == null && ddlCriteria.SelectedItem.Text != "Select Criteria")
                    {
                        lstIncludeCriteria.Items.Add(ddlCriteria.SelectedItem.Text + ":  " + txt_customer.Text);
                        dataTable = (DataTable)Session["grpList"];
                        DataRow newCatRow = dataTable.NewRow();

                        newCatRow["GroupID"] = ddlCriteria.SelectedValue.ToString();
                        newCatRow["Name"] = ddlCriteria.SelectedItem.Text + ":  " + txt_customer.Text;
                        newCatRow["id"] = hdfCustomerid.Value;
                        dataTable.Rows.Add(newCatRow);

                        Session["grpList"] = dataTable;
                        txt_customer.Text = "";
                    }
                }
            }
            catch (Exception e1)
            {
                exp.WriteToLog("SalesAnalysis.aspx.cs :btnAddCriteria_Click()", e1.ToString());
            }
        }

        /// <summary>
        /// Removes the selected include entry: the table row is found by its Name key, which equals
        /// the list text, then the list item is removed by text.
        /// </summary>
        protected void btnRemoveIncludeCriteria_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            if (lstIncludeCriteria.SelectedIndex != -1)
            {
                dataTable = (DataTable)Session["grpList"];
                DataRow dr = dataTable.Rows.Find(lstIncludeCriteria.SelectedItem.Text);
                if (dr != null)
                {
                    dataTable.Rows.Remove(dr);
                    Session["grpList"] = dataTable;
                }
                lstIncludeCriteria.Items.Remove(lstIncludeCriteria.SelectedItem.Text);
            }
        }

        /// <summary>
        /// Exclude counterpart of btnAddIncludeCriteria_Click, writing to lstExcludeCriteria and
        /// grpListEx.
        /// </summary>
        protected void btnAddExcludeCriteria_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                if (ddlCriteria.SelectedValue.ToString() == "AREA")
                {
                    if (areaViewId == "")
                    {

                        dataTableEx = (DataTable)Session["grpListEx"];
                        if (!dataTableEx.Rows.Contains(ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text))
                        {
                            lstExcludeCriteria.Items.Add(ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text);
                            DataRow newCatRow = dataTableEx.NewRow();
                            newCatRow["GroupID"] = ddlCriteria.SelectedValue.ToString();
                            newCatRow["Name"] = ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text;
                            areaViewId = txtAreaID.Text;
                            newCatRow["id"] = areaViewId;
                            dataTableEx.Rows.Add(newCatRow);
                            Session["grpListEx"] = dataTableEx;
                        }
                    }
                }
                else
                {
                    if (lstExcludeCriteria.Items.FindByText(ddlCriteria.SelectedItem.Text + ":  " + txt_customer.Text) == null && ddlCriteria.SelectedItem.Text != "Select Criteria")
                    {
                        lstExcludeCriteria.Items.Add(ddlCriteria.SelectedItem.Text + ":  " + txt_customer.Text);
                        dataTable = (DataTable)Session["grpListEx"];
                        DataRow newCatRow = dataTable.NewRow();

                        newCatRow["GroupID"] = ddlCriteria.SelectedValue.ToString();
                        newCatRow["Name"] = ddlCriteria.SelectedItem.Text + ":  " + txt_customer.Text;
                        newCatRow["id"] = hdfCustomerid.Value;
                        dataTable.Rows.Add(newCatRow);

                        Session["grpListEx"] = dataTable;
                        txt_customer.Text = "";
                    }
                }
            }
            catch (Exception e1)
            {
                exp.WriteToLog("SalesAnalysis.aspx.cs :btnAddCriteria_Click()", e1.ToString());
            }
        }

        /// <summary>
        /// Exclude counterpart of btnRemoveIncludeCriteria_Click.
        /// </summary>
        protected void btnRemoveExcludeCriteria_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            if (lstExcludeCriteria.SelectedIndex != -1)
            {
                dataTableEx = (DataTable)Session["grpListEx"];
                DataRow dr = dataTableEx.Rows.Find(lstExcludeCriteria.SelectedItem.Text);
                if (dr != null)
                {
                    dataTableEx.Rows.Remove(dr);
                    Session["grpListEx"] = dataTableEx;
                }
                lstExcludeCriteria.Items.Remove(lstExcludeCriteria.SelectedItem.Text);
            }
        }

        /// <summary>
        /// Value 1 shows the criteria panel; any other value hides it.
        /// </summary>
        protected void rbtlFilterApp_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            if (rbtlFilterApp.SelectedValue == "1")
            { 
                UplCriteria.Visible = true;
            }
            else
            {
                UplCriteria.Visible = false;
            }
        }

        /// <summary>
        /// Appends the chosen output column id and its name, each with a trailing comma, unless the
        /// id text already appears in the ids box; Contains is a substring test.
        /// </summary>
        protected void btnAddOutputColumns_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            if (txtOutputColumns.Text.Contains(ddlOutputColumns.SelectedValue.ToString()) == false)
            {
                txtOutputColumns.Text = txtOutputColumns.Text + ddlOutputColumns.SelectedValue.ToString() + ",";
                txtOutputColumnsName.Text = txtOutputColumnsName.Text + this.FindControlNameById(ddlOutputColumns.SelectedValue.ToString()) + ",";
            }
        }

        /// <summary>
        /// Replaces the grid with zero targets for the current period. Page_Load's FillDataGrid
        /// already trimmed columns and set targetTable for this classification, so columns are
        /// added back, the period list is rebuilt, CreateClearQuery's rows are pivoted, trimmed and
        /// cached, and the dates are unlocked while save, delete and cancel are hidden.
        /// </summary>
        protected void btnClearTarget_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
           connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            DataView dv;
            DateTime strFromDate = DateTime.Parse(txtFromDt.Text);
            DateTime strToDate = DateTime.Parse(txtToDt.Text);

            //Creating Columns Based on Month
            for (int i = month.Length; i < 12; i++)
            {
                int z = month.Length + 2;
                dgTargetDetails.Columns.Add(dgTargetDetails.Columns[z]);
            }
            //End of Creating Columns Based on Month

            if (rbtlPeriodType.SelectedValue == "1")
            {
                // Same period list logic as FillDataGrid, kept in step with it.
                strDateDiff = "{0}Target,";
                month = (strDateDiff.Substring(0, strDateDiff.Length - 1)).Split(',');
            }
            else
            {
                strQuery = "SELECT SUBSTRING((SELECT distinct monthyear + ',' FROM pdate where date >= ? and date <= ?  FOR XML PATH('')),0,200000)";
                OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                OdbcCommand myCommand = new OdbcCommand(strQuery, con);
                try
                {
                    con.Open();
                    myCommand.Parameters.AddWithValue("?", strFromDate.ToString("dd/MMM/yyyy"));
                    myCommand.Parameters.AddWithValue("?", strToDate.ToString("dd/MMM/yyyy"));
                    object obj = myCommand.ExecuteScalar();
                    strDateDiff = obj != null && obj != System.DBNull.Value ? obj.ToString() : string.Empty;
                    con.Close();
                }
                catch (Exception e1)
                {
                    exp.WriteToLog("TargetDetails.aspx.cs  ", e1.ToString());
                }
                month = (strDateDiff.Substring(0, strDateDiff.Length - 1)).Split(',');
            }
            Session["strDateDiff"] = strDateDiff;
            year = (string)Session["year"];
            string fyear = (string)Session["FYear"];
            query = CreateClearQuery(ddlClassification.SelectedItem.ToString(), Convert.ToInt32(ddlTargetType.SelectedValue), distId, year, strDivision);

            if (query != "")
            {
                strArrayMonth = month;
                dv = LoadFromDB(query, connectionString, fyear, month.Length);
                dgTargetDetails.DataSource = dv.Table;
                Session["ErrorPosition"] = "After select query";
                for (int x = month.Length; x < 12; x++)
                {
                    int y = month.Length + 2;
                    dgTargetDetails.Columns.Remove(dgTargetDetails.Columns[y]);
                }
            }

            dgTargetDetails.DataBind();
            int j = 0;
            int k = 0;
            for (int i = 1; i <= month.Length; i++)
            {
                j = i + 1;
                k = i - 1;
                dgTargetDetails.Columns[j].HeaderText = month[k].ToString().Substring(month[k].ToString().IndexOf('}') + 1);
            }
            dgTargetDetails.DataBind();
            Session["dgTargetDetails"] = dgTargetDetails.DataSource;
            DataTable dtTargetSumLength = (DataTable)Session["dgTargetDetails"];
            // Every Total produced here is 0, so the stored count is 0.
            DataRow[] dr = dtTargetSumLength.Select(" Total > 0");
            Session["dtSumLength"] = dr.Length;
            btnUpdate.Visible = false;
            btnDelete.Visible = false;
            btnCancel.Visible = false;
            txtFromDt.Enabled = true;
            txtToDt.Enabled = true;
        }

        /// <summary>
        /// Same as btnCancel_Click: closes the popup and drops the snapshot.
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            Response.Write("<script language='javascript'> {self.close();} </script>");
            Session.Remove("valuesBeforeOperation");
        }

        protected void rbtlPeriodType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }

        }

        /// <summary>
        /// Rebinds the cached grid: columns trimmed by Page_Load are added back, FillDataGrid takes
        /// its cached path, then the saved page index is applied.
        /// </summary>
        protected void btnRefreshTarget_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            //Enabling DataGrid
            btnUpdate.Visible = true;
            btnDelete.Visible = true;
            btnCancel.Visible = true;
            this.DataGridNavigator2.Visible = true;
            this.DataGridNavigator1.Visible = true;
            this.DataGridNavigator3.Visible = true;

            //Creating Columns Based on Month
            if (Session["dgTargetDetails"] != null)
            {
                for (int i = month.Length; i < 12; i++)
                {
                    int z = month.Length + 2;
                    dgTargetDetails.Columns.Add(dgTargetDetails.Columns[z]);
                }
            }

            FillDataGrid();
            int p = Convert.ToInt32(Session["DistTargetPgIndex"]);
            if (p > 0)
            {
                dgTargetDetails.CurrentPageIndex = p;
                dgTargetDetails.DataBind();
            }            
        }


        /// <summary>
        /// Turns a criteria control id and an entity id into "id:name", or an empty string when no
        /// name is found. Most ids are left-padded with zeros to 15 characters, so "42" is sent as
        /// thirteen zeros then 42; codes, aliases, UOM, surgeon, route, year, month and distributor
        /// type go unchanged, and DAY is padded to 2. The sent form is also the id part of the
        /// result.
        /// </summary>
        public string FindNameById(string ControlName, string ControlValue)
        {

            string strFindName = string.Empty;
            string strW = string.Empty;
            string strQuery = string.Empty;

            OdbcConnection myConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            OdbcCommand myCommand = new OdbcCommand();
            myCommand.Connection = myConnection;

            try
            {
                if (ControlName == "AREA")
                {
                    strQuery = "select name from subgroupmaster where Id = ? and GroupId='AREA'";
                    myCommand.CommandText = strQuery;
                    myCommand.Parameters.Clear();
                    myCommand.Parameters.AddWithValue("?", ControlValue.PadLeft(15, '0'));
                    strW = ControlValue.PadLeft(15, '0');


                }
                else if (ControlName == "DISTAREA")
                {
                    strQuery = "select distinct Area from pdistributor where AreaId = ?";
                    myCommand.CommandText = strQuery;
                    myCommand.Parameters.Clear();
                    myCommand.Parameters.AddWithValue("?", ControlValue.PadLeft(15, '0'));
                    strW = ControlValue.PadLeft(15, '0');
                }
                else if (ControlName == "CUSTAREA")
                {
                    strQuery = "select distinct Area from pcustomer where AreaId = ?";
                    myCommand.CommandText = strQuery;
                    myCommand.Parameters.Clear();
                    myCommand.Parameters.AddWithValue("?", ControlValue.PadLeft(15, '0'));
                    strW = ControlValue.PadLeft(15, '0');
                }
                else if (ControlName == "CUSTBRANCH")
                {
                    strQuery = "select distinct Branch from pcustomer where BranchId = ?";
                    myCommand.CommandText = strQuery;
                    myCommand.Parameters.Clear();
                    myCommand.Parameters.AddWithValue("?", ControlValue.PadLeft(15, '0'));
                    strW = ControlValue.PadLeft(15, '0');
                }
                else if (ControlName == "FIRMNAME")
                {
                    strQuery = "select distinct FIRMNAME from pcustomer where GroupFirmId =?";
                    myCommand.CommandText = strQuery;
                    myCommand.Parameters.Clear();
                    myCommand.Parameters.AddWithValue("?", ControlValue.PadLeft(15, '0'));
                    strW = ControlValue.PadLeft(15, '0');

                }

                else if (ControlName == "PARTY")
                {
                    strQuery = "select distinct PARTY from pcustomer where CustomerId = ?";
                    myCommand.CommandText = strQuery;
                    myCommand.Parameters.Clear();
                    myCommand.Parameters.AddWithValue("?", ControlValue.PadLeft(15, '0'));
                    strW = ControlValue.PadLeft(15, '0');
                }
                else if (ControlName == "DISTBRANCH")
                {
                    strQuery = "select distinct Branch from pdistributor where BranchId = ?";
                    myCommand.CommandText = strQuery;
                    myCommand.Parameters.Clear();
                    myCommand.Parameters.AddWithValue("?", ControlValue.PadLeft(15, '0'));
                    strW = ControlValue.PadLeft(15, '0');
                }
                else if (ControlName == "DISTRIBUTOR" || ControlName == "DEFAULTDISTRIBUTOR")
                {
                    strQuery = "select distributor from pdistributor where DistributorId = ?";
                    myCommand.CommandText = strQuery;
                    myCommand.Parameters.Clear();
                    myCommand.Parameters.AddWithValue("?", ControlValue.PadLeft(15, '0'));
                    strW = ControlValue.PadLeft(15, '0');
                }
                else if (ControlName == "DEALERCODE")
                {
                    strQuery = "select ERPCode from pdistributor where ERPCode = ?";
                    myCommand.CommandText = strQuery;
                    myCommand.Parameters.Clear();
                    myCommand.Parameters.AddWithValue("?", ControlValue);
                    strW = ControlValue;
                }
                else if (ControlName == "DISTRIBUTORGROUP")
                {
                    strQuery = "select distinct DistributorGroup from pdistributor where DistributorId = ?";
                    myCommand.CommandText = strQuery;
                    myCommand.Parameters.Clear();
                    myCommand.Parameters.AddWithValue("?", ControlValue.PadLeft(15, '0'));
                    strW = ControlValue.PadLeft(15, '0');
                }

                else if (ControlName == "ITEM")
                {
                    strQuery = "select item from pitem where ItemId = ?";
                    myCommand.CommandText = strQuery;
                    myCommand.Parameters.Clear();
                    myCommand.Parameters.AddWithValue("?", ControlValue.PadLeft(15, '0'));
                    strW = ControlValue.PadLeft(15, '0');
                }
                else if (ControlName == "ITEMERPCODE")
                {
                    strQuery = "select ERPCode from pitem where ERPCode = ?";
                    myCommand.CommandText = strQuery;
                    myCommand.Parameters.Clear();
                    myCommand.Parameters.AddWithValue("?", ControlValue);
                    strW = ControlValue;
                }
                else if (ControlName == "ITEMALIAS")
                {
                    strQuery = "select ItemAlias from pitem where ItemAlias = ?";
                    myCommand.CommandText = strQuery;
                    myCommand.Parameters.Clear();
                    myCommand.Parameters.AddWithValue("?", ControlValue);
                    strW = ControlValue;
                }
                else if (ControlName == "UOM")
                {
                    strQuery = "select UOMDescription from UOMMaster where Id = ?";
                    myCommand.CommandText = strQuery;
                    myCommand.Parameters.Clear();
                    myCommand.Parameters.AddWithValue("?", ControlValue);
                    strW = ControlValue;
                }
                else if (ControlName == "MANAGER")
                {
                    // The manager id is the 15 characters starting at position 17 of PARENTIDLIST,
                    // compared with the padded id.
                    strQuery = "select Name from usermaster where id in(select distinct SUBSTRING(CUSTOMERDIVISIONSALESMAN.PARENTIDLIST,17,15) from CUSTOMERDIVISIONSALESMAN where SUBSTRING(CUSTOMERDIVISIONSALESMAN.PARENTIDLIST,17,15)= ?)";
                    myCommand.CommandText = strQuery;
                    myCommand.Parameters.Clear();
                    myCommand.Parameters.AddWithValue("?", ControlValue.PadLeft(15, '0'));
                    strW = ControlValue.PadLeft(15, '0');
                }
                else if (ControlName == "SALESMAN")
                {
                    strQuery = "select distinct Name from usermaster where id = ?";
                    myCommand.CommandText = strQuery;
                    myCommand.Parameters.Clear();
                    myCommand.Parameters.AddWithValue("?", ControlValue.PadLeft(15, '0'));
                    strW = ControlValue.PadLeft(15, '0');
                }
                else if (ControlName == "SURGEON")
                {
                    strQuery = "select distinct SurgeonName from SURGEONMASTER where Id = ?";
                    myCommand.CommandText = strQuery;
                    myCommand.Parameters.Clear();
                    myCommand.Parameters.AddWithValue("?", ControlValue);
                    strW = ControlValue;
                }
                else if (ControlName == "ROUTE")
                {
                    strQuery = "select distinct RouteName from pcustomer where RouteId = ?";
                    myCommand.CommandText = strQuery;
                    myCommand.Parameters.Clear();
                    myCommand.Parameters.AddWithValue("?", ControlValue);
                    strW = ControlValue;
                }
                else if (ControlName == "YEAR")
                {
                    strQuery = "select distinct [year] from pdate where year = ?";
                    myCommand.CommandText = strQuery;
                    myCommand.Parameters.Clear();
                    myCommand.Parameters.AddWithValue("?", ControlValue);
                    strW = ControlValue;
                }
                else if (ControlName == "MONTH")
                {
                    strQuery = "select distinct [MonthName] from pdate where  [month] = ?";
                    myCommand.CommandText = strQuery;
                    myCommand.Parameters.Clear();
                    myCommand.Parameters.AddWithValue("?", ControlValue);
                    strW = ControlValue;
                }
                else if (ControlName == "DAY")
                {
                    strQuery = "select distinct [day] from pdate where [day] = ?";
                    myCommand.CommandText = strQuery;
                    myCommand.Parameters.Clear();
                    // Day values are padded to two digits, so "7" is sent as "07".
                    myCommand.Parameters.AddWithValue("?", ControlValue.PadLeft(2, '0'));
                    strW = ControlValue.PadLeft(2, '0');
                }
                else if (ControlName == "DISTRIBUTORTYPE")
                {
                    strQuery = "select Name from subgroupmaster where id =?";
                    myCommand.CommandText = strQuery;
                    myCommand.Parameters.Clear();
                    myCommand.Parameters.AddWithValue("?", ControlValue);
                    strW = ControlValue;
                }
                else
                {
                    //For Fetching Product Tree.
                    switch (ControlName)
                    {
                        case "FLAVOUR":
                        case "ITEMGROUP":
                        case "BRAND":
                        case "ITEMTYPE":
                        case "ITEMCLASS":
                        case "ITEMSIZE":
                        case "DIVISION":
                            {
                                // Fixed product-tree names read their own column from Pitem, and
                                // the fixed customer segment names below read from PCustomer,
                                // through the helper builders.
                                strQuery = getPitemQuery(ControlName);
                                myCommand.CommandText = strQuery;
                                myCommand.Parameters.Clear();
                                myCommand.Parameters.AddWithValue("?", ControlValue.PadLeft(15, '0'));
                                strW = ControlValue.PadLeft(15, '0');
                            }
                            break;
                        default:
                            break;
                    }
                    //For Fetching Customer SubSegment.
                    switch (ControlName)
                    {
                        case "CUSTOMERCLASS":
                        case "CUSTOMERCLASS2":
                        case "CUSTOMERGROUP":
                        case "LICENCETYPE":
                        case "OCTROIZONE":
                        case "BRANCH":
                        case "CUSTOMERSUBSEGMENT":
                        case "CUSTOMERSEGMENT":
                            {
                                strQuery = getPCustomerQuery(ControlName);
                                myCommand.CommandText = strQuery;
                                myCommand.Parameters.Clear();
                                myCommand.Parameters.AddWithValue("?", ControlValue.PadLeft(15, '0'));
                                strW = ControlValue.PadLeft(15, '0');
                            }
                            break;
                    }
                    string[] strr;
                    // Product levels from ProductLevelSequence other than ITEM are joined with
                    // commas, the trailing comma cut and the list upper-cased; an exact,
                    // case-sensitive match on ControlName sets the Pitem lookup, replacing any
                    // earlier choice.
                    string g = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select SUBSTRING((SELECT LevelName + ',' FROM ProductLevelSequence where levelname <> 'ITEM' FOR XML PATH('')),0,4000)");
                    if (g != "")
                    {
                        g = g.Substring(0, g.Length - 1).ToUpper();
                        strr = g.Split(',');
                        if (Array.IndexOf(strr, ControlName) >= 0)
                        {
                            strQuery = getPitemQuery(ControlName);
                            myCommand.CommandText = strQuery;
                            myCommand.Parameters.Clear();
                            myCommand.Parameters.AddWithValue("?", ControlValue.PadLeft(15, '0'));
                            strW = ControlValue.PadLeft(15, '0');
                        }
                    }
                    string[] stra;
                    // Area levels other than AREA work the same way and point the lookup at
                    // arealevelmaster; being last, a match here wins over the earlier ones.
                    string h = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select SUBSTRING((SELECT LevelName + ',' FROM arealevelsequence where levelname <> 'AREA' FOR XML PATH('')),0,4000)");
                    if (h != "")
                    {
                        h = h.Substring(0, h.Length - 1).ToUpper();
                        stra = h.Split(',');
                        if (Array.IndexOf(stra, ControlName) >= 0)
                        {
                            strQuery = getAreaLevelQuery(ControlName);
                            myCommand.CommandText = strQuery;
                            myCommand.Parameters.Clear();
                            myCommand.Parameters.AddWithValue("?", ControlValue.PadLeft(15, '0'));
                            strW = ControlValue.PadLeft(15, '0');
                        }
                    }
                }

                // An unknown control name leaves the query empty, so nothing runs and an empty
                // string is returned.
                if (strQuery.Trim() != "")
                {
                    if (myConnection.State == ConnectionState.Closed)
                    {
                        myConnection.Open();
                    }
                    object obj = myCommand.ExecuteScalar();
                    strFindName = obj != null ? obj.ToString() : "";
                    myConnection.Close();
                }

            }
            catch (Exception ex)
            {
                exp.WriteToLog("SalesAnalysis page, FindNameById function", ex.Message);
                // Rethrown, so in Page_Load the filter restore stops and the catch there logs it.
                throw;
            }
            // Only a found name gets the id prefix, so callers can test for an empty string.
            if (strFindName != "")
                strFindName = strW + ":" + strFindName;
            return strFindName;
        }
        /// <summary>
        /// Column and key names come from the level name: a level L gives "select distinct L from
        /// arealevelmaster where LId = ?".
        /// </summary>
        public static string getAreaLevelQuery(string strCri)
        {
            return "select distinct " + strCri + " from arealevelmaster where " + strCri + "Id = ?";
        }

        /// <summary>
        /// Same pattern against PCustomer.
        /// </summary>
        public static string getPCustomerQuery(string strCri)
        {
            return "select distinct " + strCri + " from PCustomer where " + strCri + "Id = ?";
        }

        /// <summary>
        /// Same pattern against Pitem: "BRAND" gives "select distinct BRAND from Pitem where
        /// BRANDId = ?".
        /// </summary>
        public static string getPitemQuery(string strCri)
        {
            return "select distinct " + strCri + " from Pitem where " + strCri + "Id = ?";
        }

        /// <summary>
        /// Pivots query rows into one table row per entity. Rows must give name, entity id, target,
        /// year and month label in columns 0 to 4, grouped by entity id and in period order. A new
        /// output row starts whenever the id changes; each input row for an entity moves one period
        /// column to the right, and its value is written only when its label equals the period
        /// label at that position.
        /// </summary>
        public DataView LoadFromDB(string query, string connectionString, string setting, int monthLength)
        {
            string querySummary = "";
            int intFlag = 0;
            int columnno = 2;
            int monthno = 0;
            decimal totaltarget = new decimal(0);
            DataView dv = null;
            OdbcConnection myConnection = new OdbcConnection(connectionString);
            try
            {
                HttpContext.Current.Session["ErrorLocation"] = "Target Class, LoadFromDB Function";
                HttpContext.Current.Session["ErrorPosition"] = "Before Adding Column To DataTable";
                // Layout: Name, Total, Month01 to MonthNN for monthLength periods, then BrandId
                // holding the entity id; btnUpdate_Click relies on this column order.
                DataTable dt = new DataTable();
                dt.Columns.Add(new DataColumn("Name", typeof(string)));
                dt.Columns.Add(new DataColumn("Total", typeof(string)));

                for (int x = 1; x <= monthLength; x++)
                {
                    dt.Columns.Add(new DataColumn("Month" + x.ToString().PadLeft(2, '0'), typeof(string)));
                }
                dt.Columns.Add(new DataColumn("BrandId", typeof(string)));

                HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
                myConnection.Open();
                HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";



                // A ';' splits the text into the main query and a follow-up query, which is read
                // afterwards with the same running row state.
                if (query.Contains(";"))
                {
                    querySummary = query.Substring(query.IndexOf(';') + 1);
                    query = query.Substring(0, query.IndexOf(';'));
                }

                OdbcCommand myCommand = new OdbcCommand(query, myConnection);

                OdbcDataReader myReader = myCommand.ExecuteReader();
                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";
                DataRow dr1;
                dr1 = dt.NewRow();
                // intFlag 1 marks the first placeholder row so it is not added when the first id
                // arrives.
                intFlag = 1;
                string strCatName = "";
                HttpContext.Current.Session["ErrorPosition"] = "While Begin";
                while (myReader.Read())
                {
                    try
                    {
                        // On a change of id the finished row gets its Total and is added, and the
                        // counters restart at the first period column.
                        if (strCatName != myReader[1].ToString())
                        {
                            strCatName = myReader[1].ToString();
                            dr1[1] = totaltarget.ToString();
                            if (intFlag != 1)
                            {
                                dt.Rows.Add(dr1);
                            }
                            dr1 = dt.NewRow();
                            intFlag = 0;
                            totaltarget = new decimal(0);
                            columnno = 2;
                            monthno = 0;
                        }
                        dr1[0] = myReader[0].ToString();
                        dr1[monthLength + 2] = myReader[1].ToString();

                        // Position decides the column: with labels A, B, C and an entity whose
                        // rows are A then C, A fills the first column, C is compared with B and
                        // written nowhere, and the third column stays empty.
                        if (strArrayMonth[monthno] == myReader[4].ToString())
                        {
                            double K = Convert.ToDouble(myReader[2].ToString());
                            dr1[columnno] = myReader[2].ToString();
                            // The Total sums only the values that matched their period.
                            totaltarget += Convert.ToDecimal(K);
                        }
                        monthno = monthno + 1;
                        columnno = columnno + 1;

                    }
                    catch (Exception e1)
                    {
                        // A failing row, such as an unparseable target or more rows than periods,
                        // is logged and skipped.
                        exp.WriteToLog("Target Class, LoadFromDB Function inside while " + myReader[4].ToString(), e1.ToString());
                    }

                }
                if (querySummary != "")
                {
                    // Follow-up rows are read the same way, continuing from the last row of the
                    // main query.
                    myCommand = new OdbcCommand(querySummary, myConnection);
                    myReader = myCommand.ExecuteReader();
                    while (myReader.Read())
                    {
                        try
                        {
                            if (strCatName != myReader[1].ToString())
                            {
                                strCatName = myReader[1].ToString();
                                dr1[1] = totaltarget.ToString();
                                if (intFlag != 1)
                                {
                                    dt.Rows.Add(dr1);
                                }
                                dr1 = dt.NewRow();
                                intFlag = 0;
                                totaltarget = new decimal(0);
                                columnno = 2;
                                monthno = 0;
                            }
                            dr1[0] = myReader[0].ToString();
                            dr1[monthLength + 2] = myReader[1].ToString();
                            string s = myReader[4].ToString();
                            if (strArrayMonth[monthno] == myReader[4].ToString())
                            {
                                double K = Convert.ToDouble(myReader[2].ToString());
                                dr1[columnno] = myReader[2].ToString();
                                totaltarget += Convert.ToDecimal(K);
                            }
                            monthno = monthno + 1;
                            columnno = columnno + 1;

                        }
                        catch (Exception e1)
                        {
                            exp.WriteToLog("Target Class, LoadFromDB Function inside while " + myReader[4].ToString(), e1.ToString());
                        }

                    }
                }
                HttpContext.Current.Session["ErrorPosition"] = "While End";
                // The last row is always added with its Total, so a query with no rows yields one
                // empty row with Total 0.
                dr1[1] = totaltarget.ToString();
                dt.Rows.Add(dr1);
                dv = new DataView(dt);
                myConnection.Close();
                HttpContext.Current.Session["ErrorPosition"] = "After Connection Close";
            }
            catch (OdbcException odbcError)
            {
                exp.WriteToLog("Target Class, LoadFromDB Function", odbcError.ToString());
            }
            catch (Exception curException)
            {
                exp.WriteToLog("Target Class, LoadFromDB Function", curException.ToString());
            }
            finally
            {

                if (myConnection.State == System.Data.ConnectionState.Open)
                {
                    myConnection.Close();
                }

            }
            // Returns null when an error occurred before the view was made.
            return dv;
        }
    }
}
