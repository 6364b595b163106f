using System;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;

public partial class TargetDetails : System.Web.UI.Page
{
    #region Controls
    protected Label lblMode;
    protected ScriptManager Scriptmanager2;
    protected Label lblName;
    protected TextBox txtName;
    protected RequiredFieldValidator rfvName;
    protected Label lblLicenceType;
    protected DropDownList ddlDistributionLevel;
    protected RequiredFieldValidator Requiredfieldvalidator2;
    protected Label lblItem;
    protected DropDownList ddlTargetOf;
    protected RequiredFieldValidator RequiredFieldValidator3;
    protected Label Label2;
    protected DropDownList ddlClassification;
    protected RequiredFieldValidator RequiredFieldValidator1;
    protected Label Label3;
    protected DropDownList ddlTargetType;
    protected RequiredFieldValidator RequiredFieldValidator5;
    protected Label lblColumns;
    protected DropDownList ddlOutputColumns;
    protected Button btnAddOutputColumns;
    protected Label Label1;
    protected DropDownList ddlUOM;
    protected RequiredFieldValidator RequiredFieldValidator4;
    /// <summary>
    /// Holds the display names of the chosen output columns, each followed by a comma;
    /// btnUpdate_Click turns these names back into control ids before it writes OutputColumns.
    /// </summary>
    protected TextBox txtOutputColumnsName;
    protected RequiredFieldValidator Requiredfieldvalidator6;
    protected Label Label4;
    protected RadioButtonList rbtlPeriodType;
    protected Label Label5;
    protected RadioButtonList rbtlFilterApp;
    protected Label lblFromDate;
    protected TextBox txtFromDt;
    protected AjaxControlToolkit.CalendarExtender StartDateCalendar;
    protected RequiredFieldValidator Requiredfieldvalidator7;
    protected Label lblCriteria;
    protected DropDownList ddlCriteria;
    protected Label lblValue;
    protected DropDownList ddlValue;
    protected TextBox txtAreaName;
    protected LinkButton MyLnkButton;
    protected Label lblDateMessage1;
    protected TextBox txt_customer;
    protected AjaxControlToolkit.AutoCompleteExtender CustAutoCompleteExtender1;
    protected AjaxControlToolkit.TextBoxWatermarkExtender TextBoxWatermarkExtender1;
    /// <summary>
    /// Read as the id of the value in txt_customer when a non-AREA criterion is added;
    /// ddlCriteria_SelectedIndexChanged clears it together with the text box.
    /// </summary>
    protected HiddenField hdfCustomerid;
    protected Label Label11;
    /// <summary>
    /// Each entry reads "&lt;criteria name&gt;:  &lt;value name&gt;", the same text stored as the
    /// primary key Name in the session table grpList, so the remove handler finds the row by the
    /// list text.
    /// </summary>
    protected ListBox lstIncludeCriteria;
    protected Button btnAddIncludeCriteria;
    protected Button btnRemoveIncludeCriteria;
    protected Label Label21;
    /// <summary>
    /// Counterpart of lstIncludeCriteria for excluded values, backed by the session table grpListEx
    /// and keyed by the same text.
    /// </summary>
    protected ListBox lstExcludeCriteria;
    protected Button btnAddExcludeCriteria;
    protected Button btnRemoveExcludeCriteria;
    protected UpdatePanel UplCriteria;
    protected Label lblToDate;
    protected TextBox txtToDt;
    protected AjaxControlToolkit.CalendarExtender EndDateCalendar;
    protected RequiredFieldValidator Requiredfieldvalidator8;
    protected Button btnRefreshTarget;
    protected Button btnFillTarget;
    protected Button btnClearTarget;
    protected Button Button1;
    protected DataGrid dgTargetDetails;
    protected HtmlGenericControl DIV1;
    protected Smile.net.DataGridNavigator DataGridNavigator2;
    protected Smile.net.DataGridNavigator DataGridNavigator1;
    protected Smile.net.DataGridNavigator DataGridNavigator3;
    protected Label errLabel;
    protected Label lblErrorMsg;
    protected Button btnUpdate;
    protected Button btnDelete;
    protected Button btnCancel;
    /// <summary>
    /// Receives every text value of the user's role access XML on each request; Page_Load enables
    /// the save and delete buttons from the texts it finds here.
    /// </summary>
    protected ListBox lbNodes;
    /// <summary>
    /// Supplies the id stored for an AREA criterion when one of the add-criteria handlers adds it.
    /// </summary>
    protected TextBox txtAreaID;
    /// <summary>
    /// Comma-terminated list of output column control ids in the form saved in
    /// TargetMaster.OutputColumns; btnAddOutputColumns_Click appends to it and to
    /// txtOutputColumnsName in step.
    /// </summary>
    protected TextBox txtOutputColumns;
    protected ValidationSummary ValidationSummary1;
    protected HtmlForm Form1;
    #endregion

    #region Declarations
    /// <summary>
    /// dmGen receives every SQL text built in this page for lookups, combo data, searches, inserts
    /// and updates, together with the connection string to use on that call.
    /// </summary>
    GenClass dmGen = new GenClass();
    DistributorClass dmDistributor = new DistributorClass();
    /// <summary>
    /// Command bound to the field connection in Page_Load and reused there for the header query and
    /// the filter query; its positional parameters are cleared before each use.
    /// </summary>
    OdbcCommand cm = new OdbcCommand();
    /// <summary>
    /// Most catch blocks in this page pass their error text to exp.WriteToLog and carry on instead
    /// of rethrowing.
    /// </summary>
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();

    /// <summary>
    /// A page object is created for each request, so areaViewId starts empty every time and the
    /// AREA branches of the add-criteria handlers always pass their empty check.
    /// </summary>
    private string areaViewId = "";
    /// <summary>
    /// Text summary of the loaded record's name, distribution level and target-of, kept in session
    /// under the same key; the cancel handlers remove that key.
    /// </summary>
    private string valuesBeforeOperation = "";
    private string valuesAfterOperation = "";
    /// <summary>
    /// Shared scratch buffer for lookup SQL that several helpers overwrite, so read it only right
    /// after setting it.
    /// </summary>
    string strQuery = "";
    string strGrpAppNotIn = "";
    string strTargetClassification = "";
    Target target = new Target();

    DataTable dt = new DataTable();
    DataTable dataTable = new DataTable();
    DataTable newDataTable = new DataTable();
    DataTable dataTableEx = new DataTable();
    DataTable newDataTableEx = new DataTable();
    DataTable dtItem = new DataTable();
    DataTable dtCustArea = new DataTable();
    DataTable dtDistArea = new DataTable();
    DataTable dtAreaLevel = new DataTable();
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
    DataTable dtYear = new DataTable();
    DataTable dtMonth = new DataTable();
    DataTable dtDay = new DataTable();
    DataTable dtUserCust = new DataTable();
    DataTable dtUserDiv = new DataTable();
    string criteria = string.Empty;
    string criteriaValue = string.Empty;
    string criteriaControlId = string.Empty;
    string criteriaValueName = string.Empty;
    
    private bool loginStatus;
    private string strConn;
    private string strSqlConn;
    string strCon;
    private bool IsActive;
    private bool UPC;
    private bool UFV;
    private string strLoginId;
    private string strAreaId;
    String strSql, strStockNorm;
    /// <summary>
    /// Opened at the start of Page_Load and closed in its finally block; btnUpdate_Click also
    /// closes it if it is still open. btnDelete_Click and LoadFromDB declare their own local
    /// connection instead.
    /// </summary>
    OdbcConnection con;
    private bool IsUnitFrmVol;
    String distId;
    
    String connectionString;
    String year;
    String BrandId;
    
    String sqlQuery;

    string strTargetOutputColumns = "";

    int setting;
    /// <summary>
    /// Scratch values for the paging handlers, which store page count times items shown under the
    /// Pages session key.
    /// </summary>
    int Oldds;
    int PageCount;

    string strDivision;

    /// <summary>
    /// Shared SQL text: Page_Load, the distribution level handler, FillDataGrid and btnClearTarget
    /// keep their last built statement here, and FillDataGrid's catch logs it.
    /// </summary>
    string query;

    /// <summary>
    /// Comma-terminated list of grid column labels, either the single label {0}Target for a
    /// whole-period target or the pdate month-year labels in the date range; mirrored in
    /// Session["strDateDiff"] and split into month.
    /// </summary>
    string strDateDiff;
    /// <summary>
    /// The labels of strDateDiff without the trailing empty item; month.Length is how many value
    /// columns the grid shows. During a request only FillDataGrid or btnClearTarget sets it, so
    /// handlers that read it early depend on the FillDataGrid call Page_Load makes on postbacks
    /// with a stored grid.
    /// </summary>
    string[] month;
    DataTable dtCr;
    DataSet dsCriteria;
    private OdbcDataAdapter daCriteria;
    private DataSet dtset;

    /// <summary>
    /// The label list LoadFromDB compares each record's month against; callers assign month to it
    /// right before calling LoadFromDB.
    /// </summary>
    string[] strArrayMonth;

    /// <summary>
    /// targetTable, targetColName, targetColId and targetCriteriaClause come from the
    /// TargetClassification row of the selected classification. FillDataGrid sets them before any
    /// query builder reads them; for the Total classification they stay empty.
    /// </summary>
    string targetTable = "";

    string targetColName = "";

    string targetColId = "";

    string targetCriteriaClause = "";

    #endregion

    #region LoadEvent
    // On Load Event
    void Page_Load(object sender, System.EventArgs e)
    {
        // strConn serves the field connection and the duplicate-name search; most helper calls
        // read the ConnectionString setting again, which matches this key because app settings
        // keys are case-insensitive.
        strConn = System.Configuration.ConfigurationSettings.AppSettings["connectionstring"];
        strSqlConn = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];

        // The login id and area id from session feed the stored procedure call, the role access
        // file name and the AREAIDKEY and USERIDKEY placeholders in FillDataGrid.
        strLoginId = (String)Session["LoginId"];
        strAreaId = (String)Session["UserAreaID"];

        con = new OdbcConnection(strConn);
        try
        {
            // Open data base connection
            con.Open();

            // On a postback with a stored grid, FillDataGrid rebinds the session table and trims
            // the grid to the stored label count before any event handler runs, which is why the
            // handlers re-append month columns before calling it again.
            if (this.Page.IsPostBack)
            {
                if (Session["dgTargetDetails"] != null)
                {
                    FillDataGrid();
                }
            }

            if (!this.Page.IsPostBack)
            {
                // A fresh visit drops any grid left in session and hides the AREA and customer
                // inputs and the criteria panel until a criteria type or the filter option is
                // chosen.
                Session["dgTargetDetails"] = null;
                txtAreaName.Visible = false;
                MyLnkButton.Visible = false;
                txt_customer.Visible = false;
                UplCriteria.Visible = false;
                
                rbtlPeriodType.Attributes.Add("onchange", "return GetDataTableLength();");
                ddlClassification.Attributes.Add("onchange", "return GetClassification();");
                ddlCriteria.Attributes.Add("onchange", "return Validate();");

                txtFromDt.Enabled = false;
                txtToDt.Enabled = false;
                // The default period is the current calendar month: day 1 to
                // AddMonths(1).AddDays(-1), the last day, for example day 30 in a 30-day month or
                // day 28 or 29 in February. FillDataGrid later parses this dd-MMM-yyyy text back.
                DateTime firstDayOfCurrentMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                DateTime dtLastweek = firstDayOfCurrentMonth.AddMonths(1).AddDays(-1);
                txtFromDt.Text = firstDayOfCurrentMonth.ToString("dd-MMM-yyyy");
                txtToDt.Text = dtLastweek.ToString("dd-MMM-yyyy");

                

                // Clears labels, paging and grid data left from an earlier use of the page in this
                // session so the first render shows an empty grid.
                if (Session["strDateDiff"] != null)
                {
                    strDateDiff = Session["strDateDiff"].ToString();                    
                    month = strDateDiff.Substring(0, strDateDiff.Length - 1).Split(',');

                    Session["strDateDiff"] = null;
                    month = null;
                    strDateDiff = "";
                    strArrayMonth = null;
                    Session["DistTargetPgIndex"] = 0;
                    Session["dgTargetDetails"] = null;                    
                    dgTargetDetails.DataSource = null;
                    dgTargetDetails.DataBind();
                }

                //*********Set Query************
                strQuery = "Select name from settings where id='TargetClassification'";
                // Three settings rows are read as scalars. fillCombo pastes strTargetOutputColumns
                // into an IN list, so that setting has to hold comma-separated quoted control ids.
                strTargetClassification = dmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);


                strQuery = "Select name from settings where id='GroupApplicabilityNotIn'";
                strGrpAppNotIn = dmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                strQuery = "Select name from settings where id='TargetOutputColumns'";
                strTargetOutputColumns = dmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                //*****************Criteria*************************
                

                query = "select ControlName,ControlId from reportcontrolmaster where isCriteria='1' order by controlname";
                // Controls flagged as criteria fill ddlCriteria and are cached as
                // Session["dtCra"]; the edit path below uses that cache to turn a control id back
                // into its display name.
                dsCriteria = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "Criteria", query);
                dtCr = dsCriteria.Tables["Criteria"];

                Session["dtCra"] = dtCr;

                ddlCriteria.DataSource = dtCr;
                ddlCriteria.DataTextField = "ControlName";
                ddlCriteria.DataValueField = "ControlId";
                ddlCriteria.DataBind();

                ddlCriteria.Items.Insert(0, "Select Filter");
                ddlValue.Items.Insert(0, "Select Value");



                Session["ErrorPosition"] = "After select query  for ITEMMASTER";

                //***********Table for Group Applicaty

                dtset = new DataSet();

                // grpList holds the included filter values: GroupId is the criteria control id,
                // Name the displayed "criteria:  value" text and ID the entity id. Name is the
                // primary key, so the add and remove handlers test and find rows by list text, and
                // adding the same text twice throws ConstraintException.
                dataTable = dtset.Tables.Add("GroupList");
                dataTable.Columns.Add("GroupId", typeof(String));
                dataTable.Columns.Add("Name", typeof(String));
                dataTable.Columns.Add("ID", typeof(String));

