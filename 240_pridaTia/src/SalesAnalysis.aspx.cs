/*
 * Builds a sales analysis report page by checking access, loading report settings and filling the
 * form's controls on each request. Page_Load first checks whether the logged-in user may open this
 * page, using the control access tables, and returns early if access is denied. On the first load
 * it then reads settings from the SETTINGS table and fills the date labels, filter, grouping,
 * unit-of-measure and database controls. It stores tables and flags in Session (grpList, dtCra,
 * GroupID, IsAutoCompleteValueControl, strIsRPT_DBEnabled) so postbacks can use them without
 * querying again. Last, it flattens the user's role XML file into lbNodes through AddWithChildren.
 * Only then does it decide whether the database selection panel is shown, using the session flag
 * stored earlier.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Web.Security;
using System.Web.UI;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;
using ExpObj;
using System.Collections.Generic;
using CLReportsLib;
using System.Net.Mail;
using CLExcelReport;
using EImport;
using CLImport;
using System.Web.Profile;
using System.Web.Script.Serialization;

namespace pridaTia
{
    public partial class SalesAnalysis : System.Web.UI.Page
    {
        /// <summary>
        /// Scratch text reused for several SQL statements in Page_Load, so each assignment replaces
        /// the previous statement.
        /// </summary>
        string query = "";
        DataSet dsCriteria;
        /// <summary>
        /// Both connections use the same ConnectionString setting. Page_Load opens the main one,
        /// and its finally block closes whichever of the two is still open.
        /// </summary>
        OdbcConnection mainConnection = null;
        OdbcConnection secondaryConnection = null;
        DataTable criteriaTable = null;
        private string colGroup;
        private string rowGroup;
        /// <summary>
        /// Holds the GroupList table created on first load, which is also kept in
        /// Session["grpList"].
        /// </summary>
        private DataSet dtset;
        private bool IsDirectExport = false;
        private bool IsDirectExportToCSV = false;
        OdbcConnection conUrl;
        OdbcCommand cmdUrl;
        protected bool isPresent = true;
        OdbcCommand accessCommand;
        /// <summary>
        /// FirstMonth is parsed with int.Parse from the FIRSTMONTH setting on every request, so a
        /// non-numeric setting throws.
        /// </summary>
        int rowGroupCnt, FirstMonth;
        OdbcCommand lookupCommand;
        private int Colno, rowNo;
        protected int rowLenght, colLenght;
        OdbcDataReader dataReader;
        string strQuery;
        private string UserId;
        private string strLoginId;
        private string strUserAreaId;
        private string strSelDevision;
        DateTime today;
        /// <summary>
        /// Set to January 1 of the current year on every request. On first load it is moved to the
        /// first of the month and then to the month's last day.
        /// </summary>
        DateTime periodStart;
        protected string isContain;
        protected string errorMsg = "";
        protected string strAreaId;
        protected string strIndent;
        protected string strUserType;
        string reportTag;
        private int SalesFor;
        /// <summary>
        /// Becomes true only when Session["EditSalesFav"] parses as true, meaning the page is
        /// editing a saved favourite.
        /// </summary>
        private bool flagFav = false;
        int intUserType;
        DataView categoryView;
        protected ImportXmlData.FavouriteReport objFavouriteReport;
        protected List<ImportXmlData.FavouriteReport> objFavouriteList;
        /// <summary>
        /// As an instance field this resets to false on every request. The first-load value is
        /// copied to Session so later postbacks can read it.
        /// </summary>
        protected bool IsAutoCompleteValueControl = false;
        private OdbcDataAdapter daCriteria;

        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }

        /// <summary>
        /// Set only on the denied-access path, just before Page_Load returns early.
        /// </summary>
        private bool isAccessDenied;
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                String FileName = HttpContext.Current.Request.FilePath;
                if (conUrl.State == System.Data.ConnectionState.Closed)
                    conUrl.Open();
                // Returns a row only when the user has a CONTROLACCESSRIGHTS entry for the control
                // whose Url matches this page. The top 1 subquery picks one Id if several controls
                // share the Url.
                query = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                accessCommand = new OdbcCommand(query, conUrl);
                accessCommand.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                // All slashes are removed, not just the leading one. For example,
                // "/SalesAnalysis.aspx" becomes "SalesAnalysis.aspx", and
                // "/app/SalesAnalysis.aspx" becomes "appSalesAnalysis.aspx".
                accessCommand.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = FileName.Replace("/", "");

                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = FileName.Replace("/", "");

                // Access is denied only when the page is registered in CONTROLMASTER and the user
                // has no right to it. A page with no CONTROLMASTER row lets every user through.
                if (accessCommand.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    // With endResponse false, the request thread is not aborted, so the statements
                    // after this call run up to the return below.
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    exp.WriteToLog("SalesAnalysis.aspx.cs :Page Load ", "User do not have access rights");
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                else
                {
                    exp.WriteToLog("SalesAnalysis.aspx.cs :Page Load ", "User have access rights");
                }

                conUrl.Close();
                exp.WriteToLog("SalesAnalysis.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any failure in the access check closes the connection and sends the user to a
                // login page. DefaultOkta.aspx is used when IsOktaLogin is set, and
                // DynamicLogin.html otherwise.
                if (conUrl != null)
                    conUrl.Close();
                if (IsOktaLogin)
                    Response.Redirect("DefaultOkta.aspx");
                else
                    Response.Redirect("DynamicLogin.html");
                exp.WriteToLog("SalesAnalysis.aspx.cs :Page Load ", ex.ToString());
            }

            try
            {
                // When a favourite is being edited, FavId must also be in Session, because its
                // ToString is called without a null check.
                if (Session["EditSalesFav"] != null)
                {
                    flagFav = Boolean.Parse(Session["EditSalesFav"].ToString());
                    strFavId = Session["FavId"].ToString();
                }

                // Evaluates data-binding expressions in the page head on every request, postbacks
                // included.
                Page.Header.DataBind();

                // The readonly attribute stops the user typing in the area box in the browser,
                // while its value is still posted back.
                txtAreaName.Attributes.Add("readonly", "readonly");

                if (Session["LoginId"] != null)
                {
                    strLoginId = (string)Session["LoginId"];
                }

                if (Session["LoginType"] != null)
                {
                    intUserType = (int)Session["LoginType"];
                }

                // Both connections are created on every request, but only the main one is opened
                // here. Its state is checked again before the first query.
                mainConnection = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                secondaryConnection = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                mainConnection.Open();
                today = System.DateTime.Today;

                UserId = (string)Session["UserId"];

                if (Session["UserAreaID"] != null)
                {
                    strAreaId = (string)(Session["UserAreaID"]);
                }

                periodStart = new DateTime(today.Year, 1, 1);

                Session["ErrorLocation"] = "Error in SalesAnalysis.aspx.cs :Page_Load()";
                Session["ErrorPosition"] = "Before select query for SUBGROUPMASTER";

                // The selected value must be numeric, because Convert.ToInt32 throws a
                // FormatException on other text.
                SalesFor = Convert.ToInt32(ddlSalesfor.SelectedValue);

                lblDateMessage.Text = "";

                if (mainConnection.State == System.Data.ConnectionState.Closed)
                    mainConnection.Open();

                // Needs an open mainConnection, which is why the state check just above runs
                // first. A missing FIRSTMONTH row makes ExecuteScalar return null and the ToString
                // call fail.
                lookupCommand = new OdbcCommand("select name from settings where id='FIRSTMONTH'", mainConnection);
                FirstMonth = int.Parse(lookupCommand.ExecuteScalar().ToString());

                aceValue.ContextKey = "";

                // Everything in this block runs only on the first GET. Postbacks rely on control
                // state and on the Session values stored here.
                if (!Page.IsPostBack)
                {
                    string includeValidation_SalesAnalysis;

                    includeValidation_SalesAnalysis = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'IncludeValidationFlag'");
                    chkIncludeDateValidation.Checked = Boolean.Parse(includeValidation_SalesAnalysis);
                    // Boolean.Parse accepts only true or false, in any letter case. When the flag
                    // is true, only user types 0 and 1 can change the checkbox; when it is false,
                    // every user can.
                    if (Boolean.Parse(includeValidation_SalesAnalysis).Equals(true))
                    {
                        if (intUserType == 0 || intUserType == 1)
                        { }
                        else
                        {
                            chkIncludeDateValidation.Enabled = false;
                        }
                    }

                    string activeFlg;
                    activeFlg = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'ACTIVEFLAG'");
                    string IsCompetitionTransactions = "TRUE";
                    IsCompetitionTransactions = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'IsCompetitionTransactions'");

                    // An empty ACTIVEFLAG setting falls back to "1", and any other value must
                    // match an item in ddlActive.
                    if (activeFlg == "")
                        ddlActive.SelectedValue = "1";
                    else
                        ddlActive.SelectedValue = activeFlg;

                    // Only the text FALSE, in any case, disables the sales-for dropdown. Any other
                    // value, including an empty one, enables it.
                    if (IsCompetitionTransactions.ToUpper() == "FALSE")
                    {
                        ddlSalesfor.Enabled = false;
                    }
                    else
                    {
                        ddlSalesfor.Enabled = true;
                    }

                    Session["SalesSubTotal"] = "";

                    txtAreaName.Visible = false;
                    MyLnkButton.Visible = false;

                    // lblFromDt always shows the first of the current month, with the month
                    // written in words.
                    periodStart = new DateTime(today.Year, today.Month, 1);
                    lblFromDt.Text = periodStart.Day + "-" + reportHelper.getMonthInWords(periodStart.Month) + "-" + periodStart.Year;
                    // Adding one month and then subtracting one day gives the month's last day.
                    // For a day in March, the value goes from March 1 to April 1 and then to March
                    // 31.
                    periodStart = periodStart.AddMonths(1); periodStart = periodStart.AddDays(-1);

                    // With the first option selected, the To label shows today's date; otherwise
                    // it shows the last day of the current month.
                    if (cmbOption.SelectedIndex == 0)
                    {
                        lblToDt.Text = DateTime.Now.ToString("dd-MMM-yyyy");
                    }
                    else
                    {
                        lblToDt.Text = System.DateTime.DaysInMonth(periodStart.Year, periodStart.Month) + "-" + reportHelper.getMonthInWords(periodStart.Month) + "-" + periodStart.Year;
                    }

                    strUserAreaId = string.Empty;
                    if (Session["UserAreaID"] != null)
                    {
                        strUserAreaId = (string)(Session["UserAreaID"]);
                        exp.WriteToLog("SalesAnalysis.aspx.cs :Page_Load() ", "Info : Value of Session[UserAreaID]= " + strUserAreaId);
                    }

                    strSelDevision = string.Empty;
                    if (Session["SelDevision"] != null)
                    {
                        strSelDevision = (string)(Session["SelDevision"]);
                        exp.WriteToLog("SalesAnalysis.aspx.cs :Page_Load() ", "Info : Value of Session[SelDevision]= " + strSelDevision);
                    }
                    query = "";
                    // Single quotes in each session value are doubled so the values fit inside the
                    // quoted literals. The checkbox state is appended as the text True or False.
                    query = "Exec [prSalesanalysisLoad] '" + (strLoginId ?? "").Replace("'", "''") + "','" + strUserAreaId.Replace("'", "''") + "','" + strSelDevision.Replace("'", "''") + "','',"+chkIncludeDateValidation.Checked+"";
                    // The statement is stored in Session before LoadCompanyCriteria is called.
                    Session["prSalesanalysisLoad"] = query;

                    LoadCompanyCriteria();

                    strIsAutoCompleteValueControl = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'IsAutoCompleteValueControl_SalesAnalysis'");

                    // Only the text TRUE, after trimming and in any case, switches to the
                    // autocomplete text box. An empty or other value keeps the dropdown.
                    if (strIsAutoCompleteValueControl != "")
                    {
                        if (strIsAutoCompleteValueControl.ToUpper().Trim() == "TRUE")
                        {
                            IsAutoCompleteValueControl = true;
                        }
                    }

                    // Exactly one of the two value controls stays visible: the text box in
                    // autocomplete mode, or the dropdown otherwise.
                    if (IsAutoCompleteValueControl == true)
                    {
                        ddlValue.Visible = false;
                    }
                    else
                    {
                        txtValue.Visible = false;
                    }

                    Session["IsAutoCompleteValueControl"] = IsAutoCompleteValueControl;

                    Session["ErrorPosition"] = "Total Record For table ";

                    String[] values = null;
                    query = "select Name from SETTINGS where Id= 'ConsiderReportDate'";
                    OdbcCommand settingDate = new OdbcCommand(query, mainConnection);
                    // ConsiderReportDate must have a row, because ToString is called on the scalar
                    // without a null check.
                    String consider = settingDate.ExecuteScalar().ToString();
                    // Each comma-separated part becomes one item whose value is its position. For
                    // example, "A,B" gives A with value 0 and B with value 1, and parts are not
                    // trimmed.
                    values = consider.ToString().Split(',');
                    for (int i = 0; i < values.Length; i++)
                    {
                        ddlInvTP.Items.Add(new ListItem(values[i], i.ToString()));
                    }


                    string strHideLstGroupControls_SalesAnalysis = string.Empty;
                    OdbcCommand cmdHideLstGroupControls_SalesAnalysis = new OdbcCommand("select Name from SETTINGS where id='HideLstGroupControls_SalesAnalysis'", mainConnection);
                    object objHideLstGroupControls_SalesAnalysis = cmdHideLstGroupControls_SalesAnalysis.ExecuteScalar();

                    // A missing or blank setting falls back to hiding only PURCHASEVALUE from the
                    // group list.
                    if (objHideLstGroupControls_SalesAnalysis != null && objHideLstGroupControls_SalesAnalysis.ToString().Trim() != "")
                    {
                        string strhideLstGroup_SalesAnalysis = objHideLstGroupControls_SalesAnalysis == null ? null : objHideLstGroupControls_SalesAnalysis.ToString().Trim();

                        // Quotes are doubled and each part is wrapped in quotes for the NOT IN
                        // list, without trimming. For example, "X, Y" becomes 'X',' Y', so the
                        // space stays inside the second value.
                        strHideLstGroupControls_SalesAnalysis = ("'" + String.Join("','", strhideLstGroup_SalesAnalysis.Replace("'", "''").Split(',')) + "'");
                    }
                    else
                    {
                        strHideLstGroupControls_SalesAnalysis = "'PURCHASEVALUE'";
                    }

                    query = "";
                    // The group list shows only applicable controls whose ControlId is not in the
                    // hidden list, ordered by ControlName.
                    query = "select ControlName,Parameter from reportcontrolmaster where IsApplicable='1' and ControlId Not In (" + strHideLstGroupControls_SalesAnalysis + ") order by controlname";
                    categoryDataSet = genObj.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "Category", query);

                    // Any earlier view is removed before the newly sorted view is stored under
                    // GroupID.
                    Session.Remove("GroupID");
                    categoryView = new DataView();

                    categoryView = categoryDataSet.Tables["Category"].DefaultView;
                    // The view is sorted by ControlName again even though the query already orders
                    // by it. The sorted view is both kept in Session and bound to lstGroup.
                    categoryView.Sort = "ControlName";
                    Session["GroupID"] = categoryView;

                    lstGroup.DataSource = categoryView;
                    lstGroup.DataTextField = "ControlName";
                    lstGroup.DataValueField = "Parameter";
                    lstGroup.DataBind();

                    Session["ErrorPosition"] = "Before select query on SUBGROUPMASTER for myGroup";

                    query = "select ControlName,ControlId from reportcontrolmaster where isCriteria='1' order by controlname";
                    dsCriteria = genObj.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "Criteria", query);

                    // The criteria table is kept in Session["dtCra"] so postbacks can reuse it
                    // without another query.
                    criteriaTable = dsCriteria.Tables["Criteria"];
                    
                    Session["dtCra"] = criteriaTable;

                    ddlCriteria.DataSource = criteriaTable;
                    ddlCriteria.DataTextField = "ControlName";
                    ddlCriteria.DataValueField = "ControlId";
                    ddlCriteria.DataBind();

                    // Placeholders are inserted at index 0 after binding, so the real entries
                    // start at index 1.
                    ddlCriteria.Items.Insert(0, "Select Filter");
                    ddlValue.Items.Insert(0, "Select Value");

                    Session["ErrorPosition"] = "After select query  for ITEMMASTER";
                    dtset = new DataSet();
                    dataTable = dtset.Tables.Add("GroupList");

                    dataTable.Columns.Add("GroupId", typeof(string));
                    dataTable.Columns.Add("Name", typeof(string));
                    dataTable.Columns.Add("ID", typeof(string));

                    // The primary key is the Name column, so adding a second row with the same
                    // Name raises a constraint error. Name holds the display text shown in
                    // lstCriteria.
                    DataColumn[] dsc = new DataColumn[1];
                    dsc[0] = dataTable.Columns[1];
                    dataTable.PrimaryKey = dsc;

                    Session["grpList"] = dataTable;

                    // Uses Session["UserId"], which is read separately from the LoginId used in
                    // the access check.
                    String AreaId = "select AreaId from UserReportingArea where userid=?";
                    lookupCommand = new OdbcCommand(AreaId, mainConnection);
                    lookupCommand.Parameters.Add(new OdbcParameter("userid", OdbcType.NVarChar)).Value = UserId;
                    String strArea = (String)lookupCommand.ExecuteScalar();
                    if (strArea != null)
                    {
                        strAreaReportingName = objGen.getLabelName("AREA");
                        // Drops the last two characters of the label, then trims and uppercases
                        // it. For example, a label of "Zone :" becomes "ZONE". A label shorter
                        // than two characters would make Substring throw.
                        strAreaReportingName= strAreaReportingName.Substring(0, strAreaReportingName.Length - 2).Trim().ToUpper();
                        query = "SELECT NAME FROM SUBGROUPMASTER WHERE ID=?";
                        lookupCommand = new OdbcCommand(query, mainConnection);
                        lookupCommand.Parameters.Add(new OdbcParameter("ID", OdbcType.VarChar)).Value = strArea;
                        Object obj = lookupCommand.ExecuteScalar();
                        if (obj != null && obj != DBNull.Value)
                        {
                            String reportingArea = obj.ToString();
                            Session["ReportingArea"] = reportingArea;
                            Session["ReportingAreaID"] = strArea;
                            // The list text and the row's Name are built the same way, with two
                            // spaces after the colon. This keeps the list entry and its grpList
                            // row matched by text.
                            lstCriteria.Items.Add(strAreaReportingName+":  " + reportingArea);
                            dataTable = (DataTable)Session["grpList"];
                            DataRow ddr = dataTable.NewRow();
                            // The column was created as GroupId. DataRow lookup falls back to a
                            // case-insensitive match, so "GroupID" resolves to that column.
                            ddr["GroupID"] = "AREA";
                            ddr["Name"] = strAreaReportingName + ":  " + reportingArea;
                            ddr["ID"] = strArea;
                            dataTable.Rows.Add(ddr);
                            Session["grpList"] = dataTable;
                        }
                    }

                    String UserTypeUOm = "select AllowedUOM from UserTypeWiseUOM where UserType= ?";
                    OdbcCommand cmduser = new OdbcCommand(UserTypeUOm, mainConnection);
                    cmduser.Parameters.Add(new OdbcParameter("UserType", OdbcType.Int)).Value = intUserType;
                    // Any allowed-UOM value returned here is later pasted as-is into an IN list,
                    // so it must already be a comma-separated list of ids.
                    strUserTypeWiseUOM = (String)cmduser.ExecuteScalar();


                    String current_DB = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select db_name() ");
                    // The report database name is the current database name with _RPT appended.
                    // For example, Sales becomes Sales_RPT.
                    String RPTDB = current_DB + "_" + "RPT";

                    string uom_value;
                    // The UOM source depends on the dropdown's selected text at this point, which
                    // is before IsRPT_DBEnabled sets its value further down.
                    if (ddlDatabase.SelectedItem.ToString().ToUpper() == "LIVE")
                    {
                        // A user type with allowed UOMs sees only those units, with that type's
                        // DefaultUOM preselected. Otherwise all units are listed, and the
                        // DefaultUOM setting is used.
                        if (strUserTypeWiseUOM != "" && strUserTypeWiseUOM != string.Empty && strUserTypeWiseUOM != null)
                        {
                            query = "select ID,UOMDescription from UOMMaster where id in (" + strUserTypeWiseUOM + ")";

                            String UserTypeDefaultUOm = "select DefaultUOM from UserTypeWiseUOM where UserType= ?";
                            OdbcCommand cmduserDefUom = new OdbcCommand(UserTypeDefaultUOm, mainConnection);
                            cmduserDefUom.Parameters.Add(new OdbcParameter("UserType", OdbcType.Int)).Value = intUserType;
                            var uom_value_Id = cmduserDefUom.ExecuteScalar();

                            uom_value = uom_value_Id.ToString();
                        }
                        else
                        {
                            uom_value = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'DefaultUOM'");
                            query = "select ID,UOMDescription from UOMMaster";
                        }

                        var uomMasterDataColl = genObj.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "UOMMaster", query);
                        if (uomMasterDataColl.Tables.Count > 0)
                        {
                            ddlValueQty.DataSource = uomMasterDataColl;
                            ddlValueQty.DataTextField = "UOMDescription";
                            ddlValueQty.DataValueField = "ID";
                            ddlValueQty.DataBind();
                            // ReportingUnit with value 0 is always appended after binding. It is
                            // the selection used when no default unit is known.
                            ddlValueQty.Items.Add(new ListItem("ReportingUnit", "0"));

                            // Setting SelectedValue to an id that is not in the bound list throws,
                            // so the default unit must be one of the listed ids.
                            if (uom_value != "")
                                ddlValueQty.SelectedValue = uom_value;
                            else
                                ddlValueQty.SelectedValue = "0";

                            PanelOutputIn.Visible = true;
                        }
                    }
                    else
                    {
                        uom_value = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'DefaultUOM'");
                        // Reads units from the UOMMaster table in the _RPT database, using a
                        // three-part name, with the DefaultUOM setting as the default.
                        query = "select ID,UOMDescription from " + RPTDB + ".dbo.UOMMaster";

                        var uomMasterDataColl = genObj.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], RPTDB + ".dbo.UOMMaster", query);
                        if (uomMasterDataColl.Tables.Count > 0)
                        {
                            ddlValueQty.DataSource = uomMasterDataColl;
                            ddlValueQty.DataTextField = "UOMDescription";
                            ddlValueQty.DataValueField = "ID";
                            ddlValueQty.DataBind();
                            ddlValueQty.Items.Add(new ListItem("ReportingUnit", "0"));

                            if (uom_value != "")
                                ddlValueQty.SelectedValue = uom_value;
                            else
                                ddlValueQty.SelectedValue = "0";

                            PanelOutputIn.Visible = true;
                        }
                    }

                    string IsRPT_DBEnabled = string.Empty;
                    IsRPT_DBEnabled = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'IsRPT_DBEnabled'");

                    // An empty or false value selects item "0" and true selects item "1". Any
                    // other text makes bool.Parse throw.
                    if (IsRPT_DBEnabled == "" || bool.Parse(IsRPT_DBEnabled.ToLower()) == false)
                    {
                        ddlDatabase.SelectedValue = "0";
                    }
                    else if (bool.Parse(IsRPT_DBEnabled.ToLower()) == true)
                    {
                        ddlDatabase.SelectedValue = "1";
                    }

                    // Stored for the role check at the end of Page_Load, which runs on every
                    // request and reads it back from Session.
                    Session["strIsRPT_DBEnabled"] = IsRPT_DBEnabled;

                    // The save button is shown whenever a favourite is being edited, but the
                    // controls are filled only when the favourite id is not empty.
                    if (flagFav == true)
                    {
                        if (strFavId != "")
                        {
                            FillSalesControlsFromFavCriteria(strFavId);
                        }
                        btnSaveFavCriteria.Visible = true;
                    }
                }

                Session["ErrorPosition"] = "Before OdbcCommand()";

                // Runs on every request, not only the first load. It shows the Excel criteria
                // upload controls only when the setting parses as true.
                string IsExcelCriteria = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'IsExcelCriteria'");

                if (IsExcelCriteria == "" || bool.Parse(IsExcelCriteria.ToLower()) == false)
                {
                    fuBrowseExcel.Visible = false;
                    btnUploadCriteria.Visible = false;
                }
                else if (bool.Parse(IsExcelCriteria.ToLower()) == true)
                {
                    fuBrowseExcel.Visible = true;
                    btnUploadCriteria.Visible = true;
                }
            }
            catch (OdbcException eSql)
            {
                // Only ODBC errors are caught and logged here; other exception types leave
                // Page_Load after the finally block runs.
                exp.WriteToLog("SalesAnalysis.aspx.cs :Page_Load()", eSql.ToString());
            }
            finally
            {
                // Each connection is closed only if it is open, so a connection that was never
                // opened is left as it is.
                if (mainConnection.State == ConnectionState.Open)
                    mainConnection.Close();
                if (secondaryConnection.State == ConnectionState.Open)
                    secondaryConnection.Close();
            }

            // The role file is named from the login id and read from the treeimgs folder, so each
            // user needs a matching file there.
            XmlTextReader reader = new
               XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
            //  Ignore spaces
            reader.WhitespaceHandling = WhitespaceHandling.None;
            // With no resolver, external DTDs and entities referenced by the file are not fetched.
            reader.XmlResolver = null;
            XmlDocument doc = new XmlDocument();
            doc.Load(reader);
            reader.Close();
            XmlNode Root = doc.DocumentElement;
            // The tree walk starts at level 1 for the root element and fills lbNodes with node
            // values in document order.
            AddWithChildren(Root, 1);
            foreach (ListItem li in lbNodes.Items)
            {
                // ListItem.ToString returns the item's text, so the case label matches the text of
                // a node in the role file.
                switch (li.ToString())
                {
                    case "Sales Analysis - Database Selection":
                        // The panel is shown only when the role file grants this entry and the
                        // stored setting parses as true. A missing id gives null, which passes the
                        // != "" test.
                        if (Request.QueryString["id"] != "" && Session["strIsRPT_DBEnabled"] != null &&  Session["strIsRPT_DBEnabled"].ToString() != string.Empty && bool.Parse(Session["strIsRPT_DBEnabled"].ToString().ToLower()) == true)
                        {
                            PanelDatabaseSelection.Visible = true;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Walks the tree depth-first, visiting each node before its children and children in
        /// sibling order. It adds every node that has a Value, such as text, CDATA and comment
        /// nodes, while element nodes add nothing themselves. Attributes are not child nodes, so
        /// they are never visited.
        /// </summary>
        private void AddWithChildren
             (XmlNode xnod, int intLevel)
        {
            // Holds two spaces per level, so level 3 gives six. Each call overwrites it, so after
            // the walk it holds the indent of the last node visited.
            strIndent = new string(' ', 2 * intLevel);
            if (xnod.Value != null)
                lbNodes.Items.Add(xnod.Value);
            if (
                   xnod.NodeType == XmlNodeType.Element)
            {
                // Only element nodes are descended into. The do-while loop is safe to start
                // because HasChildNodes guarantees FirstChild is not null.
                if (xnod.HasChildNodes)
                {
                    XmlNode node = xnod.FirstChild;
                    do
                    {
                        AddWithChildren(node
                                                                            , intLevel + 1);
                        node = node.NextSibling;
                    }
                    while (node != null);
                }
            }
        }

    }
}
