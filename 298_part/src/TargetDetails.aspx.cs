/*
 * Serves a popup page for creating, editing and deleting a sales target. A target is a master
 * record, a grid of target quantities per entity, and include and exclude filter lists, stored in
 * TargetMaster, TargetDetails and TargetFilterApplicability; the quantities are held either per
 * month or as one figure for the whole date range. On the first request Page_Load fills the
 * dropdowns and caches lookup tables in Session, and when an ID is given it also loads the saved
 * target and its filters; later postbacks rebuild the grid from Session["dgTargetDetails"].
 * FillDataGrid resolves the classification's source table, picks a query builder and hands the SQL
 * to LoadFromDB, which pivots rows into one grid row per entity with a column per month label held
 * in month. The Session keys grpList, grpListEx, dgTargetDetails and strDateDiff carry the
 * filters, the grid and the month labels between requests, and btnUpdate_Click writes them back by
 * deleting and re-inserting detail and filter rows.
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
using System.Xml;
using Smile.net;
using ReportControl;
using System.Configuration;
public partial class TargetDetails : System.Web.UI.Page
{
    /// <summary>
    /// Shared helper through which most scalar lookups, dropdown fills and non-query statements
    /// run; each call is handed the connection string from configuration.
    /// </summary>
    GenClass dmGen = new GenClass();
    DistributorClass dmDistributor = new DistributorClass();
    bool loginStatus;
    /// <summary>
    /// Command bound to con in Page_Load. Its single positional parameter, the query-string ID, is
    /// reused by both edit-mode queries, because ODBC binds '?' markers by position and not by the
    /// parameter name.
    /// </summary>
    OdbcCommand cm = new OdbcCommand();
    /// <summary>
    /// Logger used by the catch blocks on the page; apart from btnUpdate_Click, errors go to the
    /// log rather than to the user.
    /// </summary>
    Export exp = new Export();
    string strConn;
    string strSqlConn;
    string strCon;
    bool IsActive;
    bool UPC;
    bool UFV;
    string strLoginId;
    string strAreaId;
    AreaTree areaObj = new AreaTree();
    string strSql;
    string areaViewId = "";
    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";
    string strStockNorm;
    /// <summary>
    /// Created and opened in every Page_Load and closed in its finally block, so handlers running
    /// later in the same request find it closed; btnDelete_Click and LoadFromDB open connections of
    /// their own.
    /// </summary>
    OdbcConnection con;
    bool IsUnitFrmVol;
    string distId;
    string connectionString;
    string year;
    string BrandId;
    string sqlQuery;

    /// <summary>
    /// strTargetOutputColumns is read from the settings table on the first request only and spliced
    /// into fillCombo's IN ( ) list, so its stored text must already be valid SQL list syntax; it
    /// is blank on postbacks.
    /// </summary>
    string strQuery = "";
    string strGrpAppNotIn = "";
    string strTargetClassification = "";
    Target target = new Target();
    DataTable dt = new DataTable();
    /// <summary>
    /// Reused scratch table: in the criteria handlers it holds the include list from
    /// Session["grpList"], and in btnUpdate_Click and getWhereClauseFromCriteria it becomes the
    /// distinct GroupID projection of that list while newDataTable keeps the full rows.
    /// </summary>
    DataTable dataTable = new DataTable();
    DataTable newDataTable = new DataTable();

    /// <summary>
    /// Exclude-list counterpart of dataTable and newDataTable, backed by Session["grpListEx"].
    /// </summary>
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
    /// <summary>
    /// Set while saved filters load: criteriaControlId is the ApplicableFor control, and
    /// criteriaValue and criteriaValueName are the id and name split out of FindNameById's
    /// 'id:name' result; getWhereClauseFromCriteria reuses criteriaValueName as scratch.
    /// </summary>
    string criteriaControlId = string.Empty;
    string criteriaValueName = string.Empty;
    bool IsCriteriaApplicableFor = false;
    int setting;
    /// <summary>
    /// Filled by the paging handlers, which multiply page count by the item count into
    /// Session["Pages"].
    /// </summary>
    int Oldds;
    int PageCount;
    /// <summary>
    /// Holds ' and ' plus Session["ItemClassificationCriteria"] with double quotes turned into
    /// single quotes; it stays null when that value is empty, and a null concatenates as nothing in
    /// the query builders.
    /// </summary>
    string strDivision;
    string strTargetOutputColumns = "";
    /// <summary>
    /// Source table, name column, id column and WHERE prefix for the chosen classification, read
    /// from TargetClassification by FillDataGrid; the query builders and getWhereClauseFromCriteria
    /// read them, so that lookup must have run earlier in the same request.
    /// </summary>
    string targetTable = "";
    string targetColName = "";
    string targetColId = "";
    string targetCriteriaClause = "";

    private static string uid = "";

    /// <summary>
    /// Last SQL built for the grid or for a dropdown; FillDataGrid's catch writes it to the log.
    /// </summary>
    string query;

    /// <summary>
    /// strDateDiff holds the month labels joined by commas with a trailing comma, and is mirrored
    /// in Session["strDateDiff"]; month holds the split labels, whose count decides how many month
    /// columns the grid keeps and which span btnUpdate_Click gives each column.
    /// </summary>
    string strDateDiff;
    string[] month;
    /// <summary>
    /// dtCr holds ControlName and ControlId of every criteria control and is cached as
    /// Session["dtCra"], so saved filters can later be shown with the control's display name.
    /// </summary>
    DataTable dtCr;
    DataSet dsCriteria;
    OdbcDataAdapter daCriteria;
    DataSet dtset;
    /// <summary>
    /// Labels that LoadFromDB matches each row's month against; callers set it to month just before
    /// each LoadFromDB call.
    /// </summary>
    string[] strArrayMonth;

    /// <summary>
    /// Runs on every request before control events. It reads the connection strings and the login
    /// and area ids, opens con, and on postbacks restores a cached grid so that the click handler
    /// running next already finds month, the classification fields and the trimmed grid columns.
    /// The first request builds the dropdowns and the two filter tables and, with an ID, loads the
    /// saved target. Role-based button enabling runs on every request.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        strConn = ConfigurationSettings.AppSettings["connectionstring"];
        strSqlConn = ConfigurationSettings.AppSettings["SqlConnectionString"];
        // LoginId and UserAreaID must already be in Session: the area id fills AREAIDKEY in
        // classification clauses, and the login id names the role XML file and fills USERIDKEY.
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];
        con = new OdbcConnection(strConn);

        try
        {

            con.Open();
            if (Page.IsPostBack)
            {
                // Only a cached grid is restored here. FillDataGrid takes its cached branch, which
                // re-applies the month headers and the page index and sets targetTable and month
                // as a side effect.
                if (Session["dgTargetDetails"] != null)
                {
                    FillDataGrid();
                }
            }

            if (!Page.IsPostBack)
            {
                // A fresh visit starts with no cached grid, so FillDataGrid later builds it from
                // the database.
                Session["dgTargetDetails"] = null;
                txtAreaName.Visible = false;
                MyLnkButton.Visible = false;
                txt_customer.Visible = false;
                UplCriteria.Visible = false;
                
                rbtlPeriodType.Attributes.Add("onchange", "return GetDataTableLength();");
                ddlClassification.Attributes.Add("onchange", "return GetClassification();");
                ddlCriteria.Attributes.Add("onchange", "return Validate();");

                // A built grid's month columns come from this range, so the date boxes stay locked
                // until add mode or btnClearTarget_Click re-enables them.
                txtFromDt.Enabled = false;
                txtToDt.Enabled = false;

                // Defaults the range to the current calendar month: the first day, and one month
                // later minus one day, so a 30-day month gives day 1 to day 30. FillDataGrid
                // parses the dd-MMM-yyyy text back.
                DateTime CurMonth = (new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1));
                txtFromDt.Text = CurMonth.ToString("dd-MMM-yyyy");
                txtToDt.Text = CurMonth.AddMonths(1).AddDays(-1).ToString("dd-MMM-yyyy");

                // Month labels left over from an earlier visit in this session are discarded,
                // together with the cached grid and the page index, so this first load starts
                // clean.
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

                // The settings rows are read before fillCombo runs, because its output-column list
                // depends on strTargetOutputColumns.
                strQuery = "Select name from settings where id='TargetClassification'";
                strTargetClassification = dmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                strQuery = "Select name from settings where id='GroupApplicabilityNotIn'";
                strGrpAppNotIn = dmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                strQuery = "Select name from settings where id='TargetOutputColumns'";
                strTargetOutputColumns = dmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                // Lists every control flagged isCriteria. The same table is cached as dtCra so
                // that saved filters can later show the control's display name.
                query = "select ControlName,ControlId from reportcontrolmaster where isCriteria='1' order by controlname";
                dsCriteria = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Criteria", query);
                dtCr = dsCriteria.Tables["Criteria"];
                Session["dtCra"] = dtCr;
                ddlCriteria.DataSource = dtCr;
                ddlCriteria.DataTextField = "ControlName";
                ddlCriteria.DataValueField = "ControlId";
                ddlCriteria.DataBind();
                // Index 0 is a placeholder whose text and value are the same string.
                ddlCriteria.Items.Insert(0, "Select Filter");
                ddlValue.Items.Insert(0, "Select Value");

                Session["ErrorPosition"] = "After select query  for ITEMMASTER";

                // Builds the empty include table. GroupId holds the criteria control id, Name the
                // display text 'Control:  Value', and ID the entity id. Name is the primary key,
                // so Rows.Contains and Rows.Find work on the display text, and adding the same
                // text twice throws.
                dtset = new DataSet();
                dataTable = dtset.Tables.Add("GroupList");
                dataTable.Columns.Add("GroupId", typeof(System.String));
                dataTable.Columns.Add("Name", typeof(System.String));
                dataTable.Columns.Add("ID", typeof(System.String));
                DataColumn[] columnArrForPK = new DataColumn[1];
                columnArrForPK[0] = dataTable.Columns[1];
                dataTable.PrimaryKey = columnArrForPK;
                Session["grpList"] = dataTable;

                // The exclude table has the same shape and key, lives in its own DataSet and is
                // stored under grpListEx.
                dtset = new DataSet();
                dataTableEx = dtset.Tables.Add("GroupList");
                dataTableEx.Columns.Add("GroupId", typeof(System.String));
                dataTableEx.Columns.Add("Name", typeof(System.String));
                dataTableEx.Columns.Add("ID", typeof(System.String));
                DataColumn[] columnArrForPK1 = new DataColumn[1];
                columnArrForPK1[0] = dataTableEx.Columns[1];
                dataTableEx.PrimaryKey = columnArrForPK1;
                Session["grpListEx"] = dataTableEx;

                query = "";
                // The procedure's result sets are read purely by position. SelDevision and
                // UserAreaID must be in Session, otherwise ToString throws; the outer catch then
                // logs it, and the rest of the first-load setup, including role loading, is
                // skipped.
                query = "Exec [prSalesanalysisLoadForTarget] '" + strLoginId + "','" + Session["UserAreaID"].ToString() + "','" + Session["SelDevision"].ToString()  + "',''";

                daCriteria = new OdbcDataAdapter(query, con);
                // A timeout of 0 lets the procedure run with no client-side time limit.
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

                // When an item classification criterion is set, the code expects one extra result
                // set, so dtUserDiv and every table after it are read one position later. Without
                // the criterion, table 25 serves as both dt and dtUserDiv. A null session value
                // makes ToString throw here.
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


                // Each result table is cached under a fixed Session key for later requests.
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

                // Runs after the settings reads above, whose output-column list it needs.
                fillCombo();
               
                try
                {
                    // Edit mode is chosen whenever ID is not exactly the empty string, which
                    // includes an absent parameter; only ID= selects add mode. Edit mode loads the
                    // master fields, the date span, the output columns and the saved filters, then
                    // builds the grid.
                    if (Request.QueryString["ID"] != "")
                    {
                        cm.Connection = con;
                        // The ?? keeps null away from AddWithValue when ID is absent; the
                        // parameter stays attached to cm for the filter query below.
                        cm.Parameters.AddWithValue("@ID", Request.QueryString["ID"] ?? "");
                        Session["ErrorPosition"] = "Before SELECT Query";
                        // The inner join with TargetDetails means a target with no detail rows
                        // returns nothing, and no field is filled. Grouping collapses the details
                        // to the earliest FromDate and the latest ToDate. Style 113 cut to 11
                        // characters gives 'dd mon yyyy', and replacing the spaces with '-' yields
                        // the dd-MMM-yyyy form the date boxes use.
                        cm.CommandText = @"SELECT Id ,Name,DistributionLevel ,TargetOf,Classification,UOM ,TargetType,ItemFilterApplicable,
                                             DatePeriodType, OutputColumns,
                                             replace(convert(varchar(11),min(TargetDetails.Fromdate),113),' ','-') as FromDate, replace(convert(varchar(11),Max(TargetDetails.ToDate),113),' ','-') as ToDate                                 
                                           from TargetMaster, TargetDetails where TargetMaster.Id=TargetDetails.TargetMasterId and TargetMaster.Id = ? group by Id ,Name,DistributionLevel ,TargetOf,Classification,UOM ,TargetType,ItemFilterApplicable,DatePeriodType,OutputColumns ";

                        OdbcDataReader dr = cm.ExecuteReader();
                        if (dr.Read())
                        {
                            try
                            {
                                if (dr["Name"] != System.DBNull.Value)
                                {
                                    txtName.Text = dr["Name"].ToString();
                                }
                                if (dr["DistributionLevel"] != System.DBNull.Value)
                                {
                                    ddlDistributionLevel.SelectedValue = dr["DistributionLevel"].ToString();
                                    // TargetOf is refilled for the saved level before the saved
                                    // TargetOf is selected. Level 1 offers distributor (id 1);
                                    // level 2 offers distributor, salesman and party (ids 1 to 3);
                                    // level 3 offers party (id 3).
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
                                    // The selected index is also kept in Session as
                                    // currClassification.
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

                                // A bit column arrives as 'True' or 'False'. Targets with filters
                                // applicable also show the criteria panel.
                                if (dr["ItemFilterApplicable"] != System.DBNull.Value)
                                {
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

                                // 'True' maps to option 1, a single figure over the whole date
                                // range; anything else maps to option 0, month by month. The
                                // stored copy lets FillDataGrid tell whether the user has since
                                // switched type, and saved values are not reloaded in that case.
                                if (dr["DatePeriodType"] != System.DBNull.Value)
                                {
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

                                // These overwrite the current-month defaults with the saved span.
                                txtFromDt.Text = dr["FromDate"].ToString();
                                txtToDt.Text = dr["ToDate"].ToString();

                                if (dr["OutputColumns"] != System.DBNull.Value)
                                {
                                    String strMonthCTRL;
                                    strMonthCTRL = "";

                                    // OutputColumns is stored as ids, each followed by a comma.
                                    // The last comma is dropped before splitting, so 'A,B,' gives
                                    // A and B, and txtOutputColumnsName receives each control's
                                    // name plus a comma. An empty stored string makes Substring
                                    // throw, and the catch below swallows it, so the fields after
                                    // this point are left as they are.
                                    strMonthCTRL = dr["OutputColumns"].ToString();
                                    strMonthCTRL = strMonthCTRL.Substring(0, strMonthCTRL.Length - 1);
                                    String[] strArrayMonthCTRL = strMonthCTRL.Split(',');

                                    for (int iIdx = 0; iIdx < strArrayMonthCTRL.Length; iIdx++)
                                    {
                                        txtOutputColumnsName.Text = txtOutputColumnsName.Text + FindControlNameById(strArrayMonthCTRL[iIdx]) + ",";
                                    }
                                    txtOutputColumns.Text = dr["OutputColumns"].ToString();
                                }

                                // Snapshot of key fields before editing, kept in Session until
                                // Cancel removes it.
                                valuesBeforeOperation = "Before Changes In TargetDetails Record with Name=" + txtName.Text +
                                                        ",DistributionLevel=" + ddlDistributionLevel.SelectedValue.ToString() + ",TargetOf=" + ddlTargetOf.SelectedValue.ToString();
                                Session["valuesBeforeOperation"] = valuesBeforeOperation;

                            }
                            catch (Exception ex) { }

                        }

                        // The reader must be closed before cm runs its next query on the same
                        // connection.
                        dr.Dispose();
                        dr.Close();

                        DataTable dtCraLocal;
                        dtCraLocal = new DataTable();
                        // The criteria controls cached earlier in this request, used to turn a
                        // control id into its display name.
                        dtCraLocal = (DataTable)Session["dtCra"];

                        string csvCriCtrl = "";
                        // Reuses the ID parameter already on cm. Each row holds the values of one
                        // control and one include flag, ordered by ApplicableFor.
                        cm.CommandText = "SELECT ApplicableFor, EntityId, Include from TargetFilterApplicability where TargetMasterId = ? order by ApplicableFor ";
                        OdbcDataReader oCriDR = cm.ExecuteReader();
                        while (oCriDR.Read())
                        {
                            string csvValues;
                            // EntityId is stored in the form btnUpdate_Click writes, a quoted list
                            // with a trailing comma and space. For 'x', 'y', the last two
                            // characters are cut and the split gives 'x' and  'y'; below, each
                            // quote is replaced by a space and the result trimmed, leaving x and
                            // y.
                            csvValues = oCriDR["EntityId"].ToString().Substring(0, oCriDR["EntityId"].ToString().Length - 2);
                            string[] strArray = csvValues.Split(',');

                            criteriaControlId = oCriDR["ApplicableFor"].ToString();

                            // Include must parse as a boolean. True rows rebuild the include list
                            // and grpList; false rows rebuild the exclude list and grpListEx.
                            if (bool.Parse(oCriDR["Include"].ToString()))
                            {
                                for (int iLoop = 0; iLoop < strArray.Length; iLoop++)
                                {
                                    // Controls no longer offered in the criteria dropdown are
                                    // skipped. This also ensures that the dtCra lookup below finds
                                    // a row.
                                    if (ddlCriteria.Items.FindByValue(oCriDR["ApplicableFor"].ToString()) != null)
                                    {
                                        // FindNameById returns 'id:name', with most ids padded to
                                        // 15 characters, or '' when nothing matches; unmatched
                                        // values are dropped. Splitting on ':' keeps only the text
                                        // up to a second colon in the name.
                                        criteriaValueName = FindNameById(criteriaControlId, strArray[iLoop].ToString().Replace("'", " ").Trim());
                                        csvCriCtrl = dtCraLocal.Select("ControlId='" + criteriaControlId + "'")[0][0].ToString();
                                        if (criteriaValueName != "")
                                        {
                                            string[] critArray = criteriaValueName.Split(':');
                                            criteriaValue = critArray[0].ToString();
                                            criteriaValueName = critArray[1].ToString();
                                            lstIncludeCriteria.Items.Add(csvCriCtrl + ":  " + criteriaValueName);

                                            // Rows go into the Session table keyed on display
                                            // text, so a duplicate text throws here. The catch
                                            // around the edit-mode setup logs it, and the rest of
                                            // that setup is left undone.
                                            dataTable = (DataTable)Session["grpList"];

                                            DataRow drGrpList = dataTable.NewRow();
                                            drGrpList["GroupID"] = criteriaControlId;
                                            drGrpList["Name"] = csvCriCtrl + ":  " + criteriaValueName;
                                            drGrpList["id"] = criteriaValue.Replace("'", "");
                                            dataTable.Rows.Add(drGrpList);
                                            Session["grpList"] = dataTable;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Same mapping for excluded values, into the exclude list and
                                // grpListEx.
                                for (int iLoop = 0; iLoop < strArray.Length; iLoop++)
                                {
                                    if (ddlCriteria.Items.FindByValue(oCriDR["ApplicableFor"].ToString()) != null)
                                    {
                                        criteriaValueName = FindNameById(criteriaControlId, strArray[iLoop].ToString().Replace("'", " ").Trim());
                                        csvCriCtrl = dtCraLocal.Select("ControlId='" + criteriaControlId + "'")[0][0].ToString();
                                        if (criteriaValueName != "")
                                        {
                                            string[] critArray = criteriaValueName.Split(':');
                                            criteriaValue = critArray[0].ToString();
                                            criteriaValueName = critArray[1].ToString();
                                            lstExcludeCriteria.Items.Add(csvCriCtrl + ":  " + criteriaValueName);

                                            dataTableEx = (DataTable)Session["grpListEx"];

                                            DataRow drGrpList = dataTableEx.NewRow();
                                            drGrpList["GroupID"] = criteriaControlId;
                                            drGrpList["Name"] = csvCriCtrl + ":  " + criteriaValueName;
                                            drGrpList["id"] = criteriaValue.Replace("'", "");
                                            dataTableEx.Rows.Add(drGrpList);
                                            Session["grpListEx"] = dataTableEx;
                                        }
                                    }
                                }
                            }
                        }
                        oCriDR.Dispose();
                        oCriDR.Close();

                        // With Session["dgTargetDetails"] cleared earlier in this request, this
                        // builds the grid from the database using the loaded type, classification
                        // and dates.
                        FillDataGrid();

                        lblMode.Text = "Update : " + txtName.Text;

                        DataTable dtGrid;
                        dtGrid = (DataTable)Session["dgTargetDetails"];
                        // Counts grid rows whose Total is above zero and stores the count as
                        // dtSumLength. If the grid build failed, the cached table is null, and the
                        // throw is logged by the catch below.
                        DataRow[] rows = dtGrid.Select(" Total > 0");
                        Session["dtSumLength"] = rows.Length;
                    }
                    else
                    {
                        // Add mode hides Save, Delete, Cancel and paging until btnFillTarget_Click
                        // builds a grid, and it unlocks the date range.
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
                    exp.WriteToLog("TargetDetails.aspx.cs :Page_Load()", ex.ToString());
                }
            }

            // Role rights come from a per-login XML file under treeimgs, and every text value in
            // it becomes an item of lbNodes. A missing or unreadable file throws to the outer
            // catch, and none of the buttons below is enabled by this code.
            XmlTextReader reader = new XmlTextReader(Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
            reader.WhitespaceHandling = WhitespaceHandling.None;
            XmlDocument doc = new XmlDocument();
            doc.Load(reader);
            reader.Close();

            XmlNode node = doc.DocumentElement;

            AddWithChildren(node, 1);
            // The edit right enables Save only in edit mode and the add right only when ID is the
            // empty string; the delete right enables Delete in both modes. The switch compares
            // whole item texts, so the XML text must match exactly.
            foreach (ListItem li in lbNodes.Items)
            {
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
            exp.WriteToLog("TargetDetails.aspx.cs :Page_Load()", ex.ToString());
        }

        finally
        {
            // Because con is closed here, handlers later in this request find it closed, and
            // btnUpdate_Click's own state check does nothing.
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }


    /// <summary>
    /// Looks up a control's display name by its id in reportcontrolmaster with one scalar query;
    /// the SQL text also lands in the shared strQuery field.
    /// </summary>
    String FindControlNameById(String strControlId)
    {
        strQuery = "Select controlname from reportcontrolmaster where controlid='" + strControlId + "'";
        String strControlName = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

        return strControlName;
    }

    /// <summary>
    /// Reverse lookup by display name. Single quotes are doubled, so a name containing an
    /// apostrophe stays inside the SQL literal.
    /// </summary>
    String FindControlIdByName(String strControlName)
    {
        strQuery = "Select controlId from reportcontrolmaster where controlName='" + strControlName.Replace("'", "''") + "'";
        String strControlId = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

        return strControlId;
    }

    /// <summary>
    /// Binds the classification, UOM, target type, TargetOf and output-column dropdowns.
    /// Classification gets 'Total' at index 0, with text and value both 'Total', which is what
    /// FillDataGrid, CreateClearQuery and btnUpdate_Click test for. TargetOf starts with
    /// distributor only (id 1) until a distribution level is chosen.
    /// </summary>
    void fillCombo()
    {
        // Only controls that have a TargetClassification row are listed, since FillDataGrid needs
        // that row to find the source table.
        strQuery = "SELECT distinct reportcontrolmaster.ControlId as Id, reportcontrolmaster.ControlName as Name FROM  REPORTCONTROLMASTER  ";
        strQuery += " where ControlId in ( select controlid from TargetClassification)";
        strQuery += " order by name";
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

        query = "select 1 as id,controlname as name from REPORTCONTROLMASTER where controlid='DISTRIBUTOR' order by name";
        if (query != "")
        {
            ddlTargetOf.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlTargetOf.DataTextField = "Name";
            ddlTargetOf.DataValueField = "id";
            ddlTargetOf.DataBind();
            ddlTargetOf.Items.Insert(0, "Select TargetOf");
        }
       
        strQuery = "select ControlId as Id,ControlName as Name from reportcontrolmaster where isCriteria='1' and controlid in (" + strTargetOutputColumns + ") order by controlname";
        ddlOutputColumns.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
        ddlOutputColumns.DataTextField = "Name";
        ddlOutputColumns.DataValueField = "id";
        ddlOutputColumns.DataBind();
    }

    /// <summary>
    /// Walks the XML tree depth first, each parent before its children, following FirstChild and
    /// NextSibling, and adds every node whose Value is not null to lbNodes. Element nodes have a
    /// null Value, so text, CDATA, comment and similar nodes are what get listed, in document
    /// order; attributes are not added.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, Int32 intLevel)
    {
        string Nodevalue = "";
        Nodevalue = xnod.Value;
        if (Nodevalue != null)
        {
            Nodevalue = Nodevalue;
            lbNodes.Items.Add(Nodevalue);
        }
        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap xAttrCol = xnod.Attributes;

            foreach (XmlNode xAttr in xAttrCol)
            {
            }

            if (xnod.HasChildNodes)
            {

                XmlNode xchild;
                for (xchild = xnod.FirstChild; xchild != null; xchild = xchild.NextSibling)
                {
                    AddWithChildren(xchild, intLevel + 1);
                }


            }
        }

    }
    #region Web Form Designer generated code
    /// <summary>
    /// InitializeComponent attaches the Save, Cancel and Load handlers before base.OnInit raises
    /// Init.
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
    ///		Required method for Designer support - do not modify
    ///		the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    /// <summary>
    /// Saves the target. It checks that no other target has the name, turns output-column names
    /// back into ids, then either updates TargetMaster or inserts a new row and uses the returned
    /// id. Details and filters are written only when a grid is cached: one TARGETDETAILS row per
    /// grid row and month column, and one TargetFilterApplicability row per filter control and
    /// include flag. In update mode the target's existing rows are deleted first. On success the
    /// opener is refreshed and the popup closes.
    /// </summary>
    private void btnUpdate_Click(object sender, System.EventArgs e)
    {
        string strTargetId = "0";
        string strQuery = "";
        DataRow[] drMonthSort = null;
        DataRow[] drMonthSortEx = null;

        String strCriteria;
        strCriteria = "";
        string strCriteriaValue;
        strCriteriaValue = "";

        String strAppliedFor;
        strAppliedFor = "";
        String strAppliedForValue;
        strAppliedForValue = "";
        String strAppliedForValueName;
        strAppliedForValueName = "";

        int iFirst;
        int iSecond;
        int iCnt;
        string csvColumns = "";
        OdbcDataReader dr = null;

        try
        {
            // newDataTable keeps the full include list, while dataTable becomes its distinct
            // GroupID projection, sorted into drMonthSort to give one entry per filter control.
            newDataTable = (DataTable)Session["grpList"];
            dataTable = (DataTable)Session["grpList"];

            string[] dcMonthName = { "GroupID" };
            
            if (dataTable != null)
            {
                dataTable = dataTable.DefaultView.ToTable(true, dcMonthName);
                drMonthSort = dataTable.Select(null, "GroupID ASC");
            }

            // Same projection for the exclude list, into drMonthSortEx.
            newDataTableEx = (DataTable)Session["grpListEx"];
            dataTableEx = (DataTable)Session["grpListEx"];

            if (dataTableEx != null)
            {
                dataTableEx = dataTableEx.DefaultView.ToTable(true, dcMonthName);
                drMonthSortEx = dataTableEx.Select(null, "GroupID ASC");
            }
            

            lblErrorMsg.Text = "";
            errLabel.Text = "";
            char mode;
            mode = '0';

            // Any ID other than the empty string selects update mode. Int32.Parse normalises it,
            // so '007' becomes '7'; non-numeric text throws into the catch, which shows the
            // message and logs the query.
            if ((Request.QueryString["Id"] != "") && (Request.QueryString["ID"] != ""))
            {
                mode = '1';
                strTargetId = Request.QueryString["Id"];
                if (strTargetId != null)
                {
                    strTargetId = Int32.Parse(strTargetId).ToString();
                }
            }

            // When updating, the duplicate-name check leaves out the target's own row.
            if (mode == '0')
            {
                strQuery = "SELECT ID FROM TARGETMASTER WHERE NAME='" + txtName.Text.Trim().Replace("'", "''") + "'";
            }
            else
            {
                strQuery = "SELECT ID FROM TARGETMASTER WHERE NAME='" + txtName.Text.Trim().Replace("'", "''") + "' and id <> '" + strTargetId + "'";
            }
            dr = dmGen.SearchRecord(strConn, strQuery);
            DataTable dtck = new DataTable();

            DateTime dtFrom;
            DateTime dtTo;

            //Add Classification In Output Columns
            if (!txtOutputColumnsName.Text.Contains(ddlClassification.SelectedItem.ToString()))
            {
                if (ddlClassification.SelectedItem.ToString() != "Total")
                {
                    strCriteria = txtOutputColumnsName.Text + ddlClassification.SelectedItem.ToString() + ",";
                }
                else
                {
                    strCriteria = txtOutputColumnsName.Text;
                }
            }
            else
            {
                strCriteria = txtOutputColumnsName.Text;
            }

            // strCriteria ends with a comma, so the split has an empty last element that the loop
            // stops short of. 'N1,N2,' gives two lookups and csvColumns 'id1,id2,', and an empty
            // strCriteria gives none.
            String[] strArrayOptColumns = strCriteria.Split(',');

            for (int strLoopId = 0; strLoopId < strArrayOptColumns.Length - 1; strLoopId++)
            {
                csvColumns = csvColumns + FindControlIdByName(strArrayOptColumns[strLoopId]) + ",";
            }

            // A name already used by another target sets errLabel, which also stops the finally
            // block from closing the window.
            if (dr.HasRows)
            {
                errLabel.Text = "ERPCode Already Exist";
            }
            else if ((strTargetId != null) && (strTargetId != "") && (strTargetId != "0"))
            {
                // The radio-button values '1' and '0' go straight into the ItemFilterApplicable
                // and DatePeriodType columns.
                strQuery = "update dbo.TARGETMASTER set " +
                                                "Name = '" + txtName.Text.Replace("'", "''") + "', " +
                                                "DistributionLevel='" + ddlDistributionLevel.SelectedValue.ToString() + "', " +
                                                "TargetOf = '" + ddlTargetOf.SelectedValue.ToString() + "', " +
                                                "Classification='" + ddlClassification.SelectedValue.ToString() + "', " +
                                                "UOM='" + ddlUOM.SelectedValue.ToString() + "', " +
                                                "TargetType='" + ddlTargetType.SelectedValue.ToString() + "', " +
                                                "ItemFilterApplicable='" + rbtlFilterApp.SelectedValue.ToString() + "'," +
                                                "DatePeriodType='" + rbtlPeriodType.SelectedValue.ToString() + "'," +
                                                "OutputColumns='" + csvColumns + "', " +
                                                "LastEditDate=getdate() where Id ='" + strTargetId + "'";

                dmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                // Details are rewritten only when a grid is cached in Session; otherwise the saved
                // quantities stay as they are.
                if (Session["dgTargetDetails"] != null)
                {
                    strQuery = "Delete dbo.TARGETDetails Where TargetMasterId ='" + strTargetId + "'";
                    dmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                    // The month labels come from Session; month[k] belongs to grid column k+2.
                    strDateDiff = Session["strDateDiff"].ToString();
                    month = strDateDiff.Substring(0, strDateDiff.Length - 1).Split(',');

                    dtck = (DataTable)Session["dgTargetDetails"];

                    // Grid columns are Name, Total, one column per month label, then BrandId
                    // holding the entity id, so iCol runs from 2 to Count-2. With two labels a
                    // grid has five columns, and each row gives up to two inserts.
                    for (int iRw = 0; iRw <= dtck.Rows.Count - 1; iRw++)
                    {
                        int iCntMonth;
                        iCntMonth = 0;

                        for (int iCol = 2; iCol < dtck.Columns.Count - 1; iCol++)
                        {
                            // The label text after '}' decides the span. 'Target' uses the date
                            // boxes. Any other label L is read as the month starting on '01-L',
                            // and the span ends on the day before the next month's first.
                            string strMonth = month[iCntMonth].ToString().Substring(month[iCntMonth].ToString().IndexOf('}') + 1);
                            string strQty = dtck.Rows[iRw][iCol].ToString();
                            string strId = dtck.Rows[iRw][dtck.Columns.Count - 1].ToString();

                            if (strMonth == "Target")
                            {
                                dtFrom = DateTime.Parse(txtFromDt.Text);
                                dtTo = DateTime.Parse(txtToDt.Text);
                            }
                            else
                            {
                                string strDate = "01-" + strMonth;
                                dtFrom = DateTime.Parse(strDate);
                                dtTo = dtFrom.AddMonths(1).AddDays(-1);
                            }

                            // strUnitPrice holds column 1, the row's Total. Rows whose Total is
                            // exactly "0" write nothing, and an empty month cell is stored as 0.
                            string strUnitPrice = dtck.Rows[iRw][1].ToString();

                            if (strUnitPrice != "0")
                            {
                                if (strQty != "")
                                {
                                    strQuery = "Insert Into TARGETDETAILS values (" + strTargetId + ",'" + strId + "','" + dtFrom.ToString("dd/MMM/yyyy") + "','" + dtTo.ToString("dd/MMM/yyyy") + "'," + strQty + ")";
                                }
                                else
                                {
                                    strQuery = "Insert Into TARGETDETAILS values (" + strTargetId + ",'" + strId + "','" + dtFrom.ToString("dd/MMM/yyyy") + "','" + dtTo.ToString("dd/MMM/yyyy") + "',0)";
                                }

                                dmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                            }

                            iCntMonth = iCntMonth + 1;
                        }
                    }
                }

                // Filters are rewritten under the same cached-grid condition. All rows for the
                // target are deleted, then one row per GroupID is inserted: 'true' for includes
                // and 'false' for excludes.
                if (Session["dgTargetDetails"] != null)
                {
                    strQuery = "Delete dbo.TargetFilterApplicability Where TargetMasterId ='" + strTargetId + "'";
                    dmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                    for (iFirst = 0; iFirst <= drMonthSort.GetUpperBound(0); iFirst++)
                    {
                        // All list rows of this control, ordered by display text.
                        DataRow[] rowsApp = newDataTable.Select("GroupID = '" + drMonthSort[iFirst][0].ToString() + "'", "Name ASC");

                        for (iSecond = 0; iSecond <= rowsApp.GetUpperBound(0); iSecond++)
                        {
                            // The part of the display name before ':' is taken, and each entity id
                            // is wrapped as ''id''. Inside the outer quoted literal the stored
                            // text therefore becomes 'id', followed by a trailing ', ' that
                            // Page_Load trims off when loading.
                            strAppliedForValueName = rowsApp[iSecond][1].ToString();
                            strAppliedForValueName = strAppliedForValueName.Substring(0, strAppliedForValueName.IndexOf(":"));
                            strCriteriaValue = strCriteriaValue + "''" + rowsApp[iSecond][2].ToString().Replace("'", "''") + "'', ";

                            // strAppliedFor ends up holding the GroupID of this group's rows,
                            // which is the ApplicableFor value inserted below.
                            iCnt = strAppliedFor.IndexOf("\"" + drMonthSort[iFirst][0].ToString() + "\"");
                            if (iCnt != 0)
                            {
                                strAppliedFor = rowsApp[iSecond][0].ToString();
                            }

                            iCnt = strAppliedForValue.IndexOf(strAppliedForValueName + ": ");
                            if (iCnt != 0)
                            {
                                strAppliedForValue = strAppliedForValue + rowsApp[iSecond][1].ToString() + ", ";
                            }
                            else
                            {
                                strAppliedForValue = strAppliedForValue + rowsApp[iSecond][1].ToString().Replace(strAppliedForValueName + ": ", "") + ", ";
                            }
                        }

                        // Each distinct GroupID has at least one row in the list, so this insert
                        // runs once per control and resets the accumulators for the next one.
                        if (strCriteriaValue != "")
                        {
                            strQuery = "Insert Into TargetFilterApplicability values (" + strTargetId + ",'" + strAppliedFor + "','" + strCriteriaValue + "','true')";
                            dmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                            strCriteriaValue = "";
                            strAppliedForValueName = "";
                            strAppliedFor = "";
                            strAppliedForValue = "";
                        }
                    }

                    // Exclude pass, built the same way and inserted with Include 'false'.
                    for (iFirst = 0; iFirst <= drMonthSortEx.GetUpperBound(0); iFirst++)
                    {
                        DataRow[] rows = newDataTableEx.Select("GroupID = '" + drMonthSortEx[iFirst][0].ToString() + "'", "Name ASC");

                        for (iSecond = 0; iSecond <= rows.GetUpperBound(0); iSecond++)
                        {
                            strAppliedForValueName = rows[iSecond][1].ToString();
                            strAppliedForValueName = strAppliedForValueName.Substring(0, strAppliedForValueName.IndexOf(":"));
                            strCriteriaValue = strCriteriaValue + "''" + rows[iSecond][2].ToString().Replace("'", "''") + "'', ";

                            iCnt = strAppliedFor.IndexOf("\"" + drMonthSortEx[iFirst][0].ToString() + "\"");
                            if (iCnt != 0)
                            {
                                strAppliedFor = rows[iSecond][0].ToString();
                            }

                            iCnt = strAppliedForValue.IndexOf(strAppliedForValueName + ": ");
                            if (iCnt != 0)
                            {
                                strAppliedForValue = strAppliedForValue + rows[iSecond][1].ToString() + ", ";
                            }
                            else
                            {
                                strAppliedForValue = strAppliedForValue + rows[iSecond][1].ToString().Replace(strAppliedForValueName + ": ", "") + ", ";
                            }
                        }

                        if (strCriteriaValue != "")
                        {
                            strQuery = "Insert Into TargetFilterApplicability values (" + strTargetId + ",'" + strAppliedFor + "','" + strCriteriaValue + "','false')";
                            dmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                            strCriteriaValue = "";
                            strAppliedForValueName = "";
                            strAppliedFor = "";
                            strAppliedForValue = "";
                        }
                    }
                }
            }
            else
            {
                // Insert mode: values follow the column order of TARGETMASTER and end with two
                // getdate() stamps. ReturnNewId's result is used as the TargetMasterId of the
                // detail and filter rows.
                strQuery = "Insert Into TARGETMASTER Values('" + txtName.Text.Replace("'", "''") + "','" +
                                                    ddlDistributionLevel.SelectedValue.ToString() + "','" + ddlTargetOf.SelectedValue.ToString() + "','" + ddlClassification.SelectedValue.ToString() + "','" + ddlUOM.SelectedValue.ToString() + "','" + ddlTargetType.SelectedValue.ToString() + "','" + rbtlFilterApp.SelectedValue.ToString() + "','" + rbtlPeriodType.SelectedValue.ToString() +
                                                    "','" + csvColumns + "',getdate(),getdate())";

                int nTargMstPrimaryKey;
                nTargMstPrimaryKey = dmGen.ReturnNewId(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                // A new target's details and filters follow the same layout and rules as in the
                // update branch, keyed by the new id; nothing is written when no grid is cached.
                if (Session["dgTargetDetails"] != null)
                {
                    strDateDiff = Session["strDateDiff"].ToString();
                    month = strDateDiff.Substring(0, strDateDiff.Length - 1).Split(',');

                    dtck = (DataTable)Session["dgTargetDetails"];

                    for (int iRw = 0; iRw <= dtck.Rows.Count - 1; iRw++)
                    {
                        int iCntMonth;
                        iCntMonth = 0;

                        for (int iCol = 2; iCol < dtck.Columns.Count - 1; iCol++)
                        {
                            string strMonth = month[iCntMonth].ToString().Substring(month[iCntMonth].ToString().IndexOf('}') + 1);
                            string strQty = dtck.Rows[iRw][iCol].ToString();
                            string strId = dtck.Rows[iRw][dtck.Columns.Count - 1].ToString();

                            if (strMonth == "Target")
                            {
                                dtFrom = DateTime.Parse(txtFromDt.Text);
                                dtTo = DateTime.Parse(txtToDt.Text);
                            }
                            else
                            {
                                string strDate = "01-" + strMonth;
                                dtFrom = DateTime.Parse(strDate);
                                dtTo = dtFrom.AddMonths(1).AddDays(-1);
                            }

                            string strUnitPrice = dtck.Rows[iRw][1].ToString();

                            if (strUnitPrice != "0")
                            {
                                if (strQty != "")
                                {
                                    strQuery = "Insert Into TARGETDETAILS values (" + nTargMstPrimaryKey.ToString() + ",'" + strId + "','" + dtFrom.ToString("dd/MMM/yyyy") + "','" + dtTo.ToString("dd/MMM/yyyy") + "'," + strQty + ")";
                                }
                                else
                                {
                                    strQuery = "Insert Into TARGETDETAILS values (" + nTargMstPrimaryKey.ToString() + ",'" + strId + "','" + dtFrom.ToString("dd/MMM/yyyy") + "','" + dtTo.ToString("dd/MMM/yyyy") + "',0)";
                                }

                                dmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                            }

                            iCntMonth = iCntMonth + 1;
                        }
                    }

                    for (iFirst = 0; iFirst <= drMonthSort.GetUpperBound(0); iFirst++)
                    {
                        DataRow[] rowsApp = newDataTable.Select("GroupID = '" + drMonthSort[iFirst][0].ToString() + "'", "Name ASC");

                        for (iSecond = 0; iSecond <= rowsApp.GetUpperBound(0); iSecond++)
                        {
                            strAppliedForValueName = rowsApp[iSecond][1].ToString();
                            strAppliedForValueName = strAppliedForValueName.Substring(0, strAppliedForValueName.IndexOf(":"));
                            strCriteriaValue = strCriteriaValue + "''" + rowsApp[iSecond][2].ToString().Replace("'", "''") + "'', ";

                            iCnt = strAppliedFor.IndexOf("\"" + drMonthSort[iFirst][0].ToString() + "\"");
                            if (iCnt != 0)
                            {
                                strAppliedFor = rowsApp[iSecond][0].ToString();
                            }

                            iCnt = strAppliedForValue.IndexOf(strAppliedForValueName + ": ");
                            if (iCnt != 0)
                            {
                                strAppliedForValue = strAppliedForValue + rowsApp[iSecond][1].ToString() + ", ";
                            }
                            else
                            {
                                strAppliedForValue = strAppliedForValue + rowsApp[iSecond][1].ToString().Replace(strAppliedForValueName + ": ", "") + ", ";
                            }
                        }

                        if (strCriteriaValue != "")
                        {
                            strQuery = "Insert Into TargetFilterApplicability values (" + nTargMstPrimaryKey.ToString() + ",'" + strAppliedFor + "','" + strCriteriaValue + "','true')";
                            dmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                            strCriteriaValue = "";
                            strAppliedForValueName = "";
                            strAppliedFor = "";
                            strAppliedForValue = "";
                        }
                    }

                    for (iFirst = 0; iFirst <= drMonthSortEx.GetUpperBound(0); iFirst++)
                    {
                        DataRow[] rows = newDataTableEx.Select("GroupID = '" + drMonthSortEx[iFirst][0].ToString() + "'", "Name ASC");

                        for (iSecond = 0; iSecond <= rows.GetUpperBound(0); iSecond++)
                        {
                            strAppliedForValueName = rows[iSecond][1].ToString();
                            strAppliedForValueName = strAppliedForValueName.Substring(0, strAppliedForValueName.IndexOf(":"));
                            strCriteriaValue = strCriteriaValue + "''" + rows[iSecond][2].ToString().Replace("'", "''") + "'', ";

                            iCnt = strAppliedFor.IndexOf("\"" + drMonthSortEx[iFirst][0].ToString() + "\"");
                            if (iCnt != 0)
                            {
                                strAppliedFor = rows[iSecond][0].ToString();
                            }

                            iCnt = strAppliedForValue.IndexOf(strAppliedForValueName + ": ");
                            if (iCnt != 0)
                            {
                                strAppliedForValue = strAppliedForValue + rows[iSecond][1].ToString() + ", ";
                            }
                            else
                            {
                                strAppliedForValue = strAppliedForValue + rows[iSecond][1].ToString().Replace(strAppliedForValueName + ": ", "") + ", ";
                            }
                        }

                        if (strCriteriaValue != "")
                        {
                            strQuery = "Insert Into TargetFilterApplicability values (" + nTargMstPrimaryKey.ToString() + ",'" + strAppliedFor + "','" + strCriteriaValue + "','false')";
                            dmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                            strCriteriaValue = "";
                            strAppliedForValueName = "";
                            strAppliedFor = "";
                            strAppliedForValue = "";
                        }
                    }
                }
            }
        
    }
    catch (Exception ex)
    {
        // Errors show their message on the page, and the last SQL text is logged; the non-empty
        // errLabel also keeps the window open.
        errLabel.Text = ex.Message;
        exp.WriteToLog("TargetDetails Error Query ", strQuery);
    }
    finally
    {
        // The duplicate-check reader is closed even after an error.
        if (dr != null)
        {
            dr.Close();
        }
        if (con.State == ConnectionState.Open)
        {
            con.Close();
        }
        // On success, a script clicks the opener's btnSelectedRecord to refresh it, then closes
        // this popup.
        if (errLabel.Text == "")
        {
            Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
            Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
        }
    }
}

    /// <summary>
    /// Closes the popup through script and drops the before-edit snapshot from Session.
    /// </summary>
    private void btnCancel_Click(object sender, System.EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.close();} </script>");
        Session.Remove("valuesBeforeOperation");
    }

    /// <summary>
    /// Deletes the target: first the filter rows and details, then the master row, all through one
    /// command whose single positional parameter is the query-string Id. It uses its own connection
    /// and command rather than the fields. Only ODBC errors are caught and logged; the window then
    /// stays open, and statements that already ran stay applied.
    /// </summary>
    public void btnDelete_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in DistributorDetails.aspx.cs :fillCombo()";
        Session["ErrorPosition"] = "Before OdbcConnection()";
        OdbcConnection con = new OdbcConnection(strConn);
        OdbcCommand cm = new OdbcCommand(); 

        try
        {
            con.Open();
            cm.Connection = con;
            cm.Parameters.AddWithValue("@Id", Request.QueryString["Id"] ?? "");

            strSql = "DELETE FROM TargetFilterApplicability WHERE TargetMasterID= ?";
            cm.CommandText = strSql;
            cm.ExecuteNonQuery();

            strSql = "DELETE FROM TargetDetails WHERE TargetMasterID= ?";
            cm.CommandText = strSql;
            cm.ExecuteNonQuery();

            strSql = "DELETE FROM TargetMaster WHERE ID= ?";
            cm.CommandText = strSql;
            cm.ExecuteNonQuery();

            Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
            Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("TargetDetails.aspx.cs :btnDelete_Click()", Ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }

    }

    /// <summary>
    /// Writes a script that opens a 400 by 200 popup and navigates it to the given URL.
    /// </summary>
    private void GetScript(string contents)
    {
        String mystring;
        mystring = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,width=400,height=200,left=280,top=220');mywin.location.href='" + contents + "';mywin.focus();</script>";
        Response.Write(mystring);
    }

    /// <summary>
    /// Opens the area-adding page in a popup with an empty ID.
    /// </summary>
    private void btnAddArea_Click(object sender, System.EventArgs e)
    {
        String addAreaPath;
        addAreaPath = "AddNewArea.aspx?Group=AREA&ID=";
        GetScript(addAreaPath);
    }

    protected void btnAddArea_Click1(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Builds a new grid from the database for the current classification, type and dates. Buttons
    /// and paging become visible, the cached grid and month labels are dropped so that FillDataGrid
    /// queries afresh, paging returns to page 0, and the dates lock.
    /// </summary>
    protected void btnFillTarget_Click(object sender, EventArgs e)
    {
        btnUpdate.Visible = true;
        btnDelete.Visible = true;
        btnCancel.Visible = true;
        DataGridNavigator2.Visible = true;
        DataGridNavigator1.Visible = true;
        DataGridNavigator3.Visible = true;

        // Page_Load already ran FillDataGrid on this postback and removed 12 minus month.Length
        // columns. Appending the same number of copies restores the column total, so the removal
        // inside the next FillDataGrid leaves the right count. With 3 labels, nine copies of
        // column 5 are added here and nine are removed later.
        if (Session["dgTargetDetails"] != null)
        {
            for (int iCnt = month.Length; iCnt < 12; iCnt++)
            {
                int intColnCnt;
                intColnCnt = month.Length + 2;
                dgTargetDetails.Columns.Add(dgTargetDetails.Columns[intColnCnt]);
            }
        }

        // Clearing the cached labels and grid makes FillDataGrid take its database branch.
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

        FillDataGrid();

        int intPageCnt;
        intPageCnt = 0;
        dgTargetDetails.CurrentPageIndex = intPageCnt;
        dgTargetDetails.DataBind();

        txtFromDt.Enabled = false;
        txtToDt.Enabled = false;
    }

    /// <summary>
    /// Turns the include and exclude lists into extra SQL conditions on targetTable: per control, '
    /// and &lt;GroupID&gt;ID in (...)' for includes or 'not in (...)' for excludes. DISTBRANCH and
    /// CUSTBRANCH both map to BRANCH. For example, an include group DISTRIBUTOR with ids x and y
    /// gives ' and DISTRIBUTORID in ('x', 'y') '.
    /// </summary>
    private string getWhereClauseFromCriteria()
    {
        String strAppliedFor;
        strAppliedFor = "";
        String strAppliedForValue;
        strAppliedForValue = "";
        int iFirst;
        int iSecond;
        int iCnt;
        String strQuery;

        DataRow[] drMonthSort = null;
        DataRow[] drMonthSortEx = null;

        String criteria1;
        criteria1 = "";
        String whClause;
        whClause = "";
        dataTable = (DataTable)Session["grpList"];
        newDataTable = (DataTable)Session["grpList"];
        dataTable = (DataTable)Session["grpList"];
        string[] dcMonthName = { "GroupID" };

        if (dataTable != null)
        {
            dataTable = dataTable.DefaultView.ToTable(true, dcMonthName);
            drMonthSort = dataTable.Select(null, "GroupID ASC");
        }

        newDataTableEx = (DataTable)Session["grpListEx"];
        dataTableEx = (DataTable)Session["grpListEx"];

        if (dataTableEx != null)
        {
            dataTableEx = dataTableEx.DefaultView.ToTable(true, dcMonthName);
            drMonthSortEx = dataTableEx.Select(null, "GroupID ASC");
        }

        // Reads targetTable's column names as one comma-joined string through FOR XML PATH;
        // targetTable must already have been set by FillDataGrid.
        strQuery = "SELECT SUBSTRING((SELECT COLUMN_NAME + ',' FROM INFORMATION_SCHEMA.COLUMNS  WHERE TABLE_NAME = N'" + targetTable + "' order by ORDINAL_POSITION FOR XML PATH('')),0,4000)";
        String strColumnList = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

        for (iFirst = 0; iFirst <= drMonthSort.GetUpperBound(0); iFirst++)
        {
            criteria1 = "";
            DataRow[] rowsApp = newDataTable.Select("GroupID = '" + drMonthSort[iFirst][0].ToString() + "'", "Name ASC");

            for (iSecond = 0; iSecond <= rowsApp.GetUpperBound(0); iSecond++)
            {
                criteriaValueName = rowsApp[iSecond][1].ToString();

                criteriaValueName = criteriaValueName.Substring(0, criteriaValueName.IndexOf(":"));
                // Ids are single-quoted, with embedded quotes doubled, and joined with ', '; the
                // final two characters are cut before the list is used.
                criteria1 = criteria1 + "'" + rowsApp[iSecond][2].ToString().Replace("'", "''") + "', ";

                iCnt = strAppliedFor.IndexOf("\"" + drMonthSort[iFirst][0].ToString() + "\"");
                if (iCnt != 0)
                {
                    strAppliedFor = rowsApp[iSecond][0].ToString();
                }

                iCnt = strAppliedForValue.IndexOf(criteriaValueName + ": ");
                if (iCnt != 0)
                {
                    strAppliedForValue = strAppliedForValue + rowsApp[iSecond][1].ToString() + ", ";
                }
                else
                {
                    strAppliedForValue = strAppliedForValue + rowsApp[iSecond][1].ToString().Replace(criteriaValueName + ": ", "") + ", ";
                }
            }

            if (strAppliedFor == "DISTBRANCH")
            {
                strAppliedFor = "BRANCH";
            }

            if (strAppliedFor == "CUSTBRANCH")
            {
                strAppliedFor = "BRANCH";
            }

            // Contains is a substring test on the joined column list, so any column whose name
            // contains the control id text lets the condition through; otherwise the control is
            // ignored.
            if (strColumnList.Contains(strAppliedFor))
            {
                whClause = whClause + " and " + strAppliedFor + "ID in (" + criteria1.Substring(0, criteria1.Length - 2) + ") ";
            }
        }

        for (iFirst = 0; iFirst <= drMonthSortEx.GetUpperBound(0); iFirst++)
        {
            criteria1 = "";
            DataRow[] rowsApp = newDataTableEx.Select("GroupID = '" + drMonthSortEx[iFirst][0].ToString() + "'", "Name ASC");

            for (iSecond = 0; iSecond <= rowsApp.GetUpperBound(0); iSecond++)
            {
                criteriaValueName = rowsApp[iSecond][1].ToString();

                criteriaValueName = criteriaValueName.Substring(0, criteriaValueName.IndexOf(":"));
                criteria1 = criteria1 + "'" + rowsApp[iSecond][2].ToString().Replace("'", "''") + "', ";

                iCnt = strAppliedFor.IndexOf("\"" + drMonthSortEx[iFirst][0].ToString() + "\"");
                if (iCnt != 0)
                {
                    strAppliedFor = rowsApp[iSecond][0].ToString();
                }

                iCnt = strAppliedForValue.IndexOf(criteriaValueName + ": ");
                if (iCnt != 0)
                {
                    strAppliedForValue = strAppliedForValue + rowsApp[iSecond][1].ToString() + ", ";
                }
                else
                {
                    strAppliedForValue = strAppliedForValue + rowsApp[iSecond][1].ToString().Replace(criteriaValueName + ": ", "") + ", ";
                }
            }


            if (strAppliedFor == "DISTBRANCH")
            {
                strAppliedFor = "BRANCH";
            }

            if (strAppliedFor == "CUSTBRANCH")
            {
                strAppliedFor = "BRANCH";
            }

            if (strColumnList.Contains(strAppliedFor))
            {
                whClause = whClause + " and " + strAppliedFor + "ID not in (" + criteria1.Substring(0, criteria1.Length - 2) + ") ";
            }
        }

        return whClause;
    }

    /// <summary>
    /// Builds the grid query for a target with no saved values to show: one row per distinct entity
    /// in targetTable that passes the classification clause, the non-empty-name test and the
    /// filters, with Target 0 and month '{0}Target'. That month matches only the single label used
    /// for period type 1, so in month-by-month mode the month cells stay blank and Total is 0.
    /// Errors are logged and '' is returned, and FillDataGrid then loads nothing.
    /// </summary>
    private string CreateAddNewQuery(String Name, int Type, String DistId, String Year, String strDiv)
    {
        String strQuery;

        try
        {
            String whClause;
            whClause = getWhereClauseFromCriteria();

            // targetCriteriaClause must end so that a condition can follow directly, like the
            // default ' where '. Ordering by Name keeps an entity's rows together, which matters
            // because LoadFromDB starts a new grid row whenever the id changes.
            strQuery = @" select distinct " + targetTable + "." + targetColName + @" Name,
                                " + targetTable + "." + targetColId + @" id, 0 as Target , '' as Year, '{0}Target' as Month, '' displayorder "
                        + @" from " + targetTable + " " + targetCriteriaClause + " " + targetColName + " is not null and " + targetColName + " !=''  " + whClause
                     + @" order by Name,[month]";
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("TargetDetails.aspx.cs :CreateAddNewQuery()", Ex.ToString());
            strQuery = "";
        }

        return strQuery;
    }
    /// <summary>
    /// Builds two statements joined by ';' for an existing target. The first returns saved detail
    /// rows for the target id, classification and type inside the date range, with the month label
    /// built from pdate. The second returns every other qualifying entity with Target 0, so those
    /// entities still appear as empty rows. LoadFromDB splits at the first ';', so no ';' may occur
    /// earlier in the text, for instance inside targetCriteriaClause.
    /// </summary>
    private string CreateQuery(String Name, int Type, String DistId, String Year, String strDiv)
    {
        String whClause;
        String strQuery;

        try
        {
            strQuery = "";
            if (Request.QueryString["ID"] != null && Request.QueryString["ID"] != "")
            {
                // Throws for a non-numeric ID; the catch logs it and returns '', so FillDataGrid
                // loads nothing.
                Int32.Parse(Request.QueryString["ID"]);
            }
            whClause = getWhereClauseFromCriteria();

            // Period type 0 labels each row with the MonthYear text before its '-', then '-', then
            // the year of FromDate. That label must equal the entry in month for LoadFromDB to
            // place the quantity.
            if (rbtlPeriodType.SelectedValue == "0")
            {
                strQuery = @" select distinct " + targetTable + "." + targetColName + @" Name,
                                " + targetTable + "." + targetColId + @" id, Target, YEAR(fromdate) as [YEAR], SUBSTRING(pdate.MonthYear,0,charindex('-',pdate.MonthYear))  + '-' +cast(YEAR(fromdate) as varchar) as [MONTH], '' DISPLAYORDER "
                            + @" from TargetMaster, TargetDetails, " + targetTable + @", pdate
                                where TargetMaster.ID = TargetDetails.TargetMasterId "
                            + @" AND targetdetails.Fromdate >='" + txtFromDt.Text + "' and targetdetails.Todate<='" + txtToDt.Text + "'  "
                            + @" AND targetdetails.Fromdate =pdate.[date]  "
                            + @" and TARGETTYPE = " + Type + " and EntityID = " + targetTable + "." + targetColId + "   and CLASSIFICATION='" + Name + "'";
                
                if (Request.QueryString["ID"] != null && Request.QueryString["ID"] != "")
                {
                    strQuery = strQuery + " And TargetMaster.Id = " + Request.QueryString["ID"].ToString();
                }

                strQuery = strQuery + whClause
                            + @" order by Name,[month] 
                             ; select distinct " + targetTable + "." + targetColName + @" Name,
                                " + targetTable + "." + targetColId + @" id, 0 as Target , '' as Year, '' as Month, '' displayorder ";

                strQuery = strQuery + @" from " + targetTable + " " + targetCriteriaClause + " " + targetColName + @" is not null and " + targetColName + ""
                                    + @" !='' and " + targetColId + @" Not in (select EntityID from TargetMaster, TargetDetails 
                                                        where TargetMaster.ID = TargetDetails.TargetMasterId and CLASSIFICATION=" +
                                                        "'" + Name + "' and TARGETTYPE = " + Type;

                if (Request.QueryString["ID"] != null && Request.QueryString["ID"] != "")
                {
                    strQuery = strQuery + " And TargetMaster.Id = " + Request.QueryString["ID"].ToString();
                }

                // strDiv begins with ' and ', so it continues the second statement's WHERE after
                // the subquery closes; a null adds nothing.
                strQuery = strQuery + @" ) " + strDiv + whClause;

                strQuery = strQuery + " order by Name,[month]";
            }
            else
            {
                // Period type 1 gives every saved row the month '{0}Target', matching the single
                // label month holds in that mode.
                strQuery = @" select distinct " + targetTable + "." + targetColName + @" Name,
                                " + targetTable + "." + targetColId + @" id, Target, '' as [YEAR], '{0}Target' as [MONTH], '' DISPLAYORDER "
                            + @" from TargetMaster, TargetDetails, " + targetTable + @", pdate
                                where TargetMaster.ID = TargetDetails.TargetMasterId "
                            + @" AND targetdetails.Fromdate >='" + txtFromDt.Text + "' and targetdetails.Todate<='" + txtToDt.Text + "'  "
                            + @" AND targetdetails.Fromdate =pdate.[date]  "
                            + @" and TARGETTYPE = " + Type + " and EntityID = " + targetTable + "." + targetColId + "   and CLASSIFICATION='" + Name + "'";

                if (Request.QueryString["ID"] != null && Request.QueryString["ID"] != "")
                {
                    strQuery = strQuery + " And TargetMaster.Id = " + Request.QueryString["ID"].ToString();
                }

                strQuery = strQuery + whClause
                            + @"  order by Name,[month]; select distinct " + targetTable + "." + targetColName + @" Name,
                                " + targetTable + "." + targetColId + @" id, 0 as Target , '' as Year, '' as Month, '' displayorder ";

                strQuery = strQuery + @" from " + targetTable + " " + targetCriteriaClause + " " + targetColName + @" is not null and " + targetColName + ""
                                    + @" !='' and  " + targetColId + @" Not in (select EntityID from TargetMaster, TargetDetails 
                                                        where TargetMaster.ID = TargetDetails.TargetMasterId and CLASSIFICATION=" +
                                                        "'" + Name + "' and TARGETTYPE = " + Type;

                if (Request.QueryString["ID"] != null && Request.QueryString["ID"] != "")
                {
                    strQuery = strQuery + " And TargetMaster.Id = " + Request.QueryString["ID"].ToString();
                }

                strQuery = strQuery + @" ) " + strDiv + whClause;


                strQuery = strQuery + " order by Name,[month]";
            }
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("TargetDetails.aspx.cs :CreateQuery()", Ex.ToString());
            strQuery = "";
        }

        return strQuery;
    }

    /// <summary>
    /// Builds a grid query with every quantity at zero, used to reset the grid. For Total it is one
    /// row named 'Total' with id 0. Otherwise it is one row per distinct entity of targetTable that
    /// passes the classification clause and strDiv, grouped by name and id; filters are not
    /// applied. In period type 0 the month is '' and matches no label, so the cells stay blank; in
    /// type 1 '{0}Target' fills the single cell with 0.
    /// </summary>
    private string CreateClearQuery(String Name, int Type, String DistId, String Year, String strDiv)
    {
        String strQuery;

        try
        {
            strQuery = "";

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
                    strQuery = strQuery + "  select distinct " + targetTable + "." + targetColName + @" Name,
                                " + targetTable + "." + targetColId + @" id, 0 as Target , '' as Year, '' as Month, '' displayorder ";

                    strQuery = strQuery + @" from " + targetTable + " " + targetCriteriaClause + " " + targetColName + " is not null and " + targetColName + " !='' ";

                    strQuery = strQuery + strDiv + @" group by " + targetTable + "." + targetColName + "," + targetTable + @"." + targetColId + "  order by Name,[month]";
                }
                else
                {
                    strQuery = strQuery + "  select distinct " + targetTable + "." + targetColName + @" Name,
                                " + targetTable + "." + targetColId + @" id, 0 as Target , '' as Year,  '{0}Target' as Month, '' displayorder ";

                    strQuery = strQuery + @" from " + targetTable + " " + targetCriteriaClause + " " + targetColName + " is not null and " + targetColName + " !='' ";

                    strQuery = strQuery + strDiv + @" group by " + targetTable + "." + targetColName + "," + targetTable + @"." + targetColId + "  order by Name,[month]";
                }
            }
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("TargetDetails.aspx.cs :CreateQuery()", Ex.ToString());
            strQuery = "";
        }

        return strQuery;
    }


    /// <summary>
    /// Builds or restores the grid. It derives the month labels and resolves the classification's
    /// source table. It then either builds the grid from the database or, when
    /// Session["dgTargetDetails"] holds a table, binds that table. Either way it drops the month
    /// columns beyond month.Length, heads each remaining month column with its label text after
    /// '}', and caches the table and the labels in Session.
    /// </summary>
    private void FillDataGrid()
    {
        try
        {
            // Instantiate a DataView object and fill with data from database
            DataView dv1 = new DataView();
            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            // Both boxes must parse as dates; a failure goes to the outer catch, which logs it and
            // rebuilds nothing.
            DateTime dtFrom = DateTime.Parse(txtFromDt.Text);
            DateTime dtTo = DateTime.Parse(txtToDt.Text);

            // Type 1 uses the single label '{0}Target', giving one grid column headed 'Target'.
            // Type 0 asks pdate for the distinct MonthYear values in the range, concatenated with
            // commas, and the trailing comma is cut before splitting.
            if (rbtlPeriodType.SelectedValue == "1")
            {
                strDateDiff = "{0}Target,";
                month = strDateDiff.Substring(0, strDateDiff.Length - 1).Split(',');
            }
            else
            {
                strQuery = @"SELECT SUBSTRING((SELECT distinct monthyear + ',' FROM pdate where date>='" + dtFrom.ToString("dd/MMM/yyyy") + "' and date<='" + dtTo.ToString("dd/MMM/yyyy") + "'  FOR XML PATH('')),0,200000)";
                strDateDiff = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                month = strDateDiff.Substring(0, strDateDiff.Length - 1).Split(',');
            }

            // The labels are saved so that btnUpdate_Click and later postbacks map grid columns to
            // the same months.
            Session["strDateDiff"] = strDateDiff;

            string fld;
            fld = "";

            if (ddlClassification.SelectedValue.ToString() != "Total")
            {
                // TargetClassification supplies the table, name column, id column and an optional
                // clause, joined with commas. A clause that itself contains a comma is therefore
                // cut at that comma by the split.
                strQuery = "select tablename +','+columnname+','+columnid +','+isnull(criteriaclause,'') from TargetClassification where controlid='" + ddlClassification.SelectedValue.ToString() + "'";

                fld = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                String[] tableInfo = fld.Split(',');

                targetTable = tableInfo[0];
                targetColName = tableInfo[1];
                targetColId = tableInfo[2];
                targetCriteriaClause = tableInfo[3];

                // An empty clause becomes ' where ', so the query builders can append conditions
                // directly.
                if (targetCriteriaClause == "")
                {
                    targetCriteriaClause = " where ";
                }

                // The AREAIDKEY and USERIDKEY placeholders in the clause are replaced with the
                // user's area id and login id.
                if (targetCriteriaClause.Contains("AREAIDKEY"))
                {
                    targetCriteriaClause = targetCriteriaClause.Replace("AREAIDKEY", strAreaId);
                }

                if (targetCriteriaClause.Contains("USERIDKEY"))
                {
                    targetCriteriaClause = targetCriteriaClause.Replace("USERIDKEY", strLoginId);
                }
            }

            year = (string)Session["year"];

            string frmBrnId;
            // FYear from Session is passed to LoadFromDB, which converts it to a number before
            // running any query.
            frmBrnId = (string)Session["FYear"];

            if (Session["dgTargetDetails"] == null)
            {
                // Total classification produces one grid row named 'Total'. Saved totals are
                // loaded only when editing with the saved period type; otherwise a single zero row
                // is used.
                if (ddlClassification.SelectedItem.ToString() == "Total")
                {
                    String strTotalQuery;
                    strTotalQuery = "";

                    if (Request.QueryString["ID"] != "")
                    {
                        if (Request.QueryString["ID"] != null)
                        {
                            // Throws for a non-numeric ID; the outer catch logs it, and no grid is
                            // built.
                            Int32.Parse(Request.QueryString["ID"]);
                        }
                        // CurrDatePeriodType is set only when an edited target's type was loaded
                        // in Page_Load.
                        if (rbtlPeriodType.SelectedValue == Session["CurrDatePeriodType"].ToString())
                        {
                            if (rbtlPeriodType.SelectedValue == "0")
                            {
                                strTotalQuery = @" select distinct 'Total' Name,0 id, Target,year(fromdate) as [YEAR], SUBSTRING(pdate.MonthYear,0,charindex('-',pdate.MonthYear))  + '-' +cast(YEAR(fromdate) as varchar) as [MONTH], '' DISPLAYORDER "
                                            + @" from TargetMaster, TargetDetails, PItem, pdate
                                                where TargetMaster.ID = TargetDetails.TargetMasterId "
                                            + @" AND targetdetails.Fromdate >='" + dtFrom.ToString("dd/MMM/yyyy") + "' and targetdetails.Todate<='" + dtTo.ToString("dd/MMM/yyyy") + "'  "
                                            + @" AND targetdetails.Fromdate =pdate.[date]  ";

                                if (Request.QueryString["ID"] != null && Request.QueryString["ID"] != "")
                                {
                                    strTotalQuery = strTotalQuery + " And TargetMaster.Id = " + Request.QueryString["ID"].ToString();
                                }

                                strTotalQuery = strTotalQuery + " order by month";
                            }
                            else
                            {
                                strTotalQuery = @" select distinct 'Total' Name,0 id, Target,year(fromdate) as [YEAR], '{0}Target' as [MONTH], '' DISPLAYORDER "
                                            + @" from TargetMaster, TargetDetails, PItem, pdate
                                                where TargetMaster.ID = TargetDetails.TargetMasterId "
                                            + @" AND targetdetails.Fromdate >='" + dtFrom.ToString("dd/MMM/yyyy") + "' and targetdetails.Todate<='" + dtTo.ToString("dd/MMM/yyyy") + "'  "
                                            + @" AND targetdetails.Fromdate =pdate.[date]  ";

                                if (Request.QueryString["ID"] != null && Request.QueryString["ID"] != "")
                                {
                                    strTotalQuery = strTotalQuery + " And TargetMaster.Id = " + Request.QueryString["ID"].ToString();
                                }

                                strTotalQuery = strTotalQuery + " order by month";
                            }
                        }
                        else
                        {
                            strTotalQuery = " select distinct 'Total' Name,0 Id, 0 as Target ,'' as [YEAR],'{0}Target' as [MONTH], '' DISPLAYORDER  ";
                        }
                    }
                    else
                    {
                        strTotalQuery = " select distinct 'Total' Name,0 Id, 0 as Target ,'' as [YEAR],'{0}Target' as [MONTH], '' DISPLAYORDER  ";
                    }

                    if (strTotalQuery != "")
                    {
                        strArrayMonth = month;
                        dv1 = LoadFromDB(strTotalQuery, connectionString, frmBrnId, month.Length);
                        dgTargetDetails.DataSource = dv1.Table;

                        Session["ErrorPosition"] = "After select query";

                        // This removal treats the grid as having twelve month slots starting at
                        // column 2. Removing the column at month.Length+2, 12 minus month.Length
                        // times, leaves one slot per label; with 3 labels, column 5 is removed
                        // nine times.
                        for (int iCnt = month.Length; iCnt < 12; iCnt++)
                        {
                            int intColnCnt;
                            intColnCnt = month.Length + 2;
                            dgTargetDetails.Columns.Remove(dgTargetDetails.Columns[intColnCnt]);
                        }
                    }

                    dgTargetDetails.DataBind();

                    int iInt;
                    int ArrLenICnt;
                    iInt = 0;
                    ArrLenICnt = 0;

                    // Column iCnt+1 is headed with the text after '}' in label iCnt-1, so the
                    // single label '{0}Target' heads column 2 with 'Target'.
                    for (int iCnt = 1; iCnt <= month.Length; iCnt++)
                    {
                        iInt = iCnt + 1;
                        ArrLenICnt = iCnt - 1;
                        dgTargetDetails.Columns[iInt].HeaderText = month[ArrLenICnt].ToString().Substring(month[ArrLenICnt].ToString().IndexOf('}') + 1);
                    }

                    dgTargetDetails.DataBind();

                    // The bound DataTable is cached, and later postbacks bind it again instead of
                    // querying.
                    Session["dgTargetDetails"] = dgTargetDetails.DataSource;
                }
                else
                {
                    Session["ErrorLocation"] = "Error in TargetDetails.aspx.cs :FillDataGrid()";
                    Session["ErrorPosition"] = "Before select query";
                    try
                    {
                        // Set the name of the query.                
                        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

                        // The item-classification criterion becomes an extra ' and ...' condition,
                        // with double quotes turned into single quotes.
                        if (Session["ItemClassificationCriteria"].ToString() != "")
                        {
                            strDivision = " and " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'");
                        }

                        // Editing with the saved period type shows the saved values through
                        // CreateQuery. A new target, or one whose type was changed, starts from
                        // CreateAddNewQuery's zero rows.
                        if (Request.QueryString["ID"] != "")
                        {
                            if (rbtlPeriodType.SelectedValue == Session["CurrDatePeriodType"].ToString())
                            {
                                query = CreateQuery(ddlClassification.SelectedValue.ToString(), System.Convert.ToInt32(ddlTargetType.SelectedValue), distId, year, strDivision);
                            }
                            else
                            {
                                query = CreateAddNewQuery(ddlClassification.SelectedValue.ToString(), System.Convert.ToInt32(ddlTargetType.SelectedValue), distId, year, strDivision);
                            }
                        }
                        else
                        {
                            query = CreateAddNewQuery(ddlClassification.SelectedValue.ToString(), System.Convert.ToInt32(ddlTargetType.SelectedValue), distId, year, strDivision);
                        }

                        if (query != "")
                        {
                            strArrayMonth = month;
                            dv1 = LoadFromDB(query, connectionString, frmBrnId, month.Length);
                            dgTargetDetails.DataSource = dv1.Table;

                            Session["ErrorPosition"] = "After select query";

                            for (int iCnt = month.Length; iCnt < 12; iCnt++)
                            {
                                int intColnCnt;
                                intColnCnt = month.Length + 2;

                                dgTargetDetails.Columns.Remove(dgTargetDetails.Columns[intColnCnt]);
                            }
                        }

                        dgTargetDetails.DataBind();

                        int intInt;
                        int intColnCntICnt;
                        intInt = 0;
                        intColnCntICnt = 0;

                        for (int iCnt = 1; iCnt <= month.Length; iCnt++)
                        {
                            intInt = iCnt + 1;
                            intColnCntICnt = iCnt - 1;
                            dgTargetDetails.Columns[intInt].HeaderText = month[intColnCntICnt].ToString().Substring(month[intColnCntICnt].ToString().IndexOf('}') + 1);
                        }
                        dgTargetDetails.DataBind();

                        Session["dgTargetDetails"] = dgTargetDetails.DataSource;
                    }
                    catch (OdbcException Ex)
                    {
                        exp.WriteToLog("TargetDetails.aspx.cs :FillDataGrid()", Ex.ToString());
                    }

                }
            }
            else
            {
                // Cached branch: month labels and grid come from Session, and the stored page
                // index is restored when it is above 0.
                strDateDiff = Session["strDateDiff"].ToString();
                month = strDateDiff.Substring(0, strDateDiff.Length - 1).Split(',');

                dgTargetDetails.DataSource = (DataTable)Session["dgTargetDetails"];

                for (int iCnt = month.Length; iCnt < 12; iCnt++)
                {
                    int intColnCnt;
                    intColnCnt = month.Length + 2;
                    dgTargetDetails.Columns.Remove(dgTargetDetails.Columns[intColnCnt]);
                }

                int intInt;
                int LenICnt;
                intInt = 0;
                LenICnt = 0;

                for (int iCnt = 1; iCnt <= month.Length; iCnt++)
                {
                    intInt = iCnt + 1;
                    LenICnt = iCnt - 1;
                    dgTargetDetails.Columns[intInt].HeaderText = month[LenICnt].ToString().Substring(month[LenICnt].ToString().IndexOf('}') + 1);
                }

                int intPageCnt;
                intPageCnt = System.Convert.ToInt32(Session["DistTargetPgIndex"]);
                if (intPageCnt > 0)
                {
                    dgTargetDetails.CurrentPageIndex = intPageCnt;
                }

                dgTargetDetails.DataBind();

                Session["dgTargetDetails"] = dgTargetDetails.DataSource;

            }
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("TargetDetails.aspx.cs :CreateQuery()", Ex.ToString());
            exp.WriteToLog("TargetDetails Error Query ", query);

        }
    }

    /// <summary>
    /// Paging handler; CommandArgument must be a boxed Int32 page index. It re-adds the columns
    /// Page_Load's FillDataGrid removed on this postback, records the page index, page count and
    /// item count in Session, and calls FillDataGrid, whose cached branch trims the columns again
    /// and rebinds. Session["Pages"] is page count times the items on the current page, so 4 pages
    /// of 10 rows give 40.
    /// </summary>
    public void DataGridNavigator3_Command(Object sender, CommandEventArgs e)
    {
        dgTargetDetails.CurrentPageIndex = (Int32)(e.CommandArgument);
        for (int iCnt = month.Length; iCnt < 12; iCnt++)
        {
            int intColnCnt;
            intColnCnt = month.Length + 2;
            dgTargetDetails.Columns.Add(dgTargetDetails.Columns[intColnCnt]);
        }

        Session["DistTargetPgIndex"] = dgTargetDetails.CurrentPageIndex;
        Session["DistTargetPgCount"] = dgTargetDetails.PageCount;
        Session["OldDataSet"] = dgTargetDetails.Items.Count;

        PageCount = System.Convert.ToInt32(Session["DistTargetPgCount"]);
        Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;

        FillDataGrid();
    }

    /// <summary>
    /// Same steps as DataGridNavigator3_Command, for the second navigator.
    /// </summary>
    public void DataGridNavigator2_Command(Object sender, CommandEventArgs e)
    {
        dgTargetDetails.CurrentPageIndex = (Int32)(e.CommandArgument);
        for (int iCnt = month.Length; iCnt < 12; iCnt++)
        {
            int intColnCnt;
            intColnCnt = month.Length + 2;
            dgTargetDetails.Columns.Add(dgTargetDetails.Columns[intColnCnt]);
        }

        Session["DistTargetPgIndex"] = dgTargetDetails.CurrentPageIndex;
        Session["DistTargetPgCount"] = dgTargetDetails.PageCount;
        Session["OldDataSet"] = dgTargetDetails.Items.Count;

        PageCount = System.Convert.ToInt32(Session["DistTargetPgCount"]);
        Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;

        FillDataGrid();
    }

    /// <summary>
    /// Same steps as DataGridNavigator3_Command, for the first navigator.
    /// </summary>
    public void DataGridNavigator1_Command(Object sender, CommandEventArgs e)
    {
        dgTargetDetails.CurrentPageIndex = (Int32)(e.CommandArgument);
        for (int iCnt = month.Length; iCnt < 12; iCnt++)
        {
            int intColnCnt;
            intColnCnt = month.Length + 2;
            dgTargetDetails.Columns.Add(dgTargetDetails.Columns[intColnCnt]);
        }

        Session["DistTargetPgIndex"] = dgTargetDetails.CurrentPageIndex;
        Session["DistTargetPgCount"] = dgTargetDetails.PageCount;
        Session["OldDataSet"] = dgTargetDetails.Items.Count;

        PageCount = System.Convert.ToInt32(Session["DistTargetPgCount"]);
        Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;

        FillDataGrid();
    }

    /// <summary>
    /// Any grid command other than paging opens InsertTarget.aspx in a popup for one entity.
    /// CommandArgument is taken as the entity id, and CommandName as its display name, also stored
    /// as TargetBrandName. The URL carries the target ID, classification text, entity id, year,
    /// target type and UOM. Only the ID is URL-encoded, with apostrophes turned into %27, so an
    /// apostrophe in it cannot close the quoted URL in the generated script.
    /// </summary>
    protected void dgTargetDetails_ItemCommand(object source, DataGridCommandEventArgs e)
    {

        if (e.CommandName != "Page")
        {
            BrandId = (string)e.CommandArgument;
            distId = "0";

            TableCell myTc = (TableCell)e.Item.Cells[0];
            string CustName = "";
            string TargetBrandName = e.CommandName;

            Session["TargetBrandName"] = TargetBrandName;

            // Open 'Add' page.
            string contents = "InsertTarget.aspx?ID=" + HttpUtility.UrlEncode(Request.QueryString["ID"] ?? "").Replace("'", "%27")
                            + @"&ClassType=" + ddlClassification.SelectedItem.ToString()
                            + @"&ClassTypeId=" + BrandId
                            + "&Year=" + (string)Session["Year"]
                            + "&TargetType=" + ddlTargetType.SelectedValue 
                            + "&DB=SalesmanTarget&Field=SalesmanId&CustName=" + CustName
                            + @"&VendorID=" + distId 
                            + @"&UOM=" + ddlUOM.SelectedItem;

            String s =
                "<Script language=javascript>mywin=window.open('','insert'," +
                "'status=no,scrollbars=1,width=430,height=225,left=270,top=220');" +
                "mywin.location.href='" + contents + "';mywin.focus();</script>";

            Response.Write(s);
        }
    }

    /// <summary>
    /// Rebuilds TargetOf for the chosen level with the same mapping Page_Load uses: level 1 offers
    /// distributor; level 2 offers distributor, salesman and party; level 3 offers party. The
    /// values are 1, 2 and 3 respectively.
    /// </summary>
    protected void ddlDistributionLevel_SelectedIndexChanged(object sender, EventArgs e)
    {

        if (ddlDistributionLevel.SelectedValue.ToString() == "1")
        {
            query = @"select 1 as id,controlname as name from REPORTCONTROLMASTER where controlid='DISTRIBUTOR' order by name";
        }
        if (ddlDistributionLevel.SelectedValue.ToString() == "2")
        {
            query = @"select 1 as id,controlname as name from REPORTCONTROLMASTER where controlid='DISTRIBUTOR' union select 2 as id,controlname as name from REPORTCONTROLMASTER where controlid='SALESMAN' union select 3 as id,controlname as name from REPORTCONTROLMASTER where controlid='PARTY' order by name";
        }
        if (ddlDistributionLevel.SelectedValue.ToString() == "3")
        {
            query = @" select 3 as id,controlname as name from REPORTCONTROLMASTER where controlid='PARTY' order by name";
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
    /// <summary>
    /// Switches the value input. AREA uses the area name box and its link; any other control uses
    /// the customer text box, which is cleared together with the hidden id field so that an old id
    /// is not paired with the new control.
    /// </summary>
    protected void ddlCriteria_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            lblDateMessage1.Text = "";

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
        catch (Exception ex)
        {
            exp.WriteToLog("SalesAnalysis.aspx.cs :ddlCriteria_SelectedIndexChanged()", ex.ToString());
        }
    }
    /// <summary>
    /// Adds the entered value to the include list box and to Session["grpList"] as 'Control:
    /// Value' with two spaces. That text is both the table key and the text that btnUpdate_Click
    /// later splits at ':'. AREA values take their id from txtAreaID; other controls take it from
    /// hdfCustomerid and are skipped when the list box already shows the same text. If the table
    /// already holds that text, Rows.Add throws and the error is logged.
    /// </summary>
    protected void btnAddIncludeCriteria_Click(object sender, EventArgs e)
    {
        try
        {
            if (ddlCriteria.SelectedValue.ToString() == "AREA")
            {
                // areaViewId is a new field on every request, so this check passes; duplicates are
                // caught by the Rows.Contains test on the key.
                if (areaViewId == "")
                {
                    dataTable = (DataTable)Session["grpList"];

                    if (!dataTable.Rows.Contains(ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text))
                    {
                        lstIncludeCriteria.Items.Add(ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text);

                        DataRow drGrpList = dataTable.NewRow();
                        drGrpList["GroupID"] = ddlCriteria.SelectedValue.ToString();
                        drGrpList["Name"] = ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text;
                        areaViewId = txtAreaID.Text;
                        drGrpList["id"] = areaViewId;
                        dataTable.Rows.Add(drGrpList);
                        Session["grpList"] = dataTable;
                    }
                }
            }
            else
            {
                if (lstIncludeCriteria.Items.FindByText(ddlCriteria.SelectedItem.Text + ":  " + txt_customer.Text) == null && ddlCriteria.SelectedItem.Text != "Select Criteria")
                {
                    lstIncludeCriteria.Items.Add(ddlCriteria.SelectedItem.Text + ":  " + txt_customer.Text);

                    dataTable = (DataTable)Session["grpList"];

                    DataRow drGrpList = dataTable.NewRow();
                    drGrpList["GroupID"] = ddlCriteria.SelectedValue.ToString();
                    drGrpList["Name"] = ddlCriteria.SelectedItem.Text + ":  " + txt_customer.Text;
                    drGrpList["id"] = hdfCustomerid.Value;
                    dataTable.Rows.Add(drGrpList);
                    Session["grpList"] = dataTable;

                    txt_customer.Text = "";
                }

            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesAnalysis.aspx.cs :btnAddCriteria_Click()", ex.ToString());
        }
    }

    /// <summary>
    /// Removes the selected entry from the list box and, looked up by its display text through the
    /// primary key, from grpList.
    /// </summary>
    protected void btnRemoveIncludeCriteria_Click(object sender, EventArgs e)
    {
        if (lstIncludeCriteria.SelectedIndex != -1)
        {
            dataTable = (DataTable)Session["grpList"];
            DataRow dr;
            dr = dataTable.Rows.Find(lstIncludeCriteria.SelectedItem.Text);

            if (dr != null)
            {
                dataTable.Rows.Remove(dr);
                Session["grpList"] = dataTable;
            }

            lstIncludeCriteria.Items.Remove(lstIncludeCriteria.SelectedItem.Text);
        }
    }

    /// <summary>
    /// Mirror of btnAddIncludeCriteria_Click for the exclude list box and Session["grpListEx"].
    /// </summary>
    protected void btnAddExcludeCriteria_Click(object sender, EventArgs e)
    {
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

                        DataRow drGrpList = dataTableEx.NewRow();
                        drGrpList["GroupID"] = ddlCriteria.SelectedValue.ToString();
                        drGrpList["Name"] = ddlCriteria.SelectedItem.Text + ":  " + txtAreaName.Text;
                        areaViewId = txtAreaID.Text;
                        drGrpList["id"] = areaViewId;
                        dataTableEx.Rows.Add(drGrpList);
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

                    DataRow drGrpList = dataTable.NewRow();
                    drGrpList["GroupID"] = ddlCriteria.SelectedValue.ToString();
                    drGrpList["Name"] = ddlCriteria.SelectedItem.Text + ":  " + txt_customer.Text;
                    drGrpList["id"] = hdfCustomerid.Value;
                    dataTable.Rows.Add(drGrpList);
                    Session["grpListEx"] = dataTable;

                    txt_customer.Text = "";
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesAnalysis.aspx.cs :btnAddCriteria_Click()", ex.ToString());
        }
    }

    /// <summary>
    /// Mirror of btnRemoveIncludeCriteria_Click for the exclude list and grpListEx.
    /// </summary>
    protected void btnRemoveExcludeCriteria_Click(object sender, EventArgs e)
    {
        if (lstExcludeCriteria.SelectedIndex != -1)
        {
            dataTableEx = (DataTable)Session["grpListEx"];
            DataRow dr;
            dr = dataTableEx.Rows.Find(lstExcludeCriteria.SelectedItem.Text);

            if (dr != null)
            {
                dataTableEx.Rows.Remove(dr);
                Session["grpListEx"] = dataTableEx;
            }

            lstExcludeCriteria.Items.Remove(lstExcludeCriteria.SelectedItem.Text);
        }
    }
    /// <summary>
    /// Shows the criteria panel only when filters are applicable ('1').
    /// </summary>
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

    /// <summary>
    /// Appends the chosen control id and its display name, each followed by a comma, so the two
    /// lists stay in step. The check is a substring test on the id list, so an id contained in one
    /// already listed counts as present.
    /// </summary>
    protected void btnAddOutputColumns_Click(object sender, EventArgs e)
    {
        if (!txtOutputColumns.Text.Contains(ddlOutputColumns.SelectedValue.ToString()))
        {
            txtOutputColumns.Text = txtOutputColumns.Text + ddlOutputColumns.SelectedValue.ToString() + ",";
            txtOutputColumnsName.Text = txtOutputColumnsName.Text + FindControlNameById(ddlOutputColumns.SelectedValue.ToString()) + ",";
        }
    }
    /// <summary>
    /// Resets the grid to zero quantities. It re-adds the columns removed earlier in this postback,
    /// recomputes the month labels from the current type and dates, loads CreateClearQuery's rows,
    /// trims the columns and caches the grid. It then hides Save, Delete and Cancel and unlocks the
    /// dates. month, targetTable and the other classification fields come from the FillDataGrid
    /// call that Page_Load makes when a grid is cached.
    /// </summary>
    protected void btnClearTarget_Click(object sender, EventArgs e)
    {
        // Instantiate a DataView object and fill with data from database
        DataView dv1 = new DataView();
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        DateTime dtFrom = DateTime.Parse(txtFromDt.Text);
        DateTime dtTo = DateTime.Parse(txtToDt.Text);

        for (int iCnt = month.Length; iCnt < 12; iCnt++)
        {
            int intColnCnt;
            intColnCnt = month.Length + 2;
            dgTargetDetails.Columns.Add(dgTargetDetails.Columns[intColnCnt]);
        }

        if (rbtlPeriodType.SelectedValue == "1")
        {
            strDateDiff = "{0}Target,";
            month = strDateDiff.Substring(0, strDateDiff.Length - 1).Split(',');
        }
        else
        {
            strQuery = @"SELECT SUBSTRING((SELECT distinct monthyear + ',' FROM pdate where date>='" + dtFrom.ToString("dd/MMM/yyyy") + "' and date<='" + dtTo.ToString("dd/MMM/yyyy") + "'  FOR XML PATH('')),0,200000)";
            strDateDiff = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            month = strDateDiff.Substring(0, strDateDiff.Length - 1).Split(',');
        }

        Session["strDateDiff"] = strDateDiff;

        year = (string)Session["year"];

        string frmBrnId;
        frmBrnId = (string)Session["FYear"];

        query = CreateClearQuery(ddlClassification.SelectedItem.ToString(), System.Convert.ToInt32(ddlTargetType.SelectedValue), distId, year, strDivision);

        if (query != "")
        {
            strArrayMonth = month;
            dv1 = LoadFromDB(query, connectionString, frmBrnId, month.Length);
            dgTargetDetails.DataSource = dv1.Table;

            Session["ErrorPosition"] = "After select query";

            for (int iCnt = month.Length; iCnt < 12; iCnt++)
            {
                int intColnCnt;
                intColnCnt = month.Length + 2;
                dgTargetDetails.Columns.Remove(dgTargetDetails.Columns[intColnCnt]);
            }
        }

        dgTargetDetails.DataBind();

        int intInt;
        int intColnCntICnt;
        intInt = 0;
        intColnCntICnt = 0;

        for (int iCnt = 1; iCnt <= month.Length; iCnt++)
        {
            intInt = iCnt + 1;
            intColnCntICnt = iCnt - 1;
            dgTargetDetails.Columns[intInt].HeaderText = month[intColnCntICnt].ToString().Substring(month[intColnCntICnt].ToString().IndexOf('}') + 1);
        }
        dgTargetDetails.DataBind();

        Session["dgTargetDetails"] = dgTargetDetails.DataSource;
        DataTable dt;
        dt = (DataTable)Session["dgTargetDetails"];
        // Stores how many rows have a Total above zero.
        DataRow[] rows = dt.Select(" Total > 0");
        Session["dtSumLength"] = rows.Length;

        btnUpdate.Visible = false;
        btnDelete.Visible = false;
        btnCancel.Visible = false;
        txtFromDt.Enabled = true;
        txtToDt.Enabled = true;
    }
    /// <summary>
    /// Same as btnCancel_Click: closes the popup and drops the before-edit snapshot.
    /// </summary>
    protected void Button1_Click(object sender, EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.close();} </script>");
        Session.Remove("valuesBeforeOperation");
    }
    protected void rbtlPeriodType_SelectedIndexChanged(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Shows the buttons and paging, rebalances the columns as btnFillTarget_Click does, and calls
    /// FillDataGrid without clearing Session. A cached grid is therefore rebound rather than
    /// queried again, and the stored page index is applied when it is above 0.
    /// </summary>
    protected void btnRefreshTarget_Click(object sender, EventArgs e)
    {
        btnUpdate.Visible = true;
        btnDelete.Visible = true;
        btnCancel.Visible = true;
        DataGridNavigator2.Visible = true;
        DataGridNavigator1.Visible = true;
        DataGridNavigator3.Visible = true;

        if (Session["dgTargetDetails"] != null)
        {
            for (int iCnt = month.Length; iCnt < 12; iCnt++)
            {
                int intColnCnt;
                intColnCnt = month.Length + 2;
                dgTargetDetails.Columns.Add(dgTargetDetails.Columns[intColnCnt]);
            }
        }

        FillDataGrid();

        int intPageCnt;
        intPageCnt = System.Convert.ToInt32(Session["DistTargetPgIndex"]);
        if (intPageCnt > 0)
        {
            dgTargetDetails.CurrentPageIndex = intPageCnt;
            dgTargetDetails.DataBind();
        }
    }

    /// <summary>
    /// Turns a control id and an entity id into 'paddedId:name', or '' when the lookup gives ''.
    /// Most ids are left-padded with '0' to 15 characters, so '42' is compared as thirteen zeros
    /// followed by 42. DAY is padded to 2, while ERP codes, aliases, UOM, surgeon, route, year and
    /// month are used as given. Errors are logged and rethrown.
    /// </summary>
    public String FindNameById(String ControlName, String ControlValue)
    {
        String ControlValueName = String.Empty;
        string customerid = string.Empty;
        string query = string.Empty;
        string[] match;
        try
        {
            if (ControlName == "AREA")
            {
                query = "select name from subgroupmaster where Id ='" + ControlValue.PadLeft(15, '0') + "' and GroupId='AREA'";
                customerid = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "DISTAREA")
            {
                query = "select distinct Area from pdistributor where AreaId ='" + ControlValue.PadLeft(15, '0') + "'";
                customerid = ControlValue.PadLeft(15, '0');
            }

            else if (ControlName == "CUSTAREA")
            {
                query = "select distinct Area from pcustomer where AreaId ='" + ControlValue.PadLeft(15, '0') + "'";
                customerid = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "CUSTBRANCH")
            {
                query = "select distinct Branch from pcustomer where BranchId ='" + ControlValue.PadLeft(15, '0') + "'";
                customerid = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "FIRMNAME")
            {
                query = "select distinct FIRMNAME from pcustomer where GroupFirmId ='" + ControlValue.PadLeft(15, '0') + "'";
                customerid = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "PARTY")
            {
                query = "select distinct PARTY from pcustomer where CustomerId ='" + ControlValue.PadLeft(15, '0') + "'";
                customerid = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "DISTBRANCH")
            {
                query = "select distinct Branch from pdistributor where BranchId ='" + ControlValue.PadLeft(15, '0') + "'";
                customerid = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "DISTRIBUTOR" || ControlName == "DEFAULTDISTRIBUTOR")
            {
                query = "select distributor from pdistributor where DistributorId ='" + ControlValue.PadLeft(15, '0') + "'";
                customerid = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "DEALERCODE")
            {
                query = "select ERPCode from pdistributor where ERPCode ='" + ControlValue + "'";
                customerid = ControlValue;
            }
            else if (ControlName == "DISTRIBUTORGROUP")
            {
                query = "select distinct DistributorGroup from pdistributor where DistributorId ='" + ControlValue.PadLeft(15, '0') + "'";
                customerid = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "ITEM")
            {
                query = "select item from pitem where ItemId ='" + ControlValue.PadLeft(15, '0') + "'";
                customerid = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "ITEMERPCODE")
            {
                query = "select ERPCode from pitem where ERPCode ='" + ControlValue + "'";
                customerid = ControlValue;
            }
            else if (ControlName == "ITEMALIAS")
            {
                query = "select ItemAlias from pitem where ItemAlias ='" + ControlValue + "'";
                customerid = ControlValue;
            }
            else if (ControlName == "UOM")
            {
                query = "select UOMDescription from UOMMaster where Id ='" + ControlValue + "'";
                customerid = ControlValue;
            }
            else if (ControlName == "MANAGER")
            {
                // Compares the 15 characters of PARENTIDLIST starting at position 17 with the
                // padded id.
                query = "select Name from usermaster where id in(select distinct SUBSTRING(CUSTOMERDIVISIONSALESMAN.PARENTIDLIST,17,15) from CUSTOMERDIVISIONSALESMAN where SUBSTRING(CUSTOMERDIVISIONSALESMAN.PARENTIDLIST,17,15)='" + ControlValue.PadLeft(15, '0') + "')";
                customerid = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "SALESMAN")
            {
                query = "select distinct Name from usermaster where id ='" + ControlValue.PadLeft(15, '0') + "'";
                customerid = ControlValue.PadLeft(15, '0');
            }
            else if (ControlName == "SURGEON")
            {
                query = "select distinct SurgeonName from SURGEONMASTER where Id ='" + ControlValue + "'";
                customerid = ControlValue;
            }
            else if (ControlName == "ROUTE")
            {
                query = "select distinct RouteName from pcustomer where RouteId ='" + ControlValue + "'";
                customerid = ControlValue;
            }
            else if (ControlName == "YEAR")
            {
                query = "select distinct [year] from pdate where year ='" + ControlValue + "'";
                customerid = ControlValue;
            }
            else if (ControlName == "MONTH")
            {
                query = "select distinct [MonthName] from pdate where  [month] ='" + ControlValue + "'";
                customerid = ControlValue;
            }
            else if (ControlName == "DAY")
            {
                query = "select distinct [day] from pdate where [day] ='" + ControlValue.PadLeft(2, '0') + "'";
                customerid = ControlValue.PadLeft(2, '0');
            }
            else
            {
                // Item-level controls read from Pitem and customer-level ones from PCustomer,
                // using the column named after the control and its Id column.
                if (ControlName == "FLAVOUR" || ControlName == "ITEMGROUP" || ControlName == "BRAND" ||
                    ControlName == "ITEMTYPE" || ControlName == "ITEMCLASS" || ControlName == "ITEMSIZE" ||
                     ControlName == "DIVISION")
                {
                    query = "select distinct " + ControlName + " from Pitem where " + ControlName + "Id ='" + ControlValue.PadLeft(15, '0') + "'";
                    customerid = ControlValue.PadLeft(15, '0');
                }
                if (ControlName == "CUSTOMERCLASS" || ControlName == "CUSTOMERCLASS2" || ControlName == "CUSTOMERGROUP" ||
                    ControlName == "LICENCETYPE" || ControlName == "OCTROIZONE" || ControlName == "BRANCH" || ControlName == "CUSTOMERSUBSEGMENT" || ControlName == "CUSTOMERSEGMENT")
                {
                    query = "select distinct " + ControlName + " from PCustomer where " + ControlName + "Id ='" + ControlValue.PadLeft(15, '0') + "'";
                    customerid = ControlValue.PadLeft(15, '0');
                }

                String strName;
                // Product level names other than ITEM come back comma-joined with a trailing
                // comma, which is cut before the text is uppercased and split; a control found
                // among them reads from Pitem instead. This query and the area one below run on
                // every lookup that reaches this branch.
                strName = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select SUBSTRING((SELECT LevelName + ',' FROM ProductLevelSequence where levelname <> 'ITEM' FOR XML PATH('')),0,4000)");

                if (strName != "")
                {
                    strName = strName.Substring(0, strName.Length - 1).ToUpper();
                    match = strName.Split(',');

                    if (Array.IndexOf(match, ControlName) >= 0)
                    {
                        query = "select distinct " + ControlName + " from Pitem where " + ControlName + "Id ='" + ControlValue.PadLeft(15, '0') + "'";
                        customerid = ControlValue.PadLeft(15, '0');
                    }
                }

                String strName1;
                // Area level names other than AREA are checked the same way. A match reads from
                // arealevelmaster and replaces any query chosen above.
                strName1 = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select SUBSTRING((SELECT LevelName + ',' FROM arealevelsequence where levelname <> 'AREA' FOR XML PATH('')),0,4000)");

                if (strName1 != "")
                {
                    strName1 = strName1.Substring(0, strName1.Length - 1).ToUpper();
                    match = strName1.Split(',');

                    if (Array.IndexOf(match, ControlName) >= 0)
                    {
                        query = "select distinct " + ControlName + " from arealevelmaster where " + ControlName + "Id ='" + ControlValue.PadLeft(15, '0') + "'";
                        customerid = ControlValue.PadLeft(15, '0');
                    }
                }
            }

            // When no branch matched, query stays empty and '' is returned.
            if (query.Trim() != "")
            {
                ControlValueName = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query.Trim());
            }
        }
        catch (Exception err)
        {
            exp.WriteToLog("SalesAnalysis page, FindNameById function", err.Message);
            throw;
        }
        if (ControlValueName != "")
        {
            ControlValueName = customerid + ":" + ControlValueName;
        }
        return ControlValueName;
    }

    /// <summary>
    /// Pivots query rows into a grid table with the columns Name, Total, Month01 to MonthN for
    /// monthLength labels, then BrandId. Rows must come grouped by id and carry name, id, quantity,
    /// year and month label in columns 0 to 4. Within one id, the k-th row is compared with label
    /// k, so quantities must arrive in label order, one row per label. Returns null when an error
    /// escapes the read loops.
    /// </summary>
    public DataView LoadFromDB(String query, String connectionString, String setting, int monthLength)
    {
        string strDate;
        strDate = "";

        // setting must be null or base-10 digits. Null gives 0; other text throws into the catch,
        // and null is returned.
        int intSetting = System.Convert.ToInt32(setting, 10);
        int totalAdded = 0;
        int columnCounter = 2;
        int counter = 0;
        decimal subTotal = 0;
        DataView dv = null;
        OdbcConnection sqlConn = new OdbcConnection(connectionString);

        try
        {
            Context.Session["ErrorLocation"] = "Target Class, LoadFromDB Function";
            Context.Session["ErrorPosition"] = "Before Adding Column To DataTable";

            DataTable tblLocal = new DataTable();
            tblLocal.Columns.Add(new DataColumn("Name", typeof(string)));
            tblLocal.Columns.Add(new DataColumn("Total", typeof(string)));

            for (int iCnt = 1; iCnt <= monthLength; iCnt++)
            {
                tblLocal.Columns.Add(new DataColumn("Month" + iCnt.ToString().PadLeft(2, '0'), typeof(string)));
            }

            tblLocal.Columns.Add(new DataColumn("BrandId", typeof(string)));

            Context.Session["ErrorPosition"] = "Before OdbcConnection";

            sqlConn.Open();

            Context.Session["ErrorPosition"] = "After OdbcConnection";
            // Everything after the first ';' is kept as a second statement, run after the first on
            // the same connection and continuing the same pivot state.
            if (query.Contains(";"))
            {
                strDate = query.Substring(query.IndexOf(';') + 1);
                query = query.Substring(0, query.IndexOf(';'));
            }

            OdbcCommand cmd = new OdbcCommand(query, sqlConn);
            OdbcDataReader rdr = cmd.ExecuteReader();
   
            Context.Session["ErrorPosition"] = "After ExecuteReader";

            DataRow dr = tblLocal.NewRow();
            // totalAdded starts at 1, so the blank row created before the first record is not
            // added when the first id arrives.
            totalAdded = 1;
            string strOldId = "";

            Context.Session["ErrorPosition"] = "While Begin";

            while (rdr.Read())
            {
                try
                {
                    // On an id change the finished row gets its Total and is added, and the
                    // counters reset so that the next record lines up with label 0 and column 2.
                    if (strOldId != rdr[1].ToString())
                    {
                        strOldId = rdr[1].ToString();
                        dr[1] = subTotal.ToString();
                        if (totalAdded != 1)
                            tblLocal.Rows.Add(dr);
                        dr = tblLocal.NewRow();
                        totalAdded = 0;
                        subTotal = 0;
                        columnCounter = 2;
                        counter = 0;
                    }

                    dr[0] = rdr[0].ToString();
                    // BrandId, the last column, holds the entity id.
                    dr[monthLength + 2] = rdr[1].ToString();

                    string strTmp = rdr[4].ToString();

                    // With labels A, B and C and an entity whose rows are A=5 and C=7: A matches
                    // label 0 and fills Month01 with 5; C is compared with B, does not match and
                    // is skipped; Total becomes 5. More rows than labels, or a non-numeric
                    // quantity, throw; the catch logs the error and reading continues.
                    if (strArrayMonth[counter] == rdr[4].ToString())
                    {
                        double qty = System.Convert.ToDouble(rdr[2].ToString());
                        dr[columnCounter] = rdr[2].ToString();
                        subTotal += System.Convert.ToDecimal(qty);
                    }

                    counter = counter + 1;
                    columnCounter++;
                }
                catch (Exception Ex)
                {
                    exp.WriteToLog("Target Class, LoadFromDB Function inside while " + rdr[4].ToString(), Ex.ToString());
                }
            }

            // Rows from the second statement follow the same pivot. If its first id equals the
            // last id of the first statement, it continues that grid row.
            if (strDate != "")
            {
                cmd = new OdbcCommand(strDate, sqlConn);
                rdr = cmd.ExecuteReader();
                while (rdr.Read())
                {
                    try
                    {
                        if (strOldId != rdr[1].ToString())
                        {
                            strOldId = rdr[1].ToString();
                            dr[1] = subTotal.ToString();
                            if (totalAdded != 1)
                                tblLocal.Rows.Add(dr);
                            dr = tblLocal.NewRow();
                            totalAdded = 0;
                            subTotal = 0;
                            columnCounter = 2;
                            counter = 0;
                        }

                        dr[0] = rdr[0].ToString();
                        dr[monthLength + 2] = rdr[1].ToString();

                        string strTmp = rdr[4].ToString();

                        if (strArrayMonth[counter] == rdr[4].ToString())
                        {
                            double qty = System.Convert.ToDouble(rdr[2].ToString());
                            dr[columnCounter] = rdr[2].ToString();
                            subTotal += System.Convert.ToDecimal(qty);
                        }

                        counter = counter + 1;
                        columnCounter++;
                    }
                    catch (Exception Ex)
                    {
                        exp.WriteToLog("Target Class, LoadFromDB Function inside while " + rdr[4].ToString(), Ex.ToString());
                    }
                }
            }


            Context.Session["ErrorPosition"] = "While End";

            // The row still open is added here, so an empty result yields one row whose only value
            // is a Total of 0.
            dr[1] = subTotal.ToString();
            tblLocal.Rows.Add(dr);

            dv = new DataView(tblLocal);

            sqlConn.Close();
            Context.Session["ErrorPosition"] = "After Connection Close";
        }
        catch (OdbcException oe)
        {
            exp.WriteToLog("Target Class, LoadFromDB Function", oe.ToString());
        }
        catch (Exception ex)
        {
            exp.WriteToLog("Target Class, LoadFromDB Function", ex.ToString());
        }
        finally
        {
            if (sqlConn.State == ConnectionState.Open)
            {
                sqlConn.Close();
            }
        }

        return dv;
    }
}