                DataColumn[] PrimaryKeyColumns = new DataColumn[1];
                PrimaryKeyColumns[0] = dataTable.Columns[1];
                dataTable.PrimaryKey = PrimaryKeyColumns;

                Session["grpList"] = dataTable;


                //***********Table for Group Applicaty NotIn

                dtset = new DataSet();

                // grpListEx has the same layout and key and holds the excluded values.
                dataTableEx = dtset.Tables.Add("GroupList");
                dataTableEx.Columns.Add("GroupId", typeof(String));
                dataTableEx.Columns.Add("Name", typeof(String));
                dataTableEx.Columns.Add("ID", typeof(String));

                PrimaryKeyColumns = new DataColumn[1];
                PrimaryKeyColumns[0] = dataTableEx.Columns[1];
                dataTableEx.PrimaryKey = PrimaryKeyColumns;

                Session["grpListEx"] = dataTableEx;

                //***************************************


                query = "";

               

                // The values are spliced into the call text. The result is read by position and
                // must hold at least 32 tables, or 33 when ItemClassificationCriteria is set.
                // CommandTimeout 0 removes the time limit for this call.
                query = "Exec [prSalesanalysisLoadForTarget] '" + strLoginId + "','" + Session["UserAreaID"].ToString() + "','" + Session["SelDevision"].ToString() + "',''";

                daCriteria = new OdbcDataAdapter(query, con);
                daCriteria.SelectCommand.CommandTimeout = 0;
                dsCriteria = new DataSet();

                daCriteria.Fill(dsCriteria);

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

