/*
 * Builds an order-fulfilment report page. The user moves grouping fields from lstGroup into
 * lstRows, adds filter values into lstValue and picks a date range; Generate then runs the
 * prOrderFullfilment procedure and shows the result in View2 or writes it to an .xls file.
 * Page_Load first checks page rights against CONTROLMASTER and CONTROLACCESSRIGHTS. On the first
 * request it also loads lookup tables into Session, where later postback handlers read them.
 * Chosen filters live in the Session["grpList"] table; getWhereClauseFromCriteria turns them into
 * SQL conditions, which btnGenrate_Click stores in storedprocedurewhereclause under a per-run key
 * that it also passes to the procedure.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Globalization;
using System.Linq;
using Excel = Microsoft.Office.Interop.Excel;
namespace pridaTia
{
 /// <summary>
 /// Page code-behind whose instance fields are rebuilt on every request. Anything that must survive
 /// from one postback to the next is kept in Session or in control state, not in these fields.
 /// </summary>
 public class OrderFullfilment : System.Web.UI.Page
 {
  protected System.Web.UI.HtmlControls.HtmlHead Head1;
  protected UserControl_RedirectToLogin ucId;
  protected ScriptManager Scriptmanager2;
  protected Label lblDateMessage;
  protected UpdatePanel UpError;
  protected Label lblSelectControl;
  protected ListBox lstGroup;
  protected Button btnAddRows;
  protected Button btnRemoveRow;
  protected ListBox lstRows;
  protected Button btnRowsUP;
  protected Button btnRowDown;
  protected UpdatePanel uplStk_slsRow;
  protected Label lblPeriod;
  protected DropDownList cmbOption;
  protected Label lblNDays;
  protected TextBox txtNDays;
  protected Label lblFrom;
  protected TextBox txtFromDate;
  protected Label lblTo;
  protected TextBox txtToDate;
  protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
  protected AjaxControlToolkit.CalendarExtender CalendarExtender2;
  protected UpdatePanel stk_slsDate;
  protected CheckBox chkMonthwiseSplit;
  protected CheckBox chkDispatchDate;
  protected Label lblOutputIn;
  protected DropDownList ddlValueQty;
  protected Panel PanelOutputIn;
  protected Label lblCriteria;
  protected DropDownList ddlCriteria;
  protected Label lblValue;
  protected DropDownList ddlValue;
  protected TextBox txtAreaName;
  protected LinkButton MyLnkButton;
  protected ListBox lstValue;
  protected Button btnAddCriteria;
  protected Button btnRemoveCriteria;
  protected UpdatePanel uplstk_slsCriteria;
  protected Button btnGenrate;
  protected Button btnExportExcel;
  protected Button btnReset;
  protected View View1;
  protected Button btnBack;
  protected View View2;
  protected MultiView mvStnsls;
  protected TextBox txtAreaID;
  protected System.Web.UI.HtmlControls.HtmlForm Form1;

  string query;
  string connectionString;
  string strLoginId;  
  string strSelDivision = "";
  string strSelUserArea = "";
  string strSelUserDivision = "";
  private string areaViewId = "";
  /// <summary>
  /// Shared DataSet. On the first request Page_Load fills it with the Category list; in the export
  /// branch of btnGenrate_Click it receives the procedure's result sets. On a postback it starts
  /// out empty, so after that Fill it holds only those result sets.
  /// </summary>
  DataSet ds=new DataSet();
  DataSet dtset;
  int FirstMonth;
  Report Move = new Report();
  AreaTree areaObj = new AreaTree();
  GenClass genClass = new GenClass();
  DataTable dt = new DataTable();
  Export exp=new Export();
  /// <summary>
  /// False at the start of every request. btnExportExcel_Click sets it to true before calling
  /// btnGenrate_Click, which then writes a file instead of switching to View2.
  /// </summary>
  bool IsDirectExport = false;
        /// <summary>
        /// Read once per page instance from the IsOktaLogin app setting; Convert.ToBoolean gives
        /// false when the setting is absent. It only picks which login page is used when the access
        /// check in Page_Load throws.
        /// </summary>
        bool _IsOktaLogin = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["IsOktaLogin"]);
  /// <summary>
  /// t holds today's date. t1 is a working date that Page_Load and cmbOption_SelectedIndexChanged
  /// assign before they read it.
  /// </summary>
  DateTime t;
  DateTime t1;
  /// <summary>
  /// Two connections on the same connection string, created closed in Page_Load on every request.
  /// Page_Load and btnGenrate_Click close them again in finally blocks.
  /// </summary>
  OdbcConnection conn;
  OdbcConnection con;
  DataTable dtCr;
  DataTable dtUsermst;
  DataTable dtItem;
  DataTable dtDistGroup;
  string UserId;
  OdbcCommand cm;
  /// <summary>
  /// Used only by the access check at the top of Page_Load. conUrl is opened there and closed on
  /// both the denied path and the allowed path.
  /// </summary>
  OdbcConnection conUrl;
  OdbcCommand cmdUrl;

  #region "Collections Declaration"    
   
  /// <summary>
  /// Reused for several lookup loads in Page_Load; each load gets a new adapter and DataSet, so
  /// nothing from an earlier load carries over.
  /// </summary>
  DataSet dsCriteria;

  OdbcDataAdapter daCriteria;

  DataTable dtUserCust = new DataTable();
  DataTable dtUserDiv = new DataTable();
  DataTable dtUserDivValid = new DataTable();
  DataTable newDataTable = new DataTable();
  DataTable dtCustomermst = new DataTable();
  DataTable dtUOM = new DataTable();
  DataTable dtProductHierarchy = new DataTable();
	DataTable dataTable = new DataTable();
	DataTable dtItemAlias = new DataTable();
  DataTable dtDistributorERPCode = new DataTable();
  DataTable dtItemERPCode = new DataTable();
  DataTable dtDistBranch = new DataTable();
  DataTable dtCustArea = new DataTable();
  DataTable dtDistArea = new DataTable();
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
  DataTable dtCustBranch = new DataTable();
  DataTable dtProductTree = new DataTable();
  DataTable dtRoute = new DataTable();



  DataTable dtDistERPCode = new DataTable();
  DataTable dtDistERPCodeValid = new DataTable();
  DataTable dtDistValid = new DataTable();
  DataTable dtDivisionValid = new DataTable();  
  DataTable dtYear = new DataTable();
  DataTable dtMonth = new DataTable();
  DataTable dtDay = new DataTable();
  DataTable dtCompanyMaster = new DataTable();
  #endregion

		/// <summary>
		/// Start time, end time and duration of the procedure run in the direct-export branch; they
		/// are written to the report log.
		/// </summary>
		DateTime dtSpExecutionStartTime = DateTime.Now;
		DateTime dtSpExecutionEndTime = DateTime.Now;
		TimeSpan TStimeDiff = new TimeSpan();
		/// <summary>
		/// Upper-cased area label shown in front of the preset reporting-area criterion. It is
		/// filled only when the user has a UserReportingArea row.
		/// </summary>
		string strAreaReportingName=string.Empty;
		/// <summary>
		/// Handler for the ucId control's Init event. ASP.NET raises Init before the page's Load,
		/// so Redirect runs before any of Page_Load's work.
		/// </summary>
		protected void ucId_Init(object sender, EventArgs e)
  {
   ucId.Redirect();
  }

  /// <summary>
  /// Set only when Page_Load finds the page registered in CONTROLMASTER but finds no rights row for
  /// the user. Redirect is called with endResponse false, so postback events still run afterwards.
  /// The button, list and text-box handlers that do work test this flag first and return.
  /// </summary>
  private bool isAccessDenied;
  /// <summary>
  /// Runs on every request in two stages. The first stage checks rights: it sends the user to
  /// Menu.aspx when rights are missing, and to a login page when the check itself throws. The
  /// second stage loads data. On the first request only, it loads lookups into Session, binds
  /// lstGroup, ddlCriteria and ddlValueQty, and seeds the grpList criteria table. On every request
  /// it also reloads FirstMonth, which the period handler needs.
  /// </summary>
  protected void Page_Load(object sender, EventArgs e)
  {
   #region"User Access rights"
   try
   {
    conUrl = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);
    // FilePath is the virtual path of this page. Removing every slash turns a root path such as
    // /OrderFullfilment.aspx into OrderFullfilment.aspx, the form compared with CONTROLMASTER.Url.
    // A page under a folder keeps the folder name joined to the file name, so
    // /app/OrderFullfilment.aspx gives appOrderFullfilment.aspx.
    string myFile = System.Web.HttpContext.Current.Request.FilePath;
    if (conUrl.State == ConnectionState.Closed)
    {
     conUrl.Open();
    }
    // Returns a row only when the user in Session["LoginId"] holds a CONTROLACCESSRIGHTS entry for
    // the first CONTROLMASTER row whose Url equals this page. Both values are bound as positional
    // ODBC parameters, in the order the two ? markers appear.
    query = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS"
   + " where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId"
   + " = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from "
   + "CONTROLMASTER where Url = ?)";
    cm = new OdbcCommand(query, conUrl);
    cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
    cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = myFile.Replace("/", "");

    cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
    cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = myFile.Replace("/", "");

    // Access is refused only when the user has no rights row and the page is registered in
    // CONTROLMASTER at all. A page with no CONTROLMASTER entry stays open to any user who gets
    // this far.
    if (cm.ExecuteScalar() == null)
    {
     if (cmdUrl.ExecuteScalar() != null)
     {
      // With endResponse false, Redirect does not abort the thread, and CompleteRequest lets the
      // request skip the remaining pipeline events. The flag and the return stop the rest of
      // Page_Load, but postback handlers still run, which is why they check isAccessDenied.
      Response.Redirect("Menu.aspx", false);
      Context.ApplicationInstance.CompleteRequest();
      isAccessDenied = true;
      conUrl.Close();
      return;
     }
    }
    conUrl.Close();

    exp.WriteToLog("OrderFullfilment.aspx.cs :Page Load ", "");
   }
   catch (Exception ex)
   {
        if (_IsOktaLogin)
        {
            Response.Redirect("DefaultOkta.aspx");
        }
        else
        {
            Response.Redirect("DynamicLogin.html");
        }
     exp.WriteToLog("OrderFullfilment.aspx.cs :Page Load ", ex.ToString());
   }
   #endregion
   // New connections are created on every request. They are opened inside the try below and closed
   // in its finally block, whichever path is taken.
   connectionString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
   conn = new OdbcConnection(connectionString);
   con = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);
   strLoginId = (string)Session["LoginId"];
   lblDateMessage.Text = "";
   // Error breadcrumbs. ErrorLocation names the method, and ErrorPosition is overwritten as each
   // step begins, so the last value left in Session shows the step reached when an exception
   // escaped.
   Session["ErrorLocation"] = "Error in ReportTransaction.aspx.cs :Page_Load()";
   Session["ErrorPosition"] = "Order Fullfilment 1000";
   try
   {
    // Rendered with a readonly attribute so the area name can't be typed in. btnAddCriteria_Click
    // takes the name from this box and the id from txtAreaID.
    txtAreaName.Attributes.Add("readonly", "readonly");
    strLoginId = (string)Session["LoginId"];
    UserId = (string)Session["UserId"];
    t = System.DateTime.Today;

    // First of January of the current year, used as the starting point for the default date range.
    t1 = DateTime.SpecifyKind(new DateTime(t.Year, 1, 1), DateTimeKind.Local);
    conn.Open();
    con.Open();
    // First request only. Postbacks skip this block and rely on the Session tables and control
    // state it leaves behind, so any new lookup that a handler reads on a postback must be stored
    // here.
    if (!IsPostBack)
    {
     chkDispatchDate.Checked = true;
     txtAreaName.Visible = false;
     MyLnkButton.Visible = false;
     t1 = DateTime.SpecifyKind(new DateTime(t.Year, 1, 1), DateTimeKind.Local);
     // The From date is the first of January of the current year, written with an unpadded day. It
     // is therefore 10 characters long when the month word has three letters, and btnGenrate_Click
     // then checks it with the d-MMM-yyyy pattern. t1 then steps to the last day of January.
     txtFromDate.Text = t1.Day + "-" + Move.getMonthInWords(t1.Month) + "-" + t1.Year;
     t1 = t1.AddMonths(1);
     t1 = t1.AddDays(-1);
     // Option 0, the first entry of cmbOption, uses today as the To date. Any other starting
     // option uses the last day of January held in t1.
     if(cmbOption.SelectedIndex==0)
     {
      txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy"); 
     }
     else
     {
      txtToDate.Text = DateTime.DaysInMonth(t1.Year, t1.Month)+ "-" + Move.getMonthInWords(t1.Month) + "-" + t1.Year;
     }
     query = "";
     // One call returns every lookup as a separate result set; the trailing '' is passed literally
     // as the fourth argument. The tables are taken by position, so the mapping below must follow
     // the procedure's result order.
     query="Exec [prSalesanalysisLoadForTarget] ?,?,?,''";
      OdbcCommand cmdLoad = new OdbcCommand(query, con);
      cmdLoad.Parameters.Add(new OdbcParameter("LoginId", OdbcType.VarChar)).Value = strLoginId ?? "";
      // Session["UserAreaID"] and Session["SelDevision"] must already exist. ToString on a missing
      // entry throws NullReferenceException, which the OdbcException handler of this try does not
      // catch.
      cmdLoad.Parameters.Add(new OdbcParameter("UserAreaID", OdbcType.VarChar)).Value = Session["UserAreaID"].ToString();
      cmdLoad.Parameters.Add(new OdbcParameter("SelDevision", OdbcType.VarChar)).Value = Session["SelDevision"].ToString();
      daCriteria = new OdbcDataAdapter(cmdLoad);
      // A CommandTimeout of 0 lets the command run without a time limit.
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
      dtRoute = dsCriteria.Tables[19];
      dtDistERPCode = dsCriteria.Tables[20];
      dtDistERPCodeValid = dsCriteria.Tables[21];
      dtYear = dsCriteria.Tables[22];
      dtMonth = dsCriteria.Tables[23];
      dtDay = dsCriteria.Tables[24];

      // With a non-empty ItemClassificationCriteria, the procedure yields one extra table at
      // position 25, so every later table moves up by one. With an empty one, position 25 fills
      // both dt and dtUserDiv. For example, dtItem comes from table 26 in the first case and from
      // table 27 in the second.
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
     // Each lookup is cached in Session under the key that ddlCriteria_SelectedIndexChanged and
     // the other handlers read back on postbacks. Session["table"] is written again further down
     // with the SUBGROUPMASTER result, and that later value is the one handlers see.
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

			// QUOTED_IDENTIFIER OFF makes SQL Server read double-quoted text as string literals,
			// so double-quoted values inside ItemClassificationCriteria stay literals here. The
			// list covers the companies of items matching that criteria plus every company in
			// pitemCompetition.
			query = "set quoted_identifier off select id,Name from CompanyMaster where id in(select distinct companyid from pitem ";
			if(Session["ItemClassificationCriteria"].ToString() !="")
			{
				// The criteria text from Session is appended as raw SQL and becomes the WHERE
				// clause of the pitem subquery.
				query = query + " Where " + Session["ItemClassificationCriteria"].ToString() + " ";
			}
			query = query + " union select distinct companyid from pitemCompetition)";
			ds = genClass.FillCombo(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "CompanyMaster", query);
			dtCompanyMaster = ds.Tables[0];
			Session["dtCompanyMaster"] = dtCompanyMaster;

     Session["ErrorPosition"] = "Total Record For table ";
     // Logs the row count of the first procedure table.
     exp.WriteToLog("Invoice Count ", (dtUserCust.Rows.Count).ToString());
     query = "";
     #region "Check In Settings DATE OR DISP"
     string[] strArrayCRD = null;
     // Reads the ConsiderReportDate setting and splits it at commas. ExecuteScalar returns null
     // when no SETTINGS row has that Id, and ToString on null throws.
     OdbcCommand cmdCRD = new OdbcCommand("select Name from SETTINGS where Id= 'ConsiderReportDate'", conn);
     string strConn = cmdCRD.ExecuteScalar().ToString();
     string[] sstrConn = strConn.ToString().Split(',');
     strArrayCRD = sstrConn;
     exp.WriteToLog("strArrayCRD", strArrayCRD.ToString());
     #endregion
     // Looks up the user's AreaId by login id and writes it to the log. ExecuteScalar yields null
     // when the user has no row.
     query = "select AreaId from UserMaster where id=?";
     OdbcCommand cmdAreaId = new OdbcCommand(query, conn);
     cmdAreaId.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = strLoginId;
     string strAreaId = (string)cmdAreaId.ExecuteScalar();
     exp.WriteToLog("strAreaId", strAreaId);

            // Row-grouping choices: ControlName is shown and Parameter is the value. getRows later
            // fetches Parameter again by ControlName and appends every matching row, so duplicate
            // names would add several values.
            query = "select ControlName,Parameter from reportcontrolmaster where IsSelrarenOrder='1' order by controlname";
            OdbcDataAdapter da = new OdbcDataAdapter(query, conn);
      da.SelectCommand.CommandTimeout = 0;
      da.Fill(ds, "Category");
      DataView DV = ds.Tables["Category"].DefaultView;
      // Sorts the view by its first column, ControlName, before binding.
      DV.Sort = ds.Tables["Category"].Columns[0].ToString();
      Session["ErrorPosition"] = "Order Fullfilment 2000";
      lstGroup.DataSource = DV;
      lstGroup.DataTextField = "ControlName";
      lstGroup.DataValueField = "Parameter";
      lstGroup.DataBind();
      //Code For Filling Criteria...
            query = "select ControlName,ControlId from reportcontrolmaster where IsSelrarenOrder='1' order by controlname";
      dsCriteria = genClass.FillCombo(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "Criteria", query);
      dtCr = dsCriteria.Tables["Criteria"];
      Session["dtCra"] = dtCr;

      ddlCriteria.DataSource = dtCr;
      ddlCriteria.DataTextField = "ControlName";
      ddlCriteria.DataValueField = "ControlId";
      ddlCriteria.DataBind();
      // Keeps the sorted grouping view in Session.
      Session["GroupID"] = DV;
      // Placeholders sit at index 0. btnAddCriteria_Click accepts a pair only when both lists are
      // past index 0, so neither placeholder can become a criterion.
      ddlCriteria.Items.Insert(0, "Select A Filter");
      ddlValue.Items.Insert(0, "Select Value");
      #region "Filling Division Name"
      Session["ErrorPosition"] = "Order Fullfilment 3000";
      if (Session["ItemClassificationCriteria"].ToString() == "")
      {
        strSelDivision = "";
      }
      else
      {
        // Limits divisions to subgroups of items matching ItemClassificationCriteria. Double
        // quotes in the criteria become single quotes here because this statement does not turn
        // QUOTED_IDENTIFIER off, and with it on, double-quoted text is not read as a literal.
        strSelDivision = "where id in (select subgroupid from itemdetails where itemid in (select itemid from pitem where " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + "))";
      }
      query = "Select DISTINCT * From SUBGROUPMASTER " + strSelDivision;
      daCriteria = new OdbcDataAdapter(query, conn);
      daCriteria.SelectCommand.CommandTimeout = 0;
      dsCriteria = new DataSet();
      daCriteria.Fill(dsCriteria, "SUBGROUPMASTER");
      // dt replaces the table loaded from the procedure, and Session["table"] holds it from here
      // on. ddlCriteria_SelectedIndexChanged filters it by groupid for item classifications such
      // as BRAND or FLAVOUR.
      dt = dsCriteria.Tables["SUBGROUPMASTER"];
      Session["table"] = dt;
      #endregion
      #region "Filling User Area Wise SubGroup Master"
      Session["ErrorPosition"] = "Order Fullfilment 4000";
         // No area mapping means every SUBGROUPMASTER row is kept. Otherwise the derived table
         // keeps the subgroups used by customers whose area lies under any area mapped to the
         // user. The LIKE test matches when the user's area id occurs anywhere in AreaParentId.
         if(Session["UserAreaID"].ToString()=="")
         {
             strSelUserArea="";
         }
         else
         {
           strSelUserArea = ", (select distinct subgroupid from customerdetails,pcustomer, "
           + "(SELECT AreaId FROM AreaParentList,"
           + "(select userareaid from UserAreaMapping where UserId =?)"
           + " as usermultiarea where AreaParentId"
           + " like  '%' + usermultiarea.UserAreaId + '%') as area"
           + " where  pcustomer.customerid =customerdetails.CustomerId and"
           +" pcustomer.areaid=area.AreaId ) as A where id = a.SubGroupId";
         }
      query = "Select DISTINCT * From SUBGROUPMASTER " + strSelUserArea;
      daCriteria = new OdbcDataAdapter(query, conn);
      // The UserId parameter is added only when the area clause, which holds the single ? marker,
      // is present. ODBC binds by position, so a parameter without a marker, or a marker without a
      // parameter, makes the call fail.
      if (strSelUserArea != "")
      {
        daCriteria.SelectCommand.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = UserId ?? "";
      }
      daCriteria.SelectCommand.CommandTimeout = 0;
      dsCriteria = new DataSet();
      daCriteria.Fill(dsCriteria, "SUBGROUPMASTER1");
      // This narrower list replaces the procedure's first table in dtUserCust and is cached as
      // UserCust. The procedure's version stays under table1.
      dtUserCust = dsCriteria.Tables["SUBGROUPMASTER1"];
      #endregion
      Session["ErrorPosition"] = "Order Fullfilment 5000";
      Session["UserCust"] = dtUserCust;

      #region "Filling Division Name"
      if (Session["ItemClassificationCriteria"].ToString() == "")
      {
        strSelUserDivision = "";
      }
      else
      {
        // Divisions that have at least one item matching the criteria in branchdivisionitem, with
        // the same quote conversion as above.
        strSelUserDivision = " where id in (select distinct DivisionId from branchdivisionitem where itemid in (select itemid from pitem where " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + "))";
      }
            query = "Select DISTINCT * From SUBGROUPMASTER " + strSelUserDivision;
      daCriteria = new OdbcDataAdapter(query, conn);
      daCriteria.SelectCommand.CommandTimeout = 0;
      dsCriteria = new DataSet();
      daCriteria.Fill(dsCriteria, "SUBGROUPMASTER2");
      dtUserDiv = dsCriteria.Tables["SUBGROUPMASTER2"];
      Session["ErrorPosition"] = "Order Fullfilment 6000";
      Session["UserDiv"] = dtUserDiv;

      #endregion
			#region "Filling Division Name For Distributor Validation"
			if (Session["ItemClassificationCriteria"].ToString() == "")
			{
				strSelUserDivision = "";
			}
			else
			{
				strSelUserDivision = " and id in (select distinct DivisionId from branchdivisionitem where itemid in (select itemid from pitem where " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + "))";
			}
			// Divisions that also have rows in DistributorDivisionVerification. The criteria
			// filter is joined with 'and' because this statement already has a WHERE.
			query = "Select DISTINCT id,name,Groupid From SUBGROUPMASTER,DistributorDivisionVerification where subgroupmaster.id=DistributorDivisionVerification.divisionid " + strSelUserDivision;
			daCriteria = new OdbcDataAdapter(query, conn);
			daCriteria.SelectCommand.CommandTimeout = 0;
			dsCriteria = new DataSet();
			daCriteria.Fill(dsCriteria, "SUBGROUPMASTER2");
			dtUserDivValid = dsCriteria.Tables["SUBGROUPMASTER2"];
			Session["ErrorPosition"] = "Order Fullfilment 7000";
			Session["UserDivValid"] = dtUserDivValid;
			#endregion
      #region "Getting Default UOM"
      
      // The DefaultUOM setting picks the initial output unit. The list holds the UOMMaster rows
      // with Id 1 and 2, followed by ReportingUnit with value 0. With both rows present,
      // ReportingUnit sits at index 2, which is the index btnGenrate_Click refuses.
      string strDefUOM = genClass.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'DefaultUOM'");
	  query = "select ID,UOMDescription as Name from UOMMaster where Id in (1,2)";
      DataSet dsUOM = new DataSet();
      dsUOM = genClass.FillCombo(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "UOMMaster", query);
      if (dsUOM.Tables.Count > 0)
      {
        ddlValueQty.DataSource = dsUOM;
        ddlValueQty.DataTextField = "Name";
        ddlValueQty.DataValueField = "ID";
        ddlValueQty.DataBind();
        ddlValueQty.Items.Add(new ListItem("ReportingUnit", "0"));
        PanelOutputIn.Visible = true;
        dtUOM = dsUOM.Tables[0];
        // Setting SelectedValue to a value that is not in the list throws
        // ArgumentOutOfRangeException. A non-empty DefaultUOM must therefore match one of the
        // values bound above, or 0.
        if (strDefUOM != "")
             ddlValueQty.SelectedValue = strDefUOM;
        else
          ddlValueQty.SelectedValue = "0";
        Session["dtUOM"] = dtUOM;
      }
      #endregion
      // Criteria store for the session. GroupId holds the criterion code, Name holds the display
      // text 'Label:  Value', and ID holds the selected value. Column order matters, because
      // getWhereClauseFromCriteria reads Name and ID by position 1 and 2. Name is the primary key,
      // so the same display text can't be added twice, and Rows.Contains looks rows up by it.
      dtset = new DataSet();
      dataTable = dtset.Tables.Add("GroupList");
      dataTable.Columns.Add("GroupId", typeof(string));
      dataTable.Columns.Add("Name", typeof(string));
      dataTable.Columns.Add("ID", typeof(string));
      DataColumn[] PrimaryKeyColumns = new DataColumn[1];
      PrimaryKeyColumns[0] = dataTable.Columns[1];
      dataTable.PrimaryKey = PrimaryKeyColumns;
      Session["grpList"] = dataTable;

			#region "AreaReporting"
	
			// A user with a UserReportingArea row gets that area preloaded as an AREA criterion,
			// both in lstValue and in grpList, so it applies to the first report without being
			// chosen. Only the first AreaId returned is used.
			query = "select AreaId from UserReportingArea where userid=?";
			OdbcCommand cmdAreaReport = new OdbcCommand(query, con);
			cmdAreaReport.Parameters.Add(new OdbcParameter("userid", OdbcType.VarChar)).Value = UserId;
			string strAreaReportingId = (string)cmdAreaReport.ExecuteScalar();
			if(strAreaReportingId!=null)
			{
				strAreaReportingName = genClass.getLabelName("AREA");
				// Takes the AREA label, cuts off its last two characters, then trims and
				// upper-cases it; for example, a label 'Area :' would become 'AREA'. A label
				// shorter than two characters throws.
				strAreaReportingName = strAreaReportingName.Substring(0,strAreaReportingName.Length-2).Trim().ToUpper() ;
				query = "SELECT NAME FROM SUBGROUPMASTER WHERE ID=?";
				OdbcCommand cmd1=new OdbcCommand(query,con);
				cmd1.Parameters.Add(new OdbcParameter("ID", OdbcType.VarChar)).Value = strAreaReportingId;
				object objAreaNamee=cmd1.ExecuteScalar();
				if(objAreaNamee!=null && objAreaNamee!=DBNull.Value)
				{
					string strOutAreaName =objAreaNamee.ToString();
					Session["ReportingArea"] = strOutAreaName;
					Session["ReportingAreaID"] = strAreaReportingId;
					// Two spaces after the colon match the format that btnAddCriteria_Click
					// writes. getWhereClauseFromCriteria and btnRemoveCriteria_Click split the
					// display text at that colon.
					lstValue.Items.Add(strAreaReportingName + ":  " + strOutAreaName);
					
					dataTable = (DataTable)Session["grpList"];
					DataRow dr = dataTable.NewRow();
					dr["GroupID"] = "AREA";
					dr["Name"] = strAreaReportingName + ":  " + strOutAreaName;
					dr["ID"] = strAreaReportingId;
					dataTable.Rows.Add(dr);
					Session["grpList"] = dataTable;
				}
			}
			#endregion
     }

			// Loaded on every request, postbacks included, because FirstMonth is an instance field
			// that cmbOption_SelectedIndexChanged reads to find the start of the financial year. A
			// missing setting makes ToString throw, and non-numeric text makes int.Parse throw
			// FormatException.
			OdbcCommand cmdFirstMonth = new OdbcCommand("select name from settings where id='FIRSTMONTH'", conn);
			FirstMonth = int.Parse(cmdFirstMonth.ExecuteScalar().ToString());

			// bool.Parse accepts only true or false, in any letter case. Any other non-empty
			// setting throws FormatException, which the OdbcException handler below does not
			// catch.
			string strIsExcelCriteria = genClass.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'IsExcelCriteria'");
			if(strIsExcelCriteria!="")
			{
				if(bool.Parse(strIsExcelCriteria.ToLower())==true)
				{
					bool.Parse(strIsExcelCriteria.ToLower());
				}
			}
		}
		catch (OdbcException oleexc)
		{
			exp.WriteToLog("  ReportTransaction.aspx.cs :Page_Load()", oleexc.ToString());
		}
		finally
		{
			if (conn.State == ConnectionState.Open)
			{
				conn.Close();
			}
			if (con.State == ConnectionState.Open)
			{
				con.Close();
			}
		}
	}
  /// <summary>
  /// Moves the selected grouping from the available list to the chosen list. Remove finds the
  /// original item through ListItem equality, which compares Text and Value, so the copy made here
  /// is enough. With nothing selected, nothing changes.
  /// </summary>
  protected void btnAddRows_Click(object sender, EventArgs e)
  {
   if (isAccessDenied)
   {
       return;
   }
   if (lstGroup.SelectedIndex != -1)
   {
    ListItem NewLstRows = new ListItem(lstGroup.SelectedItem.Text, lstGroup.SelectedItem.Value);
    lstRows.Items.Add(NewLstRows);
    lstGroup.Items.Remove(NewLstRows);
   }

  }

  /// <summary>
  /// Moves the selected chosen grouping back to lstGroup, then rebuilds lstGroup from a table
  /// sorted by ControlName. Binding a DataTable uses its DefaultView, so the sort set on that view
  /// decides the list order.
  /// </summary>
  protected void btnRemoveRow_Click(object sender, EventArgs e)
  {
   if (isAccessDenied)
   {
       return;
   }
   if (lstRows.SelectedIndex != -1)
   {
    ListItem lstRow = new ListItem(lstRows.SelectedItem.Text, lstRows.SelectedItem.Value);
    lstRows.Items.Remove(lstRow);
    lstGroup.Items.Add(lstRow);
    //Sorting the lstGroup
    DataTable tempTable = new DataTable();
    tempTable.Columns.Add("ControlName", typeof(string));
    tempTable.Columns.Add("Parameter", typeof(string));
    foreach (ListItem lst in lstGroup.Items)
    {
     tempTable.Rows.Add(lst.Text.ToString(), lst.Value.ToString());
    }
    tempTable.DefaultView.Sort = "ControlName";
    lstGroup.DataSource = tempTable;
    lstGroup.DataBind();
   }
  }

  
  /// <summary>
  /// Validates the request, builds the WHERE clause, stores it in storedprocedurewhereclause under
  /// a per-run key, and runs prOrderFullfilment with that key. The result goes either to Session
  /// for View2 or, when IsDirectExport is set, into an .xls file opened in a new window. At least
  /// one grouping in lstRows and valid From and To dates are required; otherwise a message goes to
  /// lblDateMessage and nothing runs.
  /// </summary>
  protected void btnGenrate_Click(object sender, EventArgs e)
  {
    if (isAccessDenied)
    {
        return;
    }
    string strcolGrp = "";
    string strNoColHideAllow = "";
    int intRowsCount = 0;
    string strHideCol = "";
    // Both fields refer to the same Session table instance. The where-clause builder escapes a
    // copy of it, so the stored rows keep their original IDs.
    newDataTable = (DataTable)Session["grpList"];
    dataTable = (DataTable)Session["grpList"];
    
    
    #region"To Count The Selected CheckBoxes"
    
    // Counts the chosen groupings; the result equals lstRows.Items.Count.
    foreach (ListItem lst in lstRows.Items)
    {
     intRowsCount++;
    }
    #endregion
    // Index 2 is the ReportingUnit entry appended in Page_Load. The report runs only for the first
    // two units and prompts the user otherwise.
    if (ddlValueQty.SelectedIndex == 2)
    {
        lblDateMessage.Text = "Please select Cases or Bottles";
        ddlValueQty.Focus();
        return;
    }
    if (intRowsCount > 0)
    {
      Session["ErrorLocation"] = "Error in ReportTransaction.aspx.cs :btGenerate_Click()";
      Session["ErrorPosition"] = "Before distributor_criteria";
      try
      {
        #region " Declaration "
        // Comma-separated Parameter values of the chosen groupings, in lstRows order. getRows also
        // writes their names to Session["GetRows"], which the report heading below reads.
        string strrowGrp = getRows().ToString();
        string w = string.Empty;
        string WClauseSp = "";
        string strUId = "";
        string strReportTitle = "";
        string strCriteria = "";
        string strCri = "";
        string rWC = "";
        bool flag_total = false;
        string StrUserId;
        DateTime CurrentTime;
        #endregion


        // Per-run key: the session UserId followed by the current time in yyyyMMMddhhmmss form,
        // that is year, abbreviated month, day, 12-hour hour, minutes and seconds. It keys the
        // storedprocedurewhereclause row, the @WhereId argument and the Session entries that carry
        // it as a suffix.
        StrUserId = (string)Session["UserId"] ;
        CurrentTime = System.DateTime.Now;
        StrUserId = StrUserId + CurrentTime.ToString("yyyyMMMddhhmmss");
        if (cmbOption.SelectedIndex == 4 || cmbOption.SelectedIndex == 7)
        {
          WClauseSp = "FOR THE PERIOD " + txtFromDate.Text + " TO " + txtToDate.Text + "";
        }
        else
        {
          WClauseSp = "FOR THE PERIOD " + txtFromDate.Text + " TO " + txtToDate.Text + "";
        }
        #region" For Sql Connection "

        // conn is opened only while the criteria builder runs and is closed right after. The AREA
        // lookups inside the builder open and close con on their own.
        conn.Open();
        w = getWhereClauseFromCriteria();
        conn.Close();
        #endregion
        Session["ErrorPosition"] = "Before where clause for distributor";
        bool isDate = true;
        bool isToDate = true;
        // A length of 11 means a two-digit day, checked as dd-MMM-yyyy. Anything else is checked
        // as d-MMM-yyyy, the form Page_Load and the period handler write with an unpadded day.
        // With a three-letter month, a day below 10 gives 10 characters.
        if (txtFromDate.Text.Length == 11)
        {
          isDate = Move.ValidateDate(txtFromDate.Text, "dd-MMM-yyyy");
        }
        else
        {
          isDate = Move.ValidateDate(txtFromDate.Text, "d-MMM-yyyy");
        }
        if (txtToDate.Text.Length == 11)
        {
            isToDate = Move.ValidateDate(txtToDate.Text, "dd-MMM-yyyy");
        }
        else
        {
            isToDate = Move.ValidateDate(txtToDate.Text, "d-MMM-yyyy");
        }
        // Both dates must pass. Otherwise the invalid-date message is shown and nothing is stored
        // or run.
        if (isDate == true && isToDate != false)
        {


          Session["ErrorPosition"] = "Before insert whereclause & id into storedprocedurewhereclause";
            // The date filter uses ExpectedDeliveryDate when chkDispatchDate is ticked and
            // CurrentDateTime otherwise. The date text is wrapped in double quotes, with
            // EscapeLiteral doubling any quote inside, and the criteria conditions from the
            // builder follow.
            if (chkDispatchDate.Checked == true)
            {
                w = "WHERE ExpectedDeliveryDate>=\"" + EscapeLiteral(txtFromDate.Text) + "\"  and ExpectedDeliveryDate<= \"" + EscapeLiteral(txtToDate.Text) + "\" " + w;
            }
            else
            {
                w = "WHERE CurrentDateTime>=\"" + EscapeLiteral(txtFromDate.Text) + "\"  and CurrentDateTime<= \"" + EscapeLiteral(txtToDate.Text) + "\" " + w;
            }
          
          // Kept in Session as well as in the table; the procedure run below receives only the
          // key.
          Session["WhereClause"] = w;
          // Stores the clause as a (key, clause) row, and the procedure call below passes the same
          // key in @WhereId rather than the clause text. The insert names no columns, so it relies
          // on the table having exactly these two columns in this order.
          query = "insert into storedprocedurewhereclause values(?,?)";
          OdbcCommand cmdWhereClause = new OdbcCommand(query, con);
          cmdWhereClause.Parameters.Add(new OdbcParameter("Id", OdbcType.VarChar)).Value = StrUserId;
          cmdWhereClause.Parameters.Add(new OdbcParameter("WhereClause", OdbcType.VarChar)).Value = w;
          if (con.State == ConnectionState.Closed)
          {
            con.Open();
          }
          // con is opened only if needed for the insert and is closed straight after, before the
          // procedure command uses it.
          cmdWhereClause.ExecuteNonQuery();
          con.Close();
          #region"     For Total in Row   "
         
          if ((flag_total == true) && ((strrowGrp.Contains("ITEM"))))
          {
            strrowGrp = strrowGrp + ",NETRATE";
          }
          #endregion


					// Salesman and manager ids gathered by the criteria builder. A null entry is
					// sent as an empty ExecutiveId.
					strUId = (string)Session["UId"];


          // ODBC binds ? markers by position, not by the @names or the OdbcParameter names. The
          // Add calls below must therefore stay in marker order: row group, user, where key, month
          // split, dispatch-date flag, from, to, unit, executive.
          string strSpQuery = "exec prOrderFullfilment  @RowGroup = ? "
            + ",@UserId = ? "
            + ",@WhereId = ?, @MonthwiseSplit = ?, @chkDispatchDate = ? , @Frdt = ? , @Todt = ? , @QtyValueRate = ? , @ExecutiveId = ?";
          OdbcCommand SpCmd = new OdbcCommand();
          SpCmd.Connection = con;
          SpCmd.CommandText = strSpQuery;
          SpCmd.CommandType = CommandType.StoredProcedure;
          SpCmd.Parameters.Add(new OdbcParameter("rowgrp", OdbcType.VarChar)).Value = strrowGrp;
          SpCmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["UserId"];
          SpCmd.Parameters.Add(new OdbcParameter("WhereId", OdbcType.VarChar)).Value = StrUserId;
          SpCmd.Parameters.Add(new OdbcParameter("MonthwiseSplit", OdbcType.Bit)).Value = chkMonthwiseSplit.Checked;
          SpCmd.Parameters.Add(new OdbcParameter("chkDispatchDate", OdbcType.Bit)).Value = chkDispatchDate.Checked;
          SpCmd.Parameters.Add(new OdbcParameter("Frdt", OdbcType.VarChar)).Value = txtFromDate.Text;
          SpCmd.Parameters.Add(new OdbcParameter("Todt", OdbcType.VarChar)).Value = txtToDate.Text;
          SpCmd.Parameters.Add(new OdbcParameter("QtyValueRate", OdbcType.VarChar)).Value = ddlValueQty.SelectedValue;
          SpCmd.Parameters.Add(new OdbcParameter("ExecutiveId", OdbcType.VarChar)).Value = strUId == null ? String.Empty : strUId;
          // Builds the grouping part of the report heading from Session["GetRows"]. Every comma
          // becomes WISE followed by a space, and one more WISE is appended, so a value 'A,B'
          // would read 'AWISE BWISE '.
          if (strrowGrp != "")
          {
            string str;
            str = (string)Session["GetRows"];
            str = str.Replace(",", "WISE ");
            str = str + "WISE ";
            strReportTitle = str;
          }
          Session["ErrorPosition"] = "Before exec prOrderFullfilment";

          #region "Date Time From and To"
          // Period tokens used only inside Session["selection" + key]. Fixed periods get a
          // placeholder pair chosen by cmbOption index; custom periods (index 4, 7 and any other
          // index) get the quoted From and To text.
          string frdt="", todt="";
          if (cmbOption.SelectedIndex == 0)
          {
            frdt = "{frmn}";
            todt = "{tomn}";
          }
          else if (cmbOption.SelectedIndex == 1)
          {
            frdt = "{fryr}";
            todt = "{toyr}";
          }
          else if (cmbOption.SelectedIndex == 2)
          {
            frdt = "{frpmn}";
            todt = "{topmn}";
          }
          else if (cmbOption.SelectedIndex == 3)
          {
            frdt = "{frpyr}";
            todt = "{topyr}";
          }
          else if (cmbOption.SelectedIndex == 5)
          {
            frdt = "{frwk}";
            todt = "{towk}";
          }
          else if (cmbOption.SelectedIndex == 6)
          {
            frdt = "{frpwk}";
            todt = "{topwk}";
          }
          else
          {
            WClauseSp = "FOR THE PERIOD " + txtFromDate.Text + " TO " + txtToDate.Text + "";
            frdt = "\"" + txtFromDate.Text + "\"";
            todt = "\"" + txtToDate.Text + "\"";
          }
          #endregion

          #region"Session Value"
          // The export branch below passes the title, period text, heading, unit text and criteria
          // held in these entries to Export_Master_Excel.
          Session["ReportTitle"] = "Order Fullfilment";
          Session["wClause"] = WClauseSp;
          if (ddlValueQty.SelectedValue.ToString() != "")
          {
            // rWC becomes the 'OUTPUT IN' line naming the selected unit, shown under the report
            // heading in the export.
            rWC = rWC + " OUTPUT IN : " + ddlValueQty.SelectedItem.Text;
          }
          Session["ControlHead"] = strReportTitle;
          Session["strSql"] = strSpQuery;
          Session["Criteria"] = strCriteria.Trim();
          Session["Criteria"] = strCri.Trim();
          Session["Top"] = "";
          Session["hClause"] = "";
          Session["sort"] = "";
          
          Session["ControlId" + StrUserId + ""] = "588";
          Session["ProcedureName"] = "prOrderFullfilment";
          Session["rptWC"] = rWC;
            // Filter values are stored with the run key as a suffix, so each run has its own
            // entries. Session["frurl"] keeps the key of the latest run.
            Session["fvWhere" + StrUserId + ""] = w;
            Session["fvrowGrp" + StrUserId + ""] = strrowGrp;
            Session["fvcolGrp" + StrUserId + ""] = strcolGrp;
            Session["fvOrderby" + StrUserId + ""] = "";
            Session["fvHClause" + StrUserId + ""] = "";
            Session["fvData" + StrUserId + ""] = "";
            Session["fvInvTp" + StrUserId + ""] = "";

          // One-line record of the run's inputs: row group, clause, period tokens, user, unit and
          // visible columns.
          Session["selection" + StrUserId] = "ROW:" + strrowGrp + " WHERE:" + w + " FRDT:" + frdt + " TODT:" + todt + " LOGINID:" + (string)Session["UserId"] + " VALUEQTY:" + ddlValueQty.SelectedValue + " VISIBLECOLUMNS:" + strHideCol;
          // rowGroupCnt is the number of comma-separated row-group parts plus one. For example,
          // 'ITEM,BRAND' splits into 2 parts, giving 3.
          string[] strRowArr = strrowGrp.Split(',');
          int rowRows = strRowArr.Length;
          Session["rowGroupCnt"] = rowRows + 1;
          Session["strDynHideCol"] = strNoColHideAllow;
          string SessionId = null;
          SessionId = Session.SessionID;
          // Writes an audit entry with the session id, the user, the row group and the clause,
          // stamped in MM/dd/yyyy HH:mm:ss form.
          areaObj.AddToAuditLog(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], SessionId, (string)Session["UserId"], "Order Fullfilment Report Generated By Taking At Row: " + strrowGrp + " WhereClause: " + w, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
					Session["frurl"] = StrUserId;
          #endregion
        
          // Export path. It runs the procedure into ds, logs the timing, writes the export text
          // into an .xls file in the page's folder and opens that file in a new window.
          if (IsDirectExport == true)
          {
            dtSpExecutionStartTime = System.DateTime.Now;
            SpCmd.CommandTimeout = 0;
            OdbcDataAdapter da = new OdbcDataAdapter(SpCmd);
            da.Fill(ds);
            dtSpExecutionEndTime = System.DateTime.Now;
            // The duration is logged as hours:minutes:seconds from the TimeSpan parts, without
            // zero padding; for example, 65 seconds logs as 0:1:5.
            TStimeDiff = dtSpExecutionEndTime - dtSpExecutionStartTime;
            exp.WriteToReportLog("\"" + (string)Session["ReportTitle"] + "\",\"" + (string)Session["UserName"] + "\",\"" + DateTime.Now + "\",\"" + (string)Session["fvrowGrp" + strrowGrp + ""] + "\",\"" + (string)Session["fvcolGrp" + strcolGrp + ""] + "\",\"" + (string)Session["wClause"] + "\",\"" + (string)Session["Criteria"] + "\",\"" + dtSpExecutionStartTime.ToString("dd-MMM-yyyy HH:mm:ss") + "\",\"" + dtSpExecutionEndTime.ToString("dd-MMM-yyyy HH:mm:ss") + "\",\"" + DateTime.Now.ToString("T") + "\",\"" + TStimeDiff.Hours + ":" + TStimeDiff.Minutes + ":" + TStimeDiff.Seconds + "\",\"" + strSpQuery + "\"");

            genClass.RemoveUnwantedCharacterInReports(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], ds);
            // The file name is the session UserName, the report name and a timestamp formatted
            // with the invariant culture, so the month abbreviation stays in English whatever the
            // server culture.
            string FileName_Excel = (string)Session["UserName"] + "_OrderFullfilment_" + DateTime.Now.ToString("yyyyMMMddHHmmss", CultureInfo.InvariantCulture);
            string fileFullPath = string.Empty;

            string filen = FileName_Excel + ".xls";
            // Server.MapPath resolves the bare file name against this page's folder. window.open
            // below uses the same bare name, so the browser fetches the file relative to the page.
            fileFullPath = Server.MapPath(filen);

            // AppendText adds to an existing file, so an older file with the same name is removed
            // first to keep only this run's output.
            if (System.IO.File.Exists(fileFullPath))
            {
              System.IO.File.Delete(fileFullPath);
            }


            // The string returned by Export_Master_Excel is the whole file content, written as one
            // line below.
            string df = exp.Export_Master_Excel((string)Session["CompName"], (string)Session["ReportTitle"] + " " + (string)Session["wClause"], (string)Session["ControlHead"], rWC, (string)Session["Criteria"], ds, true, true);


            StreamWriter fs = System.IO.File.AppendText(fileFullPath);

            fs.WriteLine(df);
            fs.Close();

            // Session["IsExcel"] must hold text that Convert.ToBoolean accepts. When it is true,
            // the written file is passed to GenClass.SaveAsExcel.
            bool IsExcel = System.Convert.ToBoolean(Session["IsExcel"].ToString());
            if (IsExcel == true)
            {
              genClass.SaveAsExcel(fileFullPath);
            }

            string strScript = "<script language=JavaScript>window.open('" + filen + "','SupplierMaster','width=1010,height=710,"
                               + "top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The script is registered once per request under the key clientScript and opens the
            // file in a separate browser window.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
              ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }
          }
          else
          {
            // View path. A local DataSet receives the results and is stored in
            // Session["OrderFullFillDs"]. Switching the MultiView to index 1 (View2) raises
            // ActiveViewChanged, which registers the seturl script.
            SpCmd.CommandTimeout = 0;
            OdbcDataAdapter da = new OdbcDataAdapter(SpCmd);
            DataSet ds = new DataSet();
            da.Fill(ds);
            Session["OrderFullFillDs"] = ds;
            Session["PageName"] = "OrderFullfilment.aspx";
            mvStnsls.ActiveViewIndex = 1;
          }
        }
        else
        {
          lblDateMessage.Text = "Invalid Date, Enter date in 'dd-MMM-yyyy' format";
        }
      }
      catch (OdbcException oleexc)
      {
       exp.WriteToLog("  ReportShow.aspx.cs :btnExcel_Click()", oleexc.ToString());
      }
      finally
      {
       if (conn.State == ConnectionState.Open)
       {
        conn.Close();
       }
      }
    }
    else
    {
     // Shown when lstRows is empty; nothing is queried.
     lblDateMessage.Text = "Please add atleast single entry in Rows Listbox.";
    }
  }

 

  
  /// <summary>
  /// Turns the grpList criteria into SQL conditions and a readable summary. It walks the distinct
  /// criterion codes in ascending order. In each pass it gathers the chosen IDs for one code as a
  /// quoted IN list, plus the display names, then converts what it gathered into conditions
  /// appended to the returned text. Accumulators are not reset between passes; once a group has
  /// been turned into SQL, its marker string is set to FILL so later passes skip it. The summary of
  /// all display names goes to Session["Criteria"].
  /// </summary>
  public string getWhereClauseFromCriteria()
  {
    #region "DECLARATION"
    
    string W = "";
    string WCustomer = "";
    string WDefDistWhere = "";
    string WFirmWhere = "";
    string WDistributor = "";
    string WAreaWhere = "";
    string WCityWhere = "";
    string WDistrictWhere = "";
    string WStateWhere = "";
    string WCountryWhere = "";
    string WSubzoneWhere = "";
    string WZoneWhere = "";
    string rwshle1 = "";
    string custbrn = "";
    string distirb = "";
    string custbrn1 = "";
    string distirb1 = "";
    string Warea1 = "";
    string WCity1 = "";
    string Wdistrict1 = "";
    string Wstate1 = "";
    string Wcountry1 = "";
    string Wsubzone1 = "";
    string Wzone1 = "";
    string DefDist1 = "";
    string wgl1 = "";
    string Whierarchy = "";
    string WDistOf = "";
    string Wcategory = "";
    string strWNOO = "";
    string wdd = "";
    string gia = "";
    string Union = string.Empty;
    string strSelProductClass = string.Empty;
    string _BrancID = string.Empty;

    newDataTable = (DataTable)Session["grpList"];
    if (newDataTable != null)
    {
      // Works on a copy so the stored rows keep their raw IDs. Each ID has its double quotes
      // doubled, so A"1 becomes A""1 and stays a single value inside the double-quoted literals
      // built below.
      newDataTable = newDataTable.Copy();
      foreach (DataRow row in newDataTable.Rows)
      {
        if (row.RowState != DataRowState.Deleted && row["ID"] is string)
        {
          row["ID"] = EscapeLiteral((string)row["ID"]);
        }
      }
    }
    // The original table, used only to list the distinct criterion codes.
    dataTable = (DataTable)Session["grpList"];

    string div = "AREA:  " + (string)Session["ReportingArea"];
    ListItem divItem = new ListItem();
    divItem.Value = div;

    dtCr = (DataTable)Session["dtCra"];

    string WDistBranch = "";
    string Ddistributor = "";
    string Warea = "";
    string WAreaGroup = "";
    string Wrhr = "";
    string WCity = "";
    string WCityGroup = "";
    string ca = "";
    string Wdistrict = "";
    string WDistrictGroup = "";
    string Wdtt = "";
    string Wstate = "";
    string WStateGroup = "";
    string Wsa = "";
    string Wcountry = "";
    string WCountryGroup = "";
    string WcArea = "";
    string Wsubzone = "";
    string WSubzoneGroup = "";
    string Wsaa = "";
    string Wzone = "";
    string WZoneGroup = "";
    string WsaArea = "";
    string CustomerWhere = "";
    string Rwhsle = "";
    string Wwhere = "";
    string WCustBranch = "";
    string Wroute = "";
    string Witem = "";
    string Wdivison = "";
    string WDistList = "";
    string wsl = "";
    string WFirmIds = "";
    string WDefDist = "";
    string Wfirm = "";
    string ditm = "";
    string ditg = "";
    string ditmer = "";
    string ditmert = "";
    string ditmers = "";
    string ditmerstr = "";
    string WItm = "";
    string Wid = "";
    string WItemGroup = "";
    string WItemWhere = "";
    string wItemId = "";
    string cb = "";
    string cg = "";
    string cc = "";
    string cr = "";
    string dvn = "";
    string ddb = "";
    string Whr = "";
    string cam = "";
    string cltv = "";
    string WOutlets = "";
    string sales = "";
    string dis = "";
    string WOutletsof = "";
    string defD = "";
    string firm = "";
    string WDglist = "";
    string dwl = "";
    string dwlist = "";
    string WcSubClass = "";
    string WcClass = "";
    string WParty = "";
    string WPartyGroup = "";
    string WADArea = "";
    string wpv = "";
    string defdist = "";
    string fir = "";
    string wman = "";
    string wm = "";
    string Wmanagerids = "";
    string wsur = "";
    string wsurgeon = "";
    string Wsurgeon = "";
    string Wusm = "";
    string Wuom = "";
    string Info = "";
    string WInfo = "";
    string Wrpd = "";
    string WIAlias = "";
    string Wyr = "";
    string WYear = "";
    string Wmon = "";
    string WMonth = "";
    string Wdy = "";
    string WDay = "";
    string WCompanyName = string.Empty;
    string Wcompany = string.Empty;
    string ditmerstrs = "";

    DataRow[] recsCr = null;
    dtCr.Select(null);
    Session["ColNo"] = 0;

    #endregion

    #region"FOR"

    // P maps a product-level code to its quoted IDs. It is cleared at the start of each pass, so
    // it never holds more than the current code.
    Dictionary<string, string> P = new Dictionary<string, string>();
    string K = "", Val = "";
    string[] groupColumns = new string[] { "GroupID" };
    bool isOutletsOf = false;
    if (dataTable != null)
    {
      // One row per distinct GroupID, sorted ascending, so each code gets one pass and the passes
      // run in alphabetical order.
      dataTable = dataTable.DefaultView.ToTable(true, groupColumns);
      recsCr = dataTable.Select(null, "GroupID ASC");
    }
    for (int i = 0; i <= recsCr.GetUpperBound(0); i++)
    {
      P.Clear();

      #region"ITEM"

      Session["ErrorPosition"] = "Before BRAND";
      // The pattern shared by the code blocks below, traced for BRAND. _BrancID is the label
      // before the first colon of Name; Witem collects "id", entries; Wwhere receives the quoted
      // code. After the first row, ditm starts with the label, so later rows drop it: names
      // 'Brand:  X' and 'Brand:  Y' give 'Brand:  X,  Y, '. A Name without a colon makes Substring
      // throw.
      if (recsCr[i][0].ToString() == "BRAND")
      {
        Witem = "";
        DataRow[] rows;
        // Rows come back sorted by Name, so the summary and the IN list follow alphabetical order
        // of the display text.
        rows = newDataTable.Select("GroupID = 'BRAND'", "Name ASC");
        for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
          Witem = Witem + "\"" + rows[irow][2].ToString() + "\", ";
          int a = Wwhere.IndexOf("\"BRAND\"");
          if (a != 0)
          {
            Wwhere = Wwhere + "\"" + rows[irow][0].ToString() + "\", ";

          }
          int c = ditm.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            ditm = ditm + rows[irow][1].ToString() + ", ";

          }
          else
          {
            ditm = ditm + rows[irow][1].ToString().Replace(_BrancID+": ", "") + ", ";
          }
        }

      }
      Session["ErrorPosition"] = "Before FLAVOUR";
      // Same gathering for FLAVOUR, with its own summary string ditg. Witem is emptied first, so
      // it carries only this code's IDs into this pass's merge.
      if (recsCr[i][0].ToString() == "FLAVOUR")
      {
        Witem = "";
        DataRow[] rows;
        rows = newDataTable.Select("GroupID = 'FLAVOUR'", "Name ASC");
        for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
          Witem = Witem + "\"" + rows[irow][2].ToString() + "\", ";
          int a = Wwhere.IndexOf("\"FLAVOUR\"");
          if (a != 0)
          {
            Wwhere = Wwhere + "\"" + rows[irow][0].ToString() + "\", ";

          }
          int c = ditg.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            ditg = ditg + rows[irow][1].ToString() + ", ";

          }
          else
          {
            ditg = ditg + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";
            
          }
        }

      }
      Session["ErrorPosition"] = "Before ITEMSIZE";
      // Same pattern for ITEMSIZE, with summary string ditmer.
      if (recsCr[i][0].ToString() == "ITEMSIZE")
      {
       
        Witem = "";
        DataRow[] rows;
        rows = newDataTable.Select("GroupID = 'ITEMSIZE'", "Name ASC");
        for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
          Witem = Witem + "\"" + rows[irow][2].ToString() + "\", ";
          int a = Wwhere.IndexOf("ITEMSIZE");
          if (a != 0)
          {
            Wwhere = Wwhere + "\"" + rows[irow][0].ToString() + "\", ";

          }
          int c = ditmer.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            ditmer = ditmer + rows[irow][1].ToString() + ", ";

          }
          else
          {
            ditmer = ditmer + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";
          }
        }
      }
			Session["ErrorPosition"] = "Before ITEMCLASS";
			// Same pattern for ITEMCLASS, with summary string ditmers.
			if (recsCr[i][0].ToString() == "ITEMCLASS")
			{
				Witem = "";
				DataRow[] rows;
				rows = newDataTable.Select("GroupID = 'ITEMCLASS'", "Name ASC");
				for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
				{
					_BrancID = rows[irow][1].ToString();
					_BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
					Witem = Witem + "\"" + rows[irow][2].ToString() + "\", ";
					int a = Wwhere.IndexOf("ITEMCLASS");
					if (a != 0)
					{
						Wwhere = Wwhere + "\"" + rows[irow][0].ToString() + "\", ";

					}
					int c = ditmers.IndexOf(_BrancID + ": ");
					if (c != 0)
					{
						ditmers = ditmers + rows[irow][1].ToString() + ", ";

					}
					else
					{
						ditmers = ditmers + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";
					}
				}
			}
			Session["ErrorPosition"] = "Before ITEMTYPE";
			// Same pattern for ITEMTYPE, with summary string ditmert.
			if (recsCr[i][0].ToString() == "ITEMTYPE")
			{
				Witem = "";
				DataRow[] rows;
				rows = newDataTable.Select("GroupID = 'ITEMTYPE'", "Name ASC");
				for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
				{
					_BrancID = rows[irow][1].ToString();
					_BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
					Witem = Witem + "\"" + rows[irow][2].ToString() + "\", ";
					int a = Wwhere.IndexOf("ITEMTYPE");
					if (a != 0)
					{
						Wwhere = Wwhere + "\"" + rows[irow][0].ToString() + "\", ";

					}
					int c = ditmert.IndexOf(_BrancID + ": ");
					if (c != 0)
					{
						ditmert = ditmert + rows[irow][1].ToString() + ", ";

					}
					else
					{
						ditmert = ditmert + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";
					}
				}
			}
			Session["ErrorPosition"] = "Before ITEMGROUP";
			// Same pattern for ITEMGROUP, with summary string ditmerstr.
			if (recsCr[i][0].ToString() == "ITEMGROUP")
			{
				Witem = "";
				DataRow[] rows;
				rows = newDataTable.Select("GroupID = 'ITEMGROUP'", "Name ASC");
				for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
				{
					_BrancID = rows[irow][1].ToString();
					_BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
					Witem = Witem + "\"" + rows[irow][2].ToString() + "\", ";
					int a = Wwhere.IndexOf("ITEMGROUP");
					if (a != 0)
					{
						Wwhere = Wwhere + "\"" + rows[irow][0].ToString() + "\", ";

					}
					int c = ditmerstr.IndexOf(_BrancID + ": ");
					if (c != 0)
					{
						ditmerstr = ditmerstr + rows[irow][1].ToString() + ", ";

					}
					else
					{
						ditmerstr = ditmerstr + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";
					}
				}
			}
			Session["ErrorPosition"] = "Before ITEMSUBGROUP";
			// Unlike the blocks above, this one takes no label from Name and strips the fixed text
			// 'ITEMSUBGROUP: ' instead.
			if (recsCr[i][0].ToString() == "ITEMSUBGROUP")
			{
				Witem = "";
				DataRow[] rows;
				rows = newDataTable.Select("GroupID = 'ITEMSUBGROUP'", "Name ASC");
				for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
				{
					Witem = Witem + "\"" + rows[irow][2].ToString() + "\", ";
					int a = Wwhere.IndexOf("ITEMSUBGROUP");
					if (a != 0)
					{
						Wwhere = Wwhere + "\"" + rows[irow][0].ToString() + "\", ";

					}
					int c = ditmerstrs.IndexOf("ITEMSUBGROUP: ");
					if (c != 0)
					{
						ditmerstrs = ditmerstrs + rows[irow][1].ToString() + ", ";

					}
					else
					{
						ditmerstrs = ditmerstrs + rows[irow][1].ToString().Replace("ITEMSUBGROUP: ", "") + ", ";
					}
				}
			}
      #endregion
			Session["ErrorPosition"] = "Before DISTBRANCH";
      // Distributor-side codes share three strings: WDistBranch for IDs, Ddistributor for the code
      // and ddb for the summary. Both DISTAREA blocks below use the same three.
      if (recsCr[i][0].ToString() == "DISTBRANCH")
      {
       
        DataRow[] rows;
        rows = newDataTable.Select("GroupID = 'DISTBRANCH'", "Name ASC");
        for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
          WDistBranch = WDistBranch + "\"" + rows[irow][2].ToString() + "\", ";
          int a = Ddistributor.IndexOf("DISTBRANCH");
          if (a != 0)
          {
            Ddistributor = Ddistributor + "\"" + rows[irow][0].ToString() + "\", ";

          }
          int c = ddb.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            ddb = ddb + rows[irow][1].ToString() + ", ";

          }
          else
          {
            ddb = ddb + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";
          }
        }
      }

      Session["ErrorPosition"] = "Before CUSTBRANCH";
      // Customer-side codes collect IDs in WCustBranch, which is reset at the start of each such
      // block, and put the quoted code in CustomerWhere. BRANCH shares the summary string cb with
      // this block.
      if (recsCr[i][0].ToString() == "CUSTBRANCH")
      {
        WCustBranch = "";
        DataRow[] rows;
        rows = newDataTable.Select("GroupID = 'CUSTBRANCH'", "Name ASC");
        for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
          WCustBranch = WCustBranch + "\"" + rows[irow][2].ToString() + "\", ";
          int a = CustomerWhere.IndexOf("CUSTBRANCH");
          if (a != 0)
          {
            CustomerWhere = CustomerWhere + "\"" + rows[irow][0].ToString() + "\", ";

          }
          int c = cb.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            cb = cb + rows[irow][1].ToString() + ", ";

          } else
          {
            cb = cb + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";

          }
        }

      }
      Session["ErrorPosition"] = "Before BRANCH";
      if (recsCr[i][0].ToString() == "BRANCH")
      {
        WCustBranch = "";
        DataRow[] rows;
        rows = newDataTable.Select("GroupID = 'BRANCH'", "Name ASC");
        for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
          WCustBranch = WCustBranch + "\"" + rows[irow][2].ToString() + "\", ";
          int a = CustomerWhere.IndexOf("BRANCH");
          if (a != 0)
          {
            CustomerWhere = CustomerWhere + "\"" + rows[irow][0].ToString() + "\", ";

          }
          int c = cb.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            cb = cb + rows[irow][1].ToString() + ", ";

          }
          else
          {
            cb = cb + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";

          }
        }

      }
      Session["ErrorPosition"] = "Before CUSTAREA";
      // CUSTAREA IDs become a CustomerDetails.SubGroupId filter during the merge; the summary goes
      // to cam.
      if (recsCr[i][0].ToString() == "CUSTAREA")
      {
        WCustBranch = "";
        DataRow[] rows;
        rows = newDataTable.Select("GroupID = 'CUSTAREA'", "Name ASC");
        for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
          WCustBranch = WCustBranch + "\"" + rows[irow][2].ToString() + "\", ";
          int a = CustomerWhere.IndexOf("CUSTAREA");
          if (a != 0)
          {
            CustomerWhere = CustomerWhere + "\"" + rows[irow][0].ToString() + "\", ";

          }
          int c = cam.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            cam = cam + rows[irow][1].ToString() + ", ";

          }
          else
          {
            cam = cam + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";

          }
        }
      }
			Session["ErrorPosition"] = "Before DISTAREA";
      if (recsCr[i][0].ToString() == "DISTAREA")
      {
        
        DataRow[] rows;
        rows = newDataTable.Select("GroupID = 'DISTAREA'", "Name ASC");
        for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
          WDistBranch = WDistBranch + "\"" + rows[irow][2].ToString() + "\", ";
          int a = Ddistributor.IndexOf("DISTAREA");
          if (a != 0)
          {
            Ddistributor = Ddistributor + "\"" + rows[irow][0].ToString() + "\", ";

          }
          int c = ddb.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            ddb = ddb + rows[irow][1].ToString() + ", ";

          }
          else
          {
            ddb = ddb + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";
          }
        }
      }
      Session["ErrorPosition"] = "Before AREA";
      // AREA expands each chosen area to every area below it. For each ID, the AreaParentList rows
      // whose AreaParentid contains it are joined with FOR XML PATH, each followed by ",". Warea
      // opens with a quote, so IDs A1 and A2 returned for one choice give "A1","A2"," and the
      // merge trims the last two characters to get "A1","A2".
      if (recsCr[i][0].ToString() == "AREA")
      {
        Warea = Warea + "\"";

        DataRow[] rows;
        rows = newDataTable.Select("GroupID = 'AREA'", "Name ASC");
        for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
             // con is opened for each chosen area and closed at the end of the same iteration.
             if (con.State == ConnectionState.Closed)
                {
                    con.Open();
                }
                    OdbcCommand cmdAreaList = new OdbcCommand("SELECT SUBSTRING((SELECT Areaid + '\",\"' FROM AreaParentList WHERE AreaParentid LIKE ? FOR XML PATH('')),0,2000000)", con);

                    // The LIKE pattern is a bound parameter, not SQL text, so the quote doubling
                    // done by EscapeLiteral is undone first.
                    cmdAreaList.Parameters.Add(new OdbcParameter("AreaParentid", OdbcType.VarChar)).Value = "%" + rows[irow][2].ToString().Replace("\"\"", "\"") + "%";

                    Warea += cmdAreaList.ExecuteScalar();
                    
                    int a = WAreaGroup.IndexOf("AREA");
          if (a != 0)
          {
            WAreaGroup = WAreaGroup + "\"" + rows[irow][0].ToString() + "\", ";
          }
          int c = Wrhr.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            Wrhr = Wrhr + rows[irow][1].ToString() + ", ";
          }
          else
          {
            Wrhr = Wrhr + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";
          }
                    if (con.State == ConnectionState.Open)
                    {
                        con.Close();
                    }
        }
        }
			Session["ErrorPosition"] = "Before CITY";
      // Geographic codes collect IDs in their own list (WCity here) and the quoted code in a
      // matching group string. The merge turns them into conditions on the matching ID column of
      // vw_CustomerAreaTree.
      if (recsCr[i][0].ToString() == "CITY")
      {
        
        DataRow[] rows;
        rows = newDataTable.Select("GroupID = 'CITY'", "Name ASC");
        for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
          WCity = WCity + "\"" + rows[irow][2].ToString() + "\", ";
          int a = WCityGroup.IndexOf("CITY");
          if (a != 0)
          {
            WCityGroup = WCityGroup + "\"" + rows[irow][0].ToString() + "\", ";

          }
          int c = ca.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            ca = ca + rows[irow][1].ToString() + ", ";

          }
          else
          {
            ca = ca + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";
            
          }
        }
      }
			Session["ErrorPosition"] = "Before DISTAREA";
      if (recsCr[i][0].ToString() == "DISTAREA")
      {
       
        DataRow[] rows;
        rows = newDataTable.Select("GroupID = 'DISTAREA'", "Name ASC");
        for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
          WDistBranch = WDistBranch + "\"" + rows[irow][2].ToString() + "\", ";
          int a = Ddistributor.IndexOf("DISTAREA");
          if (a != 0)
          {
            Ddistributor = Ddistributor + "\"" + rows[irow][0].ToString() + "\", ";

          }
          int c = ddb.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            ddb = ddb + rows[irow][1].ToString() + ", ";

          }
          else
          {
            ddb = ddb + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";
          }
        }
			}
			Session["ErrorPosition"] = "Before DISTRICT";
      // Same geographic pattern for DISTRICT, using Wdistrict and WDistrictGroup.
      if (recsCr[i][0].ToString() == "DISTRICT")
      {
        
        DataRow[] rows;
        rows = newDataTable.Select("GroupID = 'DISTRICT'", "Name ASC");
        for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
          Wdistrict = Wdistrict + "\"" + rows[irow][2].ToString() + "\", ";
          int a = WDistrictGroup.IndexOf("DISTRICT");
          if (a != 0)
          {
            WDistrictGroup = WDistrictGroup + "\"" + rows[irow][0].ToString() + "\", ";

          }
          int c = Wdtt.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            Wdtt = Wdtt + rows[irow][1].ToString() + ", ";

          }
          else
          {
            Wdtt = Wdtt + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";

          }
        }

      }
			Session["ErrorPosition"] = "Before STATE";
      // Same geographic pattern for STATE, using Wstate and WStateGroup.
      if (recsCr[i][0].ToString() == "STATE")
      {
        DataRow[] rows;
        rows = newDataTable.Select("GroupID = 'STATE'", "Name ASC");
        for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
          Wstate = Wstate + "\"" + rows[irow][2].ToString() + "\", ";
          int a = WStateGroup.IndexOf("STATE");
          if (a != 0)
          {
            WStateGroup = WStateGroup + "\"" + rows[irow][0].ToString() + "\", ";

          }
          int c = Wsa.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            Wsa = Wsa + rows[irow][1].ToString() + ", ";

          }
          else
          {
            Wsa = Wsa + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";

          }
        }

      }
			Session["ErrorPosition"] = "Before COUNTRY";
      // Same geographic pattern for COUNTRY, using Wcountry and WCountryGroup.
      if (recsCr[i][0].ToString() == "COUNTRY")
      {
        DataRow[] rows;
        rows = newDataTable.Select("GroupID = 'COUNTRY'", "Name ASC");
        for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
          Wcountry = Wcountry + "\"" + rows[irow][2].ToString() + "\", ";
          int a = WCountryGroup.IndexOf("COUNTRY");
          if (a != 0)
          {
            WCountryGroup = WCountryGroup + "\"" + rows[irow][0].ToString() + "\", ";

          }
          int c = WcArea.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            WcArea = WcArea + rows[irow][1].ToString() + ", ";

          }
          else
          {
            WcArea = WcArea + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";
            
          }
        }
      }
			Session["ErrorPosition"] = "Before SUBZONE";
      // Same geographic pattern for SUBZONE, using Wsubzone and WSubzoneGroup.
      if (recsCr[i][0].ToString() == "SUBZONE")
      {
        DataRow[] rows;
        rows = newDataTable.Select("GroupID = 'SUBZONE'", "Name ASC");
        for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
          Wsubzone = Wsubzone + "\"" + rows[irow][2].ToString() + "\", ";
          int a = WSubzoneGroup.IndexOf("SUBZONE");
          if (a != 0)
          {
            WSubzoneGroup = WSubzoneGroup + "\"" + rows[irow][0].ToString() + "\", ";

          }
          int c = Wsaa.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            Wsaa = Wsaa + rows[irow][1].ToString() + ", ";

          }
          else
          {
            Wsaa = Wsaa + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";

          }
        }

      }
			Session["ErrorPosition"] = "Before ZONE";
      // Same geographic pattern for ZONE, using Wzone and WZoneGroup.
      if (recsCr[i][0].ToString() == "ZONE")
      {
        DataRow[] rows;
        rows = newDataTable.Select("GroupID = 'ZONE'", "Name ASC");
        for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
          Wzone = Wzone + "\"" + rows[irow][2].ToString() + "\", ";
          int a = WZoneGroup.IndexOf("ZONE");
          if (a != 0)
          {
            WZoneGroup = WZoneGroup + "\"" + rows[irow][0].ToString() + "\", ";

          }
          int c = WsaArea.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            WsaArea = WsaArea + rows[irow][1].ToString() + ", ";

          }
          else
          {
            WsaArea = WsaArea + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";
            
          }
        }

      }
			Session["ErrorPosition"] = "Before CUSTOMERGROUP";
      // CUSTOMERGROUP IDs go to WCustBranch and are filtered through CustomerDetails.SubGroupId;
      // the summary string cg is shared with OCTROIZONE.
      if (recsCr[i][0].ToString() == "CUSTOMERGROUP")
      {
        WCustBranch = "";
        DataRow[] rows;
        rows = newDataTable.Select("GroupID = 'CUSTOMERGROUP'", "Name ASC");
        for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
          WCustBranch = WCustBranch + "\"" + rows[irow][2].ToString() + "\", ";
          int a = CustomerWhere.IndexOf("CUSTOMERGROUP");
          if (a != 0)
          {
            CustomerWhere = CustomerWhere + "\"" + rows[irow][0].ToString() + "\", ";

          }
          int c = cg.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            cg = cg + rows[irow][1].ToString() + ", ";

          }
          else
          {
            cg = cg + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";

          }
        }

      }
			Session["ErrorPosition"] = "Before LICENCETYPE";
      // LICENCETYPE follows the customer-grouping pattern, with summary string cltv.
      if (recsCr[i][0].ToString() == "LICENCETYPE")
      {
        WCustBranch = "";
        DataRow[] rows;
        rows = newDataTable.Select("GroupID = 'LICENCETYPE'", "Name ASC");
        for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
          WCustBranch = WCustBranch + "\"" + rows[irow][2].ToString() + "\", ";
          int a = CustomerWhere.IndexOf("LICENCETYPE");
          if (a != 0)
          {
            CustomerWhere = CustomerWhere + "\"" + rows[irow][0].ToString() + "\", ";

          }
          int c = cltv.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            cltv = cltv + rows[irow][1].ToString() + ", ";

          }
          else
          {
            cltv = cltv + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";

          }
        }

      }
			Session["ErrorPosition"] = "Before CUSTOMERCLASS";
      // CUSTOMERCLASS follows the customer-grouping pattern, with summary string cc, shared with
      // CUSTOMERCLASS2.
      if (recsCr[i][0].ToString() == "CUSTOMERCLASS")
      {
        WCustBranch = "";
        DataRow[] rows;
        rows = newDataTable.Select("GroupID = 'CUSTOMERCLASS'", "Name ASC");
        for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
          WCustBranch = WCustBranch + "\"" + rows[irow][2].ToString() + "\", ";
          int a = CustomerWhere.IndexOf("CUSTOMERCLASS");
          if (a != 0)
          {
            CustomerWhere = CustomerWhere + "\"" + rows[irow][0].ToString() + "\", ";

          }
          int c = cc.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            cc = cc + rows[irow][1].ToString() + ", ";

          }
          else
          {
            cc = cc + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";

          }
        }

      }
			Session["ErrorPosition"] = "Before CUSTOMERSEGMENT";
      // CUSTOMERSEGMENT follows the customer-grouping pattern, with summary string WcClass.
      if (recsCr[i][0].ToString() == "CUSTOMERSEGMENT")
      {
        WCustBranch = "";
        DataRow[] rows;
        rows = newDataTable.Select("GroupID = 'CUSTOMERSEGMENT'", "Name ASC");
        for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
          WCustBranch = WCustBranch + "\"" + rows[irow][2].ToString() + "\", ";
          int a = CustomerWhere.IndexOf("CUSTOMERSEGMENT");
          if (a != 0)
          {
            CustomerWhere = CustomerWhere + "\"" + rows[irow][0].ToString() + "\", ";

          }
          int c = WcClass.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            WcClass = WcClass + rows[irow][1].ToString() + ", ";

          }
          else
          {
            WcClass = WcClass + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";

          }
        }

      }
			Session["ErrorPosition"] = "Before CUSTOMERSUBSEGMENT";
      // CUSTOMERSUBSEGMENT follows the customer-grouping pattern, with summary string WcSubClass.
      if (recsCr[i][0].ToString() == "CUSTOMERSUBSEGMENT")
      {
        WCustBranch = "";
        DataRow[] rows;
        rows = newDataTable.Select("GroupID = 'CUSTOMERSUBSEGMENT'", "Name ASC");
        for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
          WCustBranch = WCustBranch + "\"" + rows[irow][2].ToString() + "\", ";
          int a = CustomerWhere.IndexOf("CUSTOMERSUBSEGMENT");
          if (a != 0)
          {
            CustomerWhere = CustomerWhere + "\"" + rows[irow][0].ToString() + "\", ";

          }
          int c = WcSubClass.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            WcSubClass = WcSubClass + rows[irow][1].ToString() + ", ";

          }
          else
          {
            WcSubClass = WcSubClass + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";

          }
        }

      }
			Session["ErrorPosition"] = "Before ROUTE";
      // ROUTE uses its own lists, Wroute and Rwhsle, and becomes a PCustomer.RouteId condition in
      // the merge.
      if (recsCr[i][0].ToString() == "ROUTE")
      {
        Wroute = "";
        DataRow[] rows;
        rows = newDataTable.Select("GroupID = 'ROUTE'", "Name ASC");
        for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
          Wroute = Wroute + "\"" + rows[irow][2].ToString() + "\", ";
          int a = Rwhsle.IndexOf("ROUTE");
          if (a != 0)
          {
            Rwhsle = Rwhsle + "\"" + rows[irow][0].ToString() + "\", ";

          }
          int c = cr.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            cr = cr + rows[irow][1].ToString() + ", ";

          }
          else
          {
            cr = cr + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";
            
          }
        }

      }
			Session["ErrorPosition"] = "Before CUSTOMERCLASS2";
      if (recsCr[i][0].ToString() == "CUSTOMERCLASS2")
      {
        WCustBranch = "";
        DataRow[] rows;
        rows = newDataTable.Select("GroupID = 'CUSTOMERCLASS2'", "Name ASC");
        for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
          WCustBranch = WCustBranch + "\"" + rows[irow][2].ToString() + "\", ";
          int a = CustomerWhere.IndexOf("CUSTOMERCLASS2");
          if (a != 0)
          {
            CustomerWhere = CustomerWhere + "\"" + rows[irow][0].ToString() + "\", ";

          }
          int c = cc.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            cc = cc + rows[irow][1].ToString() + ", ";

          }
          else
          {
            cc = cc + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";

          }
        }

      }
			Session["ErrorPosition"] = "Before DIVISION";
      // Division IDs gather in Wdivison with no group string. The merge turns them into a
      // BRANCHDIVISIONITEM filter on items.
      if (recsCr[i][0].ToString() == "DIVISION")
      {
        DataRow[] rows;
        rows = newDataTable.Select("GroupID = 'DIVISION'", "Name ASC");
        for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
          Wdivison = Wdivison + "\"" + rows[irow][2].ToString() + "\", ";
          int c = dvn.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            dvn = dvn + rows[irow][1].ToString() + ", ";

          }
          else
          {
            dvn = dvn + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";
          }
        }

      }
			Session["ErrorPosition"] = "Before DISTRIBUTOR";
      // Distributor IDs go to WOutletsof, which is shared with OUTLETSOF. The merge tests them
      // against PDistributor.DistributorID, or against OutletsOf once an OUTLETSOF pass has set
      // isOutletsOf.
      if (recsCr[i][0].ToString() == "DISTRIBUTOR")
      {
        DataRow[] rows;
        rows = newDataTable.Select("GroupID = 'DISTRIBUTOR'", "Name ASC");
        for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
          WOutletsof = WOutletsof + "\"" + rows[irow][2].ToString() + "\", ";
          int a = WDistList.IndexOf(_BrancID);
          if (a != 0)
          {
            WDistList = WDistList + "\"" + rows[irow][0].ToString() + "\", ";

          }
          int c = dis.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            dis = dis + rows[irow][1].ToString() + ", ";

          }
          else
          {
            dis = dis + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";

          }
        }

      }
			Session["ErrorPosition"] = "Before DISTRIBUTORGROUP";
      // Distributor group IDs become a PDistributor.DistributorGroupID condition.
      if (recsCr[i][0].ToString() == "DISTRIBUTORGROUP")
      {
        DataRow[] rows;
        rows = newDataTable.Select("GroupID = 'DISTRIBUTORGROUP'", "Name ASC");
        for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
          WDglist = WDglist + "\"" + rows[irow][2].ToString() + "\", ";
          int a = dwlist.IndexOf("DISTRIBUTORGROUP");
          if (a != 0)
          {
            dwlist = dwlist + "\"" + rows[irow][0].ToString() + "\", ";

          }
          int c = dwl.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            dwl = dwl + rows[irow][1].ToString() + ", ";

          }
          else
          {
            dwl = dwl + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";

          }
        }

      }
			Session["ErrorPosition"] = "Before DEFAULTDISTRIBUTOR";
      // Default-distributor IDs keep customers whose DefaultDistributorId is in the list.
      if (recsCr[i][0].ToString() == "DEFAULTDISTRIBUTOR")
      {
        WDefDist = "";
        DataRow[] rows;
        rows = newDataTable.Select("GroupID = 'DEFAULTDISTRIBUTOR'", "Name ASC");
        for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
          WDefDist = WDefDist + "\"" + rows[irow][2].ToString() + "\", ";
          int a = defdist.IndexOf("DEFAULTDISTRIBUTOR");
          if (a != 0)
          {
            defdist = defdist + "\"" + rows[irow][0].ToString() + "\", ";

          }
          int c = defD.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            defD = defD + rows[irow][1].ToString() + ", ";

          }
          else
          {
            defD = defD + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";

          }
        }

      }
			Session["ErrorPosition"] = "Before FIRMNAME";
      // Firm IDs keep customers whose GroupFirmId is in the list.
      if (recsCr[i][0].ToString() == "FIRMNAME")
      {
        Wfirm = "";
        DataRow[] rows;
        rows = newDataTable.Select("GroupID = 'FIRMNAME'", "Name ASC");
        for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
          Wfirm = Wfirm + "\"" + rows[irow][2].ToString() + "\", ";
          int a = fir.IndexOf("FIRMNAME");
          if (a != 0)
          {
            fir = fir + "\"" + rows[irow][0].ToString() + "\", ";

          }
          int c = firm.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            firm = firm + rows[irow][1].ToString() + ", ";

          }
          else
          {
            firm = firm + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";

          }
        }

      }
			Session["ErrorPosition"] = "Before SALESMAN";
      // Salesman IDs are collected without quotes, each followed by a comma, so 7 and 9 give 7,9,.
      // They become Session["UId"] for the ExecutiveId argument rather than an SQL condition.
      if (recsCr[i][0].ToString() == "SALESMAN")
      {
        
        DataRow[] rows;
        rows = newDataTable.Select("GroupID = 'SALESMAN'", "Name ASC");
        for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
          WFirmIds = WFirmIds + rows[irow][2].ToString() + ",";
          int a = wsl.IndexOf("SALESMAN");
          if (a != 0)
          {
            wsl = wsl + "\"" + rows[irow][0].ToString() + "\", ";

          }
          int c = sales.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            sales = sales + rows[irow][1].ToString() + ", ";

          }
          else
          {
            sales = sales + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";

          }
        }

      }
			Session["ErrorPosition"] = "Before PARTY";
      // Party IDs become a PCustomer.CustomerId condition.
      if (recsCr[i][0].ToString() == "PARTY")
      {
        DataRow[] rows;
        rows = newDataTable.Select("GroupID = 'PARTY'", "Name ASC");
        for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
          WParty = WParty + "\"" + rows[irow][2].ToString() + "\", ";
          int a = WPartyGroup.IndexOf("PARTY");
          if (a != 0)
          {
            WPartyGroup = WPartyGroup + "\"" + rows[irow][0].ToString() + "\", ";

          }
          int c = WADArea.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            WADArea = WADArea + rows[irow][1].ToString() + ", ";
          }
          else
          {
            WADArea = WADArea + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";

          }
        }

      }
			Session["ErrorPosition"] = "Before ITEM";
      // Item IDs become a PItem.itemid condition.
      if (recsCr[i][0].ToString() == "ITEM")
      {
        DataRow[] rows;
        rows = newDataTable.Select("GroupID = 'ITEM'", "Name ASC");
        for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
          Wid = Wid + "\"" + rows[irow][2].ToString() + "\", ";
          int a = WItemGroup.IndexOf("ITEM");
          if (a != 0)
          {
            WItemGroup = WItemGroup + "\"" + rows[irow][0].ToString() + "\", ";

          }
          int c = WItm.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            WItm = WItm + rows[irow][1].ToString() + ", ";

          }
          else
          {
            WItm = WItm + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";
          }
        }

      }
			Session["ErrorPosition"] = "Before OCTROIZONE";
      // OCTROIZONE follows the customer-grouping pattern and shares the summary string cg with
      // CUSTOMERGROUP.
      if (recsCr[i][0].ToString() == "OCTROIZONE")
      {
        WCustBranch = "";
        DataRow[] rows;
        rows = newDataTable.Select("GroupID = 'OCTROIZONE'", "Name ASC");
        for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
          WCustBranch = WCustBranch + "\"" + rows[irow][2].ToString() + "\", ";
          int a = CustomerWhere.IndexOf("OCTROIZONE");
          if (a != 0)
          {
            CustomerWhere = CustomerWhere + "\"" + rows[irow][0].ToString() + "\", ";

          }
          int c = cg.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            cg = cg + rows[irow][1].ToString() + ", ";

          }
          else
          {
            cg = cg + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";

          }
        }

      }
			Session["ErrorPosition"] = "Before MANAGER";
      // Manager IDs are gathered like salesman IDs and joined to them in Session["UId"] during the
      // merge.
      if (recsCr[i][0].ToString() == "MANAGER")
      {
       
        DataRow[] rows;
        rows = newDataTable.Select("GroupID = 'MANAGER'", "Name ASC");
        for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
          Wmanagerids = Wmanagerids + rows[irow][2].ToString() + ",";
          int a = wman.IndexOf("MANAGER");
          if (a != 0)
          {
            wman = wman + "\"" + rows[irow][0].ToString() + "\", ";

          }
          int c = wm.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            wm = wm + rows[irow][1].ToString() + ", ";

          }
          else
          {
            wm = wm + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";
          }
        }

      }
			Session["ErrorPosition"] = "Before UOM";
      // UOM IDs become a Pitem.ReportingUOMID condition.
      if (recsCr[i][0].ToString() == "UOM")
      {
        DataRow[] rows;
        rows = newDataTable.Select("GroupID = 'UOM'", "Name ASC");
        for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
          Wuom = Wuom + "\"" + rows[irow][2].ToString() + "\", ";
          int c = Wusm.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            Wusm = Wusm + rows[irow][1].ToString() + ", ";

          }
          else
          {
            Wusm = Wusm + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";

          }
        }

      }
      Session["ErrorPosition"] = "Before SURGEON";
      if (recsCr[i][0].ToString() == "SURGEON")
      {

        DataRow[] rows;
        rows = newDataTable.Select("GroupID = 'SURGEON'", "Name ASC");
        for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
          Wsurgeon = Wsurgeon + "\"" + rows[irow][2].ToString() + "\", ";
          int a = wsur.IndexOf("MANAGER");
          if (a != 0)
          {
            wsur = wsur + "\"" + rows[irow][0].ToString() + "\", ";

          }
          int c = wsurgeon.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            wsurgeon = wsurgeon + rows[irow][1].ToString() + ", ";

          }
          else
          {
            wsurgeon = wsurgeon + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";
          }
        }

      }
      Session["ErrorPosition"] = "Before DEALERCODE";
      // Dealer codes become a Pdistributor.ERPCODE condition.
      if (recsCr[i][0].ToString() == "DEALERCODE")
      {
        DataRow[] rows;
        rows = newDataTable.Select("GroupID = 'DEALERCODE'", "Name ASC");
				for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
          WInfo = WInfo + "\"" + rows[irow][2].ToString() + "\", ";
          int c = Info.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            Info = Info + rows[irow][1].ToString() + ", ";

          }
          else
          {
            Info = Info + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";

          }
        }

      }
      Session["ErrorPosition"] = "Before ITEMALIAS";
      // Item aliases become a Pitem.ItemAlias condition.
      if (recsCr[i][0].ToString() == "ITEMALIAS")
      {
        DataRow[] rows;
        rows = newDataTable.Select("GroupID = 'ITEMALIAS'", "Name ASC");
        for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
          WIAlias = WIAlias + "\"" + rows[irow][2].ToString() + "\", ";
          int c = Wrpd.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            Wrpd = Wrpd + rows[irow][1].ToString() + ", ";

          }
          else
          {
            Wrpd = Wrpd + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";

          }
        }

      }
	  Session["ErrorPosition"] = "Before YEAR";
      if (recsCr[i][0].ToString() == "YEAR")
      {
        DataRow[] rows;
        rows = newDataTable.Select("GroupID = 'YEAR'", "Name ASC");
        for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
          WYear = WYear + "\"" + rows[irow][2].ToString() + "\", ";
          int c = Wyr.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            Wyr = Wyr + rows[irow][1].ToString() + ", ";

          }
          else
          {
            Wyr = Wyr + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";

          }
        }

      }
      Session["ErrorPosition"] = "Before MONTH";
      if (recsCr[i][0].ToString() == "MONTH")
      {
        DataRow[] rows;
        rows = newDataTable.Select("GroupID = 'MONTH'", "Name ASC");
        for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
          WMonth = WMonth + "\"" + rows[irow][2].ToString() + "\", ";
          int c = Wmon.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            Wmon = Wmon + rows[irow][1].ToString() + ", ";

          }
          else
          {
            Wmon = Wmon + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";

          }
        }

      }
      Session["ErrorPosition"] = "Before DAY";
      if (recsCr[i][0].ToString() == "DAY")
      {
        DataRow[] rows;
        rows = newDataTable.Select("GroupID = 'DAY'", "Name ASC");
        for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
          WDay = WDay + "\"" + rows[irow][2].ToString() + "\", ";
          int c = Wdy.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            Wdy = Wdy + rows[irow][1].ToString() + ", ";

          }
          else
          {
            Wdy = Wdy + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";

          }
        }

      }
      Session["ErrorPosition"] = "Before COMPANYID";
      // Company IDs become a PITEM.COMPANYID condition.
      if (recsCr[i][0].ToString() == "COMPANYID")
          {
        
        DataRow[] rows;
        rows = newDataTable.Select("GroupID = 'COMPANYID'", "Name ASC");
        for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
          Wcompany = Wcompany + "\"" + rows[irow][2].ToString() + "\", ";
          int c = WCompanyName.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            WCompanyName = WCompanyName + rows[irow][1].ToString() + ", ";

          }
          else
          {
            WCompanyName = WCompanyName + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";

          }
        }
      }
      Session["ErrorPosition"] = "Before OUTLETSOF";
      if (recsCr[i][0].ToString() == "OUTLETSOF")
      {
        // Sets the flag that switches the distributor condition from DistributorID to OutletsOf;
        // its IDs go into the same lists as DISTRIBUTOR.
        isOutletsOf = true;
        DataRow[] rows;
        rows = newDataTable.Select("GroupID = 'OUTLETSOF'", "Name ASC");
        for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
        {
          _BrancID = rows[irow][1].ToString();
          _BrancID = _BrancID.Substring(0, _BrancID.IndexOf(":"));
          WOutletsof = WOutletsof + "\"" + rows[irow][2].ToString() + "\", ";
          int a = WDistList.IndexOf(_BrancID);
          if (a != 0)
          {
            WDistList = WDistList + "\"" + rows[irow][0].ToString() + "\", ";

          }
          int c = dis.IndexOf(_BrancID + ": ");
          if (c != 0)
          {
            dis = dis + rows[irow][1].ToString() + ", ";

          }
          else
          {
            dis = dis + rows[irow][1].ToString().Replace(_BrancID + ": ", "") + ", ";

          }
        }
      }

			Session["ErrorPosition"] = "Before ProductLevelSequence";
			// Product levels configured in ProductLevelSequence, other than ITEM, are handled
			// generically. Both scalar queries run on every pass, and when the count is 0 this
			// step is skipped.
			string levelcnt = genClass.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select count(*) from ProductLevelSequence ");
			if (levelcnt != "0")
			{
				string levelnames = genClass.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select SUBSTRING((SELECT LevelName + ',' FROM 	ProductLevelSequence where levelname <> 'ITEM' FOR XML PATH('')),0,4000)");
				if (levelnames != "")
				{
					// Drops the trailing comma and upper-cases the list, so 'Alpha,Beta,' becomes
					// 'ALPHA,BETA' and can be matched against the upper-case codes.
					levelnames = levelnames.Substring(0, levelnames.Length - 1).ToUpper();
					string[] lString = levelnames.Split(',');
					string levelDiv = "";

					if (Array.IndexOf(lString, recsCr[i][0].ToString()) >= 0)
					{
						DataRow[] rows;
						rows = newDataTable.Select("GroupID = '" + recsCr[i][0].ToString() + "'", "Name ASC");
						for (int irow = 0; irow <= rows.GetUpperBound(0); irow++)
						{
							// All rows of a pass share one GroupID, so the first row adds the
							// entry and later rows append to it; IDs 4 and 5 give "4","5".
							if (P.TryGetValue(rows[irow][0].ToString(), out Val))
							{
								K = P[rows[irow][0].ToString()];
								if (K.Trim() != "")
								{
									K = K + ",\"" + rows[irow][2].ToString() + "\"";
								}
								else
								{
									K = "\"" + rows[irow][2].ToString() + "\"";
								}
								P[rows[irow][0].ToString()] = K;
							}
							else
							{
								P.Add(rows[irow][0].ToString(), "\"" + rows[irow][2].ToString() + "\"");
							}

							levelDiv = rows[irow][1].ToString();
							levelDiv = levelDiv.Substring(0, levelDiv.IndexOf(":"));
							// Here absence is tested with a negative index, so the label is
							// written once and later names lose it, as in the summaries above.
							int a = strSelProductClass.IndexOf(" " + levelDiv + ": ");

							if (a < 0)
							{
								strSelProductClass = strSelProductClass + " " + rows[irow][1].ToString() + ",";
							}
							else
							{
								strSelProductClass = strSelProductClass + " " + rows[irow][1].ToString().Replace(levelDiv + ": ", "") + ",";
							}
						}
					}
				}
			}
			#region "Merge Strings According To Procedure Input"
      // Merge step, run at the end of every pass. Substring(1, n) reads the code back out of a
      // quoted group string; for example, "ROUTE", with n = 5 gives ROUTE. The 8- and 10-character
      // reads pick codes such as CUSTAREA and CUSTBRANCH.
      if (Rwhsle != "" && Rwhsle != "FILL")
      {
        rwshle1 = Rwhsle.Substring(1, 5);
      }
      if (CustomerWhere != "" && CustomerWhere != "FILL")
      {
        custbrn = CustomerWhere.Substring(1, 8);
      }
      if (Ddistributor != "" && Ddistributor != "FILL")
      {
        distirb = Ddistributor.Substring(1, 8);
      }
      if (CustomerWhere != "" && CustomerWhere != "FILL")
      {
        custbrn1 = CustomerWhere.Substring(1, 10);
      }
      if (Ddistributor != "" && Ddistributor != "FILL")
      {
        distirb1 = Ddistributor.Substring(1, 10);
      }
      if (Warea1 != "" && WAreaGroup != "FILL")
      {
        Warea1 = WAreaGroup.Substring(1, 8);
      }
      if (WCity1 != "" && WCityGroup != "FILL")
      {
        WCity1 = WCityGroup.Substring(1, 8);
      }
      if (WDistrictGroup != "" && WDistrictGroup != "FILL")
      {
        Wdistrict1 = WDistrictGroup.Substring(1, 8);
      }
      if (Wstate1 != "" && WStateGroup != "FILL")
      {
        Wstate1 = WStateGroup.Substring(1, 8);
      }
      if (Wcountry1 != "" && WCountryGroup != "FILL")
      {
        Wcountry1 = WCountryGroup.Substring(1, 8);
      }
      if (Wsubzone1 != "" && WSubzoneGroup != "FILL")
      {
        Wsubzone1 = WSubzoneGroup.Substring(1, 8);
      }
      if (Wzone1 != "" && WZoneGroup != "FILL")
      {
        Wzone1 = WZoneGroup.Substring(1, 8);
      }
      if (DefDist1 != "" && defdist != "FILL")
      {
        DefDist1 = defdist.Substring(1, 8);
      }
      if (wgl1 != "" && fir != "FILL")
      {
         wgl1 = fir.Substring(1, 8);
      }
      // A division choice filters items through BRANCHDIVISIONITEM. When Wwhere also holds
      // item-classification codes, it adds an ItemDetails.SubGroupId condition as well. Lists lose
      // their trailing separator through Substring(0, Length - 2), so "3", "8", becomes "3", "8".
      if (Wdivison != "" && Wdivison != "FILL")
      {
        W = " and PItem.ItemId in (select itemid from ItemDetails where ";
				if (Wwhere != "")
				{
					W = W + " ItemDetails.SubGroupId in (" + Witem.Substring(0, Witem.ToString().Length - 2) + ")) and ITemid in (select itemid from BRANCHDIVISIONITEM where  BRANCHDIVISIONITEM.DivisionId in (" + Wdivison.Substring(0, Wdivison.ToString().Length - 2) + "))";
					Wdivison = "FILL";
				}
				else
				{
					W = " and PItem.ItemId in (select itemid from BRANCHDIVISIONITEM where BRANCHDIVISIONITEM.DivisionId in (" + Wdivison.Substring(0, Wdivison.ToString().Length - 2) + "))";
					Wdivison = "FILL";
				}
      }
      else if (Wwhere != "" && Wwhere != "FILL")
      {
        // Without a division, item-classification IDs alone restrict PItem.ItemId through
        // ItemDetails.SubGroupId. Wwhere is then marked FILL so later passes don't repeat the
        // condition.
        W = W + " and PItem.ItemId in (select itemid from ItemDetails where ";
        W = W + " ItemDetails.SubGroupId in (" + Witem.Substring(0, Witem.ToString().Length - 2) + "))";
        Wwhere = "FILL";
      }
      if (custbrn == "CUSTAREA" && CustomerWhere != "FILL")
      {
        CustomerWhere = CustomerWhere.Remove(1, 4);
        if (CustomerWhere != "")
        {
          WCustomer = WCustomer + " and PCustomer.CustomerId in (select CustomerId from CustomerDetails Where ";
          WCustomer = WCustomer + " CustomerDetails.SubGroupId in (" + WCustBranch.Substring(0, WCustBranch.ToString().Length - 2) + "))";
          CustomerWhere = "FILL";
        }
      }
      // ROUTE IDs restrict PCustomer.RouteId.
      if (rwshle1 == "ROUTE" && Rwhsle != "FILL")
      {
        Rwhsle = Rwhsle.Remove(1, 4);
        if (Rwhsle != "")
        { 
          WCustomer = WCustomer + " and PCustomer.RouteId in (" + Wroute.Substring(0, Wroute.ToString().Length - 2) + ")";
         Rwhsle = "FILL";
        }
      }
      // DISTBRANCH IDs restrict PDistributor.BranchId.
      if (distirb1 != "" && distirb1.Substring(0, 10) == "DISTBRANCH" && Ddistributor != "FILL")
      {
        if (Ddistributor != "")
        {
          WDistributor = WDistributor + " and PDistributor.BranchId in (" + WDistBranch.Substring(0, WDistBranch.ToString().Length - 2) + ")";
          Ddistributor = "FILL";
        }
      }
      // CUSTBRANCH restricts PCustomer.BranchId. Any other customer grouping still pending keeps
      // customers whose CustomerDetails.SubGroupId is in WCustBranch.
      if (custbrn1 != "" && custbrn1.Substring(0, 10) == "CUSTBRANCH" && CustomerWhere != "FILL")
      {
        if (CustomerWhere != "")
        {
          WCustomer = WCustomer + " and PCustomer.BranchId in (" + WCustBranch.Substring(0, WCustBranch.ToString().Length - 2) + ")";
          CustomerWhere = "FILL";
        }
      }
      else if (CustomerWhere != "" && CustomerWhere != "FILL")
      {
        WCustomer = WCustomer + " and PCustomer.CustomerId in (select CustomerId from CustomerDetails Where ";
        WCustomer = WCustomer + " CustomerDetails.SubGroupId in (" + WCustBranch.Substring(0, WCustBranch.ToString().Length - 2) + "))";
        CustomerWhere = "FILL";
      }
      // Default-distributor choices keep customers whose DefaultDistributorId is in the list.
      if (DefDist1 == "DEFAULTDISTRIBUTOR" && defdist != "FILL")
      {
        defdist = defdist.Remove(1, 4);
        if (defdist != "")
        {
          WDefDistWhere = WDefDistWhere + " and PCustomer.CustomerId in ( select CustomerId from PCustomer where DefaultDistributorId in (" + WDefDist.Substring(0, WDefDist.ToString().Length - 2) + "))";
          defdist = "FILL";
        }
      }
      else if (defdist != "" && defdist != "FILL")
      {
        WDefDistWhere = WDefDistWhere + " and PCustomer.CustomerId in ( select CustomerId from PCustomer where DefaultDistributorId in (" + WDefDist.Substring(0, WDefDist.ToString().Length - 2) + "))";
        defdist = "FILL";
      }
      // Firm choices keep customers whose GroupFirmId is in the list.
      if (wgl1 == "FIRMNAME" && fir != "FILL")
      {
        fir = fir.Remove(1, 4);
        if (fir != "")
        {
          WFirmWhere = WFirmWhere + " and PCustomer.CustomerId in ( select CustomerId from PCustomer where GroupFirmId in (" + Wfirm.Substring(0, Wfirm.ToString().Length - 2) + "))";
          fir = "FILL";
        }
      }
      else if (fir != "" && fir != "FILL")
      {
        WFirmWhere = WFirmWhere + " and PCustomer.CustomerId in ( select CustomerId from PCustomer where GroupFirmId in (" + Wfirm.Substring(0, Wfirm.ToString().Length - 2) + "))";
        fir = "FILL";
      }
       
      // DISTAREA restricts PDistributor.AreaId. Otherwise, pending distributor groupings produce a
      // DistributorDetails condition on GroupId and SubGroupId.
      if (distirb == "DISTAREA" && Ddistributor != "FILL")
      {
        Ddistributor = Ddistributor.Remove(1, 4);
        if (Ddistributor != "" && Ddistributor != "FILL")
        {
          WDistributor = WDistributor + " and PDistributor.AreaId in (" + WDistBranch.Substring(0, WDistBranch.ToString().Length - 2) + ")";
          Ddistributor = "FILL";
        }
      }
      else if (Ddistributor != "" && Ddistributor != "FILL" && Ddistributor != "" && Ddistributor != "FILL")
      {
        WDistributor = WDistributor + " DistributorDetails.GroupId in ("
										+ Ddistributor.Substring(0, Ddistributor.ToString().Length - 2) + ")"
										+ " and DistributorDetails.SubGroupId in ("
                        + WDistBranch.Substring(0, WDistBranch.ToString().Length - 2) + "))";
      
        Ddistributor = "FILL";
      }
       

      // AREA filters customers through vw_CustomerAreaTree using the expanded Warea list, so
      // customers in any area below a chosen one are included.
      if (Warea1 == "AREA" && WAreaGroup != "FILL")
      {
        WAreaGroup = WAreaGroup.Remove(1, 4);
        if (WAreaGroup != "" && WAreaGroup != "FILL")
        {
          WAreaWhere = WAreaWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where AREAID in (" + Warea.Substring(0, Warea.ToString().Length - 2) + "))";
          WAreaGroup = "FILL";
        }
      }
      else if (WAreaGroup != "" && WAreaGroup != "FILL")
      {
        WAreaWhere = WAreaWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where AREAID in (" + Warea.Substring(0, Warea.ToString().Length - 2) + "))";
        WAreaGroup = "FILL";
      }
      // City, district, state, country, subzone and zone choices each filter customers through the
      // matching ID column of vw_CustomerAreaTree.
      if (WCity1 == "CITY" && WCityGroup != "FILL")
      {
        WCityGroup = WCityGroup.Remove(1, 4);
        if (WCityGroup != "" && WCityGroup != "FILL")
        {
          WCityWhere = WCityWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where CITYID in (" + WCityGroup.Substring(0, WCityGroup.ToString().Length - 2) + "))";
          WCityGroup = "FILL";
        }
      }
      else if (WCityGroup != "" && WCityGroup != "FILL")
      {
        WCityWhere = WCityWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where CITYID in (" + WCity.Substring(0, WCity.ToString().Length - 2) + "))";
        WCityGroup = "FILL";
      }
      if (Wdistrict1 == "DISTRICT" && WDistrictGroup != "FILL")
      {
        WDistrictGroup = WDistrictGroup.Remove(1, 4);
        if (WDistrictGroup != "" && WDistrictGroup != "FILL")
        {
          WDistrictWhere = WDistrictWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where DISTRICTID in (" + Wdistrict.Substring(0, Wdistrict.ToString().Length - 2) + "))";
          WDistrictGroup = "FILL";
        }
      }
      else if (WDistrictGroup != "" && WDistrictGroup != "FILL")
      {
        WDistrictWhere = WDistrictWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where DISTRICTID in (" + Wdistrict.Substring(0, Wdistrict.ToString().Length - 2) + "))";
        WDistrictGroup = "FILL";
      }
      if (Wstate1 == "STATE" && WStateGroup != "FILL")
      {
        WStateGroup = WStateGroup.Remove(1, 4);
        if (WStateGroup != "" && WStateGroup != "FILL")
        {
          WStateWhere = WStateWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where STATEID in (" + Wstate.Substring(0, Wstate.ToString().Length - 2) + "))";
          WStateGroup = "FILL";
        }
      }
      else if (WStateGroup != "" && WStateGroup != "FILL")
      {
        WStateWhere = WStateWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where STATEID in (" + Wstate.Substring(0, Wstate.ToString().Length - 2) + "))";
        WStateGroup = "FILL";
      }
      if (Wcountry1 == "COUNTRY" && WCountryGroup != "FILL")
      {
        WCountryGroup = WCountryGroup.Remove(1, 4);
        if (WCountryGroup != "" && WCountryGroup != "FILL")
        {
          WCountryWhere = WCountryWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where COUNTRYID in (" + Wcountry.Substring(0, Wcountry.ToString().Length - 2) + "))";
          WCountryGroup = "FILL";
        }
      }
      else if (WCountryGroup != "" && WCountryGroup != "FILL")
      {
        WCountryWhere = WCountryWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where COUNTRYID in (" + Wcountry.Substring(0, Wcountry.ToString().Length - 2) + "))";
        WCountryGroup = "FILL";
      }
      if (Wsubzone1 == "SUBZONE" && WSubzoneGroup != "FILL")
      {
        WSubzoneGroup = WSubzoneGroup.Remove(1, 4);
        if (WSubzoneGroup != "" && WSubzoneGroup != "FILL")
        {
          WSubzoneWhere = WSubzoneWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where SUBZONEID in (" + Wsubzone.Substring(0, Wsubzone.ToString().Length - 2) + "))";
          WSubzoneGroup = "FILL";
        }
      }
      else if (WSubzoneGroup != "" && WSubzoneGroup != "FILL")
      {
        WSubzoneWhere = WSubzoneWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where SUBZONEID in (" + Wsubzone.Substring(0, Wsubzone.ToString().Length - 2) + "))";
        WSubzoneGroup = "FILL";
      }
      if (Wzone1 == "ZONE" && WZoneGroup != "FILL")
      {
        WZoneGroup = WZoneGroup.Remove(1, 4);
        if (WZoneGroup != "" && WZoneGroup != "FILL")
        {
          WZoneWhere = WZoneWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where ZONEID in (" + Wzone.Substring(0, Wzone.ToString().Length - 2) + "))";
          WZoneGroup = "FILL";
        }
      }
      else if (WZoneGroup != "" && WZoneGroup != "FILL")
      {
        WZoneWhere = WZoneWhere + " and PCustomer.CustomerId in ( select CustomerId from vw_CustomerAreaTree where ZONEID in (" + Wzone.Substring(0, Wzone.ToString().Length - 2) + "))";
        WZoneGroup = "FILL";
      }
      // Item choices restrict PItem.itemid directly.
      if (Wid != "" && Wid != "FILL")
      {
        WItemWhere = " and PItem.itemid in (" + Wid.Substring(0, Wid.ToString().Length - 2) + ")";
        Wid = "FILL";
      }
      // Distributor IDs are tested against OutletsOf when any OUTLETSOF pass has run so far, and
      // against DistributorID otherwise.
      if (WDistList != "" && WDistList != "FILL")
      {
        if (isOutletsOf)
        {
          WOutlets = " and PDistributor.OutletsOf in (" + WOutletsof.Substring(0, WOutletsof.ToString().Length - 2) + ")";
        }
        else
        {
          WOutlets = " and PDistributor.DistributorID in (" + WOutletsof.Substring(0, WOutletsof.ToString().Length - 2) + ")";
        }
        WDistList = "FILL";
      }
      // Distributor groups restrict PDistributor.DistributorGroupID.
      if (dwlist != "" && dwlist != "FILL")
      {
        WDistOf = " and PDistributor.DistributorGroupID in (" + WDglist.Substring(0, WDglist.ToString().Length - 2) + ")";
        dwlist = "FILL";
      }
      // Party choices restrict PCustomer.CustomerId directly.
      if (WParty != "" && WParty != "FILL")
      {
        wpv = " and PCustomer.CustomerId in (" + WParty.Substring(0, WParty.ToString().Length - 2) + ")";
        WParty = "FILL";
      }
      // Drops the trailing comma and stores the salesman IDs for the ExecutiveId argument, so 7,9,
      // becomes 7,9.
      if (wsl != "" && wsl != "FILL")
      {
        WFirmIds = WFirmIds.Substring(0, WFirmIds.Length - 1);
        Session["UId"] = WFirmIds;
        wsl = "FILL";
      }
      // Manager IDs are joined to any salesman IDs with a comma; salesman 7 and manager 12 give
      // 7,12.
      if (wman != "" && wman != "FILL")
      {
        if(WFirmIds.Length>0)
        {WFirmIds = WFirmIds + "," + Wmanagerids.Substring(0, Wmanagerids.Length - 1);}
						else
						{WFirmIds = Wmanagerids.Substring(0, Wmanagerids.Length - 1);}
        Session["UId"] = WFirmIds;
        wman = "FILL";
      }
      // Trim removes the trailing space, so cutting one more character removes the comma: "1",
      // "2", with its trailing space becomes "1", "2".
      if (Wuom != "")
      {
        Wuom = Wuom.Trim();
        strWNOO = " and Pitem.ReportingUOMID in(" + Wuom.Substring(0, Wuom.Length - 1) + ")";
      }
      if (WInfo != "")
      {
        WInfo = WInfo.Trim();
        wdd = " and Pdistributor.ERPCODE in(" + WInfo.Substring(0, WInfo.Length - 1) + ")";
      }
      if (WIAlias != "")
      {
        WIAlias = WIAlias.Trim();
        gia = " and Pitem.ItemAlias in(" + WIAlias.Substring(0, WIAlias.Length - 1) + ")";
      }
			// Company IDs are added to W with the same trim-and-cut step.
			if (Wcompany != "")
			{
				Wcompany = Wcompany.Trim();
				W = W + " and PITEM.COMPANYID in (" + Wcompany.Substring(0, Wcompany.Length - 1) + ")";
			}
			// P holds at most the current pass's code, so at most one clause is built. The column
			// name is the code plus ID; code ALPHA with IDs 4 and 5 gives and Pitem.ALPHAID
			// in("4","5").
			if (P.Count > 0)
			{
				foreach (KeyValuePair<string, string> entry in P)
				{
					Union = " and Pitem." + entry.Key + "ID in(" + entry.Value + ")";
				}
			}
      // Appends this pass's conditions to the running result. The fragments listed below are then
      // emptied so the next pass doesn't add them again.
      WCustomer = WCustomer + W + WOutlets + WItemWhere + wpv + WDistributor + WDefDistWhere + WDistOf + WAreaWhere + WCityWhere + WCountryWhere + WStateWhere + WSubzoneWhere + WZoneWhere + WDistrictWhere + WFirmWhere + Whierarchy + strWNOO + Wcategory + Union + wdd + gia + wItemId;
      W = "";
      WOutlets = "";
      WItemWhere = "";
      wpv = "";
      WDistributor = "";
      WDefDistWhere = "";
      WDistOf = "";
      WAreaWhere = "";
      WCityWhere = "";
      WCountryWhere = "";
      WStateWhere = "";
      WSubzoneWhere = "";
      WZoneWhere = WDistrictWhere ?? "";
      #endregion
    }

    #endregion
    // Summary of every chosen name across all codes, joined by spaces, trimmed and kept in
    // Session["Criteria"].
    string w = ditm + " " + ditg + " " + ditmer + " " + ditmers + " " + ditmerstr + " " + ditmert + " " + cb + " " + cg + " " + cc + " " + dvn + " " + ddb + " " + Whr + " " + cam + " " + cltv + " " + WcClass + " " + WcSubClass + " " + dis + " " + dwl + "  " + WItm + " " + WADArea + " " + sales + " " + WcArea + " " + Wsa + " " + Wrhr + " " + Wdtt + " " + Wsaa + " " + WsaArea + " " + wm + " " + firm + " " + Wusm + " " + strSelProductClass + " " + Info + "  " + Wrpd + " " + ditmerstrs + " " + Wyr + " " + Wmon + " " + Wdy + " " + WCompanyName;
    Session["Criteria"] = w.Trim();

    // Returns the combined conditions, or an empty string when grpList has no rows.
    return WCustomer;
  }

  /// <summary>
  /// Looks up the Parameter of each chosen grouping in lstRows order and joins the values, each
  /// followed by a comma. The chosen names, each preceded by a space, go to Session["GetRows"]. A
  /// name matching several ReportControlMaster rows adds each Parameter, and a name matching none
  /// adds nothing. A failure inside the loop is logged and leaves the result empty.
  /// </summary>
  private string getRows()
  {
    StringBuilder strdata = new StringBuilder();
    string strMData = "";

    try
    {
      conn.Open();
      StringBuilder selItems = new StringBuilder();
      foreach (ListItem lst in lstRows.Items)
      {
        selItems.Append(" ").Append(lst.Text);
				string strQuery = "select Parameter from ReportControlMaster where ControlName =?";
				OdbcCommand SelCmd = new OdbcCommand(strQuery, conn);
				SelCmd.Parameters.Add(new OdbcParameter("ControlName", OdbcType.VarChar)).Value = lst.Text;

				// One reader per item; it is closed before the next command runs on the same
				// connection.
				OdbcDataReader dr = SelCmd.ExecuteReader();

        while (dr.Read())
        {
          strdata.Append(dr["Parameter"].ToString()).Append(",");
        }
        dr.Close();
      }
      string strInpForLabel = selItems.ToString();
      strMData = strdata.ToString();
      Session["GetRows"] = strInpForLabel;
      conn.Close();


      if (strMData.Length > 0)
      {
        if (strMData.EndsWith(","))
        {
          strMData.Remove(strMData.Length - 1, 1);
        }
      }
    }
    catch (Exception exc)
    {
     exp.WriteToLog("ReportTransaction.aspx.cs:In getRows() Function", exc.ToString());
    }
    finally
    {
      if (conn.State == ConnectionState.Open)
      {
        conn.Close();
      }
    }
    return strMData.ToString();
  }
  /// <summary>
  /// Switches the value picker to match the chosen criterion. AREA and DISTAREA use the area box
  /// and link; all other codes use the ddlValue list, rebound from the Session tables cached by
  /// Page_Load. Every data source must expose Name and Id columns, which are the fields bound at
  /// the end.
  /// </summary>
  protected void ddlCriteria_SelectedIndexChanged(object sender, EventArgs e)
  {
    if (isAccessDenied)
    {
        return;
    }
    if((ddlCriteria.SelectedValue == "AREA") || (ddlCriteria.SelectedValue == "DISTAREA"))
    {
   
        ddlValue.Visible = false;
        lblValue.Visible=false;
        txtAreaName.Visible = true;
        MyLnkButton.Visible = true;
        

    }
    else
    {  
        ddlValue.Visible = true;
        lblValue.Visible = true;
        txtAreaName.Visible = false;
        MyLnkButton.Visible = false;
    }
    ddlValue.Items.Clear();
    dt = (DataTable)Session["table"];
    dtUsermst = (DataTable)Session["UserMst"];
    DataView DVR = new DataView(dtUsermst);
    dtUserDiv = (DataTable)Session["UserDiv"];
    DataView DV = new DataView(dtUserDiv);

    dtDistributorERPCode = (DataTable)Session["dtDistERPCode"];
    dtDistGroup = (DataTable)Session["DistGroup"];
    DataView dtd = new DataView(dt);
    DataView DVD = new DataView(dtDistGroup);
    dtItem = (DataTable)Session["ItemMst"];
    DataView dtv = new DataView(dtItem);
    dtUserCust = (DataTable)Session["UserCust"];
    DataView cdv = new DataView(dtUserCust);
    dtUOM = (DataTable)Session["dtUOM"];
    dtCustomermst = (DataTable)Session["CustomerMst"];
    DataView ct = new DataView(dtCustomermst);
    dtProductHierarchy = (DataTable)Session["dtProductHierarchy"];
    DataView phr = new DataView(dtProductHierarchy);
    dtItemAlias = (DataTable)Session["dtItemAlias"];
    dtItemERPCode = (DataTable)Session["dtItemERPCode"];
    dtDistBranch = (DataTable)Session["DistBranch"];
    dtDefaultDist = (DataTable)Session["DefaultDist"];
    DataView DefaultDistView = new DataView(dtDefaultDist);
    dtState = (DataTable)Session["State"];
    if (ddlCriteria.SelectedValue.ToString() == "DISTRIBUTOR" || ddlCriteria.SelectedValue.ToString()=="OUTLETSOF")
    {
      // Distributor and outlets-of choices both list the default-distributor table, sorted by
      // name.
      DefaultDistView.Sort = "Name";
      ddlValue.DataSource = DefaultDistView; 
    }
    else if (ddlCriteria.SelectedValue.ToString() == "DISTRIBUTORGROUP")
    {
      DVD.Sort = "Name";
      ddlValue.DataSource = DVD;
    }
    else if (ddlCriteria.SelectedValue.ToString() == "ITEM")
    {
      dtv.Sort = "Name";
      ddlValue.DataSource = dtv;
    }
    else if (ddlCriteria.SelectedValue.ToString() == "UOM")
    {
      ddlValue.DataSource = dtUOM;
      Session["ErrorPosition"] = "After Inside IF UOM";
    }
    else if (ddlCriteria.SelectedValue.ToString() == "DEALERCODE")
    {
      ddlValue.DataSource = dtDistributorERPCode;
      Session["ErrorPosition"] = "After Inside IF DEALERCODE";
    }
    else if (ddlCriteria.SelectedValue.ToString() == "SKUCODE")
    {
      ddlValue.DataSource = dtItemERPCode;
      Session["ErrorPosition"] = "After Inside IF SKUCODE";
    }
    else if (ddlCriteria.SelectedValue.ToString() == "ITEMALIAS")
    {
      ddlValue.DataSource = dtItemAlias;
      Session["ErrorPosition"] = "After Inside IF ITEMALIAS";
    }
    else if (ddlCriteria.SelectedValue.ToString() == "DISTBRANCH" | ddlCriteria.SelectedValue.ToString() == "BRANCH")
    {
      ddlValue.DataSource = dtDistBranch;
      Session["ErrorPosition"] = "After Inside IF DISTBRANCH";
    }
    else if (ddlCriteria.SelectedValue.ToString() == "PARTY")
    {
      Session["ErrorPosition"] = "Before DataSource IF PARTY";
      ddlValue.DataSource = ct;
      Session["ErrorPosition"] = "After Inside IF PARTY";
    }
    else if (ddlCriteria.SelectedValue.ToString() == "ZONE")
    {
      Session["ErrorPosition"] = "Before DataSource IF ZONE";
      ddlValue.DataSource = dtZone;
      Session["ErrorPosition"] = "After Inside IF ZONE";
    }
    else if (ddlCriteria.SelectedValue.ToString() == "STATE")
    {
      Session["ErrorPosition"] = "Before DataSource IF STATE";
      ddlValue.DataSource = dtState;
      Session["ErrorPosition"] = "After Inside IF STATE";
    }
    else if (ddlCriteria.SelectedValue.ToString() == "SALESMAN")
    {
      Session["ErrorPosition"] = "Before Sort IF SALESMAN";
      DVR.Sort = "Name";
      Session["ErrorPosition"] = "Before RowFilter IF SALESMAN";
      // Salesmen are the UserMst rows whose Type is 2, sorted by name.
      DVR.RowFilter = "Type=2";
      Session["ErrorPosition"] = "Before DataSource IF SALESMAN";
      ddlValue.DataSource = DVR;
      Session["ErrorPosition"] = "After Inside IF SALESMAN";
    }
    else 
    {
      string strCriteriaValue = ddlCriteria.SelectedValue.ToString();
      // Item classifications show the Session["table"] rows whose groupid equals the chosen code.
      if (strCriteriaValue == "FLAVOUR" || strCriteriaValue == "ITEMGROUP" || strCriteriaValue == "BRAND" || strCriteriaValue == "ITEMTYPE" || strCriteriaValue == "ITEMCLASS" || strCriteriaValue == "ITEMSIZE")
      {
        Session["ErrorPosition"] = "Before Sort IF Else";
        dtd.Sort = "Name";
        Session["ErrorPosition"] = "Before RowFilter IF Else";
        dtd.RowFilter = "groupid='" + ddlCriteria.SelectedValue.ToString() + "'";
        Session["ErrorPosition"] = "Before DataSource IF Else";
        ddlValue.DataSource = dtd;
        Session["ErrorPosition"] = "Before Inside IF Else";
      }
      // Customer groupings show the UserCust rows whose groupid equals the chosen code.
      if (strCriteriaValue == "CUSTOMERCLASS" || strCriteriaValue == "CUSTOMERCLASS2" || strCriteriaValue == "CUSTOMERGROUP" || strCriteriaValue == "LICENCETYPE" || strCriteriaValue == "OCTROIZONE" || strCriteriaValue == "BRANCH")
      {
        Session["ErrorPosition"] = "Before Sort IF Else";
        cdv.Sort = "Name";
        Session["ErrorPosition"] = "Before RowFilter IF Else";
        cdv.RowFilter = "groupid='" + ddlCriteria.SelectedValue.ToString() + "'";
        Session["ErrorPosition"] = "Before DataSource IF Else";
        ddlValue.DataSource = cdv;
        Session["ErrorPosition"] = "Before Inside IF Else";
      }
      if (strCriteriaValue == "DIVISION")
      {
        Session["ErrorPosition"] = "Before Sort IF Else";
        DV.Sort = "Name";
        Session["ErrorPosition"] = "Before RowFilter IF Else";
        DV.RowFilter = "groupid='" + ddlCriteria.SelectedValue.ToString() + "'";
        Session["ErrorPosition"] = "Before DataSource IF Else";
        ddlValue.DataSource = DV;
        Session["ErrorPosition"] = "Before Inside IF Else";
      }
      // Checked last, so a configured product level overrides any source chosen above for the same
      // code.
      string levelnames = genClass.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select SUBSTRING((SELECT LevelName + ',' FROM ProductLevelSequence where levelname <> 'ITEM' FOR XML PATH('')),0,4000)");
      if (levelnames.Length > 0)
      {
        levelnames = levelnames.Substring(0, levelnames.Length - 1).ToUpper();
        string[] lString = levelnames.Split(',');
        if (Array.IndexOf(lString, ddlCriteria.SelectedValue.ToString()) >= 0)
        {
          Session["ErrorPosition"] = "Before Sort IF Else";
          phr.Sort = "Name";
          Session["ErrorPosition"] = "Before RowFilter IF Else";
          phr.RowFilter = "groupid='" + ddlCriteria.SelectedValue.ToString() + "'";
          Session["ErrorPosition"] = "Before DataSource IF Else";
          ddlValue.DataSource = phr;
          Session["ErrorPosition"] = "Before Inside IF Else";
        }
      }
    }
    ddlValue.DataTextField = "Name";
    ddlValue.DataValueField = "Id";
    ddlValue.DataBind();
    // The placeholder goes back to index 0 after binding, which keeps the rule that index 0 is
    // never a value.
    ddlValue.Items.Insert(0, "Select Value");
   
  }
   /// <summary>
   /// Adds the current choice to lstValue and as a row of Session["grpList"]. AREA and DISTAREA
   /// take the name from txtAreaName and the id from txtAreaID, and a name already present as a key
   /// is ignored. Other codes need real selections in both lists and text that is not yet in
   /// lstValue.
   /// </summary>
   protected void btnAddCriteria_Click(object sender, EventArgs e)
  {
    if (isAccessDenied)
    {
        return;
    }
    if ((ddlCriteria.SelectedValue.ToString() == "AREA") || (ddlCriteria.SelectedValue.ToString() == "DISTAREA"))
    {

        if (areaViewId == "")
        {
            dataTable = (DataTable)Session["grpList"];
            // Contains searches the Name primary key, so the same area text is never added twice;
            // Rows.Add would throw ConstraintException on a duplicate.
            if (!dataTable.Rows.Contains(ddlCriteria.SelectedItem.Text.ToString() + ":  " + txtAreaName.Text))
            {
                lstValue.Items.Add(ddlCriteria.SelectedItem.Text.ToString() + ":  " + txtAreaName.Text);

                DataRow dr = dataTable.NewRow();
                dr["GroupID"] = ddlCriteria.SelectedValue.ToString();
                dr["Name"] = ddlCriteria.SelectedItem.Text.ToString() + ":  " + txtAreaName.Text;
                areaViewId = txtAreaID.Text;
                dr["id"] = areaViewId;
                dataTable.Rows.Add(dr);
                Session["grpList"] = dataTable;
            }
        }
        return;
    }



    if (ddlCriteria.SelectedIndex > 0 && ddlValue.SelectedIndex > 0 && lstValue.Items.FindByText(ddlCriteria.SelectedItem.Text.ToString() + ":  " + ddlValue.SelectedItem.Text.ToString()) == null)
    {
      // The list item carries the value id, which btnRemoveCriteria_Click uses to find the grpList
      // rows to delete.
      lstValue.Items.Add(new ListItem(ddlCriteria.SelectedItem.Text.ToString() + ":  " + ddlValue.SelectedItem.Text.ToString(), ddlValue.SelectedValue.ToString()));
    dataTable = (DataTable)Session["grpList"];
    DataRow dr1 = dataTable.NewRow();
    dr1["GroupID"] = ddlCriteria.SelectedValue.ToString();
    dr1["Name"] = ddlCriteria.SelectedItem.Text.ToString() + ":  " + ddlValue.SelectedItem.Text.ToString();
    dr1["id"] = ddlValue.SelectedValue.ToString();
    dataTable.Rows.Add(dr1);
    Session["grpList"] = dataTable;
    }
  }
  /// <summary>
  /// Removes the selected criterion. A first pass over every listed item resolves its code from the
  /// label before ':  '. For AREA or DISTAREA with an item selected, grpList rows whose Name equals
  /// the selected text are removed. The selected item is then deleted from grpList by ID and from
  /// lstValue.
  /// </summary>
  protected void btnRemoveCriteria_Click(object sender, EventArgs e)
  {
    if (isAccessDenied)
    {
        return;
    }
    string crtName = string.Empty;
    string rValue = string.Empty;
    string rCrt = string.Empty;
		int a=0;
    dataTable = (DataTable)Session["grpList"];
    conn.Open();
    for (int i = 0; i < lstValue.Items.Count; i++)
    {
      // The label is the text before the two-space separator. An item without that separator makes
      // IndexOf return -1, and Substring then throws.
      crtName = lstValue.Items[i].Text.Substring(0, lstValue.Items[i].Text.IndexOf(":  "));
      string strControlQuery = "select ControlId from ReportControlMaster where ControlName= ?";
      OdbcCommand cmd = new OdbcCommand(strControlQuery, conn);
      cmd.CommandTimeout = 0;
      cmd.Parameters.Add(new OdbcParameter("ControlName", OdbcType.VarChar)).Value = crtName;
      object exeScl = cmd.ExecuteScalar();
      if (exeScl != null && exeScl != DBNull.Value)
      {
        rCrt = exeScl.ToString();
      }
			if ((rCrt == "AREA" || rCrt == "DISTAREA") && lstValue.SelectedIndex != -1)
			{
				a = lstValue.SelectedIndex;
				rValue = lstValue.Items[a].ToString();
				if (dataTable.Rows.Contains(rValue))
				{
					DataRow[] row = dataTable.Select("Name='" + rValue + "'");
					foreach (DataRow rows in row)
					{
						dataTable.Rows.Remove(rows);
						dataTable.AcceptChanges();
						Session["grpList"] = dataTable;
					}
				}
			}
    }
    if (lstValue.SelectedIndex != -1)
    {
      dataTable = (DataTable)Session["grpList"];
      DataRow[] row = dataTable.Select("ID = '" + lstValue.SelectedValue.ToString() + "' ");
      foreach (DataRow rows in row)
      {
        // Delete marks the rows and AcceptChanges then removes them, so the Session table no
        // longer holds them.
        rows.Delete();
      }
      dataTable.AcceptChanges();
      Session["grpList"] = dataTable;
      lstValue.Items.RemoveAt(lstValue.SelectedIndex);
    }
  }
  /// <summary>
  /// Moves the selected grouping down through Report.reorderList. The order of lstRows is the
  /// row-group order that getRows sends to the procedure.
  /// </summary>
  protected void btnRowDown_Click(object sender, EventArgs e)
  {
    if (isAccessDenied)
    {
        return;
    }
    Move.reorderList(lstRows, false);

  }
  /// <summary>
  /// Moves the selected grouping up through Report.reorderList; like moving down, this changes the
  /// row-group order passed to the procedure.
  /// </summary>
  protected void btnRowsUP_Click(object sender, EventArgs e)
  {
    if (isAccessDenied)
    {
        return;
    }
    Move.reorderList(lstRows, true);
  }
	/// <summary>
	/// Returns the form to its starting state and rebuilds lstGroup from reportcontrolmaster.
	/// Clearing lstRows means Generate will ask for a grouping again. The date boxes are emptied
	/// and disabled until a period option or N Days fills them.
	/// </summary>
	protected void btnReset_Click(object sender, EventArgs e)
	{
		if (isAccessDenied)
		{
			return;
		}
		lstGroup.SelectedIndex = -1;
		ddlCriteria.SelectedIndex = -1;
		ddlValue.Items.Clear();
		ddlValue.Items.Insert(0, "Select Value");
		lstRows.Items.Clear();
		lstValue.Items.Clear();
		cmbOption.SelectedIndex = 0;
		chkMonthwiseSplit.Checked = false;
		chkDispatchDate.Checked = true;
		txtFromDate.Text = "";
		txtToDate.Text = "";
		txtNDays.Text = "";
		txtFromDate.Enabled = false;
		txtToDate.Enabled = false;
		query = "select ControlName,Parameter from reportcontrolmaster where IsSelrarenOrder='1' order by controlname";
		ds = genClass.FillCombo(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "Category", query);
		DataView DV = ds.Tables["Category"].DefaultView;
		DV.Sort = "ControlName";
		Session["GroupID"] = DV;
		lstGroup.Items.Clear();
		lstGroup.DataSource = ds;
		lstGroup.DataTextField = "ControlName";
		lstGroup.DataValueField = "Parameter";
		lstGroup.DataBind();
		Session["strSql"] = null;
		Session["Criteria"] = null;
		Session["Top"] = null;
		Session["hClause"] = null;
		Session["sort"] = null;
		dataTable = (DataTable)Session["grpList"];
		// Rows.Clear empties the table object that Session already holds, so no reassignment is
		// needed; the preset reporting-area row goes too.
		dataTable.Rows.Clear();
	}
  /// <summary>
  /// Fills the From and To boxes for the chosen period. Index 0 runs from the first of this month
  /// to today, 1 covers the financial year to date, 2 the previous month and 3 the previous
  /// financial year. Index 4 is a custom range that enables the boxes and opens the calendar
  /// script; other indices leave the boxes as they are. The financial year starts on the first of
  /// FirstMonth.
  /// </summary>
  protected void cmbOption_SelectedIndexChanged(object sender, EventArgs e)
  {
    if (isAccessDenied)
    {
        return;
    }
    Report Rpt = new Report();
    t = System.DateTime.Today;
    lblNDays.Visible = false;
    
    if (cmbOption.SelectedIndex == 0)
    {
      txtFromDate.Enabled = false;
      txtToDate.Enabled = false;
      t1 = DateTime.SpecifyKind(new DateTime(t.Year, t.Month, 1), DateTimeKind.Unspecified);
      txtFromDate.Text = t1.Day + "-" + Rpt.getMonthInWords(t1.Month) + "-" + t1.Year;
      t1 = t1.AddMonths(1);
      t1 = t1.AddDays(-1);
      txtToDate.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");
      lblNDays.Visible = false;
      txtNDays.Visible = false;
    }
    if (cmbOption.SelectedIndex == 1)
    {
      txtFromDate.Enabled = false;
      txtToDate.Enabled = false;
      t1 = System.DateTime.Today;
      // Before FirstMonth, the financial year began in the previous calendar year. With FirstMonth
      // 4, month 2 starts on the 1st of month 4 of last year, and month 6 on the 1st of month 4 of
      // this year.
      if (t1.Month < FirstMonth)
      {
        txtFromDate.Text = "01-" + Rpt.getMonthInWords(FirstMonth) + "-" + (t1.Year - 1);
      }
      else
      {
        txtFromDate.Text = "01-" + Rpt.getMonthInWords(FirstMonth) + "-" + t1.Year;
      }
      txtToDate.Text = t1.Day + "-" + Rpt.getMonthInWords(t1.Month) + "-" + t1.Year;
      lblNDays.Visible = false;
      txtNDays.Visible = false;
    }
    if (cmbOption.SelectedIndex == 2)
    {
      txtFromDate.Enabled = false;
      txtToDate.Enabled = false;
      t1 = new DateTime(t.Year, t.Month, 1);
      // The previous month wraps from January to December of the prior year. The To day comes from
      // DaysInMonth with t1's year; in January that asks for month 12, which still gives 31. In
      // month 3 the range runs from day 1 of month 2 to day 28 or 29.
      txtFromDate.Text = t1.Day + "-" + Rpt.getMonthInWords(t1.Month == 1 ? 12 : t1.Month - 1) + "-" + (t1.Month == 1 ? Convert.ToString(t1.Year - 1) : t1.Year.ToString());
      t1 = t1.AddMonths(1);
      t1 = t1.AddDays(-1);
      txtToDate.Text = DateTime.DaysInMonth(t1.Year, t1.Month== 1 ? 12 : t1.Month - 1) + "-" + Rpt.getMonthInWords(t1.Month == 1 ? 12 : t1.Month - 1) + "-" + (t1.Month == 1 ? Convert.ToString(t1.Year - 1) : t1.Year.ToString());
      lblNDays.Visible = false;
      txtNDays.Visible = false;
    }
    if (cmbOption.SelectedIndex == 3)
    {
      txtFromDate.Enabled = false;
      txtToDate.Enabled = false;
      t1 = System.DateTime.Today;
      if (t1.Month < FirstMonth)
      {
        // Previous financial year: From is the 1st of FirstMonth, one year before the start of the
        // current financial year.
        txtFromDate.Text = "01-" + Rpt.getMonthInWords(FirstMonth) + "-" + (t1.Year - 1 - 1);
      }
      else
      {
        txtFromDate.Text = "01-" + Rpt.getMonthInWords(FirstMonth) + "-" + (t1.Year - 1);
      }

      // To is the day before the 1st of FirstMonth, shown with the year reduced by one. With
      // FirstMonth 4 in month 6, dt2 is the 1st of month 4 next year, the day before is the last
      // day of month 3 next year, and it is shown with this year. With FirstMonth 1 it gives the
      // last day of month 12 of last year.
      if (t1.Month < FirstMonth)
      {
        DateTime dt1;
        TimeSpan day = new TimeSpan(24, 0, 0);
        DateTime previousDate;
        dt1 = DateTime.SpecifyKind(new DateTime((t1.Year), FirstMonth, 1), DateTimeKind.Local);

        previousDate = dt1.Subtract(day);
        txtToDate.Text = previousDate.Day + "-" + Rpt.getMonthInWords(previousDate.Month) + "-" + (previousDate.Year - 1);
      }
      else
      {
        DateTime dt2;
        TimeSpan day = new TimeSpan(24, 0, 0);
        DateTime previousDate;
        dt2 = DateTime.SpecifyKind(new DateTime((t1.Year + 1), FirstMonth, 1), DateTimeKind.Local);

        previousDate = dt2.Subtract(day);
        txtToDate.Text = previousDate.Day + "-" + Rpt.getMonthInWords(previousDate.Month) + "-" + (previousDate.Year - 1);
      }
      lblNDays.Visible = false;
      txtNDays.Visible = false;
    }
    if (cmbOption.SelectedIndex == 4)
    {
      txtFromDate.Enabled = true;
      txtToDate.Enabled = true;
      t1 = System.DateTime.Today;

      if (t1.Month < FirstMonth)
      {
        txtFromDate.Text = "01-" + Rpt.getMonthInWords(FirstMonth) + "-" + (t1.Year - 1);
      }
      else
      {
        txtFromDate.Text = "01-" + Rpt.getMonthInWords(FirstMonth) + "-" + (t1.Year);
      }
      txtToDate.Text = t1.Day + "-" + Rpt.getMonthInWords(t1.Month) + "-" + t1.Year;
      lblNDays.Visible = false;
      txtNDays.Visible = false;
      // Runs popupCalender() in the browser once the page loads.
      this.Page.ClientScript.RegisterStartupScript(this.GetType(), "PopupCalender", "popupCalender();", true);
    }

  }
  /// <summary>
  /// Sets the range to the last N days: From is today minus N whole days, To is today, both in
  /// dd-MMM-yyyy form. With N = 7, From is 7 days before today. Non-integer text only shows a red
  /// message and leaves the dates unchanged.
  /// </summary>
  protected void txtNDays_TextChanged(Object sender, EventArgs e)
  {
    if (isAccessDenied)
    {
        return;
    }
    t = System.DateTime.Today;
    bool isNumeric = IsNumeric(txtNDays.Text);
    if (isNumeric == false)
    {
      lblDateMessage.ForeColor = System.Drawing.Color.Red;
      lblDateMessage.Text = "Enter Valid N Days.";
    }
    else
    {
      TimeSpan day = new TimeSpan(int.Parse(txtNDays.Text), 0, 0, 0);
      DateTime previousDate = t.Subtract(day);
      txtFromDate.Text = previousDate.ToString("dd-MMM-yyyy");
      txtToDate.Text = t.ToString("dd-MMM-yyyy");
    }
  }
  /// <summary>
  /// Doubles every double quote so the value stays a single literal inside double-quoted SQL text;
  /// ab"c becomes ab""c. A null value throws.
  /// </summary>
  private static string EscapeLiteral(string value)
  {
    return value.Replace("\"", "\"\"");
  }
  /// <summary>
  /// True only for text that int.TryParse accepts: '12' and ' -3' pass, while '1.5', '' and values
  /// beyond the int range don't.
  /// </summary>
  private Boolean IsNumeric(string NDays)
	{
		Boolean isNumeric;
		int yes;
		isNumeric = int.TryParse(NDays, out yes);
		return isNumeric;
	}
  protected void btnBack_Click(object sender, EventArgs e)
  {
    if (isAccessDenied)
    {
        return;
    }
    // Returns to the selection view; the last result stays in Session["OrderFullFillDs"].
    mvStnsls.ActiveViewIndex = 0;
  }
  
  /// <summary>
  /// ScriptManager.RegisterStartupScript is used so that seturl() also runs after partial postbacks
  /// from the UpdatePanels. It fires whenever View2, at index 1, becomes active.
  /// </summary>
  protected void mvStnsls_ActiveViewChanged(object sender, EventArgs e)
  {
    if (mvStnsls.ActiveViewIndex == 1)
    {
      ScriptManager.RegisterStartupScript(this.Page, GetType(), "Scripturl", "seturl()", true);
    }
  }

  /// <summary>
  /// Reuses Generate with the export flag set. btnGenrate_Click doesn't read its sender or event
  /// arguments, so nulls are passed.
  /// </summary>
  protected void btnExportExcel_Click(object sender, EventArgs e)
  {
   if (isAccessDenied)
   {
       return;
   }
   IsDirectExport = true;
   btnGenrate_Click(null, null);
  }
  protected void ddlValueQty_SelectedIndexChanged(object sender, EventArgs e)
  {

  }
  /// <summary>
  /// Opens the file in Excel through COM interop, shows the sheet named Data and saves it back to
  /// the same path in the workbook-normal format. Alerts are turned off so the overwrite prompt
  /// doesn't block. It needs Excel installed on the server and a sheet named Data; a missing sheet
  /// makes the Sheets lookup throw.
  /// </summary>
  public void SaveAsExcel(string strFilePath)
  {
    Excel.Application excelApp = new Excel.ApplicationClass();
    excelApp.SheetsInNewWorkbook = 1;
    Excel._Workbook book = (Excel._Workbook)(excelApp.Workbooks.Open(strFilePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing));
    excelApp.DisplayAlerts = false;
    Excel._Worksheet sheet = (Excel._Worksheet)book.Sheets["Data"];
    sheet.Visible = Excel.XlSheetVisibility.xlSheetVisible;

    book.SaveAs(strFilePath, Excel.XlFileFormat.xlWorkbookNormal, Type.Missing, Type.Missing,
      false, false, Excel.XlSaveAsAccessMode.xlNoChange, Excel.XlSaveConflictResolution.xlLocalSessionChanges,
      Type.Missing, Type.Missing, Type.Missing, Type.Missing);
    excelApp.DisplayAlerts = true;
    // Closes the workbook, saving changes to the same path, then closes any other open workbooks
    // and quits Excel.
    book.Close(true, (object)strFilePath, Type.Missing);
    excelApp.Workbooks.Close();
    excelApp.Quit();
  }
 }
}