                //Criteria from Combo
                if (Session["ItemClassificationCriteria"].ToString() == "")
                {
                    // With no item classification criteria, table 25 serves as both dt and
                    // dtUserDiv. With criteria the code expects one extra table, so every later
                    // index shifts by one.
                    dt = dsCriteria.Tables[25];
                    dtUserDiv = dsCriteria.Tables[25];
                    dtItem = dsCriteria.Tables[26];
                    dtManager = dsCriteria.Tables[27];
                    dtProductTree = dsCriteria.Tables[28];
                    dtDistValid = dsCriteria.Tables[29];
                    dtDivisionValid = dsCriteria.Tables[30];
                    dtItemAlias = dsCriteria.Tables[31];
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


                // Each table is kept in session under the key shown, so it stays available after
                // this request ends.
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

               
                Session["dtYear"] = dtYear;
                Session["dtMonth"] = dtMonth;
                Session["dtDay"] = dtDay;

                txtName.Focus();

                // fillCombo has to run before the saved record is loaded below, because setting
                // SelectedValue on a list needs the matching item to exist already.
                fillCombo();


                try
                {
                    
                    // Only an empty ID selects add mode. QueryString keys are case-insensitive,
                    // and an absent ID reads as null, which differs from "" and so also enters
                    // this edit branch with an empty parameter.
                    if (Request.QueryString["ID"] != "")
                    {
                        
                        cm.Connection = con;
                        Session["ErrorPosition"] = "Before SELECT Query";
                        // Joins the header to its detail rows and groups on the header columns,
                        // giving one row with the earliest FromDate and the latest ToDate. Style
                        // 113 cut to 11 characters yields day, month abbreviation and year; the
                        // spaces become hyphens to match the dd-MMM-yyyy text boxes. A target with
                        // no detail rows returns no row, and the form stays blank.
                        cm.CommandText = "SELECT Id ,Name,DistributionLevel ,TargetOf,Classification,UOM ,TargetType,ItemFilterApplicable, " +
                            "DatePeriodType, OutputColumns, " +
                            "replace(convert(varchar(11),min(TargetDetails.Fromdate),113),' ','-') as FromDate, " +
                            "replace(convert(varchar(11),Max(TargetDetails.ToDate),113),' ','-') as ToDate from TargetMaster, TargetDetails " +
                            "where TargetMaster.Id=TargetDetails.TargetMasterId and TargetMaster.Id = ? " +
                            "group by Id ,Name,DistributionLevel ,TargetOf,Classification,UOM ,TargetType,ItemFilterApplicable,DatePeriodType,OutputColumns ";
                        cm.Parameters.Clear();
                        // ODBC binds ? placeholders by position; the @Id name plays no part in the
                        // matching.
                        cm.Parameters.AddWithValue("@Id", Request.QueryString["ID"] ?? "");

                        OdbcDataReader dr = cm.ExecuteReader();
                        
                        if (dr.Read())
                        {
                            try
                            {
                                // Each field is applied only when it is not DBNull. Setting
                                // SelectedValue to a value missing from its list throws, and the
                                // empty catch below then skips every later field of this record.
                                if (dr["Name"] != System.DBNull.Value)
                                {
                                    txtName.Text = dr["Name"].ToString();
                                }
                                if (dr["DistributionLevel"] != System.DBNull.Value)
                                {
                                    ddlDistributionLevel.SelectedValue = dr["DistributionLevel"].ToString();

                                    // TargetOf choices depend on the distribution level: 1 lists
                                    // the distributor entry with id 1, 2 lists distributor,
                                    // salesman and party with ids 1 to 3, and 3 lists the party
                                    // entry with id 3. They are rebound here so the saved TargetOf
                                    // can be selected next.
                                    if (Request.QueryString["ID"] != null)
                                    {
                                        if (ddlDistributionLevel.SelectedValue.ToString() == "1")
                                        {
                                            query = "select 1 as id,controlname as name from REPORTCONTROLMASTER where controlid='DISTRIBUTOR' order by name";
                                        }

                                        if (ddlDistributionLevel.SelectedValue.ToString() == "2")
                                        {
                                            query = "select 1 as id,controlname as name from REPORTCONTROLMASTER where controlid='DISTRIBUTOR' union select 2 as id,controlname as name from REPORTCONTROLMASTER where controlid='SALESMAN' union " +
                                                "select 3 as id,controlname as name from REPORTCONTROLMASTER where controlid='PARTY' order by name";
                                        }

                                        if (ddlDistributionLevel.SelectedValue.ToString() == "3")
                                        {
                                            query = " select 3 as id,controlname as name from REPORTCONTROLMASTER where controlid='PARTY' order by name";
                                        }

                                        if (query != "")
                                        {
                                            ddlTargetOf.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                                            ddlTargetOf.DataTextField = "Name";
                                            ddlTargetOf.DataValueField = "id";
                                            ddlTargetOf.DataBind();
                                            ddlTargetOf.Items.Insert(0, "Select TargetOf");
                                        }
                                    }
                                }
                                if (dr["TargetOf"] != System.DBNull.Value)
                                {
                                    ddlTargetOf.SelectedValue = dr["TargetOf"].ToString();
                                }
                                if (dr["Classification"] != System.DBNull.Value)
                                {
                                    ddlClassification.SelectedValue = dr["Classification"].ToString();
                                    Session["currClassification"] = ddlClassification.SelectedIndex;
                                }                                
                                if (dr["UOM"] != System.DBNull.Value)
                                {
                                    ddlUOM.SelectedValue = dr["UOM"].ToString();
                                }
                                if (dr["TargetType"] != System.DBNull.Value)
                                {
                                    ddlTargetType.SelectedValue = dr["TargetType"].ToString();
                                }
                                if (dr["ItemFilterApplicable"] != System.DBNull.Value)
                                {
                                    // The bit column arrives as a Boolean whose text is True or
                                    // False; True maps to radio value 1 and opens the criteria
                                    // panel.
                                    if (dr["ItemFilterApplicable"].ToString() == "True")
                                    {
                                        rbtlFilterApp.SelectedValue = "1";
                                        UplCriteria.Visible = true;
                                    }
                                    else
                                    {
                                        rbtlFilterApp.SelectedValue = "0";
                                    }
                                }

                                if (dr["DatePeriodType"] != System.DBNull.Value)
                                {
                                    // True means one whole-period Target column (value 1), false
                                    // one column per month (value 0). The saved value kept as
                                    // CurrDatePeriodType lets FillDataGrid detect a switch: the
                                    // same type reloads saved amounts, a switched type starts a
                                    // blank grid.
                                    if (dr["DatePeriodType"].ToString() == "True")
                                    {
                                        rbtlPeriodType.SelectedValue = "1";
                                    }
                                    else
                                    {
                                        rbtlPeriodType.SelectedValue = "0";
                                    }
                                    Session["CurrDatePeriodType"] = rbtlPeriodType.SelectedValue;
                                }

                                txtFromDt.Text = dr["FromDate"].ToString();
                                txtToDt.Text = dr["ToDate"].ToString();
                                //*******For Adding the controls Names on  TextBox****
                                if (dr["OutputColumns"] != System.DBNull.Value)
                                {
                                // OutputColumns is stored comma-terminated, so its last character
                                // is dropped before splitting; for "A,B," the loop looks up A and
                                // B and the names box becomes "nameA,nameB,". An empty stored
                                // value makes Substring throw, and the empty catch then skips the
                                // rest.
                                string w;
                                w = "";
                                w = dr["OutputColumns"].ToString();
                                w = w.Substring(0, w.Length - 1);
                                string[] columnarry;
                                columnarry = w.Split(',');
                                for (int i = 0; i < columnarry.Length; i++)
                                {
                                    txtOutputColumnsName.Text = txtOutputColumnsName.Text + FindControlNameById(columnarry[i])+ ",";
                                }
                               
                                txtOutputColumns.Text = dr["OutputColumns"].ToString();
                                }
                                valuesBeforeOperation = "Before Changes In TargetDetails Record with Name=" + txtName.Text + ",DistributionLevel=" + ddlDistributionLevel.SelectedValue.ToString() + ",TargetOf=" + ddlTargetOf.SelectedValue.ToString();
                                Session["valuesBeforeOperation"] = valuesBeforeOperation;
                            }
                            catch (Exception) { }
                        }

                        dr.Dispose();
                        dr.Close();

                        DataTable dtC = new DataTable();
                        // dtC is the criteria list cached above; its first column is ControlName.
                        dtC = (DataTable)Session["dtCra"];

                        string cntName = "";

                        // Each filter row holds one criteria control id in ApplicableFor, all its
                        // values in EntityId, and whether those values are included or excluded.
                        cm.CommandText = "SELECT ApplicableFor, EntityId, Include from TargetFilterApplicability where TargetMasterId = ? order by ApplicableFor ";
                        cm.Parameters.Clear();
                        cm.Parameters.AddWithValue("@TargetMasterId", Request.QueryString["ID"] ?? "");
                       
                        OdbcDataReader dr1 = cm.ExecuteReader();
                      
                        while (dr1.Read())
                        {
                            // EntityId is saved as a list such as 'a', 'b', with a trailing comma
                            // and space. Cutting the last two characters and splitting on commas
                            // gives 'a' and  'b' with their quotes; the quotes become spaces and
                            // Trim leaves a and b.
                            string yy = dr1["EntityId"].ToString().Substring(0, dr1["EntityId"].ToString().Length - 2);

                            string[] n = yy.Split(',');
                            criteriaControlId = dr1["ApplicableFor"].ToString();

                            // Include is a bit column read as True or False text, so bool.Parse
                            // sends the values either to the include list or to the exclude list.
                            if (bool.Parse(dr1["Include"].ToString()))
                            {
                                for (int i = 0; i < n.Length; i++)
                                {
                                    // Values of a criteria control not offered in ddlCriteria are
                                    // skipped, which also ensures the dtC.Select below finds a
                                    // row, since both lists come from the same table.
                                    if (ddlCriteria.Items.FindByValue(dr1["ApplicableFor"].ToString()) != null)
                                    {
                                        // FindNameById returns "key:name", or an empty string when
                                        // it finds no name, and empty results are dropped. After
                                        // the split on ':', only the text before any second colon
                                        // in the name survives.
                                        criteriaValueName = FindNameById(criteriaControlId, n[i].ToString().Replace("'", " ").Trim());
                                        cntName = dtC.Select("ControlId='" + criteriaControlId + "'")[0][0].ToString();

                                        if (criteriaValueName != "")
                                        {
                                            string[] a = criteriaValueName.Split(':');
                                            criteriaValue = a[0].ToString();
                                            criteriaValueName = a[1].ToString();

                                            lstIncludeCriteria.Items.Add(cntName + ":  " + criteriaValueName);
                                            //Session["grpList"] is the datatable where we add  the criteria and corresponding  employees
                                            dataTable = (DataTable)Session["grpList"];
                                            DataRow newRow = dataTable.NewRow();
                                            newRow["GroupID"] = criteriaControlId;
                                            // Name repeats the list text so the row can later be
                                            // found by its primary key; a text that is already
                                            // present throws here, and the outer catch logs it and
                                            // ends the filter load.
                                            newRow["Name"] = (cntName + ":  " + criteriaValueName);
                                            newRow["id"] = criteriaValue.Replace("'", "");
                                            dataTable.Rows.Add(newRow);
                                            Session["grpList"] = dataTable;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                for (int i = 0; i < n.Length; i++)
                                {
                                    if (ddlCriteria.Items.FindByValue(dr1["ApplicableFor"].ToString()) != null)
                                    {
                                        criteriaValueName = FindNameById(criteriaControlId, n[i].ToString().Replace("'", " ").Trim());
                                        cntName = dtC.Select("ControlId='" + criteriaControlId + "'")[0][0].ToString();

                                        if (criteriaValueName != "")
                                        {
                                            string[] a = criteriaValueName.Split(':');
                                            criteriaValue = a[0].ToString();
                                            criteriaValueName = a[1].ToString();

                                            lstExcludeCriteria.Items.Add(cntName + ":  " + criteriaValueName);
                                            //Session["grpListEx"] is the datatable where we add  the criteria and corresponding  employees
                                            dataTableEx = (DataTable)Session["grpListEx"];
                                            DataRow newRow = dataTableEx.NewRow();
                                            newRow["GroupID"] = criteriaControlId;
                                            newRow["Name"] = (cntName + ":  " + criteriaValueName);
                                            newRow["id"] = criteriaValue.Replace("'", "");
                                            dataTableEx.Rows.Add(newRow);
                                            Session["grpListEx"] = dataTableEx;
                                        }

                                    }

                                }

                            }

                        }
                        dr1.Dispose();
                        dr1.Close();

                        DataRow[] dr2;
                        DataTable dt2;

                        // Builds the grid from the saved details now that classification, target
                        // type, dates and period type are set.
                        FillDataGrid();

                        // Retreiving Length of Data Table
                        lblMode.Text = "Update : " + txtName.Text;

                        // If FillDataGrid stored no table, dt2 is null and the Select throws into
                        // the catch below; otherwise the count of rows with a positive Total is
                        // stored as dtSumLength.
                        dt2 = (DataTable)Session["dgTargetDetails"];
                        dr2 = dt2.Select(" Total > 0");
                        Session["dtSumLength"] = dr2.Length;

                    }
                    else
                    {
                        // Add mode hides save, delete, cancel and paging until Fill Target builds
                        // a grid, unlocks the dates and disables Clear.
                        btnUpdate.Visible = false;
                        btnDelete.Visible = false;
                        btnCancel.Visible = false;
                        DataGridNavigator2.Visible = false;
                        DataGridNavigator1.Visible = false;
                        DataGridNavigator3.Visible = false;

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
                    exp.WriteToLog("TargetDetails.aspx.cs :Page_Load()" , ex.ToString());
                }

            }

            // Permissions come from a per-user XML file named after the login id, and XmlResolver
            // is null so no external resources are fetched. This runs on every request, so a
            // missing file throws into the outer catch.
            XmlTextReader r = new XmlTextReader(Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
            r.WhitespaceHandling = WhitespaceHandling.None;
            r.XmlResolver = null;

            XmlDocument doc = new XmlDocument();

            doc.Load(r);
            r.Close();

            XmlNode RootNode = doc.DocumentElement;
            // AddWithChildren walks the whole tree and copies every non-null node value into
            // lbNodes.
            AddWithChildren(RootNode, 1);


            foreach (ListItem li in lbNodes.Items)
            {
                // Edit permission enables save only when an ID is present, add permission only
                // when the ID is empty, and delete permission enables delete in either mode; "id"
                // and "ID" read the same key.
                switch (li.ToString())
                {
                    case "Target - Edit":
                        if (Request.QueryString["id"] != "")
                        {
                            btnUpdate.Enabled = true;
                        }
                        break;

                    case "Target - Add":
                        if (Request.QueryString["id"] == "")
                        {
                            btnUpdate.Enabled = true;
                        }
                        break;

                    case "Target - Delete":
                        btnDelete.Enabled = true;
                        break;

                }
            }

        }

        catch (Exception ex)
        {
            // An error anywhere in the load is logged and the page renders with whatever had been
            // set before it.
            exp.WriteToLog("TargetDetails.aspx.cs :Page_Load()", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }

    }
    #endregion

    #region Custom Function
    //Function to find the corresponding ControlName
    private string FindControlNameById(string strControlId)
    {

        // One scalar lookup per call; Page_Load and btnAddOutputColumns_Click call it once for
        // each output column id.
        strQuery = "Select controlname from reportcontrolmaster where controlid=" + QuoteSqlLiteral(strControlId);
        string strControlName = dmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
        return  strControlName; 
       
    }
    //Function to find the corresponding ControlId
    private string FindControlIdByName(string strControlName)
    {
        // Reverse lookup from display name to control id; btnUpdate_Click calls it once for each
        // name in the output column list.
        strQuery = "Select controlId from reportcontrolmaster where controlName=" + QuoteSqlLiteral(strControlName);
        string strControlId = dmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
        return strControlId;

    }

    //Wraps a value as a SQL string literal
    private static string QuoteSqlLiteral(string value)
    {
        // Wraps a value in single quotes and doubles any quote inside it, so a'b becomes 'a''b'
        // and null becomes ''.
        return "'" + (value ?? "").Replace("'", "''") + "'";
    }

    #endregion

    #region Application Specific
    // Private Rotuines
    private void fillCombo()
    {
        // Classification choices are the report controls listed in TargetClassification. "Total"
        // is inserted at the top with text and value both "Total", which is what FillDataGrid and
        // CreateClearQuery test for.
        strQuery = "SELECT distinct reportcontrolmaster.ControlId as Id, reportcontrolmaster.ControlName as Name FROM  REPORTCONTROLMASTER  ";
        strQuery = strQuery + " where ControlId in ( select controlid from TargetClassification)";
        strQuery = strQuery + " order by name";

        ddlClassification.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
        ddlClassification.DataTextField = "Name";
        ddlClassification.DataValueField = "id";
        ddlClassification.DataBind();

        ddlClassification.Items.Insert(0, "Total");

        ddlUOM.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", "SELECT Id as Id, UOMDescription as Name FROM UOMMASTER order by name");
        ddlUOM.DataTextField = "Name";
        ddlUOM.DataValueField = "id";
        ddlUOM.DataBind();

        ddlUOM.Items.Insert(0, "Select UOM");

        ddlTargetType.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", "SELECT Id as Id, Name as Name FROM SUBGROUPMASTER WHERE GROUPID='TARGETTYPE' order by name");
        ddlTargetType.DataTextField = "Name";
        ddlTargetType.DataValueField = "id";
        ddlTargetType.DataBind();
        ddlTargetType.Items.Insert(0, "Select TargetType");

        // Before a level is chosen, TargetOf offers only the distributor entry; the distribution
        // level handler and the edit path rebind it for other levels.
        query = "select 1 as id,controlname as name from REPORTCONTROLMASTER where controlid='DISTRIBUTOR' order by name";

        if (query != "")
        {
            ddlTargetOf.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlTargetOf.DataTextField = "Name";
            ddlTargetOf.DataValueField = "id";
            ddlTargetOf.DataBind();
            ddlTargetOf.Items.Insert(0, "Select TargetOf");
        }

        // Output column choices are criteria controls limited to the TargetOutputColumns setting,
        // which Page_Load reads just before calling this method on a first visit.
        strQuery = "select ControlId as Id,ControlName as Name from reportcontrolmaster where isCriteria='1' and controlid in (" + strTargetOutputColumns + ") order by controlname";
        ddlOutputColumns.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
        
        ddlOutputColumns.DataTextField = "Name";
        ddlOutputColumns.DataValueField = "id";
        ddlOutputColumns.DataBind();

    }

    /// <summary>
    /// Depth-first walk: a node's own Value is added first, then each child subtree in document
    /// order. Elements have a null Value and only elements are descended into, so lbNodes receives
    /// the text-like node values.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string strTemp;
        strTemp = xnod.Value;
        if (strTemp != null)
        {
            strTemp = strTemp.ToString();
            lbNodes.Items.Add(strTemp);
        }

        if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                for (XmlNode node = xnod.FirstChild; node != null; node = node.NextSibling)
                {
                    AddWithChildren(node, intLevel + 1);
                }
            }
        }

    }

    #endregion

    #region WebFormDesigner generated code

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

    #region Button Events
    // For the Buttons Update And Delete ..


    private void btnUpdate_Click(object sender, System.EventArgs e)
    {

        //*************************
        String ProductId = "0";

        // Saves the form. The header is inserted or updated; then, only when a grid is stored in
        // session, the detail rows and filter rows are written from the session grid and the
        // session criteria tables, after deleting the existing ones on update. On success the
        // opener's btnSelectedRecord is clicked and the pop-up closes; any error leaves its text
        // in errLabel and keeps the window open.
        DataRow[] drFilter = null;
        DataRow[] drFilterEx = null;

        String strfilterValue = "";
        String strFilterId = "";
        int i;
        string[] strArrayWith = {"GroupID"};
        string query = "";
        OdbcDataReader dr = null;

        try
        {
            // newDataTable keeps every criteria row, while dataTable is reduced to distinct
            // GroupID values sorted ascending; the save loops take one group at a time and collect
            // its rows from newDataTable.
            newDataTable = (DataTable)Session["grpList"];
            dataTable = (DataTable)Session["grpList"];



            if (dataTable != null)
            {
                dataTable = dataTable.DefaultView.ToTable(true, strArrayWith);
                drFilter = dataTable.Select(null, "GroupID ASC");
            }

            newDataTableEx = (DataTable)Session["grpListEx"];
            dataTableEx = (DataTable)Session["grpListEx"];

            if (dataTableEx != null)
            {
                dataTableEx = dataTableEx.DefaultView.ToTable(true, strArrayWith);
                drFilterEx = dataTableEx.Select(null, "GroupID ASC");
            }

            //*************************complete**************

            lblErrorMsg.Text = "";
            errLabel.Text = "";
            char Mode = '0'; // To Check either To Add Or To Edit

            // Both index spellings read the same key, so Mode is 1 whenever ID is non-empty. An
            // absent ID is null, passes this test and leaves ProductId null, which the branch
            // below then sends to the insert path.
            if (Request.QueryString["Id"] != "" && Request.QueryString["ID"] != "")
            {
                Mode = '1';
                ProductId = Request.QueryString["Id"];
            }



            // Check whether the name already exists
            if (Mode == '0')
            {
                // Name clash check: in add mode any target with this name blocks the save, in edit
                // mode any other target does; quotes in the name are doubled.
                query = "SELECT ID FROM TARGETMASTER WHERE NAME='" + txtName.Text.Trim().Replace("'", "''") + "'";

            }
            else
            {
                query = "SELECT ID FROM TARGETMASTER WHERE NAME='" + txtName.Text.Trim().Replace("'", "''") + "' and id <> " + QuoteSqlLiteral(ProductId);
            }

            dr = dmGen.SearchRecord(strConn, query);



            DataTable DTable = new DataTable();
            DateTime FromDate = new DateTime();
            DateTime ToDate = new DateTime();




            string strOutputCol="";
            // The selected classification's name is appended to the output columns unless the text
            // already holds it or it is Total. The test is a substring match, so a name that
            // occurs inside another listed name counts as present.
            if(!txtOutputColumnsName.Text.Contains(ddlClassification.SelectedItem.ToString()))
            {
                if(ddlClassification.SelectedItem.ToString()!= "Total")
                {
                  strOutputCol = txtOutputColumnsName.Text + ddlClassification.SelectedItem.ToString() + ",";
                }
                else{
                    strOutputCol = txtOutputColumnsName.Text;
                } 
            }
            else
            {
               strOutputCol = txtOutputColumnsName.Text;
            }

            // strOutputCol ends with a comma, so the split leaves an empty last item that the loop
            // stops before: "X,Y," yields two lookups and strColumns "idX,idY,", while an empty
            // list yields no lookups and an empty strColumns.
            string[] wordsCol = strOutputCol.Split(',');

            string strColumns = "";
       
            // Finds the Controls Id to be stored in the DataBase
            for (int v = 0; v < wordsCol.Length-1; v++)
            {
                strColumns=  strColumns + FindControlIdByName(wordsCol[v]) + ",";

            }
           
               
          
            // A matching name shows the message and skips every write; the message also keeps the
            // window open in the finally block.
            if (dr.HasRows)
            {
                errLabel.Text = "ERPCode Already Exist";
            }
            else if (ProductId != null && ProductId != "" && ProductId != "0")
            {
                // Update the record
                query = "update dbo.TARGETMASTER set Name = '" + txtName.Text.Replace("'", "''") +
                    "', DistributionLevel='" + ddlDistributionLevel.SelectedValue.ToString() + "', TargetOf = '" + ddlTargetOf.SelectedValue.ToString() +
                    "', Classification='" + ddlClassification.SelectedValue.ToString() + "', UOM='" + ddlUOM.SelectedValue.ToString() +
                    "', TargetType='" + ddlTargetType.SelectedValue.ToString() + "', ItemFilterApplicable='" + rbtlFilterApp.SelectedValue.ToString() +
                    "',DatePeriodType='" + rbtlPeriodType.SelectedValue.ToString() + "',OutputColumns='" + strColumns+
                    "', LastEditDate=getdate() where Id =" + QuoteSqlLiteral(ProductId);

                // The header fields come straight from the list selections; only the name has its
                // quotes doubled and the id is quoted.
                dmGen.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], query);

                if (Session["dgTargetDetails"] != null)
                {
                    // Detail rows are replaced wholesale: all rows of the target are deleted, then
                    // one row per entity and label is inserted from the session grid.
                    query = "Delete dbo.TARGETDetails Where TargetMasterId =" + QuoteSqlLiteral(ProductId);
                    dmGen.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], query);

                    // The labels in session line up with the grid's value columns: grid column j
                    // holds label month[j - 2].
                    strDateDiff = Session["strDateDiff"].ToString();

                    month = strDateDiff.Substring(0, strDateDiff.Length - 1).Split(',');

                    DTable = (DataTable)Session["dgTargetDetails"];

                    // Grid columns are Name, Total, one per label, and BrandId last, so j covers
                    // the label columns only. For 3 labels the table has 6 columns, j runs 2 to 4,
                    // monthIndex 0 to 2, and the last column gives the entity id.
                    for (i = 0; i <= DTable.Rows.Count - 1; i++)
                    {
                        int monthIndex = 0;
                        for (int j = 2; j < DTable.Columns.Count - 1; j++)
                        {
                            // The text after '}' is the label. {0}Target gives Target, which
                            // stores the text-box period; any other label gets "01-" in front and
                            // is parsed as the first day of its month, and the row ends on the
                            // last day of that month.
                            string strMonth = month[monthIndex].ToString().Substring(month[monthIndex].ToString().IndexOf('}') + 1);

                            string strValue = DTable.Rows[i][j].ToString();
                            string strItem = DTable.Rows[i][DTable.Columns.Count - 1].ToString();

                            if (strMonth == "Target")
                            {
                                // Parsed with the server's current culture, the same way
                                // FillDataGrid reads these boxes.
                                FromDate = DateTime.Parse(txtFromDt.Text);
                                ToDate = DateTime.Parse(txtToDt.Text);
                            }
                            else
                            {
                                string strDateFrom = "01-" + strMonth;
                                FromDate = DateTime.Parse(strDateFrom);
                                ToDate = FromDate.AddMonths(1).AddDays(-1);
                            }
                            string my = DTable.Rows[i][1].ToString();
                            // A row whose Total text is 0 is not saved at all; inside a saved row
                            // a blank cell is stored as 0 and any other cell text goes into the
                            // statement as it is.
                            if (my != "0")
                            {
                                if (strValue != "")
                                {
                                    query = "Insert Into TARGETDETAILS values (" + QuoteSqlLiteral(ProductId) + ",'" + strItem + "','" + FromDate.ToString("dd/MMM/yyyy") + "','" + ToDate.ToString("dd/MMM/yyyy") + "'," + strValue + ")";
                                }
                                else
                                {
                                    query = "Insert Into TARGETDETAILS values (" + QuoteSqlLiteral(ProductId) + ",'" + strItem + "','" + FromDate.ToString("dd/MMM/yyyy") + "','" + ToDate.ToString("dd/MMM/yyyy") + "',0)";
                                }
                                dmGen.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], query);
                            }

                            monthIndex = monthIndex + 1;
                        }
                    }

                }

                //****************Group Applicability******delete all and then if new group is being applied it can be saved after that****


                if (Session["dgTargetDetails"] != null)
                {

                    // Filter rows are also deleted and rebuilt only when a grid is stored; with no
                    // stored grid the saved filters stay as they were.
                    query = "Delete dbo.TargetFilterApplicability Where TargetMasterId =" + QuoteSqlLiteral(ProductId);
                    dmGen.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], query);

                    // Included criteria
                    for (int p = 0; p <= drFilter.GetUpperBound(0); p++)
                    {
                        // For one GroupID each value becomes ''value'', joined by a comma and
                        // space; inside the outer SQL literal the doubled quotes store 'a', 'b',
                        // which is the form Page_Load parses back. One TargetFilterApplicability
                        // row per group is written, with true for include.
                        DataRow[] dr1 = newDataTable.Select("GroupID = '" + drFilter[p][0].ToString() + "'", "Name ASC");
                        for (i = 0; i <= dr1.GetUpperBound(0); i++)
                        {
                            strfilterValue = strfilterValue + "''" + dr1[i][2].ToString().Replace("'", "''") + "'', ";
                            strFilterId = dr1[i][0].ToString();
                        }

                        if (strfilterValue != "")
                        {
                            query = "Insert Into TargetFilterApplicability values (" + QuoteSqlLiteral(ProductId) + ",'" + strFilterId + "','" + strfilterValue + "','true')";
                            dmGen.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], query);

                            // The accumulators are reset after each write; every group has at
                            // least one row, so a write always happens and nothing carries into
                            // the next group.
                            strfilterValue = "";
                            strFilterId = "";
                        }
                    }

                    // Excluded criteria
                    for (int p = 0; p <= drFilterEx.GetUpperBound(0); p++)
                    {
                        // Excluded values are written the same way, with false as the Include
                        // flag.
                        DataRow[] drNeg = newDataTableEx.Select("GroupID = '" + drFilterEx[p][0].ToString() + "'", "Name ASC");
                        for (i = 0; i <= drNeg.GetUpperBound(0); i++)
                        {
                            strfilterValue = strfilterValue + "''" + drNeg[i][2].ToString().Replace("'", "''") + "'', ";
                            strFilterId = drNeg[i][0].ToString();
                        }

                        if (strfilterValue != "")
                        {
                            query = "Insert Into TargetFilterApplicability values (" + QuoteSqlLiteral(ProductId) + ",'" + strFilterId + "','" + strfilterValue + "','false')";
                            dmGen.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], query);

                            strfilterValue = "";
                            strFilterId = "";
                        }
                    }
                }
            }
            else
            {
                // Insert the record

                query = "Insert Into TARGETMASTER Values('" + txtName.Text.Replace("'", "''") + "','" + ddlDistributionLevel.SelectedValue.ToString() + "','" + ddlTargetOf.SelectedValue.ToString() +
                    "','" + ddlClassification.SelectedValue.ToString() + "','" + ddlUOM.SelectedValue.ToString() + "','" + ddlTargetType.SelectedValue.ToString() + "','" + rbtlFilterApp.SelectedValue.ToString() +
                    "','" + rbtlPeriodType.SelectedValue.ToString() + "','"+ strColumns+ "',getdate(),getdate())";

                // The eleven values are listed without column names, so they must follow the
                // table's column order, ending with two getdate() timestamps. The text of
                // ReturnNewId's result becomes the new target id for the detail and filter rows.
                ProductId = dmGen.ReturnNewId(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], query).ToString();
               

                // Same grid-to-details and criteria-to-filters loops as the update path, without
                // deletes because the target is new, and with the id written unquoted.
                if (Session["dgTargetDetails"] != null)
                {
                    strDateDiff = Session["strDateDiff"].ToString();

                    month = strDateDiff.Substring(0, strDateDiff.Length - 1).Split(',');

                    DTable = (DataTable)Session["dgTargetDetails"];

                    for (i = 0; i <= DTable.Rows.Count - 1; i++)
                    {
                        int monthIndex = 0;
                        for (int j = 2; j < DTable.Columns.Count - 1; j++)
                        {

                            string strMonth = month[monthIndex].ToString().Substring(month[monthIndex].ToString().IndexOf('}') + 1);

                            string strValue = DTable.Rows[i][j].ToString();
                            string strItem = DTable.Rows[i][DTable.Columns.Count - 1].ToString();

                            if (strMonth == "Target")
                            {
                                FromDate = DateTime.Parse(txtFromDt.Text);
                                ToDate = DateTime.Parse(txtToDt.Text);
                            }
                            else
                            {
                                string strDateFrom = "01-" + strMonth;
                                FromDate = DateTime.Parse(strDateFrom);
                                ToDate = FromDate.AddMonths(1).AddDays(-1);
                            }

                            string my = DTable.Rows[i][1].ToString();
                            

                            if (my != "0")
                            {
                               
                                if (strValue != "")
                                {
                                    query = "Insert Into TARGETDETAILS values (" + ProductId + ",'" + strItem + "','" + FromDate.ToString("dd/MMM/yyyy") + "','" + ToDate.ToString("dd/MMM/yyyy") + "'," + strValue + ")";
                                }
                                else
                                {
                                    query = "Insert Into TARGETDETAILS values (" + ProductId + ",'" + strItem + "','" + FromDate.ToString("dd/MMM/yyyy") + "','" + ToDate.ToString("dd/MMM/yyyy") + "',0)";
                                }
                                dmGen.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], query);
                            }

                            monthIndex = monthIndex + 1;
                        }
                    }

                    // net group applicability insert ------------------------
                    for (int p = 0; p <= drFilter.GetUpperBound(0); p++)
                    {
                        DataRow[] dr1 = newDataTable.Select("GroupID = '" + drFilter[p][0].ToString() + "'", "Name ASC");
                        for (i = 0; i <= dr1.GetUpperBound(0); i++)
                        {
                            strfilterValue = strfilterValue + "''" + dr1[i][2].ToString().Replace("'", "''") + "'', ";
                            strFilterId = dr1[i][0].ToString();
                        }

                        if (strfilterValue != "")
                        {
                            query = "Insert Into TargetFilterApplicability values (" + ProductId + ",'" + strFilterId + "','" + strfilterValue + "','true')";
                            dmGen.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], query);

                            strfilterValue = "";
                            strFilterId = "";
                        }
                    }

                    // Negative logics  -----------start
                    for (int p = 0; p <= drFilterEx.GetUpperBound(0); p++)
                    {
                        DataRow[] drNeg = newDataTableEx.Select("GroupID = '" + drFilterEx[p][0].ToString() + "'", "Name ASC");
                        for (i = 0; i <= drNeg.GetUpperBound(0); i++)
                        {
                            strfilterValue = strfilterValue + "''" + drNeg[i][2].ToString().Replace("'", "''") + "'', ";
                            strFilterId = drNeg[i][0].ToString();
                        }

                        if (strfilterValue != "")
                        {
                            query = "Insert Into TargetFilterApplicability values (" + ProductId + ",'" + strFilterId + "','" + strfilterValue + "','false')";
                            dmGen.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], query);

                            strfilterValue = "";
                            strFilterId = "";
                        }
                    }
                    // net group applicability insert ------------------------------

                }





            }

        }
        catch (Exception ex)
        {
            // Any failure shows the exception message and logs the last SQL text that was built.
            errLabel.Text = ex.Message;
            exp.WriteToLog("TargetDetails Error Query ", query);
        }
        finally
        {
            if (dr != null)
            {
                dr.Close();
            }
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }

            // Refresh the parent window after the update
            if (errLabel.Text == "")
            {
                // Runs only when errLabel is empty: clicks btnSelectedRecord in the opening
                // window, then closes this pop-up.
                Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
            }
        }
    }

    private void btnCancel_Click(object sender, System.EventArgs e)
    {
        // Closes the pop-up by script and drops the saved before-values; nothing is written.
        Response.Write("<script language='javascript'> {self.close();} </script>");
        Session.Remove("valuesBeforeOperation");
    }

    public void btnDelete_Click(object sender, System.EventArgs e)
    {

        Session["ErrorLocation"] = "Error in DistributorDetails.aspx.cs :fillCombo()";

        Session["ErrorPosition"] = "Before OdbcConnection()";
        // Deletes the target with three parameterised statements on its own connection: filter
        // rows, then detail rows, then the header, so dependent rows go before the header row.
        // Only OdbcException is caught and logged; on success the opener is refreshed and the
        // pop-up closes, on failure it stays open.
        OdbcConnection con = new OdbcConnection(strConn);
        OdbcCommand cm = new OdbcCommand();
        try
        {
            con.Open();

            cm.Connection = con;

            strSql = "DELETE FROM TargetFilterApplicability WHERE TargetMasterID= ?";

            cm.CommandText = strSql;
            cm.Parameters.Clear();
            cm.Parameters.AddWithValue("@TargetMasterID", Request.QueryString["Id"] ?? "");
            cm.ExecuteNonQuery();

            strSql = "DELETE FROM TargetDetails WHERE TargetMasterID= ?";

            cm.CommandText = strSql;
            cm.Parameters.Clear();
            cm.Parameters.AddWithValue("@TargetMasterID", Request.QueryString["Id"] ?? "");
            cm.ExecuteNonQuery();

            strSql = "DELETE FROM TargetMaster WHERE ID= ?";

            cm.CommandText = strSql;
            cm.Parameters.Clear();
            cm.Parameters.AddWithValue("@ID", Request.QueryString["Id"] ?? "");
            cm.ExecuteNonQuery();

            Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");

            Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");

        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("TargetDetails.aspx.cs :btnDelete_Click()" , ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }

    }

    #endregion

    #region AreaTreeCode
    protected void btnAddArea_Click1(object sender, EventArgs e)
    {
        
    }
    #endregion

    //Target Table


    protected void btnFillTarget_Click(object sender, EventArgs e)
    {
        // Builds a fresh grid from the current form: shows save, delete, cancel and paging,
        // restores the month columns trimmed during Page_Load, clears the stored grid and labels
        // so FillDataGrid queries again, returns to page 0 and locks the dates.
        btnUpdate.Visible = true;
        btnDelete.Visible = true;
        btnCancel.Visible = true;
        DataGridNavigator2.Visible = true;
        DataGridNavigator1.Visible = true;
        DataGridNavigator3.Visible = true;

        

        if (Session["dgTargetDetails"] != null)
        {
            // Appends 12 - month.Length copies of the column at month.Length + 2, so the removal
            // loop in FillDataGrid, which takes that many columns at that index, has them to
            // remove; with 3 labels, 9 columns are appended. month was set by Page_Load's
            // FillDataGrid in this request.
            for (int mLength = month.Length; mLength < 12; mLength++)
            {
                int BOundLocation = month.Length + 2;
                dgTargetDetails.Columns.Add(dgTargetDetails.Columns[BOundLocation]);
            }
        }

        if (Session["strDateDiff"] != null)
        {
            // Clearing strDateDiff and dgTargetDetails in session sends FillDataGrid down its
            // query path instead of reusing the stored table.
            strDateDiff = Session["strDateDiff"].ToString();

            month = strDateDiff.Substring(0, strDateDiff.Length - 1).Split(',');

            Session["strDateDiff"] = null;
            month = null;
            strDateDiff = "";
            strArrayMonth = null;
            Session["DistTargetPgIndex"] = 0;
            Session["dgTargetDetails"] = null;

            dgTargetDetails.DataSource = null;
            dgTargetDetails.DataBind();


        }
        FillDataGrid();

        int j = 0;
        dgTargetDetails.CurrentPageIndex = j;
        dgTargetDetails.DataBind();
        
        txtFromDt.Enabled = false;
        txtToDt.Enabled = false;
    }

    private string getWhereClauseFromCriteria()
    {
        // Turns the session criteria into extra SQL conditions: " and <ID column> in (...)" per
        // included group and " and <ID column> not in (...)" per excluded group, kept only when
        // the target table has a matching column. For example group DISTRIBUTOR with values a and
        // b gives " and DISTRIBUTORID in ('a', 'b') ". The result is empty when no group matches.
        DataRow[] drFilter = null;
        DataRow[] drFilterEx = null;
        int i;
        int k, p;
        string query = "";
        string q = "", q2;

        string strFilterid = "";
        string strColumnNames = "";

        string[] strArrayWith = { "GroupID" };

        
        //Positive filter

        newDataTable = (DataTable)Session["grpList"];
        // If either session table is missing, its drFilter stays null and the loop below throws;
        // the calling builder's catch then returns an empty query.
        dataTable = (DataTable)Session["grpList"];

        if (dataTable != null)
        {
            dataTable = dataTable.DefaultView.ToTable(true, strArrayWith);
            drFilter = dataTable.Select(null, "GroupID ASC");
        }
        //Negetive filter
        newDataTableEx = (DataTable)Session["grpListEx"];
        dataTableEx = (DataTable)Session["grpListEx"];

        if (dataTableEx != null)
        {
            dataTableEx = dataTableEx.DefaultView.ToTable(true, strArrayWith);
            drFilterEx = dataTableEx.Select(null, "GroupID ASC");
        }

        //get column Names

        query = "SELECT SUBSTRING((SELECT COLUMN_NAME + ',' FROM INFORMATION_SCHEMA.COLUMNS  WHERE TABLE_NAME = N'" + targetTable + "' order by ORDINAL_POSITION FOR XML PATH('')),0,4000)";

        // q is the target table's column names joined with commas in ordinal order by FOR XML
        // PATH; the column tests below are substring checks against it.
        q = dmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], query);


        // Groups come from distinct GroupID values, so each has at least one row and q2 is never
        // empty when its trailing comma and space are cut.
        for (k = 0; k <= drFilter.GetUpperBound(0); k++)
        {
            q2 = "";
            DataRow[] newrow = newDataTable.Select("GroupID = '" + drFilter[k][0].ToString() + "'", "Name ASC");
            p = 0;
            while (p <= newrow.GetUpperBound(0))
            {
                q2 = q2 + QuoteSqlLiteral(newrow[p][2].ToString()) + ", ";

                // IndexOf returns 0 only when strFilterid starts with the group id wrapped in
                // double quotes; otherwise strFilterid takes the row's GroupID, the criteria
                // control id.
                i = strFilterid.IndexOf("\"" + drFilter[k][0].ToString() + "\"");
                if (i != 0)
                {
                    strFilterid = newrow[p][0].ToString();
                }

                p = p + 1;
            }
            
            // Both branch criteria map to a BRANCHID column in the target table.
            if(strFilterid=="DISTBRANCH")
            {
                strFilterid = "BRANCH";
            }
            if (strFilterid == "CUSTBRANCH")
            {
                strFilterid = "BRANCH";
            }

            // A group whose id text does not occur in the column list adds no condition, so that
            // filter has no effect for this classification.
            if(q.Contains(strFilterid))
            {
                strColumnNames = strColumnNames + " and " + strFilterid + "ID in (" + q2.Substring(0, q2.Length - 2) + ") ";
            }
            
        }

        // Filter not in -------------- start

        for (k = 0; k <= drFilterEx.GetUpperBound(0); k++)
        {
            // Excluded groups go through the same steps and produce not in conditions.
            q2 = "";
            DataRow[] newrow = newDataTableEx.Select("GroupID = '" + drFilterEx[k][0].ToString() + "'", "Name ASC");
            p = 0;
            while (p <= newrow.GetUpperBound(0))
            {
                q2 = q2 + QuoteSqlLiteral(newrow[p][2].ToString()) + ", ";

                i = strFilterid.IndexOf("\"" + drFilterEx[k][0].ToString() + "\"");
                if (i != 0)
                {
                    strFilterid = newrow[p][0].ToString();
                }

                p = p + 1;
            }

            if (strFilterid == "DISTBRANCH")
            {
                strFilterid = "BRANCH";
            }
            if (strFilterid == "CUSTBRANCH")
            {
                strFilterid = "BRANCH";
            }

            if (q.Contains(strFilterid))
            {
                strColumnNames = strColumnNames + " and " + strFilterid + "ID not in (" + q2.Substring(0, q2.Length - 2) + ") ";
            }
         }
       // Filter not in ----------- end

        return strColumnNames;

    }
    // Query that lists all entities of the classification with an empty target
    private string CreateAddNewQuery(string Name, int Type, string DistId, string Year, string strDiv)
    {
        // Query for a new or switched-type grid: every distinct non-empty entity of targetTable
        // that passes targetCriteriaClause and the session criteria, with Target 0 and label
        // {0}Target. In whole-period mode that label matches month[0], so LoadFromDB writes 0 in
        // the Target column; in month-wise mode it matches no label, so the month cells stay blank
        // and Total is 0.
        try
        {
            string criteria = getWhereClauseFromCriteria();
            
            // targetCriteriaClause is followed directly by the column test, so it has to be "
            // where " or a clause that ends where another condition can follow.
            strQuery = " select distinct " + targetTable + "." + targetColName + " Name," + targetTable + "." + targetColId + " id, 0 as Target " +
                        ", '' as Year, '{0}Target' as Month, '' displayorder " + 
                        " from " + targetTable + " " + targetCriteriaClause + " " + targetColName +" is not null and " + targetColName + " !='' " + criteria +
                        " order by Name,[month]";

            return strQuery;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("TargetDetails.aspx.cs :CreateAddNewQuery()", ex.ToString());
            // An empty string tells FillDataGrid to skip loading.
            return "";
        }
    }

    private string CreateQuery(string Name, int Type, string DistId, string Year, string strDiv)
    {
        try
        {
            // Edit-mode query made of two statements joined by ';', which LoadFromDB reads in
            // turn: first the saved amounts of this classification and target type between the
            // text-box dates, joined to pdate on each detail's FromDate, then every other entity
            // of targetTable with Target 0.
            string query = "";        
            string criteria = getWhereClauseFromCriteria();

                // Month-wise mode rebuilds each label as the text before '-' in pdate.MonthYear,
                // then '-', then the year of FromDate; a saved amount reaches a grid cell only
                // when this text equals a label in month.
                if (rbtlPeriodType.SelectedValue == "0")
                {                
                query = "select distinct " + targetTable + "." + targetColName + " Name," + targetTable + "." + targetColId + " id, Target" +
                        ", YEAR(fromdate) as [YEAR], SUBSTRING(pdate.MonthYear,0,charindex('-',pdate.MonthYear)) + '-' +cast(YEAR(fromdate) as varchar) as [MONTH], '' DISPLAYORDER " +
                        " from TargetMaster, TargetDetails, " + targetTable + ", pdate " +
                        " where TargetMaster.ID = TargetDetails.TargetMasterId AND targetdetails.Fromdate >=" + QuoteSqlLiteral(txtFromDt.Text) + " and targetdetails.Todate<=" + QuoteSqlLiteral(txtToDt.Text) + " " +
                        " AND targetdetails.Fromdate =pdate.[date] " +
                        " and TARGETTYPE = " + Type + " " +
                        " and EntityID = " + targetTable + "." + targetColId + " " +
                        "   and CLASSIFICATION='" + Name + "'";
                if (Request.QueryString["ID"] != null && Request.QueryString["ID"] != "")
                {
                    query = query + " And TargetMaster.Id = " + QuoteSqlLiteral(Request.QueryString["ID"].ToString());
                }

                    // LoadFromDB pairs the c-th record of an entity with the c-th label, so each
                    // entity's saved records have to arrive in the same order as month and without
                    // gaps.
                    query = query + criteria + " order by Name,[month] ; " +
                " select distinct " + targetTable + "." + targetColName + " Name," + targetTable + "." + targetColId + " id, 0 as Target , '' as Year, '' as Month, '' displayorder ";
                    
                // The second statement takes entities whose id is not among the EntityIDs saved
                // for this classification and type, and for this target when an ID is given, then
                // applies the division filter and the criteria. Its blank month matches no label,
                // so those rows show empty cells and Total 0.
                query = query + " from " + targetTable + " " + targetCriteriaClause + " " +
                    targetColName +" is not null and "+ targetColName + " !='' and " + targetColId + " Not in (select EntityID from TargetMaster, TargetDetails where TargetMaster.ID = " +
                    "TargetDetails.TargetMasterId and CLASSIFICATION='" + Name + "' and TARGETTYPE = " + Type;

                    if (Request.QueryString["ID"] != null && Request.QueryString["ID"] != "")
                    {
                        query = query + " And TargetMaster.Id = " + QuoteSqlLiteral(Request.QueryString["ID"].ToString());
                    }

                query = query + " ) " + strDiv + criteria;
                query = query + " order by Name,[month]";
                }
                else
                {
                 // Whole-period mode tags every saved row with {0}Target, so an entity's saved
                 // amount fills its single Target column.
                 query = "select distinct " + targetTable + "." + targetColName + " Name," + targetTable + "." + targetColId + " id, Target" +
                        ", '' as [YEAR],  '{0}Target' as [MONTH], '' DISPLAYORDER " +
                        " from TargetMaster, TargetDetails, " + targetTable + ", pdate " +
                        " where TargetMaster.ID = TargetDetails.TargetMasterId AND targetdetails.Fromdate >=" + QuoteSqlLiteral(txtFromDt.Text) + " and targetdetails.Todate<=" + QuoteSqlLiteral(txtToDt.Text) + " " +
                        " AND targetdetails.Fromdate =pdate.[date] " +
                        " and TARGETTYPE = " + Type + " " +
                        " and EntityID = " + targetTable + "." + targetColId + " " +
                        "   and CLASSIFICATION='" + Name + "'";
                if (Request.QueryString["ID"] != null && Request.QueryString["ID"] != "")
                {
                    query = query + " And TargetMaster.Id = " + QuoteSqlLiteral(Request.QueryString["ID"].ToString());
                }
                    query = query + criteria + " order by Name,[month]; " +
                    " select distinct " + targetTable + "." + targetColName + " Name," + targetTable + "." + targetColId + " id, 0 as Target , '' as Year, '' as Month, '' displayorder ";

                    query = query + " from " + targetTable + " " + targetCriteriaClause + " " +
                        targetColName + " is not null and " + targetColName + " !='' and  " + targetColId  + " Not in (select EntityID " +
                        "from TargetMaster, TargetDetails where TargetMaster.ID = TargetDetails.TargetMasterId and CLASSIFICATION='" + Name + "' and TARGETTYPE = " + Type;

                    if (Request.QueryString["ID"] != null && Request.QueryString["ID"] != "")
                    {
                        query = query + " And TargetMaster.Id = " + QuoteSqlLiteral(Request.QueryString["ID"].ToString());
                    }

                    query = query + " ) " + strDiv + criteria;
                    
                    query = query + " order by Name,[month]";

                }
            
            return query;
        }
        catch (Exception Excp)
        {
            exp.WriteToLog("TargetDetails.aspx.cs :CreateQuery()", Excp.ToString());
            return "";
        }
    }

    private string CreateClearQuery(string Name, int Type, string DistId, string Year, string strDiv)
    {
        try
        {
            // Blank grid for Clear Target that ignores saved amounts and criteria: Total gives one
            // "Total" row with id 0, any other classification gives each non-empty entity of
            // targetTable, grouped by name and id, with Target 0. Month-wise forms carry an empty
            // month and leave cells blank; whole-period forms use {0}Target, so the Target column
            // shows 0.
            string query = "";

            if (ddlClassification.SelectedItem.ToString() == "Total")
            {
                if (rbtlPeriodType.SelectedValue == "0")
                {
                    query = "select distinct 'Total' Name,0 id,0 as Target,'' as [YEAR], '' as [MONTH], '' DISPLAYORDER   ";
                }
                else
                {
                    query = " select distinct 'Total' Name,0 Id, 0 as Target ,'' as [YEAR],'{0}Target' as [MONTH], '' DISPLAYORDER  ";
                }
            }
            else
            {
                if (rbtlPeriodType.SelectedValue == "0")
                {
                    query = query + "  select distinct " + targetTable + "." + targetColName + " Name," + targetTable + "." + targetColId + " id, 0 as Target " +
                        ", '' as Year, '' as Month, '' displayorder ";

                    query = query + " from " + targetTable + " " + targetCriteriaClause + " " +
                       targetColName + " is not null and " + targetColName + " !='' ";
                }
                else
                {
                    query = query + "  select distinct " + targetTable + "." + targetColName + " Name," + targetTable + "." + targetColId + " id, 0 as Target " +
                        ", '' as Year,  '{0}Target' as Month, '' displayorder ";

                    query = query + " from " + targetTable + " " + targetCriteriaClause + " " +
                       targetColName + " is not null and " + targetColName + " !='' ";
                }
            }
            if (ddlClassification.SelectedItem.ToString() != "Total")
            {
            // The division filter and grouping apply only to the entity query; the Total query
            // stays a bare select.
            query += strDiv;
            query = query + " group by " + targetTable + "." + targetColName + "," + targetTable + "." + targetColId + "  order by Name,[month]";
            }
            

            return query;
        }
        catch (Exception Excp)
        {
            exp.WriteToLog("TargetDetails.aspx.cs :CreateQuery()", Excp.ToString());
            return "";
        }
    }


    /// <summary>
    /// Rebuilds or rebinds dgTargetDetails. It first derives the labels from the text-box dates and
    /// the target table settings for the chosen classification; then, with no stored grid, it
    /// queries and pivots fresh data, otherwise it rebinds the stored table. Either way it removes
    /// the unused month columns, writes the month headers and stores the bound table in session.
    /// </summary>
    private void FillDataGrid()
    {
        try
        {
            DataView ds = new DataView();
            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

            
            // Parsed with the server culture from the dd-MMM-yyyy text; an entry that does not
            // parse throws to the outer catch, which only logs.
            DateTime FromDate = DateTime.Parse(txtFromDt.Text);
            DateTime ToDate = DateTime.Parse(txtToDt.Text);

            if (rbtlPeriodType.SelectedValue == "1")
            {
                // Whole-period mode uses the single label {0}Target, shown as Target once the part
                // up to '}' is cut.
                strDateDiff = "{0}Target,";
                month = strDateDiff.Substring(0, strDateDiff.Length - 1).Split(',');
            }
            else
            {
                // Month-wise mode reads the distinct MonthYear values of pdate between the dates,
                // joined with commas by FOR XML PATH; dropping the trailing comma and splitting
                // gives one label per value. An empty result makes Substring throw into the outer
                // catch.
                strQuery = "SELECT SUBSTRING((SELECT distinct monthyear + ',' FROM pdate where date>='" + FromDate.ToString("dd/MMM/yyyy") + "' and date<='" + ToDate.ToString("dd/MMM/yyyy") + "'  FOR XML PATH('')),0,200000)";
                strDateDiff = dmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                month = strDateDiff.Substring(0, strDateDiff.Length - 1).Split(',');

            }

            // The labels go to session so btnUpdate_Click can map grid columns to dates and later
            // postbacks can rebuild month.
            Session["strDateDiff"] = strDateDiff;
           

            string[] words;
            string strCriteriaOutput = "";
            //For Target setup only
            if (ddlClassification.SelectedValue.ToString() != "Total")
            {
                // The TargetClassification row supplies table, name column, id column and an
                // optional clause joined by commas; a clause holding a comma of its own would be
                // cut at that comma by the split.
                strQuery = "select tablename +','+columnname+','+columnid +','+isnull(criteriaclause,'') from TargetClassification where controlid='" + ddlClassification.SelectedValue.ToString() + "'";
                strCriteriaOutput = dmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                words = strCriteriaOutput.Split(',');
                targetTable = words[0];
                targetColName = words[1];
                targetColId = words[2];
                targetCriteriaClause = words[3];

                // An empty clause becomes " where " so the builders can append their first
                // condition directly.
                if (targetCriteriaClause == "")
                {
                    targetCriteriaClause = " where ";
                }

                // AREAIDKEY and USERIDKEY placeholders in the clause are replaced with the user's
                // area id and login id from session.
                if (targetCriteriaClause.Contains("AREAIDKEY"))
                {
                    targetCriteriaClause = targetCriteriaClause.Replace("AREAIDKEY",strAreaId);               
                }
                if(targetCriteriaClause.Contains("USERIDKEY"))
                {
                    targetCriteriaClause = targetCriteriaClause.Replace("USERIDKEY",strLoginId);                
                }
            }

            year = (String)Session["year"];
            // FYear is passed to LoadFromDB, which parses it as an integer.
            String fYear = (String)Session["FYear"];

            if (Session["dgTargetDetails"] == null)
            {
                if (ddlClassification.SelectedItem.ToString() == "Total")
                {
                    string query1 = "";
                    if (Request.QueryString["ID"] != "")
                    {
                        // Total in edit mode: if the period type still matches the saved one, the
                        // saved totals load month by month or as one Target value; otherwise a
                        // single zero Total row is shown. CurrDatePeriodType is set when the
                        // record was loaded, and without it ToString throws into the outer catch.
                        if (rbtlPeriodType.SelectedValue == Session["CurrDatePeriodType"].ToString())
                        {
                            if (rbtlPeriodType.SelectedValue == "0")
                            {
                                query1 = "select distinct 'Total' Name,0 id, Target" +
                               ", year(fromdate) as [YEAR], SUBSTRING(pdate.MonthYear,0,charindex('-',pdate.MonthYear))  + '-' +cast(YEAR(fromdate) as varchar) as [MONTH], '' DISPLAYORDER " +
                               " from TargetMaster, TargetDetails, PItem, pdate where TargetMaster.ID = TargetDetails.TargetMasterId AND targetdetails.Fromdate >='" + FromDate.ToString("dd/MMM/yyyy") + "' and targetdetails.Todate<='" + ToDate.ToString("dd/MMM/yyyy") + "' " +
                               " AND targetdetails.Fromdate =pdate.[date]  ";

                                if (Request.QueryString["ID"] != null && Request.QueryString["ID"] != "")
                                {
                                    query1 = query1 + " And TargetMaster.Id = " + QuoteSqlLiteral(Request.QueryString["ID"].ToString());
                                }

                                query1 = query1 + " order by month";
                            }
                            else
                            {
                                query1 = "select distinct 'Total' Name,0 id, Target" +
                               ", year(fromdate) as [YEAR], '{0}Target' as [MONTH], '' DISPLAYORDER " +
                               " from TargetMaster, TargetDetails, PItem, pdate where TargetMaster.ID = TargetDetails.TargetMasterId AND targetdetails.Fromdate >='" + FromDate.ToString("dd/MMM/yyyy") + "' and targetdetails.Todate<='" + ToDate.ToString("dd/MMM/yyyy") + "' " +
                               " AND targetdetails.Fromdate =pdate.[date]  ";

                                if (Request.QueryString["ID"] != null && Request.QueryString["ID"] != "")
                                {
                                    query1 = query1 + " And TargetMaster.Id = " + QuoteSqlLiteral(Request.QueryString["ID"].ToString());
                                }

                                query1 = query1 + " order by month";
                            }
                        }
                        else
                        {
                            query1 = " select distinct 'Total' Name,0 Id, 0 as Target ,'' as [YEAR],'{0}Target' as [MONTH], '' DISPLAYORDER  ";
                        }
                    }
                    else
                    {
                        query1 = " select distinct 'Total' Name,0 Id, 0 as Target ,'' as [YEAR],'{0}Target' as [MONTH], '' DISPLAYORDER  ";
                    }

                    if (query1 != "")
                    {
                        // LoadFromDB compares records against strArrayMonth, so it gets the
                        // current labels first.
                        strArrayMonth = month;
                        ds = LoadFromDB(query1, connectionString, fYear, month.Length);
                        dgTargetDetails.DataSource = ds.Table;
                        Session["ErrorPosition"] = "After select query";


                        // The grid is laid out for 12 label columns at indexes 2 to 13; removing
                        // the column at month.Length + 2 once per unused label drops the surplus.
                        // With 3 labels, 9 removals at index 5 take away the columns for labels 4
                        // to 12.
                        for (int mLength = month.Length; mLength < 12; mLength++)
                        {
                            int BOundLocation = month.Length + 2;
                            dgTargetDetails.Columns.Remove(dgTargetDetails.Columns[BOundLocation]);
                        }


                    }

                    dgTargetDetails.DataBind();
                    int monthHeader = 0;
                    int locationHeader = 0;

                    // Column k + 1 gets label k as its header, with everything up to '}' cut off,
                    // so {0}Target displays as Target.
                    for (int mLength = 1; mLength <= month.Length; mLength++)
                    {
                        monthHeader = mLength + 1;
                        locationHeader = mLength - 1;

                        dgTargetDetails.Columns[monthHeader].HeaderText = month[locationHeader].ToString().Substring(month[locationHeader].ToString().IndexOf('}') + 1);
                    }
                    dgTargetDetails.DataBind();

                    // DataSource is the DataTable from ds.Table; that table is what later
                    // postbacks rebind and btnUpdate_Click saves.
                    Session["dgTargetDetails"] = dgTargetDetails.DataSource;
                }
                else
                {
                    Session["ErrorLocation"] = "Error in TargetDetails.aspx.cs :FillDataGrid()";
                    Session["ErrorPosition"] = "Before select query";
                    try
                    {   
                        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

                        //******Replace the Double Quotes to Single Quotes for Division Filterchange******
                        if (Session["ItemClassificationCriteria"].ToString() != "")
                        {
                            // Double quotes in the session criterion become single quotes before
                            // it is appended as an extra and-condition.
                            strDivision = " and " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'");
                        }

                        if (Request.QueryString["ID"] != "")
                        {
                            // The same period type as saved loads the saved amounts through
                            // CreateQuery; a switched type or add mode uses CreateAddNewQuery for
                            // a zero grid. On the placeholder item Convert.ToInt32 throws, and the
                            // inner catch handles only OdbcException, so the outer catch gets it.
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
                        // An empty query means the builder failed; the grid is then bound without
                        // new data and without removing columns.
                        if (query != "")
                        {                            
                            strArrayMonth = month;
                            ds = LoadFromDB(query, connectionString, fYear, month.Length);
                            dgTargetDetails.DataSource = ds.Table;
                            Session["ErrorPosition"] = "After select query";

                            for (int mLength = month.Length; mLength < 12; mLength++)
                            {
                                int BOundLocation = month.Length + 2;
                                dgTargetDetails.Columns.Remove(dgTargetDetails.Columns[BOundLocation]);
                            }
                        }
                        dgTargetDetails.DataBind();

                        int monthHeader = 0;
                        int locationHeader = 0;

                        for (int mLength = 1; mLength <= month.Length; mLength++)
                        {
                            monthHeader = mLength + 1;
                            locationHeader = mLength - 1;

                            dgTargetDetails.Columns[monthHeader].HeaderText = month[locationHeader].ToString().Substring(month[locationHeader].ToString().IndexOf('}') + 1);
                        }
                        dgTargetDetails.DataBind();

                        Session["dgTargetDetails"] = dgTargetDetails.DataSource;
                    }
                    catch (OdbcException Excp)
                    {
                        exp.WriteToLog("TargetDetails.aspx.cs :FillDataGrid()", Excp.ToString());
                    }
                }
            }
            else
            {
                // Stored-grid path: the labels come back from session and the stored table is
                // rebound without any database call.
                strDateDiff = Session["strDateDiff"].ToString();

                month = strDateDiff.Substring(0, strDateDiff.Length - 1).Split(',');

                dgTargetDetails.DataSource = (DataTable)Session["dgTargetDetails"];
                for (int mLength = month.Length; mLength < 12; mLength++)
                {
                    int BOundLocation = month.Length + 2;
                    dgTargetDetails.Columns.Remove(dgTargetDetails.Columns[BOundLocation]);
                }

                int monthHeader = 0;
                int locationHeader = 0;

                for (int mLength = 1; mLength <= month.Length; mLength++)
                {
                    monthHeader = mLength + 1;
                    locationHeader = mLength - 1;

                    dgTargetDetails.Columns[monthHeader].HeaderText = month[locationHeader].ToString().Substring(month[locationHeader].ToString().IndexOf('}') + 1);
                }


                // Only a positive stored page index is applied here; the paging handlers set
                // CurrentPageIndex themselves, which covers a return to page 0.
                int pgIndex = Convert.ToInt32(Session["DistTargetPgIndex"]);

                if (pgIndex > 0)
                {
                    dgTargetDetails.CurrentPageIndex = pgIndex;
                }
                dgTargetDetails.DataBind();

                Session["dgTargetDetails"] = dgTargetDetails.DataSource;
            }

        }
        catch (Exception Excp)
        {
            exp.WriteToLog("TargetDetails.aspx.cs :CreateQuery()" , Excp.ToString());
            exp.WriteToLog("TargetDetails Error Query ", query);
        }
    }

    // Navigator Rotuine To Navigate Through Columns
   
    public void DataGridNavigator3_Command(Object sender, CommandEventArgs e)
    {
        // Sets the requested page, re-appends the month columns Page_Load's FillDataGrid removed,
        // and stores the page index for FillDataGrid to apply. The page count, the items shown and
        // their product under Pages are read from the grid as bound before this page change.
        dgTargetDetails.CurrentPageIndex = (int)e.CommandArgument;

        for (int mLength = month.Length; mLength < 12; mLength++)
        {
            int BOundLocation = month.Length + 2;
            dgTargetDetails.Columns.Add(dgTargetDetails.Columns[BOundLocation]);
        }

        Session["DistTargetPgIndex"] = dgTargetDetails.CurrentPageIndex;
        Session["DistTargetPgCount"] = dgTargetDetails.PageCount;
        Session["OldDataSet"] = dgTargetDetails.Items.Count;
        PageCount = Convert.ToInt32(Session["DistTargetPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;

        FillDataGrid();
    }
    public void DataGridNavigator2_Command(Object sender, CommandEventArgs e)
    {
        // Same steps as DataGridNavigator3_Command, for the second navigator.
        dgTargetDetails.CurrentPageIndex = (int)e.CommandArgument;

        for (int mLength = month.Length; mLength < 12; mLength++)
        {
            int BOundLocation = month.Length + 2;
            dgTargetDetails.Columns.Add(dgTargetDetails.Columns[BOundLocation]);
        }

        Session["DistTargetPgIndex"] = dgTargetDetails.CurrentPageIndex;
        Session["DistTargetPgCount"] = dgTargetDetails.PageCount;
        Session["OldDataSet"] = dgTargetDetails.Items.Count;
        PageCount = Convert.ToInt32(Session["DistTargetPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;

        FillDataGrid();
    }
    public void DataGridNavigator1_Command(Object sender, CommandEventArgs e)
    {
        // Same steps as DataGridNavigator3_Command, for the first navigator.
        dgTargetDetails.CurrentPageIndex = (int)e.CommandArgument;

        for (int mLength = month.Length; mLength < 12; mLength++)
        {
            int BOundLocation = month.Length + 2;
            dgTargetDetails.Columns.Add(dgTargetDetails.Columns[BOundLocation]);
        }

        Session["DistTargetPgIndex"] = dgTargetDetails.CurrentPageIndex;
        Session["DistTargetPgCount"] = dgTargetDetails.PageCount;
        Session["OldDataSet"] = dgTargetDetails.Items.Count;
        PageCount = Convert.ToInt32(Session["DistTargetPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;

        FillDataGrid();
    }

    protected void dgTargetDetails_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        // Any command other than Page opens InsertTarget.aspx in a small pop-up for one grid
        // entity: CommandArgument carries its id and CommandName its name, which is also kept in
        // session as TargetBrandName.
        if (e.CommandName != "Page")
        {

            BrandId = (String)e.CommandArgument;

            distId = "0";

            String Brand;
            Brand = "";
            String BrandName;
            BrandName = e.CommandName;
            Session["TargetBrandName"] = BrandName;
            String Item;

            // The target id is URL-encoded and its apostrophes become %27 because the URL is
            // placed inside a single-quoted script string; the other values are appended as they
            // are, with distId fixed at 0 and an empty CustName.
            Item = "InsertTarget.aspx?ID=" + HttpUtility.UrlEncode(Request.QueryString["ID"] ?? "").Replace("'", "%27") + "&ClassType=" + ddlClassification.SelectedItem.ToString() + "&ClassTypeId=" + BrandId + "&Year=" + (String)Session["Year"] 
            +"&TargetType=" + ddlTargetType.SelectedValue.ToString() + "&DB=SalesmanTarget&Field=SalesmanId&CustName=" + Brand + "&VendorID=" + distId+ "&UOM="+ddlUOM.SelectedItem;

            // The window opens blank at 430 by 225 pixels, then is sent to the URL and focused.
            String script1 = "<Script language=javascript>mywin=window.open('','insert','status=no,scrollbars=1," + "width=430,height=225,left=270,top=220');mywin.location.href='" + Item + "';mywin.focus();</script>";
            Response.Write(script1);
        }

    }

    protected void ddlDistributionLevel_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Rebinds TargetOf for the new level with the same mapping Page_Load uses: 1 gives id 1, 2
        // gives ids 1 to 3, 3 gives id 3, with a placeholder at the top.
        if (ddlDistributionLevel.SelectedValue.ToString() == "1")
        {
            query = "select 1 as id,controlname as name from REPORTCONTROLMASTER where controlid='DISTRIBUTOR' order by name";
        }

        if (ddlDistributionLevel.SelectedValue.ToString() == "2")
        {
            query = "select 1 as id,controlname as name from REPORTCONTROLMASTER where controlid='DISTRIBUTOR' union select 2 as id,controlname as name from REPORTCONTROLMASTER where controlid='SALESMAN' union " +
                "select 3 as id,controlname as name from REPORTCONTROLMASTER where controlid='PARTY' order by name";
        }

        if (ddlDistributionLevel.SelectedValue.ToString() == "3")
        {
            query = " select 3 as id,controlname as name from REPORTCONTROLMASTER where controlid='PARTY' order by name";
        }

        if (query != "")
        {
            ddlTargetOf.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlTargetOf.DataTextField = "Name";
            ddlTargetOf.DataValueField = "id";
            ddlTargetOf.DataBind();
            ddlTargetOf.Items.Insert(0, "Select TargetOf");
        }
    }
    protected void ddlClassification_SelectedIndexChanged(object sender, EventArgs e)
    {
        
       
    }

    protected void ddlCriteria_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            lblDateMessage1.Text = "";
            // AREA values are entered in txtAreaName, with txtAreaID carrying the id; all other
            // criteria use the customer text box with its id in hdfCustomerid, and both are
            // cleared here. ddlValue stays hidden in both cases.
            if (ddlCriteria.SelectedValue == "AREA")
            {
                ddlValue.Visible = false;
                txtAreaName.Visible = true;
                MyLnkButton.Visible = true;
                txt_customer.Visible = false;
            }
            else
            {
                ddlValue.Visible = false;
                txtAreaName.Visible = false;
                MyLnkButton.Visible = false;
                txt_customer.Visible = true;
                txt_customer.Text = "";
                hdfCustomerid.Value = "";
            }
        }
        catch (Exception Excp)
        {
            exp.WriteToLog("SalesAnalysis.aspx.cs :ddlCriteria_SelectedIndexChanged()", Excp.ToString());
        }
    }

    #region " Selection Criteria Events"
    protected void btnAddIncludeCriteria_Click(object sender, EventArgs e)
    {
        try
        {
            // Adds the current criterion value to the include list and to grpList, keyed by the
            // list text. For AREA the key is tested on the table, for other criteria on the list
            // box; a text already present is not added again.
            if (ddlCriteria.SelectedValue.ToString() == "AREA")
            {
                if (areaViewId == "")
                {
                    dataTable = (DataTable)Session["grpList"];

                    if (!dataTable.Rows.Contains(ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text))
                    {
                        lstIncludeCriteria.Items.Add(ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text);

                        //Session["grpList"] is the datatable where we add  the criteria and corresponding  employees
                        DataRow newRow = dataTable.NewRow();
                        newRow["GroupID"] = ddlCriteria.SelectedValue.ToString();
                        newRow["Name"] = (ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text);
                        // The AREA row's id comes from txtAreaID.
                        areaViewId = txtAreaID.Text;
                        newRow["id"] = areaViewId;
                        dataTable.Rows.Add(newRow);
                        Session["grpList"] = dataTable;
                    }
                }
            }
            else
            {
                if (lstIncludeCriteria.Items.FindByText(ddlCriteria.SelectedItem.Text + ":  " + txt_customer.Text) == null)
                {
                    if(ddlCriteria.SelectedItem.Text!= "Select Criteria")
                    {
                        lstIncludeCriteria.Items.Add(ddlCriteria.SelectedItem.Text + ":  " + txt_customer.Text);

                        // A text that is in grpList but not in the list box makes Rows.Add throw
                        // ConstraintException, which the catch logs.
                        dataTable = (DataTable)Session["grpList"];
                        //Session["grpList"] is the datatable where we add  the criteria and corresponding  employees
                        DataRow newRow = dataTable.NewRow();
                        newRow["GroupID"] = ddlCriteria.SelectedValue.ToString();
                        newRow["Name"] = (ddlCriteria.SelectedItem.Text + ":  " + txt_customer.Text);
                        newRow["id"] = hdfCustomerid.Value;
                        dataTable.Rows.Add(newRow);
                        Session["grpList"] = dataTable;

                        txt_customer.Text = "";
                    }
                }
            }
        }
        catch (Exception Excp)
        {
            exp.WriteToLog("SalesAnalysis.aspx.cs :btnAddCriteria_Click()", Excp.ToString());
        }
    }

    protected void btnRemoveIncludeCriteria_Click(object sender, EventArgs e)
    {
        // Removes the selected entry from grpList, found by its Name key, and from the list box;
        // nothing happens without a selection.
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

    //Negative Logic

    protected void btnAddExcludeCriteria_Click(object sender, EventArgs e)
    {
        try
        {
            // Same steps as btnAddIncludeCriteria_Click, for the exclude list and grpListEx.
            if (ddlCriteria.SelectedValue.ToString() == "AREA")
            {
                if (areaViewId == "")
                {
                    dataTableEx = (DataTable)Session["grpListEx"];

                    if (!dataTableEx.Rows.Contains(ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text))
                    {
                        lstExcludeCriteria.Items.Add(ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text);

                        //Session["grpListEx"] is the datatable where we add  the criteria and corresponding  employees
                        DataRow newRow = dataTableEx.NewRow();
                        newRow["GroupID"] = ddlCriteria.SelectedValue.ToString();
                        newRow["Name"] = (ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text);
                        areaViewId = txtAreaID.Text;
                        newRow["id"] = areaViewId;
                        dataTableEx.Rows.Add(newRow);
                        Session["grpListEx"] = dataTableEx;
                    }
                }
            }
            else
            {
                if (lstExcludeCriteria.Items.FindByText(ddlCriteria.SelectedItem.Text + ":  " + txt_customer.Text) == null)
                {
                    if (ddlCriteria.SelectedItem.Text != "Select Criteria")
                    {
                        lstExcludeCriteria.Items.Add(ddlCriteria.SelectedItem.Text + ":  " + txt_customer.Text);

                        dataTable = (DataTable)Session["grpListEx"];
                        //Session["grpListEx"] is the datatable where we add  the criteria and corresponding  employees
                        DataRow newRow = dataTable.NewRow();
                        newRow["GroupID"] = ddlCriteria.SelectedValue.ToString();
                        newRow["Name"] = (ddlCriteria.SelectedItem.Text + ":  " + txt_customer.Text);
                        newRow["id"] = hdfCustomerid.Value;
                        dataTable.Rows.Add(newRow);
                        Session["grpListEx"] = dataTable;

                        txt_customer.Text = "";
                    }
                }
            }
        }
        catch (Exception Excp)
        {
            exp.WriteToLog("SalesAnalysis.aspx.cs :btnAddCriteria_Click()", Excp.ToString());
        }
    }

    protected void btnRemoveExcludeCriteria_Click(object sender, EventArgs e)
    {
        // Same steps as btnRemoveIncludeCriteria_Click, for the exclude list and grpListEx.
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
        #endregion
    protected void rbtlFilterApp_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (rbtlFilterApp.SelectedValue == "1")
        {
            UplCriteria.Visible = true;
        }
        else
        {
            UplCriteria.Visible = false;
        }
    }
    protected void btnAddOutputColumns_Click(object sender, EventArgs e)
    {
        // Columns are not added twice
        if (!txtOutputColumns.Text.Contains(ddlOutputColumns.SelectedValue.ToString()))
        {
            // Ids and names are appended together, each with a trailing comma, which keeps the two
            // boxes aligned. The duplicate test is a substring match on the id text, so an id
            // contained in a listed id, such as ITEM inside ITEMGROUP, counts as present.
            txtOutputColumns.Text = txtOutputColumns.Text + ddlOutputColumns.SelectedValue.ToString() + ",";
            txtOutputColumnsName.Text = txtOutputColumnsName.Text + FindControlNameById(ddlOutputColumns.SelectedValue.ToString()) + ",";
        }
    }
    protected void btnClearTarget_Click(object sender, EventArgs e)
    {
        // Resets the grid to zero targets for the current classification, dates and period type
        // without reading saved amounts. This handler has no catch, so a failure here propagates
        // out of it.
        DataView ds = new DataView();
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

        DateTime FromDate = DateTime.Parse(txtFromDt.Text);
        DateTime ToDate = DateTime.Parse(txtToDt.Text);

       
        // Add back the removed month columns before the new columns are set
        for (int mLength = month.Length; mLength < 12; mLength++)
        {
            // month still holds the labels Page_Load's FillDataGrid loaded; without a stored grid
            // it is null and this loop throws.
            int BOundLocation = month.Length + 2;
            dgTargetDetails.Columns.Add(dgTargetDetails.Columns[BOundLocation]);
        }

        if (rbtlPeriodType.SelectedValue == "1")
        {
            strDateDiff = "{0}Target,";
            month = strDateDiff.Substring(0, strDateDiff.Length - 1).Split(',');
        }
        else
        {
            strQuery = "SELECT SUBSTRING((SELECT distinct monthyear + ',' FROM pdate where date>='" + FromDate.ToString("dd/MMM/yyyy") + "' and date<='" + ToDate.ToString("dd/MMM/yyyy") + "'  FOR XML PATH('')),0,200000)";
            strDateDiff = dmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            month = strDateDiff.Substring(0, strDateDiff.Length - 1).Split(',');

        }

        Session["strDateDiff"] = strDateDiff;

        year = (String)Session["year"];
        String fYear = (String)Session["FYear"];

              
        // CreateClearQuery reads the target fields that Page_Load's FillDataGrid set for the
        // posted classification. strDivision is set only on FillDataGrid's query path, which a
        // postback with a stored grid does not take, so here it is null and adds nothing.
        query = CreateClearQuery(ddlClassification.SelectedItem.ToString(), Convert.ToInt32(ddlTargetType.SelectedValue), distId, year, strDivision);

       
        if (query != "")
        {            
            strArrayMonth = month;
            ds = LoadFromDB(query, connectionString, fYear, month.Length);
            dgTargetDetails.DataSource = ds.Table;
            Session["ErrorPosition"] = "After select query";

            for (int mLength = month.Length; mLength < 12; mLength++)
            {
                int BOundLocation = month.Length + 2;
                dgTargetDetails.Columns.Remove(dgTargetDetails.Columns[BOundLocation]);
            }
        }

        dgTargetDetails.DataBind();

        int monthHeader = 0;
        int locationHeader = 0;

        for (int mLength = 1; mLength <= month.Length; mLength++)
        {
            monthHeader = mLength + 1;
            locationHeader = mLength - 1;

            dgTargetDetails.Columns[monthHeader].HeaderText = month[locationHeader].ToString().Substring(month[locationHeader].ToString().IndexOf('}') + 1);
        }

        dgTargetDetails.DataBind();

        Session["dgTargetDetails"] = dgTargetDetails.DataSource;

        DataTable dt;
        DataRow[] dr;

        dt = (DataTable)Session["dgTargetDetails"];
        // The count of rows with a positive Total is stored as dtSumLength, as Page_Load does for
        // edit mode.
        dr = dt.Select(" Total > 0");
        Session["dtSumLength"] = dr.Length;

        // Save, delete and cancel are hidden and the dates unlocked until Fill or Refresh shows
        // the buttons again.
        btnUpdate.Visible = false;
        btnDelete.Visible = false;
        btnCancel.Visible = false;

        txtFromDt.Enabled = true;
        txtToDt.Enabled = true;

    }
    protected void Button1_Click(object sender, EventArgs e)
    {
        // Closes the pop-up like the cancel button, without saving.
        Response.Write("<script language='javascript'> {self.close();} </script>");
        Session.Remove("valuesBeforeOperation");
    }
    protected void rbtlPeriodType_SelectedIndexChanged(object sender, EventArgs e)
    {

    }
    protected void btnRefreshTarget_Click(object sender, EventArgs e)
    {
        // Redisplays the stored grid: shows the buttons and paging, re-appends the trimmed month
        // columns, lets FillDataGrid rebind the session table, which needs no new query while a
        // grid is stored, and restores the saved page.
        btnUpdate.Visible = true;
        btnDelete.Visible = true;
        btnCancel.Visible = true;
        DataGridNavigator2.Visible = true;
        DataGridNavigator1.Visible = true;
        DataGridNavigator3.Visible = true;

        if (Session["dgTargetDetails"] != null)
        {
            for (int mLength = month.Length; mLength < 12; mLength++)
            {
                int BOundLocation = month.Length + 2;
                dgTargetDetails.Columns.Add(dgTargetDetails.Columns[BOundLocation]);
            }
        }
        FillDataGrid();


        int j = Convert.ToInt32(Session["DistTargetPgIndex"]);
        if (j > 0)
        {
            dgTargetDetails.CurrentPageIndex = j;
            dgTargetDetails.DataBind();
        }
    }

    
    public string FindNameById(string ControlName, string ControlValue)
    {
        // Resolves a criteria value to "key:name", where key is the value as looked up, mostly
        // left-padded with zeros to 15 characters (DAY to 2). For example id 42 under SALESMAN is
        // looked up as 000000000000042. Each control type maps to its own table and column; a type
        // matching no branch builds no query and yields an empty string.
        string name = string.Empty;
        string controlIdWithLoginid = string.Empty;
        string strQuery = string.Empty;

        try
        {
            if (ControlName == "AREA")
            {
                strQuery = "select name from subgroupmaster where Id ='" + ControlValue.PadLeft(15, '0') + "' and GroupId='AREA'";
                controlIdWithLoginid = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "DISTAREA")
            {
                strQuery = "select distinct Area from pdistributor where AreaId ='" + ControlValue.PadLeft(15, '0') + "'";
                controlIdWithLoginid = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "CUSTAREA")
            {
                strQuery = "select distinct Area from pcustomer where AreaId ='" + ControlValue.PadLeft(15, '0') + "'";
                controlIdWithLoginid = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "CUSTBRANCH")
            {
                strQuery = "select distinct Branch from pcustomer where BranchId ='" + ControlValue.PadLeft(15, '0') + "'";
                controlIdWithLoginid = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "FIRMNAME")
            {
                strQuery = "select distinct FIRMNAME from pcustomer where GroupFirmId ='" + ControlValue.PadLeft(15, '0') + "'";
                controlIdWithLoginid = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "PARTY")
            {
                strQuery = "select distinct PARTY from pcustomer where CustomerId ='" + ControlValue.PadLeft(15, '0') + "'";
                controlIdWithLoginid = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "DISTBRANCH")
            {
                strQuery = "select distinct Branch from pdistributor where BranchId ='" + ControlValue.PadLeft(15, '0') + "'";
                controlIdWithLoginid = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "DISTRIBUTOR" || ControlName == "DEFAULTDISTRIBUTOR")
            {
                strQuery = "select distributor from pdistributor where DistributorId ='" + ControlValue.PadLeft(15, '0') + "'";
                controlIdWithLoginid = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "DEALERCODE")
            {
                strQuery = "select ERPCode from pdistributor where ERPCode ='" + ControlValue + "'";
                controlIdWithLoginid = ControlValue;
            }
            else if (ControlName == "DISTRIBUTORGROUP")
            {
                strQuery = "select distinct DistributorGroup from pdistributor where DistributorId ='" + ControlValue.PadLeft(15, '0') + "'";
                controlIdWithLoginid = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "ITEM")
            {
                strQuery = "select item from pitem where ItemId ='" + ControlValue.PadLeft(15, '0') + "'";
                controlIdWithLoginid = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "ITEMERPCODE")
            {
                strQuery = "select ERPCode from pitem where ERPCode ='" + ControlValue + "'";
                controlIdWithLoginid = ControlValue;
            }
            else if (ControlName == "ITEMALIAS")
            {
                strQuery = "select ItemAlias from pitem where ItemAlias ='" + ControlValue + "'";
                controlIdWithLoginid = ControlValue;
            }
            else if (ControlName == "UOM")
            {
                strQuery = "select UOMDescription from UOMMaster where Id ='" + ControlValue + "'";
                controlIdWithLoginid = ControlValue;
            }
            else if (ControlName == "MANAGER")
            {
                // Managers match on the 15 characters starting at position 17 of PARENTIDLIST.
                strQuery = "select Name from usermaster where id in(select distinct SUBSTRING(CUSTOMERDIVISIONSALESMAN.PARENTIDLIST,17,15) from CUSTOMERDIVISIONSALESMAN where SUBSTRING(CUSTOMERDIVISIONSALESMAN.PARENTIDLIST,17,15)='" + ControlValue.PadLeft(15, '0') + "')";
                controlIdWithLoginid = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "SALESMAN")
            {
                strQuery = "select distinct Name from usermaster where id ='" + ControlValue.PadLeft(15, '0') + "'";
                controlIdWithLoginid = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "SURGEON")
            {
                strQuery = "select distinct SurgeonName from SURGEONMASTER where Id ='" + ControlValue + "'";
                controlIdWithLoginid = ControlValue;
            }
            else if (ControlName == "ROUTE")
            {
                strQuery = "select distinct RouteName from pcustomer where RouteId ='" + ControlValue + "'";
                controlIdWithLoginid = ControlValue;
            }
            else if (ControlName == "YEAR")
            {
                strQuery = "select distinct [year] from pdate where year ='" + ControlValue + "'";
                controlIdWithLoginid = ControlValue;
            }
            else if (ControlName == "MONTH")
            {
                strQuery = "select distinct [MonthName] from pdate where  [month] ='" + ControlValue + "'";
                controlIdWithLoginid = ControlValue;
            }
            else if (ControlName == "DAY")
            {
                strQuery = "select distinct [day] from pdate where [day] ='" + ControlValue.PadLeft(2, '0') + "'";
                controlIdWithLoginid = ControlValue.PadLeft(2, '0');
            }
            else
            {
                if (ControlName == "FLAVOUR" || ControlName == "ITEMGROUP" || ControlName == "BRAND" || ControlName == "ITEMTYPE" || ControlName == "ITEMCLASS" || ControlName == "ITEMSIZE" || ControlName == "DIVISION")
                {
                    // Item attributes read column <type> from Pitem by <type>Id; the customer
                    // attributes below do the same on PCustomer.
                    strQuery = "select distinct " + ControlName + " from Pitem where " + ControlName + "Id ='" + ControlValue.PadLeft(15, '0') + "'";
                    controlIdWithLoginid = ControlValue.PadLeft(15, '0');
                }
                else if (ControlName == "CUSTOMERCLASS" || ControlName == "CUSTOMERCLASS2" || ControlName == "CUSTOMERGROUP" || ControlName == "LICENCETYPE" || ControlName == "OCTROIZONE" || ControlName == "BRANCH" || ControlName == "CUSTOMERSUBSEGMENT" || ControlName == "CUSTOMERSEGMENT")
                {
                    strQuery = "select distinct " + ControlName + " from PCustomer where " + ControlName + "Id ='" + ControlValue.PadLeft(15, '0') + "'";
                    controlIdWithLoginid = ControlValue.PadLeft(15, '0');
                }

                // Product tree levels for ERP code, Item, Alias etc.
                string myItemHTTableName = "select SUBSTRING((SELECT LevelName + ',' FROM ProductLevelSequence where levelname <> 'ITEM' FOR XML PATH('')),0,4000)";
                // For every other type, the product level names except ITEM and then the area
                // level names except AREA are read, upper-cased and searched for the type. A match
                // replaces any query chosen above in this branch, and an area-level match wins
                // over a product-level one.
                string LevelName_Arr;
                LevelName_Arr = dmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], myItemHTTableName);
                if (LevelName_Arr != "")
                {
                    LevelName_Arr = LevelName_Arr.Substring(0, LevelName_Arr.Length - 1).ToUpper();
                    string[] woLN = LevelName_Arr.Split(',');
                    if (Array.IndexOf(woLN, ControlName) >= 0)
                    {
                        strQuery = "select distinct " + ControlName + " from Pitem where " + ControlName + "Id ='" + ControlValue.PadLeft(15, '0') + "'";
                        controlIdWithLoginid = ControlValue.PadLeft(15, '0');
                    }
                }

                // Area tree levels
                string myCustHTTableName = "select SUBSTRING((SELECT LevelName + ',' FROM arealevelsequence where levelname <> 'AREA' FOR XML PATH('')),0,4000)";

                string LevelCustName_Arr;
                LevelCustName_Arr = dmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], myCustHTTableName);
                if (LevelCustName_Arr != "")
                {
                    LevelCustName_Arr = LevelCustName_Arr.Substring(0, LevelCustName_Arr.Length - 1).ToUpper();
                    string[] woLN = LevelCustName_Arr.Split(',');
                    if (Array.IndexOf(woLN, ControlName) >= 0)
                    {
                        strQuery = "select distinct " + ControlName + " from arealevelmaster where " + ControlName + "Id ='" + ControlValue.PadLeft(15, '0') + "'";
                        controlIdWithLoginid = ControlValue.PadLeft(15, '0');
                    }
                }
            }


           if (strQuery.Trim() != "")
            {
                name = dmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery.Trim());
            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesAnalysis page, FindNameById function", ex.Message);
            // Lookup errors are logged and rethrown, so Page_Load's catch ends the filter load.
            throw;
        }

        if (name != "")
        {
            // The "key:name" form lets Page_Load split off the id for the criteria row and the
            // name for the list text.
            name = controlIdWithLoginid + ":" + name;
        }
        
        return name;
    }

    //general function
    public DataView LoadFromDB(string query, string connectionString, string setting, int monthLength)
    {
        // Pivots query rows into one grid row per entity. Reader columns are used by position: 0
        // name, 1 entity id, 2 amount, 4 month label. The table has Name, Total, Month01 to
        // MonthNN (N = monthLength) and BrandId at index N + 2. Returns null when an error ends
        // the load.
        string strCorporateQuery = "";

        int rows;
        // FYear must be numeric or null, which gives 0; any other text throws before the try and
        // leaves this method.
        rows = Convert.ToInt32(setting, 10);

        int a;
        a = 0;

        int b;
        // b is the cell column, starting at 2 for Month01, and c indexes strArrayMonth; a stays 1
        // until the first entity starts, so the empty starting row is never added.
        b = 2;


        int c;
        c = 0;

        Decimal total;
        total = 0;

        DataView dataView = null;

        OdbcConnection con = new OdbcConnection(connectionString);
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "Target Class, LoadFromDB Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before Adding Column To DataTable";

            DataTable dataTable = new DataTable();
            dataTable.Columns.Add(new DataColumn("Name", typeof(String)));
            dataTable.Columns.Add(new DataColumn("Total", typeof(String)));

            for (int mLength = 1; mLength <= monthLength; mLength++)
            {
                // Column names are padded to two digits: Month01, Month02 and so on.
                dataTable.Columns.Add(new DataColumn("Month" + mLength.ToString().PadLeft(2, '0'), typeof(String)));
            }
            dataTable.Columns.Add(new DataColumn("BrandId", typeof(String)));

            DataRow row;


            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            con.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";

            // Text after the first ';' becomes a second statement, read after the first and
            // continuing the same current row and total.
            if (query.Contains(";"))
            {
                strCorporateQuery = query.Substring(query.IndexOf(';') + 1);
                query = query.Substring(0, query.IndexOf(';'));
            }

            OdbcCommand cm = new OdbcCommand(query, con);
            OdbcDataReader rs = cm.ExecuteReader();


            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteReader";

            row = dataTable.NewRow();
            a = 1;


            String tempDriver;
            tempDriver = "";

            HttpContext.Current.Session["ErrorPosition"] = "While Begin";
            while (rs.Read())
            {
                try
                {
                    // A new entity id closes the current row: its total is written, it is added
                    // unless it is the starting row, and the counters go back to the first label.
                    // This needs each entity's records to arrive consecutively.
                    if (tempDriver != rs[1].ToString())
                    {
                        tempDriver = rs[1].ToString();
                        row[1] = total.ToString ();

                        if (a != 1)
                        {
                            dataTable.Rows.Add(row);
                        }
                        row = dataTable.NewRow();
                        a = 0;
                        total = 0;
                        b = 2;
                        c = 0;
                    }
                    row[0] = rs[0].ToString();                                       

                    // The entity id goes into the BrandId column, which btnUpdate_Click later
                    // reads as the detail row's entity.
                    row[monthLength + 2] = rs[1].ToString();

                    // A record fills column b only when its label equals the c-th label, and c and
                    // b advance after every record. With labels x and y, records (x, 5) and (y, 7)
                    // give Month01 5, Month02 7 and Total 12. A record past the last label throws
                    // IndexOutOfRangeException, which the per-record catch logs.
                    if (strArrayMonth[c] == rs[4].ToString ())
                    {

                    // The amount goes through double to decimal for the total while the cell keeps
                    // the original text; non-numeric text throws and the cell stays empty.
                    double pValue = Convert.ToDouble(rs[2].ToString());
                       
                        row[b] = rs[2].ToString();                        
                        total = total + Convert.ToDecimal(pValue);
                    }
                    
                    c = c + 1;
                    b = b + 1;                    
                }
                catch (Exception Excp)
                {
                    exp.WriteToLog("Target Class, LoadFromDB Function inside while " + rs[4].ToString(), Excp.ToString());
                }
            }
            if (strCorporateQuery != "")
            {
                // Rows of the second statement extend the same table; when its first id differs
                // from the last one read, the open row of the first statement is closed and added
                // first.
                cm = new OdbcCommand(strCorporateQuery, con);
                rs = cm.ExecuteReader();
                while (rs.Read())
                {
                    try
                    {
                        if (tempDriver != rs[1].ToString())
                        {
                            tempDriver = rs[1].ToString();
                            row[1] = total.ToString();

                            if (a != 1)
                            {
                                dataTable.Rows.Add(row);
                            }
                            row = dataTable.NewRow();
                            a = 0;
                            total = 0;
                            b = 2;
                            c = 0;
                        }
                        row[0] = rs[0].ToString();

                        row[monthLength + 2] = rs[1].ToString();

                        if (strArrayMonth[c] == rs[4].ToString())
                        {

                            double pValue = Convert.ToDouble(rs[2].ToString());

                            row[b] = rs[2].ToString();
                            total = total + Convert.ToDecimal(pValue);
                        }

                        c = c + 1;
                        b = b + 1;
                    }
                    catch (Exception Excp)
                    {
                        exp.WriteToLog("Target Class, LoadFromDB Function inside while " + rs[4].ToString(), Excp.ToString());
                    }
                }
            }

            HttpContext.Current.Session["ErrorPosition"] = "While End";
            // The last open row is always added; with no records at all, that is the blank
            // starting row with Total 0.
            row[1] = total.ToString();
            dataTable.Rows.Add(row);

            dataView = new DataView(dataTable);

            con.Close();
            HttpContext.Current.Session["ErrorPosition"] = "After Connection Close";


        }
        catch (OdbcException Excp)
        {
            exp.WriteToLog("Target Class, LoadFromDB Function", Excp.ToString());
        }
        catch (Exception Excp)
        {
            exp.WriteToLog("Target Class, LoadFromDB Function",Excp.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }

        return dataView;

    }

}
