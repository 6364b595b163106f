/*
 * Builds a scheme report for a financial year, scheme, area, customer, distributor and their
 * classifications, shows it as HTML on the page and can save it as an Excel file. On the first
 * request Page_Load fills the year, scheme, classification and unit lists and stores two empty
 * classification tables in Session. The add and remove handlers edit those tables and turn them
 * into SQL filter fragments, which they keep in ViewState. GenerateReport reads those fragments
 * and the control values, builds a readable criteria line and an EXEC of
 * prSchemeReportDistributorInvoiceWise, and keeps the result in ViewState for exportToExcel_click.
 * Several HTML builders split column names at the first underscore into a grouped top header and a
 * sub-header row.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.IO;
using ASP;
using System.Collections.Generic;

public partial class SchemeReportDistributorInvoiceWise : System.Web.UI.Page
{
    #region Instance Variables
    /// <summary>
    /// Helper for the list and single-value lookups on this page: FillCombo results are bound
    /// directly to list controls, ReturnScaler yields one value as a string, and getLabelName
    /// supplies captions for customer, distributor and area.
    /// </summary>
    GenClass genClass = new GenClass();
    /// <summary>
    /// Export helper, used here to log exception messages and to save generated HTML as an Excel
    /// file.
    /// </summary>
    Export exp=new Export();
    /// <summary>
    /// Working reference to the customer classification selections with columns GroupID, ControlID
    /// and ControlText. Each handler reloads it from Session["dtCustClassValue"] before use,
    /// because page instance fields start fresh on every request.
    /// </summary>
    System.Data.DataTable dtCustClassValue = new DataTable();
    /// <summary>
    /// Distributor counterpart of dtCustClassValue, reloaded from Session["dtDistClassValue"] by
    /// each handler that uses it.
    /// </summary>
    System.Data.DataTable dtDistClassValue = new DataTable();
    Report rpt = new Report();
    /// <summary>
    /// Connection string from the appSettings key "ConnectionString"; many calls below read the
    /// same key directly instead of this field.
    /// </summary>
    string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
    /// <summary>
    /// The string fields below are scratch values that return to their initial values on every
    /// request. Text built up in them, such as criteria or IN lists, therefore lasts for one
    /// postback only, and anything needed later is copied into ViewState or Session.
    /// </summary>
    string strLoginId = "";
    string strQuery = "";
    string strValue = "";
    string strDistributorClassificationValue = "";
    string strUserAreaId = "";
    string strDistributorClassiData = "";
    string strFinalCustQuery = "";
    string strStartDate = "";
    string strScript = "";
    /// <summary>
    /// SQL fragment built from classification rows. The customer add handler and the distributor
    /// add handler both build into this field, each starting from empty on its own request.
    /// </summary>
    string strAddClassiQuery = "";
    string strcontrolText = "";
    string controlID = "";
    string strDataRow = "";
    /// <summary>
    /// SQL fragment rebuilt by the remove handlers from the rows that remain after removal.
    /// </summary>
    string strRemoveClassiQuery = "";
    string strDistIds = "";
    string strCustCLass = "";
    string strFinalDistQuery = "";
    string strEndDate = "";
    string strIds = "";
    string strRemoveDistributorClassiData = "";
    string strSchemeId = "";
    string strAreaId = "";
    string strCustomer = "";
    string strCustomerName = "";
    /// <summary>
    /// Last customer group seen while building a fragment or criteria text; when the value changes,
    /// a new group is started. It is empty at the start of each request.
    /// </summary>
    string stroldClass = "";
    string strDistClass = "";
    string selectedAreaID = "";
    string toDate = "";
    string selectedAreaName = "";
    string strFileName = "";
    string customerClassifications = "";
    string strclass = "";
    string values = "";
    string strCustCriteria = "";
    string strCriteria = "";
    string distClassifications = "";
    string fromDate = "";
    string strdistclass = "";
    string distValues = "";
    string strDistCriteria = "";
    string strolddistClass = "";
    string strAreaCriteria = "";
    string strSchemeName = "";
    string strSchemeCriteria = "";
    string strYear = "";
    string strToDate = "";
    string strFromDate = "";
    string strDistributorCriteria = "";
    string strWhereTitle = "";
    string strAllCustClass = "";
    string strAllDistClass = "";
    string strCustomerLbl = "";
    string strDistributorLbl = "";
    string strHeader = "";
    string strExportExcel = "";
    /// <summary>
    /// When true, GenerateReport does not render the summary on screen.
    /// </summary>
    bool IsDirectExport = false;
    /// <summary>
    /// Month number from the FIRSTMONTH setting; together with indexOfDash and year it turns a
    /// financial-year value into its start and end dates.
    /// </summary>
    int month;
    int indexOfDash;
    int year;
    string cellValue = "";
    string firstRowColumnAdded = "";
    string item = "";
    string header = "";
    string itemName = "";
    string MainHeaderValue = "";
    string PostHeaderValue = "";
    string tableData = "";
    string areaId = "";
    string oldAreaId = "";
    /// <summary>
    /// Position of the list-box item being removed, reused to find the matching classification row.
    /// </summary>
    int custClassiSelectedIndex;
    int distClassiSelectedIndex;
    int i;
    /// <summary>
    /// Number of second-row header columns that fall under the current first-row group; set back to
    /// 0 after each group cell is written.
    /// </summary>
    int countForPostHeader = 0;
    int countForBlankHeader = 0;
    /// <summary>
    /// Summary or detail mode. Because fields reset per request, the value travels between
    /// postbacks in ViewState["isGenerateSummery"].
    /// </summary>
    bool isGenerateSummery = false;
    string strCell = "";
    /// <summary>
    /// Excel style strings filled by fetchExcelCss from Session, each already wrapped in double
    /// quotes so it can be placed straight after style=.
    /// </summary>
    string excelHeader = "";
    string excelTitle = "";
    string excelTD = "";
    string excelTotal = "";
    string excelMainHeader = "";
    string excelTable = "";
    string colGroup = "";
    OdbcConnection odbcconn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    /// <summary>
    /// Id of the default unit of measure from SETTINGS, used to preselect ddlUOM.
    /// </summary>
    string strDefaultUOM = string.Empty;
    #endregion

    #region Events
    /// <summary>
    /// Runs on every request. The first request sets up the lists, labels and session tables; a
    /// postback only picks up the area chosen in the popup and refreshes the schemes if that area
    /// changed.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Setup runs only on the first request; later requests rely on control state,
            // ViewState and Session.
            if (!this.Page.IsPostBack)
            {
                // Seeds the mode flag so that later (bool) casts of this ViewState entry find a
                // value.
                this.ViewState["isGenerateSummery"] = this.isGenerateSummery;
                this.areaLink.Text = genClass.getLabelName("Area");
                this.lblCustomerClassification.Text = genClass.getLabelName("PARTY");
                // Drops the last character of the label and appends " Classification:". With a
                // label of "Customers", the result is "Customer Classification:". An empty label
                // makes Substring throw, and the catch below logs it.
                this.lblCustomerClassification.Text = this.lblCustomerClassification.Text.Substring(0, this.lblCustomerClassification.Text.Length - 1);
                this.lblCustomerClassification.Text = this.lblCustomerClassification.Text + " Classification:";
                this.lblDistributorClassification.Text = genClass.getLabelName("DISTRIBUTOR");
                this.lblDistributorClassification.Text = this.lblDistributorClassification.Text.Substring(0, this.lblDistributorClassification.Text.Length - 1);
                this.lblDistributorClassification.Text = this.lblDistributorClassification.Text + " Classification:";
                this.lblCustomer.Text = genClass.getLabelName("PARTY");
                this.lblDistributor.Text = genClass.getLabelName("DISTRIBUTOR");
                // The watermark drops the last two characters of the customer label and wraps it
                // as "Enter … Name".
                this.txtWaterExtdName.WatermarkText = "Enter " + lblCustomer.Text.Substring(0, lblCustomer.Text.Length - 2) + " Name";
                strLoginId = (string)Session["LoginId"];
                strUserAreaId = (string)Session["UserAreaID"];
                // GroupID holds the classification group, ControlID the chosen item's id and
                // ControlText "GroupText:ItemText" for display. The same three columns are
                // expected by the add, remove and report code.
                this.dtCustClassValue.Columns.Add("GroupID", typeof(string));
                this.dtCustClassValue.Columns.Add("ControlID", typeof(string));
                this.dtCustClassValue.Columns.Add("ControlText", typeof(string));
                // The empty tables are put in Session so postback handlers can add rows to them
                // across requests.
                Session["dtCustClassValue"] = this.dtCustClassValue;
                this.dtDistClassValue.Columns.Add("GroupID", typeof(string));
                this.dtDistClassValue.Columns.Add("ControlID", typeof(string));
                this.dtDistClassValue.Columns.Add("ControlText", typeof(string));
                Session["dtDistClassValue"] = this.dtDistClassValue;
                // Fills the year list with every distinct financial year in pdate.
                this.strQuery = "select distinct FYear from pdate order by FYear";
                DataSet dsFyear = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                this.ddlYear.DataSource = dsFyear;
                this.ddlYear.DataTextField = "FYear";
                this.ddlYear.DataValueField = "FYear";
                this.ddlYear.DataBind();
                // Finds today's financial year by matching today's date in ddMMMyyyy form against
                // pdate and selects it in the year list.
                strQuery = "select Fyear from pdate where date='" + DateTime.Now.ToString("ddMMMyyyy") + "'";
                strQuery = genClass.ReturnScaler(this.connectionString, strQuery); 
                this.ddlYear.SelectedValue = strQuery;
                // FIRSTMONTH gives the month in which the financial year starts; it must convert
                // to a number.
                this.strQuery = "select name from settings where id='FIRSTMONTH'";
                this.strQuery = genClass.ReturnScaler(this.connectionString, strQuery);
                this.month = Convert.ToInt16(this.strQuery);
                // For a year value "Y1-Y2" with FIRSTMONTH 4, year is Y2. The end date is the day
                // before 1 April Y2, which is 31 March Y2, and the start date is 1 April Y1. The
                // text before the first dash and after the last dash must both be years.
                this.indexOfDash = this.ddlYear.SelectedValue.IndexOf('-');
                this.year = Convert.ToInt16(this.ddlYear.SelectedValue.Substring(this.ddlYear.SelectedValue.LastIndexOf('-') + 1));
                DateTime fromdate = new DateTime(this.year, this.month, 1);
                this.toDate = fromdate.AddDays(-1).ToString("dd/MMM/yyyy");
                // Builds the start date as "1-<month>-Y1" and formats it as dd/MMM/yyyy, which is
                // the format SQL style 103 parses in the scheme query.
                this.fromDate = Convert.ToDateTime("1-" + this.month + "-" + this.ddlYear.SelectedValue.Substring(0, this.indexOfDash)).ToString("dd/MMM/yyyy");
                strStartDate = this.fromDate;
                strEndDate = this.toDate;
                // Kept in ViewState for later postbacks; ddlYear_SelectedIndexChanged overwrites
                // these with short-date strings.
                this.ViewState["fromDate"] = this.fromDate;
                this.ViewState["toDate"] = this.toDate;
                // Lists invoice-based schemes (IsInvoiceBasedScheme = '1') that lie wholly inside
                // the financial year. A scheme's area must be one of the parents of the user's
                // area, or lie under any area mapped to the login in UserAreaMapping.
                this.strQuery = "SELECT distinct SchemeMaster.Id,Schememaster.Name FROM SCHEMEMASTER where (schemearea in(select areacode from fnGetUserAreaParent('" + Session["UserAreaID"] + "')) or schemearea in(SELECT Areaid FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + strLoginId + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%')) and fromdate >=convert(date,'" + fromDate + "',103) and todate<=convert(date,'" + toDate + "',103)  and IsInvoiceBasedScheme ='1' ORDER BY name";
                this.ddlScheme.DataSource = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                this.ddlScheme.DataTextField = "Name";
                this.ddlScheme.DataValueField = "id";
                this.ddlScheme.DataBind();
                // The placeholder at index 0 is what GenerateReport checks for (compared in lower
                // case) to refuse a run without a scheme.
                this.ddlScheme.Items.Insert(0, "Select Scheme");
                // Starts the scheme area at the user's own area.
                Session["SchemeAreaID"] = (string)Session["UserAreaID"];
                // Customer classification groups are the ReportControlMaster controls applicable
                // to CUSTOMER, excluding AREA, ordered by name.
                DataSet dsGroup = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select ControlName,ControlId from REPORTCONTROLMASTER WHERE ControlId IN(select GroupId from GroupApplicability where Applicable = 'CUSTOMER' and GroupId <> 'AREA') order by ControlName");
                this.ddlCustClass.DataSource = dsGroup;
                this.ddlCustClass.DataTextField = "ControlName";
                this.ddlCustClass.DataValueField = "ControlId";
                this.ddlCustClass.DataBind();
                this.ddlCustClass.Items.Insert(0, "Select Classification");
                // Client-side handlers for the "all" checkboxes; the script functions are defined
                // in the page markup.
                this.chkAllCustomerClass.Attributes["onclick"] = "checkCustomerClass();";
                this.ViewState["dsGroup"] = dsGroup;
                // Lists distinct GroupId values applicable to Distributor, excluding AREA. The
                // group id serves as both the text and the value of each list item.
                DataSet dsDistGroup = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", " select distinct GroupId,applicable from REPORTCONTROLMASTER ,GroupApplicability where Applicable = 'Distributor' and GroupId <> 'AREA' ");
                this.ddlDistributorClassification.DataSource = dsDistGroup;
                this.ddlDistributorClassification.DataTextField = "GroupId";
                this.ddlDistributorClassification.DataValueField = "GroupId";
                this.ddlDistributorClassification.DataBind();
                this.ddlDistributorClassification.Items.Insert(0, "Select Classification");
                this.chkAllDistributorClass.Attributes["onclick"] = "checkDistributorClassification();";
                this.chkAllDistributor.Attributes["onclick"] = "checkDistributor();";
                // Fills the distributor checklist with every distributor the login may see, with
                // no classification filter yet.
                this.LoadDistributor();
                // Reads the default unit id; an empty result leaves the synthetic "ReportingUnit"
                // option selected.
                strDefaultUOM = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'DefaultUOM'");
                strQuery = "select ID,UOMDescription as Name from UOMMaster where IsQuantity='1'";
                DataSet dsUOM = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "UOMMaster", strQuery);
                if (dsUOM.Tables.Count > 0)
                {
                    this.ddlUOM.DataSource = dsUOM;
                    this.ddlUOM.DataTextField = "Name";
                    this.ddlUOM.DataValueField = "ID";
                    this.ddlUOM.DataBind();
                    // Adds a "ReportingUnit" option with value "0" after the quantity units. It is
                    // selected first so that an empty default still leaves a valid choice.
                    this.ddlUOM.Items.Add(new ListItem("ReportingUnit", "0"));
                    this.ddlUOM.SelectedValue = "0";
                    if (strDefaultUOM != "")
                    {
                        // The setting must match the id of a listed unit. If it does not, setting
                        // SelectedValue throws and the outer catch logs it.
                        this.ddlUOM.SelectedValue = strDefaultUOM;
                    }
                    else
                    {
                        this.ddlUOM.SelectedValue = "0";
                    }
                }
            }
            else
            {
                // On postback, the area picked in the popup window arrives through Session
                // (popareaname, popareaid).
                this.txtAreaName.Text = (string)Session["popareaname"];
                areaId = (string)Session["popareaid"];
                oldAreaId = (string)this.ViewState["OldAreaId"];

                // The scheme list is refreshed only when no scheme is chosen yet and the area
                // differs from the one recorded by areaButton_Click before the popup opened.
                if (ddlScheme.SelectedIndex == 0 && oldAreaId != areaId)
                {
                    ddlYear_SelectedIndexChanged(null, null);
                }
            }
        }

        catch (Exception ex)
        {
            exp.WriteToLog("SchemeReportDistributorInvoiceWise.aspx pagePage_Load()", ex.Message);
        }
    }
    /// <summary>
    /// Recomputes the financial-year period for the selected year and reloads the invoice-based
    /// schemes inside it. The schemes are limited either to the popup area or to the user's own
    /// areas.
    /// </summary>
    protected void ddlYear_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            selectedAreaID = (string)Session["popareaid"];
            selectedAreaName = (string)Session["popareaname"];
            this.strQuery = "select name from settings where id='FIRSTMONTH'";
            this.strQuery = genClass.ReturnScaler(this.connectionString, strQuery);
            this.month = Convert.ToInt16(this.strQuery);
            this.indexOfDash = this.ddlYear.SelectedValue.IndexOf('-');
            this.year = Convert.ToInt16(this.ddlYear.SelectedValue.Substring(this.ddlYear.SelectedValue.LastIndexOf('-') + 1));
            // Same date derivation as Page_Load: for "Y1-Y2" with FIRSTMONTH 4, the period runs
            // from 1 April Y1 to the day before 1 April Y2.
            DateTime fromdate = new DateTime(this.year, this.month, 1);
            DateTime todate = fromdate.AddDays(-1);
            DateTime startDate = Convert.ToDateTime("1-" + this.month + "-" + this.ddlYear.SelectedValue.Substring(0, this.indexOfDash));
            // Stored as short-date strings, so the format follows the server culture, unlike the
            // dd/MMM/yyyy strings that Page_Load stores.
            strFromDate = startDate.ToShortDateString().ToString();
            strToDate = todate.ToShortDateString().ToString();
            this.ViewState["toDate"] = strToDate;
            this.ViewState["fromDate"] = strFromDate;
            // With a popup area, a scheme matches when its area is a parent of that area or lies
            // under it. Without one, the query falls back to the user's area and mapped areas, as
            // in Page_Load.
            if (!string.IsNullOrEmpty(selectedAreaID))
            {
                // The DateTime values are concatenated in their default string form and then
                // parsed by SQL with style 103.
                this.strQuery = "SELECT distinct SchemeMaster.Id,Schememaster.Name FROM SCHEMEMASTER where (schemearea in(select areacode from fnGetUserAreaParent('" + selectedAreaID + "')) or schemearea in(SELECT Areaid FROM AreaParentList where AreaParentid like '%" + selectedAreaID + "%')) and fromdate >=convert(date,'" + startDate + "',103) and todate<=convert(date,'" + todate + "',103)  and IsInvoiceBasedScheme ='1' ORDER BY name";
            }
            else
            {
                this.strQuery = "SELECT distinct SchemeMaster.Id,Schememaster.Name FROM SCHEMEMASTER where (schemearea in(select areacode from fnGetUserAreaParent('" + (string)Session["UserAreaID"] + "')) or schemearea in(SELECT Areaid FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + (string)Session["LoginId"] + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%')) and fromdate >=convert(date,'" + startDate + "',103) and todate<=convert(date,'" + todate + "',103)  and IsInvoiceBasedScheme ='1' ORDER BY name";
            }
            this.ddlScheme.DataSource = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            this.ddlScheme.DataTextField = "Name";
            this.ddlScheme.DataValueField = "id";
            this.ddlScheme.DataBind();
            // Keeps the placeholder at index 0 after rebinding, as GenerateReport expects.
            this.ddlScheme.Items.Insert(0, "Select Scheme");
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeReportDistributorInvoiceWise.aspxddlYear_SelectedIndexChanged()", ex.Message);

        }
    }
    /// <summary>
    /// Loads the values of the chosen customer classification group into the checklist and re-ticks
    /// those already added to the session table, so the user sees the current selection for that
    /// group.
    /// </summary>
    protected void ddlCustClass_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            this.dtCustClassValue = (DataTable)Session["dtCustClassValue"];
            // The "all" checkbox caption becomes "All <group>". GenerateReport uses this caption
            // to tell whether a group is chosen.
            this.chkAllCustomerClass.Text = "All " + this.ddlCustClass.SelectedValue;
            if (this.ddlCustClass.SelectedIndex != 0)
            {
                // Column names come from the group value. A group G reads the distinct GID and G
                // columns of PCustomer, skipping empty or null ids, and orders them by name.
                this.strQuery = "select distinct " + ddlCustClass.SelectedValue + "ID as ID," + ddlCustClass.SelectedValue + " as Name from PCustomer where " + ddlCustClass.SelectedValue + "ID <> '' and " + ddlCustClass.SelectedValue + "ID is not null order by Name";
                DataSet ds = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                this.chkCustomerClass.DataSource = ds;
                this.chkCustomerClass.DataTextField = "Name";
                this.chkCustomerClass.DataValueField = "id";
                this.chkCustomerClass.DataBind();
                this.chkCustomerClass.Visible = true;
                // Finds the rows already saved for this group; each saved ControlID that matches a
                // checklist value is ticked again.
                DataRow[] controlIDs = this.dtCustClassValue.Select("GroupID ='" + this.ddlCustClass.SelectedValue + "'");
                foreach (DataRow dRow in controlIDs)
                {
                    strValue = dRow["ControlID"].ToString();
                    foreach (ListItem item in chkCustomerClass.Items)
                    {
                        if (item.Value == strValue)
                        {
                            chkCustomerClass.Items[chkCustomerClass.Items.IndexOf(item)].Selected = true;
                        }
                    }
                }
            }
            else
            {
                // The placeholder hides the checklist and restores the generic "All
                // Classification" caption that GenerateReport tests for.
                chkCustomerClass.Visible = false;
                this.chkAllCustomerClass.Text = "All Classification";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeReportDistributorInvoiceWise.aspxddlCustClass_SelectedIndexChanged()", ex.Message);

        }
    }
    /// <summary>
    /// Distributor version of ddlCustClass_SelectedIndexChanged. Values come from PDistributor
    /// columns named after the group and are limited to distributors returned by
    /// fnGetDistributorsOfUser for the login.
    /// </summary>
    protected void ddlDistributorClass_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Read before the try, so a missing session table throws out of the handler instead of
        // being logged.
        this.dtDistClassValue = (DataTable)Session["dtDistClassValue"];
        strDistributorClassificationValue = this.ddlDistributorClassification.SelectedValue;
        try
        {
            this.chkAllDistributorClass.Text = "All " + strDistributorClassificationValue;
            if (this.ddlDistributorClassification.SelectedIndex != 0)
            {
                // A group G reads columns Gid and G from pdistributor and skips empty or null ids.
                this.strQuery = "select distinct " + strDistributorClassificationValue + "id as id," + strDistributorClassificationValue + " as name from pdistributor where Distributorid in(select distributorid from fnGetDistributorsOfUser('" + Session["LoginId"] + "')) and " + strDistributorClassificationValue + "Id <>'' and " + strDistributorClassificationValue + "Id is not null";
                DataSet ds = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                this.chkDistributorClass.DataSource = ds;
                this.chkDistributorClass.DataTextField = "Name";
                this.chkDistributorClass.DataValueField = "id";
                this.chkDistributorClass.DataBind();
                DataRow[] controlIDs = this.dtDistClassValue.Select("GroupID ='" + this.ddlDistributorClassification.SelectedValue + "'");
                foreach (DataRow dRow in controlIDs)
                {
                    strValue = dRow["ControlID"].ToString();
                    foreach (ListItem item in chkDistributorClass.Items)
                    {
                        if (item.Value == strValue)
                        {
                            chkDistributorClass.Items[chkDistributorClass.Items.IndexOf(item)].Selected = true;
                        }
                    }
                }
            }
            else
            {
                chkDistributorClass.Visible = false;
                this.chkAllDistributorClass.Text = "All Classification";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeReportDistributorInvoiceWise.aspxddlDistributorClass_SelectedIndexChanged()", ex.Message);

        }
    }
    /// <summary>
    /// Replaces the saved rows for the selected customer group with the ticked checklist items,
    /// rebinds the list box and rebuilds the customer SQL fragment. The fragment is stored in
    /// ViewState["strAddClassiQuery"] and given to the customer-name autocomplete.
    /// </summary>
    protected void btnAddCustClassification_Click(object sender, EventArgs e)
    {
        DataSet ds = (DataSet)this.ViewState["dsGroup"];
        this.dtCustClassValue = (DataTable)Session["dtCustClassValue"];
        // Collected before the loop so the rows can be removed without changing the collection
        // being enumerated.
        DataRow[] deletedRows = this.dtCustClassValue.Select("GroupID ='" + this.ddlCustClass.SelectedValue + "'");
        try
        {
            foreach (DataRow dRow in deletedRows)
            {
                this.dtCustClassValue.Rows.Remove(dRow);
            }
            foreach (ListItem item in this.chkCustomerClass.Items)
            {
                if (item.Selected)
                {
                    // ControlText is "<group display text>:<item text>". The remove handler and
                    // GenerateReport split it at the colon.
                    this.dtCustClassValue.Rows.Add(this.ddlCustClass.SelectedValue, item.Value, this.ddlCustClass.SelectedItem.Text.ToString() + ":" + item.Text);
                }
            }
            // Stored under the key dtGroupValue; the rest of this page reads the table from
            // dtCustClassValue.
            Session["dtGroupValue"] = this.dtCustClassValue;
            this.lstCustomerClassification.Items.Clear();
            this.lstCustomerClassification.DataSource = this.dtCustClassValue;
            this.lstCustomerClassification.DataTextField = "ControlText";
            this.lstCustomerClassification.DataValueField = "ControlID";
            this.lstCustomerClassification.DataBind();
            // Sorting by GroupID places rows of one group next to each other. The loop below opens
            // a new IN list only when the group changes, so unsorted rows would split a group into
            // several lists.
            DataView dataView = this.dtCustClassValue.DefaultView;
            dataView.Sort = "GroupID asc";
            DataTable dtSortedDataTable = dataView.ToTable();
            // Rows (A,'1'), (A,'2'), (B,'7') become "PCustomer.AId in ('1','2',) and PCustomer.BId
            // in ('7',". The cleanup below turns that into "and PCustomer.AId in ('1','2') and
            // PCustomer.BId in ('7')".
            for (int i = 0; i < dtSortedDataTable.Rows.Count; i++)
            {
                strDataRow = dtSortedDataTable.Rows[i][0].ToString();
                strDataRow = "PCustomer." + strDataRow;
                strIds = dtSortedDataTable.Rows[i][1].ToString();
                if (stroldClass != strDataRow)
                {
                    if (strAddClassiQuery != "")
                    {
                        strAddClassiQuery += ") and ";
                    }
                    strAddClassiQuery = strAddClassiQuery + strDataRow + "Id in (";
                    stroldClass = strDataRow;
                }
                strAddClassiQuery = strAddClassiQuery + "'" + strIds + "',";
            }
            if (strAddClassiQuery != "")
            {
                // Removes the trailing comma inside each closed list, trims the final comma and
                // adds the leading "and" and the closing bracket, so the fragment can be appended
                // to a WHERE clause.
                strAddClassiQuery = strAddClassiQuery.Replace(",)", ")");
                strAddClassiQuery = strAddClassiQuery.Substring(0, strAddClassiQuery.Length - 1);
                strAddClassiQuery = "and " + strAddClassiQuery + ")";
            }
            // The context key filters the customer-name suggestions by the chosen classifications.
            aceCustomerName.ContextKey = strAddClassiQuery;
            this.ViewState["strAddClassiQuery"] = strAddClassiQuery;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeReportDistributorInvoiceWise.aspxbtnAddCustClassification_Click()", ex.Message);

        }
    }
    /// <summary>
    /// Removes the selected entries from the customer classification list box and table, unticks
    /// matching checklist items of the current group and rebuilds or clears the customer fragment
    /// and autocomplete key.
    /// </summary>
    protected void btnRemoveCustClassification_Click(object sender, EventArgs e)
    {
        this.dtCustClassValue = (DataTable)Session["dtCustClassValue"];
        try
        {
            // Runs Count+1 times. Each pass removes whichever item is currently selected, so
            // several selected items are taken out one by one, and the loop does nothing once no
            // selection is left.
            for (int i = 0; i <= this.lstCustomerClassification.Items.Count; i++)
            {
                if (this.lstCustomerClassification.SelectedIndex != -1)
                {
                    strcontrolText = this.lstCustomerClassification.SelectedItem.Text;
                    // The text before the first colon is the group display text. The matching
                    // checkbox is unticked only when that group is the one currently shown in the
                    // checklist.
                    strcontrolText = strcontrolText.Substring(0, strcontrolText.IndexOf(":"));
                    if (strcontrolText == this.ddlCustClass.SelectedItem.Text)
                    {
                        controlID = this.lstCustomerClassification.SelectedValue;
                        foreach (ListItem item in this.chkCustomerClass.Items)
                        {
                            if (item.Value == controlID)
                            {
                                this.chkCustomerClass.Items[this.chkCustomerClass.Items.IndexOf(item)].Selected = false;
                            }
                        }
                    }
                    this.custClassiSelectedIndex = this.lstCustomerClassification.SelectedIndex;
                    this.lstCustomerClassification.Items.RemoveAt(this.custClassiSelectedIndex);
                    // The row is found through DefaultView at the list-box index, so the view's
                    // order must match the list box order. Deleting a row that is still in the
                    // Added state removes it from the table at once.
                    this.dtCustClassValue.DefaultView[this.custClassiSelectedIndex].Row.Delete();
                }
            }
            this.lstCustomerClassification.Items.Clear();
            this.lstCustomerClassification.DataSource = this.dtCustClassValue;
            this.lstCustomerClassification.DataTextField = "ControlText";
            this.lstCustomerClassification.DataValueField = "ControlID";
            this.lstCustomerClassification.DataBind();
            Session["dtCustClassValue"] = this.dtCustClassValue;
            this.chkAllCustomerClass.Checked = false;
            // Rebuilds the fragment from the remaining rows with the same steps as the add
            // handler. With no rows left, the fragment and context key are cleared instead, so
            // GenerateReport applies no customer classification filter.
            if (this.dtCustClassValue.Rows.Count > 0)
            {
                DataView dataView = this.dtCustClassValue.DefaultView;
                dataView.Sort = "GroupID asc";
                DataTable dtSortedDataTable = dataView.ToTable();
                for (int i = 0; i < dtSortedDataTable.Rows.Count; i++)
                {
                    this.strDataRow = dtSortedDataTable.Rows[i][0].ToString();
                    this.strDataRow = "PCustomer." + this.strDataRow;
                    this.strIds = dtSortedDataTable.Rows[i][1].ToString();
                    if (stroldClass != strDataRow)
                    {
                        if (strRemoveClassiQuery != "")
                        {
                            strRemoveClassiQuery += ") and ";
                        }
                        strRemoveClassiQuery = strRemoveClassiQuery + strDataRow + "Id in (";
                        stroldClass = strDataRow;
                    }
                    strRemoveClassiQuery = strRemoveClassiQuery + "'" + strIds + "',";
                }
                strRemoveClassiQuery = strRemoveClassiQuery.Replace(",)", ")");
                strRemoveClassiQuery = strRemoveClassiQuery.Substring(0, strRemoveClassiQuery.Length - 1);
                strRemoveClassiQuery = "and " + strRemoveClassiQuery + ")";
                aceCustomerName.ContextKey = strRemoveClassiQuery;
                // The rebuilt fragment replaces the add key, because that is the key
                // GenerateReport reads.
                this.ViewState["strAddClassiQuery"] = strRemoveClassiQuery;
                this.txtCustomerName.Text = "";
            }
            else
            {
                this.txtCustomerName.Text = "";
                this.ViewState["strAddClassiQuery"] = null;
                this.aceCustomerName.ContextKey = "";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeReportDistributorInvoiceWise.aspxbtnRemoveCustClassification_Click()", ex.Message);

        }
    }
    /// <summary>
    /// Replaces the saved rows for the selected distributor group with the ticked items, builds a
    /// PDistributor fragment in ViewState["sqlAddDistQuery"] and reloads the distributor checklist
    /// filtered by it.
    /// </summary>
    protected void btnAddDistributorClassification_Click(object sender, EventArgs e)
    {
        try
        {
            this.dtDistClassValue = (DataTable)Session["dtDistClassValue"];
            DataRow[] deletedRows = this.dtDistClassValue.Select("GroupID ='" + this.ddlDistributorClassification.SelectedValue + "'");
            Dictionary<string, string> hashtable = new Dictionary<string, string>();
            foreach (DataRow dRow in deletedRows)
            {
                this.dtDistClassValue.Rows.Remove(dRow);
            }
            foreach (ListItem item in this.chkDistributorClass.Items)
            {
                if (item.Selected)
                {
                    this.dtDistClassValue.Rows.Add(this.ddlDistributorClassification.SelectedValue, item.Value, this.ddlDistributorClassification.SelectedItem.Text.ToString() + ":" + item.Text);
                }
            }
            Session["dtDistClassValue"] = this.dtDistClassValue;
            this.lstdistributorClassification.Items.Clear();
            this.lstdistributorClassification.DataSource = this.dtDistClassValue;
            this.lstdistributorClassification.DataTextField = "ControlText";
            this.lstdistributorClassification.DataValueField = "ControlID";
            this.lstdistributorClassification.DataBind();
            DataView dataView = this.dtDistClassValue.DefaultView;
            dataView.Sort = "GroupID asc";
            DataTable dtSortedDataTable = dataView.ToTable();
            // Same grouping as the customer fragment, with the "PDistributor." prefix: rows
            // (A,'1'), (B,'7') give "and PDistributor.AId in ('1') and PDistributor.BId in ('7')".
            for (int i = 0; i < dtSortedDataTable.Rows.Count; i++)
            {
                strDataRow = dtSortedDataTable.Rows[i][0].ToString();
                strDataRow = "PDistributor." + strDataRow;
                strIds = dtSortedDataTable.Rows[i][1].ToString();
                if (stroldClass != strDataRow)
                {
                    if (strAddClassiQuery != "")
                    {
                        strAddClassiQuery += ") and ";
                    }
                    strAddClassiQuery = strAddClassiQuery + strDataRow + "Id in (";
                    stroldClass = strDataRow;
                }
                strAddClassiQuery = strAddClassiQuery + "'" + strIds + "',";
            }
            // This cleanup runs even when no rows exist. An empty fragment then makes Substring
            // throw, the catch logs it and the checklist is not reloaded.
            strAddClassiQuery = strAddClassiQuery.Replace(",)", ")");
            strAddClassiQuery = strAddClassiQuery.Substring(0, strAddClassiQuery.Length - 1);
            strAddClassiQuery = "and " + strAddClassiQuery + ")";
            this.ViewState["sqlAddDistQuery"] = strAddClassiQuery;
            this.LoadDistributorOnAddClick();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeReportDistributorInvoiceWise.aspxbtnAddDistributorClassification_Click()", ex.Message);

        }
    }
    /// <summary>
    /// Removes the selected entries from the distributor classification list box and table, unticks
    /// the matching checklist items and reloads the distributor list with the remaining filter, or
    /// unfiltered when none remain.
    /// </summary>
    protected void btnRemoveDistributorClassification_Click(object sender, EventArgs e)
    {
        string controlText = "";
        string controlId = "";
        this.dtDistClassValue = (DataTable)Session["dtDistClassValue"];

        try
        {
            // Same Count+1 loop as the customer version, taking one selected item per pass.
            for (int i = 0; i <= this.lstdistributorClassification.Items.Count; i++)
            {
                if (this.lstdistributorClassification.SelectedIndex != -1)
                {
                    controlText = this.lstdistributorClassification.SelectedItem.Text;
                    controlText = controlText.Substring(0, controlText.IndexOf(":"));
                    if (controlText == this.ddlDistributorClassification.SelectedItem.Text)
                    {
                        controlId = this.lstdistributorClassification.SelectedValue;
                        foreach (ListItem item in this.chkDistributorClass.Items)
                        {
                            if (item.Value == controlId)
                            {
                                this.chkDistributorClass.Items[this.chkDistributorClass.Items.IndexOf(item)].Selected = false;
                            }
                        }
                    }
                    distClassiSelectedIndex = this.lstdistributorClassification.SelectedIndex;
                    this.lstdistributorClassification.Items.RemoveAt(distClassiSelectedIndex);
                    // Deletes by position in Rows, not through DefaultView, so the list box order
                    // must match the table's row order.
                    this.dtDistClassValue.Rows[distClassiSelectedIndex].Delete();
                }
            }
            this.lstdistributorClassification.Items.Clear();
            this.lstdistributorClassification.DataSource = this.dtDistClassValue;
            this.lstdistributorClassification.DataTextField = "ControlText";
            this.lstdistributorClassification.DataValueField = "ControlID";
            this.lstdistributorClassification.DataBind();
            Session["dtDistClassValue"] = this.dtDistClassValue;
            this.chkAllDistributorClass.Checked = false;
            if (this.dtDistClassValue.Rows.Count > 0)
            {
                DataView dataView = this.dtDistClassValue.DefaultView;
                dataView.Sort = "GroupID asc";
                DataTable dtSortedDataTable = dataView.ToTable();
                for (int i = 0; i < dtSortedDataTable.Rows.Count; i++)
                {
                    this.strDataRow = dtSortedDataTable.Rows[i][0].ToString();
                    this.strDataRow = "PDistributor." + this.strDataRow;
                    this.strIds = dtSortedDataTable.Rows[i][1].ToString();
                    if (stroldClass != strDataRow)
                    {
                        if (strRemoveClassiQuery != "")
                        {
                            strRemoveClassiQuery += ") and ";
                        }
                        strRemoveClassiQuery = strRemoveClassiQuery + strDataRow + "Id in (";
                        stroldClass = strDataRow;
                    }
                    strRemoveClassiQuery = strRemoveClassiQuery + "'" + strIds + "',";
                }
                strRemoveClassiQuery = strRemoveClassiQuery.Replace(",)", ")");
                strRemoveClassiQuery = strRemoveClassiQuery.Substring(0, strRemoveClassiQuery.Length - 1);
                strRemoveClassiQuery = "and " + strRemoveClassiQuery + ")";
                // LoadDistributorOnRemoveClick reads the remove key, while GenerateReport reads
                // sqlAddDistQuery, so both keys get the rebuilt fragment.
                this.ViewState["sqlRemoveDistriQuery"] = strRemoveClassiQuery;
                this.ViewState["sqlAddDistQuery"] = strRemoveClassiQuery;
                this.LoadDistributorOnRemoveClick();
            }
            else
            {
                // With no classifications left, the distributor filter is cleared and the full
                // list for the login is loaded.
                this.ViewState["sqlAddDistQuery"] = null;
                this.LoadDistributor();
            }
        }

        catch (Exception ex)
        {
            exp.WriteToLog("SchemeReportDistributorInvoiceWise.aspxbtnRemoveDistributorClassification_Click()", ex.Message);

        }
    }
    /// <summary>
    /// Lists distributors returned by fnGetDistributorsOfUser for the login, narrowed by the saved
    /// classification fragment while the list box has entries, and binds them to the distributor
    /// checklist.
    /// </summary>
    private void LoadDistributorOnAddClick()
    {
        try
        {
            DataSet ds = new DataSet();
            this.strDistributorClassiData = (string)this.ViewState["sqlAddDistQuery"];
            this.strQuery = "select distributorid as Id,distributor as Name from PDistributor where Distributorid ";
            this.strQuery = this.strQuery + " in(select distributorid from fnGetDistributorsOfUser('" + (string)Session["LoginId"] + "'))";
            if (lstdistributorClassification.Items.Count > 0)
            {
                // The fragment starts with "and", so it can follow the closing bracket of the IN
                // clause directly.
                this.strQuery += this.strDistributorClassiData;
            }
            // No space is added before "order by". The query text must end in ")" at this point
            // for the SQL to stay valid.
            this.strQuery += "order by distributor";
            ds = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            this.chkDistributor.DataSource = ds;
            this.chkDistributor.DataTextField = "Name";
            this.chkDistributor.DataValueField = "Id";
            this.chkDistributor.DataBind();

        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeReportDistributorInvoiceWise.aspxloadDistributorOnAddClick()", ex.Message);
        }
    }
    /// <summary>
    /// Like LoadDistributorOnAddClick, but it also limits distributors to areas under the chosen
    /// area and reads the fragment saved by the remove handler.
    /// </summary>
    private void LoadDistributorOnRemoveClick()
    {
        try
        {

            DataSet ds = new DataSet();
            this.strRemoveDistributorClassiData = (string)this.ViewState["sqlRemoveDistriQuery"];
            this.strQuery = "select distributorid as Id,distributor as Name from PDistributor where  ";
            this.strQuery = this.strQuery + " Distributorid in(select distributorid from fnGetDistributorsOfUser('" + (string)Session["LoginId"] + "'))";

            if (this.txtAreaName.Text != "" && this.txtAreaName.Text != null)
            {
                // Applied only when an area name is shown. It matches areas whose AreaParentId
                // text contains the area id, with single quotes in the id doubled.
                this.strQuery = strQuery + " and areaid in(select areaid from AreaParentList where AreaParentId like '% " + this.txtAreaID.Value.Replace("'", "''") + "%')";
            }
            if (lstdistributorClassification.Items.Count > 0)
            {
                this.strQuery += this.strRemoveDistributorClassiData;
            }
            this.strQuery += "order by distributor";
            ds = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            this.chkDistributor.DataSource = ds;
            this.chkDistributor.DataTextField = "Name";
            this.chkDistributor.DataValueField = "Id";
            this.chkDistributor.DataBind();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeReportDistributorInvoiceWise.aspxLoadDistributorOnRemoveClick()", ex.Message);
        }
    }
    /// <summary>
    /// Loads every distributor the login may see, optionally limited to the chosen area, with no
    /// classification filter. It is used on first load, after reset and when all distributor
    /// classifications are removed.
    /// </summary>
    private void LoadDistributor()
    {
        try
        {
            string tempSchemeArea = (string)Session["TempSchemeArea"];
            DataSet ds = new DataSet();
            this.strQuery = "select distributorid as Id,distributor as Name from PDistributor where ";
            this.strQuery = this.strQuery + " Distributorid in(select distributorid from fnGetDistributorsOfUser('" + (string)Session["LoginId"] + "'))";

            if (this.txtAreaName.Text != "" && this.txtAreaName.Text != null)
            {
                this.strQuery = strQuery + " and areaid in(select areaid from AreaParentList where AreaParentId like '% " + this.txtAreaID.Value.Replace("'", "''") + "%')";
            }
            this.strQuery += "order by distributor";
            ds = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            this.chkDistributor.DataSource = ds;
            this.chkDistributor.DataTextField = "Name";
            this.chkDistributor.DataValueField = "Id";
            this.chkDistributor.DataBind();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeReportDistributorInvoiceWise.aspxloadDistributor()", ex.Message);
        }
    }

    #region view changed
    /// <summary>
    /// Entering view 1 registers the client function seturl() to run after the page loads.
    /// </summary>
    protected void mvScheme_ActiveViewChanged(object sender, EventArgs e)
    {
        if (this.mvScheme.ActiveViewIndex == 1)
        {
            ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "Scripturl", "seturl()", true);
        }
    }
    #endregion
    #region GENERATE_CLICK
    /// <summary>
    /// Runs the detail report. The mode flag is set to false in ViewState first, because
    /// GenerateReport reads the mode from ViewState.
    /// </summary>
    protected void btnGenerate_click(object sender, EventArgs e)
    {
        this.ViewState["isGenerateSummery"] = false;
        bool IsSucess = this.GenerateReport(false);
        if (IsSucess)
            lblView2Error.Text = "";
        else
            lblView2Error.Text = "Error while Generating Report.";

    }
    #endregion
    #region GENERATE_REPORT_FUNCTION
    /// <summary>
    /// Builds the filters and the readable criteria text from the controls and saved fragments,
    /// runs the stored procedure and renders the result into Label2 before switching to view 2. It
    /// returns false only when an exception is caught.
    /// </summary>
    private bool GenerateReport(bool IsSummary)
    {
        bool ret = true;
        string strUserType = string.Empty;
        string strDistributorlog = string.Empty;
        string strCustomerlog = string.Empty;
        try
        {
            // A user whose type is "3" is limited to the distributor linked to the user id, and
            // type "4" to the linked customer. These values override the chosen filters further
            // down.
            strUserType = this.genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Type from UserMaster where Id= '" + (string)Session["UserId"] + "'");
            if (strUserType == "3")
            {
                strDistributorlog = this.genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select DistributorId from Pdistributor where UserId= '" + (string)Session["UserId"] + "'");

            }
            else if (strUserType == "4")
            {
                strCustomerlog = this.genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select CustomerId from Pcustomer where UserId= '" + (string)Session["UserId"] + "'");
            }
            this.strCustomerLbl = this.genClass.getLabelName("PARTY");
            this.strCustomerLbl = this.strCustomerLbl.Substring(0, this.strCustomerLbl.Length - 1);
            this.strDistributorLbl = this.genClass.getLabelName("DISTRIBUTOR");
            this.strDistributorLbl = this.strDistributorLbl.Substring(0, this.strDistributorLbl.Length - 1);
            this.strCriteria = string.Empty;
            // The mode comes from ViewState, which btnGenerate_click and btnGenerateReport_Click
            // set before calling this method.
            isGenerateSummery = (bool)this.ViewState["isGenerateSummery"];
            string[] strDistList = null;
            this.lblErrorMessage.Text = "No record found.";
            // The fragments saved by the classification handlers; they stay empty when no
            // classification was added.
            if (this.ViewState["strAddClassiQuery"] != null)
            {
                this.strFinalCustQuery = (string)this.ViewState["strAddClassiQuery"];
            }
            if (this.ViewState["sqlAddDistQuery"] != null)
            {
                this.strFinalDistQuery = (string)this.ViewState["sqlAddDistQuery"];
            }

            this.strLoginId = (string)Session["LoginId"];
            // OdbcDataAdapter.Fill opens this closed connection for the call and closes it again
            // afterwards.
            OdbcConnection connection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            this.strSchemeId = this.ddlScheme.SelectedValue;
            this.strSchemeName = this.ddlScheme.SelectedItem.Text;
            this.strAreaId = this.txtAreaID.Value;
            // The customer id chosen through the autocomplete, with single quotes doubled for
            // embedding in the EXEC text.
            this.strCustomer = this.hdfCustomerid.Value.Replace("'", "''");
            this.strCustomerName = this.txtCustomerName.Text;
            this.strAreaCriteria = this.txtAreaName.Text;
            this.strYear = this.ddlYear.SelectedItem.Text;
            this.dtCustClassValue = (DataTable)Session["dtCustClassValue"];
            // Sorted copies of both classification tables, so that the criteria text lists each
            // group's values together.
            DataView dataView = this.dtCustClassValue.DefaultView;
            dataView.Sort = "GroupID asc";
            DataTable dtSortedDataTable = dataView.ToTable();
            this.dtDistClassValue = (DataTable)Session["dtDistClassValue"];
            DataView dataView1 = this.dtDistClassValue.DefaultView;
            dataView1.Sort = "GroupID asc";
            DataTable dtSortDistClassDataTable = dataView1.ToTable();

            // The placeholder item or an empty value stops the run with a message, and nothing is
            // queried.
            if (this.strSchemeId == "" || this.strSchemeId.ToLower() == "select scheme")
            {
                this.lblErrorMsg.Text = "Please Select Scheme Name.";
            }
            else
            {
                // The title uses the scheme's own date range, not the financial year: "For the
                // Period dd/MMM/yyyy to dd/MMM/yyyy,Generated on …".
                this.strToDate = this.genClass.ReturnScaler(this.connectionString, "Select ToDate from schemeMaster where id='" + this.ddlScheme.SelectedValue + "'");
                this.strFromDate = this.genClass.ReturnScaler(this.connectionString, "Select FromDate from schemeMaster where id='" + this.ddlScheme.SelectedValue + "'");
                this.strWhereTitle = "For the Period " + Convert.ToDateTime(this.strFromDate).ToString("dd/MMM/yyyy") + " to " + Convert.ToDateTime(this.strToDate).ToString("dd/MMM/yyyy") + ",Generated on " + DateTime.Now.ToString("dd/MMM/yyyy hh:mm:ss");
                // The criteria text grows as "Area= [..],Scheme Name= [..], OutputIn=..,". Every
                // part ends with a comma, and exportToExcel_click trims the last one.
                if (!string.IsNullOrEmpty(this.txtAreaName.Text))
                {
                    this.strCriteria = "Area= [" + this.strAreaCriteria + "],";
                }
                this.strSchemeCriteria = "Scheme Name= [" + this.strSchemeName + "],";
                if (!string.IsNullOrEmpty(this.strCriteria))
                {
                    this.strCriteria = this.strCriteria + this.strSchemeCriteria;
                }
                else
                {
                    this.strCriteria = this.strSchemeCriteria;
                }
                // The scheme part was just added, so strCriteria is never empty here and only the
                // first branch runs.
                if (!string.IsNullOrEmpty(this.strCriteria))
                {
                    this.strCriteria = this.strCriteria + " OutputIn=" + this.ddlUOM.SelectedItem.Text + ",";
                }
                else
                {
                    this.strCriteria = " OutputIn=" + this.ddlUOM.SelectedItem.Text + ",";
                }
                this.lblErrorMsg.Visible = false;

                #region Make String for Query.
                // With no single customer chosen, the customer filter comes from classifications;
                // otherwise only the customer id is passed.
                if (string.IsNullOrEmpty(this.strCustomer))
                {
                    // Covers the "all" checkbox or no saved classifications. A caption other than
                    // "All Classification" means a group is chosen, so the saved fragment is still
                    // passed.
                    if (this.chkAllCustomerClass.Checked || this.lstCustomerClassification.Items.Count == 0)
                    {
                        this.strAllCustClass = this.chkAllCustomerClass.Text;
                        if (this.strAllCustClass.ToLower() != "all classification")
                        {
                            // The EXEC runs with quoted_identifier off, so double-quoted text is a
                            // string literal and the single quotes inside the fragment need no
                            // escaping.
                            this.strCustCLass = "\"" + this.strFinalCustQuery + "\"";
                        }
                        else
                        {
                            if (this.chkAllCustomerClass.Checked)
                            {
                                if (!string.IsNullOrEmpty(this.strCriteria))
                                {
                                    this.strCriteria = this.strCriteria + this.strCustomerLbl + " Classification=[" + this.strAllCustClass + "],";
                                }
                                else
                                {
                                    this.strCriteria = this.strCustomerLbl + " Classification=[" + this.strAllCustClass + "],";
                                }
                            }
                            // An empty double-quoted literal passes no customer classification
                            // filter.
                            this.strCustCLass = "\"\"";
                        }

                    }
                    else
                    {
                        this.strCustCLass = "\"" + this.strFinalCustQuery + "\"";
                    }
                    // Rows "G:a", "G:b", "H:c" give "[G:a,b,,[H:c,". Replacing ",," by "]," gives
                    // "[G:a,b],[H:c,". Trimming the last character and appending "]," gives
                    // "[G:a,b],[H:c],", which is prefixed with "<label> Classification= ".
                    if (dtSortedDataTable.Rows.Count > 0)
                    {
                        for (int k = 0; k < dtSortedDataTable.Rows.Count; k++)
                        {
                            this.customerClassifications = dtSortedDataTable.Rows[k][2].ToString();
                            // The group text is what comes before the first colon and the value is
                            // what follows the last colon, so a value that contains a colon is
                            // shortened.
                            this.strclass = this.customerClassifications.Substring(0, this.customerClassifications.IndexOf(":"));
                            this.values = this.customerClassifications.Substring(this.customerClassifications.LastIndexOf(":") + 1);
                            if (this.stroldClass != this.strclass)
                            {
                                if (this.strCustCriteria != "")
                                {
                                    this.strCustCriteria += ",";
                                }
                                this.strCustCriteria = this.strCustCriteria + "[" + this.strclass + ":";
                                this.stroldClass = this.strclass;
                            }
                            this.strCustCriteria = this.strCustCriteria + this.values + ",";
                        }
                        this.strCustCriteria = this.strCustCriteria.Replace(",,", "],");
                        this.strCustCriteria = this.strCustCriteria.Substring(0, this.strCustCriteria.Length - 1);
                        this.strCustCriteria = this.strCustCriteria + "],";
                        this.strCustCriteria = this.strCustomerLbl + " Classification= " + this.strCustCriteria;
                        if (!string.IsNullOrEmpty(this.strCriteria))
                        {
                            this.strCriteria = this.strCriteria + this.strCustCriteria;
                        }
                        else
                        {
                            this.strCriteria = this.strCustCriteria;
                        }
                    }
                }
                else
                {
                    // With a chosen customer, the criteria text gets the customer name and the
                    // customer classification argument is an empty literal.
                    if (!string.IsNullOrEmpty(this.strCriteria))
                    {
                        if (this.strCustomerName != "")
                        {
                            this.strCriteria = this.strCriteria + this.strCustomerLbl + "= [" + this.strCustomerName + "],";
                        }
                    }
                    else
                    {
                        this.strCriteria = this.strCustomerLbl + "= [" + this.strCustomerName + "],";
                    }
                    this.strCustCLass = "\"\"";
                }
                // i is the next free slot in strDistList.
                this.i = 0;
                // "All distributors" passes an empty literal for the ids and records the checkbox
                // caption in the criteria text.
                if (this.chkAllDistributor.Checked)
                {
                    this.strDistIds = "\"\"";
                    if (!string.IsNullOrEmpty(this.strCriteria))
                    {
                        this.strCriteria = this.strCriteria + this.strDistributorLbl + "=[" + this.chkAllDistributor.Text + "],";
                    }
                    else
                    {
                        this.strCriteria = this.strDistributorLbl + "=[" + this.chkAllDistributor.Text + "],";
                    }
                }
                else
                {
                    // Sized to the item count. Selected values fill the front of the array, and
                    // the remaining slots stay null and are skipped below.
                    strDistList = new string[this.chkDistributor.Items.Count];
                    foreach (ListItem li in this.chkDistributor.Items)
                    {
                        if (li.Selected)
                        {
                            strDistList[this.i++] = li.Value;
                        }
                    }
                    for (int j = 0; j < strDistList.Length; j++)
                    {
                        if (strDistList[j] != null)
                        {
                            // Selected ids d1 and d2 become "'d1','d2',". After trimming, the list
                            // is wrapped in double quotes as "\"'d1','d2'\"", and the selected
                            // names go into the criteria text.
                            this.strDistIds = this.strDistIds + "'" + strDistList[j] + "',";
                        }
                    }
                    if (!string.IsNullOrEmpty(this.strDistIds))
                    {
                        this.strDistIds = this.strDistIds.Substring(0, this.strDistIds.Length - 1);
                        foreach (ListItem li in this.chkDistributor.Items)
                        {
                            if (li.Selected)
                            {
                                this.strDistributorCriteria = this.strDistributorCriteria + li.Text + ",";
                            }
                        }
                        this.strDistributorCriteria = this.strDistributorCriteria.Substring(0, this.strDistributorCriteria.Length - 1);
                        if (!string.IsNullOrEmpty(this.strCriteria))
                        {
                            this.strCriteria = this.strCriteria + this.strDistributorLbl + "=[" + this.strDistributorCriteria + "],";
                        }
                        else
                        {
                            this.strCriteria = this.strDistributorLbl + "=[" + this.strDistributorCriteria + "],";
                        }
                        this.strDistIds = "\"" + this.strDistIds + "\"";
                    }
                }
                
                // Distributor classifications are used only when no specific distributor ids were
                // chosen; otherwise an empty classification literal is passed.
                if (string.IsNullOrEmpty(this.strDistIds))
                {
                    if (this.chkAllDistributorClass.Checked || this.lstdistributorClassification.Items.Count == 0)
                    {
                        this.strAllDistClass = this.chkAllDistributorClass.Text;
                        if (this.strAllDistClass.ToLower() != "all classification")
                        {
                            this.strDistClass = "\"" + this.strFinalDistQuery + "\"";
                        }
                        else
                        {
                            if (this.chkAllDistributorClass.Checked)
                            {
                                if (!string.IsNullOrEmpty(this.strCriteria))
                                {
                                    this.strCriteria = this.strCriteria + this.strDistributorLbl + " Classification=[" + this.strAllDistClass + "],";
                                }
                                else
                                {
                                    this.strCriteria = this.strDistributorLbl + " Classification=[" + this.strAllDistClass + "],";
                                }
                            }
                            this.strDistClass = "\"\"";
                        }

                    }
                    else
                    {
                        this.strDistClass = "\"" + this.strFinalDistQuery + "\"";
                    }
                    if (dtSortDistClassDataTable.Rows.Count > 0)
                    {
                        for (int k = 0; k < dtSortDistClassDataTable.Rows.Count; k++)
                        {
                            this.distClassifications = dtSortDistClassDataTable.Rows[k][2].ToString();
                            this.strdistclass = this.distClassifications.Substring(0, this.distClassifications.IndexOf(":"));
                            this.distValues = this.distClassifications.Substring(this.distClassifications.LastIndexOf(":") + 1);
                            // The comparison is made against the previous value rather than the
                            // group, so each value opens its own bracket: rows "G:a","G:b" give
                            // "[G:a],[G:b],".
                            if (this.strolddistClass != this.distValues)
                            {
                                if (this.strDistCriteria != "")
                                {
                                    this.strDistCriteria += ",";
                                }
                                this.strDistCriteria = this.strDistCriteria + "[" + this.strdistclass + ":";
                                this.strolddistClass = this.distValues;
                            }
                            this.strDistCriteria = this.strDistCriteria + this.distValues + ",";
                        }
                        this.strDistCriteria = this.strDistCriteria.Replace(",,", "],");
                        this.strDistCriteria = this.strDistCriteria.Substring(0, this.strDistCriteria.Length - 1);
                        this.strDistCriteria = this.strDistCriteria + "],";
                        // Unlike the customer text, this prefix is fixed and does not use the
                        // configured distributor label.
                        this.strDistCriteria = "Distributor Classification= " + this.strDistCriteria;
                        if (!string.IsNullOrEmpty(this.strCriteria))
                        {
                            this.strCriteria = this.strCriteria + this.strDistCriteria;
                        }
                        else
                        {
                            this.strCriteria = this.strDistCriteria;
                        }
                    }

                }
                else
                {
                    this.strDistClass = "\"\"";
                }
                // Guarantees a quoted literal for the ids argument so that the EXEC keeps its
                // argument count.
                if (string.IsNullOrEmpty(this.strDistIds))
                {
                    this.strDistIds = "\"\"";
                }
                // For a distributor login, the linked distributor id replaces any chosen
                // distributors.
                if (strDistributorlog.Trim() != "")
                {
                    this.strDistIds = "\"'" + strDistributorlog + "'\"";
                }
                // For a customer login, the linked customer id replaces the chosen customer.
                if (strCustomerlog.Trim() != "")
                {
                    this.strCustomer = strCustomerlog.Replace("'", "''");
                }
                #endregion
                DataSet dsSchemeReport = new DataSet();
                // The arguments are login, scheme, customer id, customer class fragment,
                // distributor ids, distributor class fragment, the summary flag ('1' summary, '0'
                // detail) and the selected unit id.
                if (isGenerateSummery)
                {
                    this.strQuery = "set quoted_identifier off EXEC prSchemeReportDistributorInvoiceWise  '" + strLoginId + "','" + strSchemeId + "','" + strCustomer + "'," + strCustCLass + "," + strDistIds + "," + strDistClass + ",'1'" + ",'" + ddlUOM.SelectedValue + "'";
                }
                else
                {
                    this.strQuery = "set quoted_identifier off EXEC prSchemeReportDistributorInvoiceWise  '" + strLoginId + "','" + strSchemeId + "','" + strCustomer + "'," + strCustCLass + "," + strDistIds + "," + strDistClass + ",'0'" + ",'" + ddlUOM.SelectedValue + "'";
                }
                OdbcDataAdapter dbcda = new OdbcDataAdapter(this.strQuery, connection);
                // A CommandTimeout of 0 lets the procedure run without a time limit.
                dbcda.SelectCommand.CommandTimeout = 0;
                dbcda.Fill(dsSchemeReport);
                // The result and criteria are kept in ViewState so exportToExcel_click can rebuild
                // the HTML without running the query again.
                this.ViewState["dsSchemeReport"] = dsSchemeReport;
                string strViewHtml = "";
                this.ViewState["strCriteria"] = strCriteria;
                if (isGenerateSummery)
                {
                    if (!IsDirectExport)
                    {
                        // strHeader is set only after this call, so the summary on screen is
                        // rendered with an empty header, no period text and no criteria block.
                        strViewHtml = this.ConvertToHTMLSchemeReportDistributorInvoiceWise(isGenerateSummery, dsSchemeReport, "Scheme Report", this.strCriteria, "", "", false);
                        Label2.Text = strViewHtml;
                        this.mvScheme.ActiveViewIndex = 2;
                        this.strHeader = "Distributor InvoiceWise";
                    }
                }
                else
                {
                    // The detail view renders the first result set with grouped headers; with no
                    // result tables, the "No record found." label is shown instead.
                    if (dsSchemeReport.Tables.Count > 0)
                    {
                        DataTable dtScheme = dsSchemeReport.Tables[0];
                        this.lblErrorMessage.Visible = false;
                        this.dgSchemeData.Visible = true;
                        this.strExportExcel = this.Export_Master_ExcelSchemeDistributorInvoiceWiseReport("Scheme Report", "Scheme Report", this.strHeader, this.strWhereTitle, this.strCriteria, dsSchemeReport, true, true);
                        this.Label2.Text = this.strExportExcel;
                    }
                    else
                    {
                        this.dgSchemeData.Visible = false;
                        this.lblErrorMessage.Visible = true;
                    }
                    this.strHeader = "Distributor InvoiceWise";
                    this.mvScheme.ActiveViewIndex = 2;
                }
                // Saved for exportToExcel_click, which reads these keys back.
                this.ViewState["strHeader"] = this.strHeader;
                this.ViewState["strWhereTitle"] = this.strWhereTitle;
            }
        }
        catch (Exception ex)
        {
            // Any failure is logged and reported through the return value; the caller shows the
            // error text.
            exp.WriteToLog("GenerateReport Function ", ex.Message);
            ret = false;
        }
        return ret;
    }

    #endregion
    #region BUTTON_CLICK
    /// <summary>
    /// Resets the filters. It reselects the current financial year, clears the scheme, area,
    /// customer and classification choices, empties both classification tables and list boxes,
    /// drops the saved fragments and reloads the full distributor list.
    /// </summary>
    protected void btnReset_click(object sender, EventArgs e)
    {
        try
        {
            // Same current-year lookup as on first load, matching today's date against pdate.
            this.strQuery = "select Fyear from pdate where date='" + System.DateTime.Now.ToString("ddMMMyyyy") + "'";
            strQuery = genClass.ReturnScaler(this.connectionString, strQuery);
            this.ddlYear.SelectedValue = strQuery;
            int i;
            this.dtCustClassValue = (DataTable)Session["dtCustClassValue"];
            this.dtDistClassValue = (DataTable)Session["dtDistClassValue"];
            this.txtAreaName.Text = "";
            this.ddlScheme.SelectedIndex = 0;
            this.ddlCustClass.SelectedIndex = 0;
            this.ddlDistributorClassification.SelectedIndex = 0;
            this.chkAllCustomerClass.Checked = false;
            this.chkAllDistributorClass.Checked = false;
            this.chkAllDistributor.Checked = false;
            this.chkDistributor.SelectedIndex = -1;
            this.chkDistributorClass.SelectedIndex = -1;
            this.chkDistributor.ClearSelection();
            this.txtCustomerName.Text = "";
            // Removes the first list item and deletes the first table row once per row. Rows still
            // in the Added state disappear on Delete, so Rows[0] is the next row on each pass, and
            // the list box must hold at least as many items as the table has rows.
            for (i = dtCustClassValue.Rows.Count; i > 0; i--)
            {
                this.lstCustomerClassification.Items.RemoveAt(0);
                this.dtCustClassValue.Rows[0].Delete();
            }
            this.chkCustomerClass.ClearSelection();
            this.lstCustomerClassification.Items.Clear();
            for (i = dtDistClassValue.Rows.Count; i > 0; i--)
            {
                this.lstdistributorClassification.Items.RemoveAt(0);
                this.dtDistClassValue.Rows[0].Delete();
            }
            this.chkDistributorClass.ClearSelection();
            this.lstdistributorClassification.Items.Clear();
            this.aceCustomerName.ContextKey = "";
            this.ViewState["strAddClassiQuery"] = null;
            this.ViewState["sqlAddDistQuery"] = null;
            this.LoadDistributor();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeReportDistributorInvoiceWise.aspxbtnReset_click()", ex.Message);

        }
    }
    #endregion

    /// <summary>
    /// Opens the area tree popup. The current area id is recorded as OldAreaId first, so that
    /// Page_Load can tell on the next postback whether the popup changed the area.
    /// </summary>
    protected void areaButton_Click(object sender, EventArgs e)
    {
        this.txtAreaName.Text = "";
        this.ViewState["OldAreaId"] = this.txtAreaID.Value;
        // The URL carries the user's area and the current area id, encoded for use in a URL and
        // then in a JavaScript string.
        string popUpURL = "ViewAreaTreeImage.aspx?parentName=SchemeReportDistributorInvoiceWise&Id=" + Session["UserAreaID"].ToString() + "&AreaId=" + HttpUtility.UrlEncode(this.txtAreaID.Value);
        string strWindowAttributes = "<Script language=javascript>mywin=window.open('','ViewAreaTreeImage','status=no,width=490,height=610,left=230,top=80'); mywin.location.href='" + HttpUtility.JavaScriptStringEncode(popUpURL) + "';mywin.focus();</script>";
        Response.Write(strWindowAttributes);
    }
    /// <summary>
    /// Returns to the filter view and hides the grid and the no-record message.
    /// </summary>
    protected void btnBack_click(object sender, EventArgs e)
    {
        this.mvScheme.ActiveViewIndex = 0;
        this.lblErrorMessage.Visible = false;
        this.dgSchemeData.Visible = false;

    }
    /// <summary>
    /// Rebuilds report HTML from the result, criteria and titles saved in ViewState, writes it to a
    /// file named after the user and the current time, and opens that file in a new browser window.
    /// </summary>
    protected void exportToExcel_click(object sender, EventArgs e)
    {
        string strFileName = string.Empty;
        string strPath = string.Empty;
        string ExtFile = string.Empty;
        Session["ErrorLocation"] = "Error in SchemeReportDistributorInvoiceWise.aspx.cs :btnExcel_Click()";
        Session["ErrorPosition"] = "Before Export()";
        try
        {
            DataSet dsRptDesigner = (DataSet)this.ViewState["dsSchemeReport"];
            this.strCriteria = (string)this.ViewState["strCriteria"];
            this.strWhereTitle = (string)this.ViewState["strWhereTitle"];
            this.strHeader = (string)this.ViewState["strHeader"];
            isGenerateSummery = (bool)this.ViewState["isGenerateSummery"];

            // The file extension comes from Session; the name has the form
            // <UserName>_DistribuorInvoiceWiseSchemeReport_<yyyyMMMddhhmmss>.<ext>.
            ExtFile = System.Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            if (isGenerateSummery)
            {
                strFileName = (string)Session["UserName"] + "_DistribuorInvoiceWiseSchemeReport_" + System.Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + ExtFile;
            }
            else
            {
                strFileName = (string)Session["UserName"] + "_DistribuorInvoiceWiseSchemeReport_" + System.Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + ExtFile;

            }
            // Trims the trailing comma left by GenerateReport. The saved criteria must be a
            // non-empty string, so exporting before a report has been generated throws and is
            // logged.
            this.strCriteria = this.strCriteria.Substring(0, this.strCriteria.Length - 1);
            string strHTML = string.Empty;
            // The summary export uses the simple table builder with a fixed header. The detail
            // export uses the grouped-header builder with the saved header, period and criteria.
            if (isGenerateSummery)
            {
                this.strHeader = "Distributor InvoiceWise Summary";
                strHTML = this.ConvertToHTMLSchemeReportDistributorInvoiceWise(isGenerateSummery, dsRptDesigner, "Scheme Report", this.strCriteria, this.strWhereTitle, this.strHeader, true);
            }
            else
            {
                strHTML = this.ConvertToHtmlGenerateReport("Scheme Report", "Scheme Report", this.strHeader, this.strWhereTitle, this.strCriteria, dsRptDesigner, true, true);
            }
            Session["ErrorPosition"] = "After calling btnExcel_Click()";
            // MapPath of a bare file name puts the file beside this page, so the relative name
            // opened by the script below points to it.
            strPath = Server.MapPath(strFileName);
            this.exp.AddExcelObject(strPath, strHTML,ExtFile);
            string url = "<script language=JavaScript>window.open('" + strFileName + "','SupplierMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // Registered only once per request, under the key "clientScript".
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", url);
            }
        }
        catch (System.Exception ex)
        {
            exp.WriteToLog("exportToExcel_click ----  ", ex.Message);
        }

    }
    /// <summary>
    /// Gives the grid's header row a custom renderer that draws two header rows from
    /// underscore-separated column captions.
    /// </summary>
    protected void dgSchemeData_ItemCreated(object sender, DataGridItemEventArgs e)
    {
        ListItemType itemType = e.Item.ItemType;
        switch (itemType)
        {
            case ListItemType.Header:
                {
                    e.Item.SetRenderMethodDelegate(new RenderMethod(NewRenderMethod));

                    break;
                }
        }

    }
    /// <summary>
    /// Draws the grid header as two rows. Captions without an underscore get one cell spanning both
    /// rows; for captions "P_S", a P cell spanning its group is written in the first row and each S
    /// in the second. For Name, Qty_Box, Qty_Pcs, Val_Box: Name spans two rows, Qty spans 2 and Val
    /// spans 1.
    /// </summary>
    private void NewRenderMethod(HtmlTextWriter writer, Control ctl)
    {
        try
        {
            System.Collections.ArrayList headerRow1 = new System.Collections.ArrayList();
            System.Collections.ArrayList headerRow2 = new System.Collections.ArrayList();
            countForBlankHeader = ctl.Controls.Count;
            bool headRow2Added = false;
            // First pass collects the distinct prefixes (headerRow1) and the distinct full
            // captions that contain an underscore (headerRow2), both in first-seen order.
            for (int i = 0; i <= ctl.Controls.Count - 1; i++)
            {
                TableCell cell = (TableCell)ctl.Controls[i];
                if (cell.Text.Contains("_"))
                {
                    bool flag = true;
                    bool flag_2 = true;
                    header = FirstString(cell.Text);
                    itemName = cell.Text;
                    if (headerRow1.Count > 0)
                    {
                        for (int j = 0; j < headerRow1.Count; j++)
                        {
                            item = (string)headerRow1[j];
                            if (item == header)
                                flag = false;

                        }
                        if (flag == true)
                            headerRow1.Add(FirstString(cell.Text));
                    }
                    else if (headerRow1.Count == 0)
                    {
                        headerRow1.Add(FirstString(cell.Text));
                    }
                    if (headerRow2.Count > 0)
                    {
                        for (int p = 0; p < headerRow2.Count; p++)
                        {
                            item = (string)headerRow2[p];
                            if (item == itemName)
                                flag_2 = false;

                        }
                        if (flag_2 == true)
                            headerRow2.Add(itemName);
                    }
                    else if (headerRow2.Count == 0)
                    {
                        headerRow2.Add(itemName);
                    }

                }
            }
            // Second pass writes the first row. A cell is rendered with rowspan 2 only when none
            // of the prefixes is found in its text. The first cell of each prefix writes a colspan
            // cell whose width counts the headerRow2 captions containing that prefix.
            for (int j = 0; j <= ctl.Controls.Count - 1; j++)
            {
                TableCell cell = (TableCell)ctl.Controls[j];

                for (int i = 0; i < headerRow1.Count; i++)
                {
                    MainHeaderValue = headerRow1[i].ToString();
                    // Matching uses Contains, so a prefix that also appears inside another caption
                    // counts toward that caption and affects both the span and the rowspan choice.
                    if (!cell.Text.Contains(MainHeaderValue))
                    {
                        if (firstRowColumnAdded.Length > 0)
                        {
                            if (cell.Text.Contains(firstRowColumnAdded))
                            {
                                headRow2Added = false;
                            }
                            else if (cell.Text.Contains(MainHeaderValue))
                            {
                                headRow2Added = false;
                            }
                            else
                                headRow2Added = true;
                        }
                        else
                            headRow2Added = true;
                    }

                    else
                    {
                        headRow2Added = false;

                        if (firstRowColumnAdded != MainHeaderValue)
                        {
                            for (int k = 0; k < headerRow2.Count; k++)
                            {
                                PostHeaderValue = headerRow2[k].ToString();
                                if (PostHeaderValue.Contains(MainHeaderValue))
                                {
                                    countForPostHeader++;
                                }
                            }
                            // Remembers the prefix just written so that the following cells of the
                            // same group add no second group cell.
                            firstRowColumnAdded = MainHeaderValue;
                            tableData = "<TD colspan=\"" + countForPostHeader + "\"" +
                                "class=\"ReportHeader DataGridFixedHeader\" align=\"center\">" + headerRow1[i] + "</TD>";
                            countForPostHeader = 0;
                            writer.Write(tableData);
                            break;
                        }
                    }
                }
                if (headRow2Added)
                {
                    cell.Attributes.Add("rowspan", "2");
                    cell.RenderControl(writer);
                }
            }


            writer.RenderBeginTag("TR");
            writer.Write("<TR>\n");
            // Third pass writes the second row: the text after the first underscore for grouped
            // captions, and an empty cell under each caption that spans two rows.
            for (int j = 0; j <= ctl.Controls.Count - 1; j++)
            {
                TableCell cell = (TableCell)ctl.Controls[j];
                cellValue = LastString(cell.Text);
                if (!cell.Text.Contains("_"))
                {
                    writer.Write("<TD class=\"ReportHeader DataGridFixedHeader\" align=\"center\"></TD>");
                }
                else
                    writer.Write("<TD  class=\"ReportHeader DataGridFixedHeader\" align=\"Center\">" + cellValue + "</TD>");
            }
            writer.Write("</TR>\n");


        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeReportDistributorInvoiceWise.aspx.cs :NewRenderMethod() ", ex.ToString());

        }
    }
    /// <summary>
    /// Returns the text before the first underscore, e.g. "Qty_Box" gives "Qty". It returns "" when
    /// there is no underscore or the name starts with one.
    /// </summary>
    public static string FirstString(string name)
    {
        int pos = name.Length;
        int uspos = name.IndexOf("_");
        if (uspos > 0)
            return name.Substring(0, uspos);
        else
            return "";
    }
    /// <summary>
    /// Returns the text after the first underscore, e.g. "A_B_C" gives "B_C". It returns "" when
    /// there is no underscore or the name starts with one.
    /// </summary>
    public static string LastString(string name)
    {
        int pos = name.Length;

        int uspos = name.IndexOf("_");
        if (uspos > 0)
        {
            uspos += 1;
            return name.Substring(uspos);
        }
        else
            return "";
    }

    /// <summary>
    /// Runs the summary report. The flag is set in the field and in ViewState first, because
    /// GenerateReport and the export read it from ViewState.
    /// </summary>
    protected void btnGenerateReport_Click(object sender, EventArgs e)
    {
        isGenerateSummery = true;
        this.ViewState["isGenerateSummery"] = true;

        bool IsSucess = this.GenerateReport(true);
        if (IsSucess)
            lblView2Error.Text = "";
        else
            lblView2Error.Text = "Error while Generating Summary Report.";
    }
    /// <summary>
    /// Loads the six Excel style strings from Session and wraps each in double quotes, ready to
    /// follow style=. A missing key adds nothing between the quotes, giving style="".
    /// </summary>
    public void fetchExcelCss()
    {
        excelHeader = "\"" + (string)HttpContext.Current.Session["excelHeader"] + "\"";
        excelTitle = "\"" + (string)HttpContext.Current.Session["excelTitle"] + "\"";
        excelTD = "\"" + (string)HttpContext.Current.Session["excelTD"] + "\"";
        excelTotal = "\"" + (string)HttpContext.Current.Session["excelTotal"] + "\"";
        excelMainHeader = "\"" + (string)HttpContext.Current.Session["excelMainHeader"] + "\"";
        excelTable = "\"" + (string)HttpContext.Current.Session["excelTable"] + "\"";
    }
    /// <summary>
    /// Builds the detail export as HTML. A heading table holds the report title, the Control
    /// header, the WC period text and the criteria, followed by a bordered table with one or two
    /// header rows and every data cell left-aligned.
    /// </summary>
    public string ConvertToHtmlGenerateReport(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        fetchExcelCss();
        bool flgHasMainHeader = false;
        System.Collections.ArrayList headerRow1 = new System.Collections.ArrayList();
        System.Collections.ArrayList headerRow2 = new System.Collections.ArrayList();
        string strPropertyName2Temp = "";
        int countForPostHeader = 0;
        System.Text.StringBuilder strB = null;
        CName = "";
        try
        {
            // Collects prefixes and grouped column names as NewRenderMethod does, but from the
            // DataTable's column names rather than rendered header cells.
            for (int i = 0; i <= oDS.Tables[0].Columns.Count - 1; i++)
            {
                string dataColumnName = oDS.Tables[0].Columns[i].ColumnName.ToString();
                if (dataColumnName.Contains("_"))
                {
                    bool flag = true;
                    bool flag_2 = true;
                    header = FirstString(dataColumnName);
                    itemName = dataColumnName;
                    if (headerRow1.Count > 0)
                    {
                        for (int j = 0; j < headerRow1.Count; j++)
                        {
                            item = (string)headerRow1[j];
                            if (item == header)
                                flag = false;

                        }
                        if (flag == true)
                            headerRow1.Add(FirstString(dataColumnName));
                    }
                    else if (headerRow1.Count == 0)
                    {
                        headerRow1.Add(FirstString(dataColumnName));
                    }
                    if (headerRow2.Count > 0)
                    {
                        for (int p = 0; p < headerRow2.Count; p++)
                        {
                            item = (string)headerRow2[p];
                            if (item == itemName)
                                flag_2 = false;

                        }
                        if (flag_2 == true)
                            headerRow2.Add(itemName);
                    }
                    else if (headerRow2.Count == 0)
                    {
                        headerRow2.Add(itemName);
                    }
                }
            }
            string strPropertyName = "";
            string strPropertyName2 = "";

            StringWriter strW = new StringWriter();
            HtmlTextWriter htw = new HtmlTextWriter(strW);
            strB = new System.Text.StringBuilder();
            if (oDS.Tables.Count > 0)
            {
                // The title cell opened here is closed by the first table's header block, which
                // adds the remaining heading rows.
                strB.Append("<table style=" + excelTable + "><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader + ">" + ReportTitle);
                for (int k = 0; k < oDS.Tables.Count; k++)
                {
                    int iRecordCt = oDS.Tables[k].Columns.Count;
                    if (isColumnHeader)
                    {
                        {
                            strB.Append("</TD></tr>");
                            strB.Append("<tr><TD colspan=" + iRecordCt + " style=" + excelMainHeader + ">" + Control);
                            strB.Append("</TD></tr>");
                            strB.Append("<tr><TD colspan=" + iRecordCt + " style=" + excelTitle + ">" + WC);
                            strB.Append("</TD></tr>");
                            strB.Append("<tr><TD colspan=" + iRecordCt + " style=" + excelTitle + ">" + Criteria);
                            strB.Append("</TD></tr></table>");
                            strB.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                            strB.Append("<tr style=" + excelHeader + ">");
                        }
                        for (int j = 0; j <= oDS.Tables[k].Columns.Count - 1; j++)
                        {
                            CLImport.TestMailImport clsTest = new CLImport.TestMailImport();
                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    // Ungrouped columns get a plain header cell. For a grouped
                                    // column, a colspan cell is written the first time its prefix
                                    // follows a different prefix, sized by how many grouped names
                                    // contain that prefix.
                                    strPropertyName2 = oDS.Tables[k].Columns[j].ColumnName.ToString();
                                    if (strPropertyName2.Contains("_"))
                                    {
                                        flgHasMainHeader = true;
                                        string value = "";
                                        string dataColumnName = oDS.Tables[k].Columns[j].ColumnName.ToString();
                                        value = FirstString(dataColumnName);
                                        for (int i = 0; i < headerRow1.Count; i++)
                                        {
                                            MainHeaderValue = headerRow1[i].ToString();
                                            if (!strPropertyName2Temp.Equals(MainHeaderValue) && value == MainHeaderValue)
                                            {
                                                for (int k1 = 0; k1 < headerRow2.Count; k1++)
                                                {
                                                    PostHeaderValue = headerRow2[k1].ToString();
                                                    if (PostHeaderValue.Contains(MainHeaderValue))
                                                    {
                                                        countForPostHeader++;
                                                    }
                                                }
                                                // Only the last prefix written is remembered, so a
                                                // prefix that returns after a different one gets a
                                                // second group cell.
                                                strPropertyName2Temp = MainHeaderValue;
                                                tableData = "<TD colspan=\"" + countForPostHeader + "\"" +
                                                    "class=\"ReportHeader DataGridFixedHeader\" align=\"center\">" + MainHeaderValue + "</TD>";
                                                countForPostHeader = 0;
                                                strB.Append(tableData);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        strB.Append("<td> " + strPropertyName2.ToString() + " </td>");
                                    }
                                }
                            }
                        }
                        strB.Append("</tr>");
                        // The second header row is written only when some column has an
                        // underscore; it holds the text after the first underscore and an empty
                        // cell for each ungrouped column.
                        if (flgHasMainHeader)
                        {
                            strB.Append("<tr style=" + excelHeader + ">");
                            for (int j = 0; j <= oDS.Tables[0].Columns.Count - 1; j++)
                            {
                                strPropertyName = oDS.Tables[0].Columns[j].ColumnName.ToString();
                                strPropertyName2 = LastString(strPropertyName);

                                if (!strPropertyName.Contains("_"))
                                {
                                    strB.Append("<td></td>");
                                }
                                else
                                {
                                    strCell = "<TD  class=\"ReportHeader DataGridFixedHeader\" align=\"Center\">" + strPropertyName2 + "</TD>\n";
                                    strB.Append(strCell);
                                }
                            }
                            strB.Append("</tr>");
                        }
                    }
                    // Data rows copy every value as text into left-aligned cells in column order.
                    for (int i = 0; i <= oDS.Tables[k].Rows.Count - 1; i++)
                    {
                        bool ExcelSubTotal = false;
                        strB.Append("<tr style = " + excelTD + ">");
                        for (int j = 0; j <= oDS.Tables[k].Columns.Count - 1; j++)
                        {
                            if (!ExcelSubTotal)
                            {
                                if (isSrno)
                                {
                                    if (isColumnHeader)
                                    {
                                        strB.Append("<td align=left>" + oDS.Tables[k].Rows[i][j].ToString().ToString() + "</td>");
                                    }
                                }
                            }
                        }
                        strB.Append("</tr>");
                    }
                }
                strB.Append("</table>");
                System.Web.HttpContext.Current.Session["ErrorPosition"] = "SchemeReportDistributorInvoiceWise Class, ConvertToHtmlGenerateReport Function, End";
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("SchemeReportDistributorInvoiceWise.cs ConvertToHtmlGenerateReport Function", ex.ToString());
        }
        return strB.ToString();
    }
    /// <summary>
    /// Builds the summary table from the first result table. The header row shows the column names,
    /// and each data row shows its values, centred.
    /// </summary>
    public string ConvertToHTMLSchemeReportDistributorInvoiceWise(bool isGenerateSummery, DataSet oDS, string ReportTitle, string Criteria, string wc, string Header, bool isExport)
    {
        StringWriter strW = new StringWriter();
        HtmlTextWriter htw = new HtmlTextWriter(strW);
        System.Text.StringBuilder strB = new System.Text.StringBuilder();
        string stext_align = "text-align:center";
        // Reads Tables[0] before the try, so a result with no tables throws to the caller;
        // GenerateReport catches and logs it.
        int count = oDS.Tables[0].Columns.Count;
        int count2 = oDS.Tables[0].Rows.Count;
        // count is the column count minus one, the span used for the wide second cell of
        // Geographical Span and Time Period rows.
        count = count - 1;
        fetchExcelCss();
        try
        {
            // For export, a four-row heading (title, header, period text, criteria) is written
            // before the data table, once per result table.
            if (isExport)
            {
                for (int iDSCount = 0; iDSCount < oDS.Tables.Count; iDSCount++)
                {
                    int iRecordCt = oDS.Tables[iDSCount].Columns.Count;
                    strB.Append("<table>");
                    strB.Append("<tr><TD colspan=" + iRecordCt + " style=" + excelTitle + ">" + ReportTitle);
                    strB.Append("</TD></tr>");
                    strB.Append("<tr><TD colspan=" + iRecordCt + " style=" + excelTitle + ">" + Header);
                    strB.Append("</TD></tr>");
                    strB.Append("<tr><TD colspan=" + iRecordCt + " style=" + excelTitle + ">" + wc);
                    strB.Append("</TD></tr>");
                    strB.Append("<tr><TD colspan=" + iRecordCt + " style=" + excelTitle + ">" + Criteria);
                    strB.Append("</TD></tr>");
                    strB.Append("</table>");
                }
            }
            strB.Append("<table style=" + excelTable + " border=\"1\" cellspacing=\"0\" cellpadding=\"3\" >");
            // Runs Rows.Count+1 times: pass 0 writes the header row and pass n writes data row
            // n-1.
            for (int i1 = 0; i1 <= oDS.Tables[0].Rows.Count; i1++)
            {
                if (i1 != 0)
                {
                    strB.Append("<tr  style = " + excelTD + " >");
                }
                else
                {
                    strB.Append("<tr style=" + excelHeader + ">");
                }
                for (int j1 = 0; j1 <= oDS.Tables[0].Columns.Count - 1; j1++)
                {
                    string columnName = oDS.Tables[0].Columns[j1].ColumnName.ToString();
                    if (i1 != 0)
                    {
                        string rowValue = oDS.Tables[0].Rows[i1 - 1][0].ToString();
                        // A row whose first cell contains "Geographical Span" or "Time Period" is
                        // written as two cells: the first cell, then column 1 spanning count
                        // columns. With 5 columns, the second cell spans 4, and the rest of that
                        // row is skipped.
                        if (rowValue.Contains("Geographical Span") || rowValue.Contains("Time Period"))
                        {
                            strB.Append("<TD style=" + stext_align + ">" + oDS.Tables[0].Rows[i1 - 1][j1].ToString());
                            strB.Append("</TD>");
                            strB.Append("<TD colspan=" + count + " style=" + stext_align + ">" + oDS.Tables[0].Rows[i1 - 1][1].ToString());
                            strB.Append("</TD>");
                            break;
                        }
                        else
                        {
                            strB.Append("<TD style=" + stext_align + " >" + oDS.Tables[0].Rows[i1 - 1][j1].ToString());
                            strB.Append("</TD>");
                        }
                    }
                    else
                    {
                        // Header columns whose name contains "Title" get an empty cell; every
                        // other column shows its name.
                        if (columnName.Contains("Title"))
                        {
                            strB.Append("<TD width:25px >");
                            strB.Append("</TD>");
                        }
                        else
                        {
                            strB.Append("<TD style=" + stext_align + " >" + columnName);
                            strB.Append("</TD>");
                        }
                    }

                }
                strB.Append("</tr>");
            }
            strB.Append("</table>");
            string test = strB.ToString();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeReportDistributorInvoiceWise.cs ConvertToHTMLSchemeReportDistributorInvoiceWise Function", ex.ToString());
            // On failure the partly built HTML is returned, so the caller still gets some output.
            return strB.ToString();
        }
        return strB.ToString();
    }
    /// <summary>
    /// Builds the on-screen detail table: the report title, a two-row header from
    /// underscore-separated column names, and formatted data rows. The callers in this class pass
    /// isColumnHeader and isSrno as true, so the first formatting block handles the cells.
    /// </summary>
    public string Export_Master_ExcelSchemeDistributorInvoiceWiseReport(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {

        fetchExcelCss();

        System.Collections.ArrayList headerRow1 = new System.Collections.ArrayList();
        System.Collections.ArrayList headerRow2 = new System.Collections.ArrayList();
        System.Text.StringBuilder strB = null;
        CName = "";
        Session["ErrorLocation"] = "SchemeClosureReport, Export_Master_ExcelSchemeClosureReport Function";
        Session["ErrorPosition"] = "Export_Master_ExcelSchemeClosureReport, Begin";
        string postHeader = "";
        string columnContent = string.Empty;
        int j = 0;
        int h = 0;

        try
        {
            // Collects distinct prefixes and grouped names as the other builders do; the header
            // rows below are built with a separate run-length pass.
            for (int i = 0; i <= oDS.Tables[0].Columns.Count - 1; i++)
            {
                string dataColumnName = oDS.Tables[0].Columns[i].ColumnName.ToString();
                if (dataColumnName.Contains("_"))
                {
                    bool flag = true;
                    bool flag_2 = true;
                    header = FirstString(dataColumnName);
                    itemName = dataColumnName;
                    if (headerRow1.Count > 0)
                    {
                        for (int k = 0; k < headerRow1.Count; k++)
                        {
                            item = (string)headerRow1[k];
                            if (item == header)
                                flag = false;

                        }
                        if (flag == true)
                            headerRow1.Add(FirstString(dataColumnName));
                    }
                    else if (headerRow1.Count == 0)
                    {
                        headerRow1.Add(FirstString(dataColumnName));
                    }
                    if (headerRow2.Count > 0)
                    {
                        for (int k = 0; k < headerRow2.Count; k++)
                        {
                            item = (string)headerRow2[k];
                            if (item == itemName)
                                flag_2 = false;

                        }
                        if (flag_2 == true)
                            headerRow2.Add(itemName);
                    }
                    else if (headerRow2.Count == 0)
                    {
                        headerRow2.Add(itemName);
                    }

                }
            }

            string strPropertyName2 = "";
            StringWriter strW = new StringWriter();
            HtmlTextWriter htw = new HtmlTextWriter(strW);
            strB = new System.Text.StringBuilder();
            if (oDS.Tables.Count > 0)
            {
                Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                strB.Append("<table style=" + excelTable + "><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader + ">" + ReportTitle);
                for (int iDSCount = 0; iDSCount < oDS.Tables.Count; iDSCount++)
                {
                    int iRecordCt = oDS.Tables[iDSCount].Columns.Count;

                    if (isColumnHeader)
                    {
                        {
                            strB.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                            strB.Append("<tr style=" + excelHeader + ">");
                            // Ungrouped columns get a cell spanning two rows. j counts the columns
                            // of the current prefix run and postHeader holds its prefix. The
                            // colspan cell is written when the column after the current one has no
                            // underscore or a different prefix, and h marks that moment.
                            for (int j1 = 0; j1 < oDS.Tables[0].Columns.Count; j1++)
                            {
                                CName = oDS.Tables[0].Columns[j1].ColumnName.ToString().Trim();
                                if (CName.IndexOf("_") == -1)
                                {
                                    strB.Append("<td rowspan = 2 style=" + excelHeader + "> " + CName + "</td>  ");
                                }
                                else
                                {
                                    // Looks one column ahead, using an empty string after the last
                                    // column. For Name, Qty_Box, Qty_Pcs, Val_Box, Val_Pcs, Total
                                    // this writes Name, then Qty spanning 2, Val spanning 2 and
                                    // Total.
                                    strPropertyName2 = j1 + 1 < oDS.Tables[0].Columns.Count ? oDS.Tables[0].Columns[j1 + 1].ColumnName.ToString().Trim() : string.Empty;
                                    if (j == 0)
                                    {
                                        if (CName.IndexOf("_") > 0)
                                        {
                                            postHeader = CName.Substring(0, CName.IndexOf("_"));
                                        }
                                        j++;
                                    }
                                    else
                                    {
                                        if (strPropertyName2.IndexOf("_") > 0)
                                        {
                                            if (strPropertyName2.Substring(0, strPropertyName2.IndexOf("_")) == postHeader)
                                            {
                                                j++;
                                            }
                                            else
                                            {
                                                h = 1;
                                                j++;
                                            }
                                        }
                                        else
                                        {
                                            h = 1;
                                            j++;
                                        }
                                    }
                                    if (h == 1)
                                    {
                                        strB.Append("<td align=\"center\" colspan = " + j + " style=" + excelHeader + "> " + postHeader + "</td>  ");
                                        // Resets the run so that the next grouped column starts a
                                        // new prefix.
                                        j = 0;
                                        h = 0;
                                    }
                                }
                            }

                            strB.Append("</tr>");
                            strB.Append("<tr style=" + excelHeader + ">");
                            // The second header row holds the text after the first underscore for
                            // each grouped column; ungrouped columns are already covered by their
                            // two-row cells.
                            for (int j2 = 0; j2 < oDS.Tables[0].Columns.Count; j2++)
                            {

                                CName = oDS.Tables[0].Columns[j2].ColumnName.ToString().Trim();
                                if (CName.IndexOf("_") > 0)
                                {
                                    strB.Append("<td style=" + excelHeader + "> " + CName.Substring(CName.IndexOf("_") + 1) + "</td>  ");
                                }

                            }
                            strB.Append("</tr>");
                        }
                    }
                    for (int i = 0; i <= oDS.Tables[iDSCount].Rows.Count - 1; i++)
                    {
                        bool ExcelSubTotal = false;
                        string rowSubTotalCaptionValue = "";
                        string rowSubTotalCaptionValue1 = "";
                        strB.Append("<tr style = " + excelTD + ">");
                        for (int j3 = 0; j3 <= oDS.Tables[iDSCount].Columns.Count - 1; j3++)
                        {
                            if (!ExcelSubTotal)
                            {
                                string igValue = "";
                                // Only when the title contains "SALES SUMMARY" does
                                // Session["SalesSubTotal"] name a column whose value marks a
                                // subtotal row.
                                if (ReportTitle.Contains("SALES SUMMARY"))
                                {

                                    rowSubTotalCaptionValue = (string)System.Web.HttpContext.Current.Session["SalesSubTotal"];
                                    if (rowSubTotalCaptionValue == null || rowSubTotalCaptionValue == "")
                                    {
                                        igValue = "";
                                    }
                                    else
                                    {
                                        igValue = oDS.Tables[iDSCount].Rows[i][rowSubTotalCaptionValue].ToString();
                                    }
                                }
                                rowSubTotalCaptionValue1 = oDS.Tables[iDSCount].Rows[i][j3].ToString();

                                if (isSrno)
                                {
                                    if (isColumnHeader)
                                    {
                                        // Cells reading SUBTOTAL or GRANDTOTAL, or rows flagged by
                                        // the subtotal column, use the total style with "right"
                                        // replaced by "left".
                                        if (igValue == "SUBTOTAL" || rowSubTotalCaptionValue1 == "SUBTOTAL" || rowSubTotalCaptionValue1 == "GRANDTOTAL")
                                        {
                                            strB.Append("<td style=" + excelTotal.Replace("right", "left") + ">" + oDS.Tables[iDSCount].Rows[i][j3].ToString() + "</td>");
                                        }
                                        else
                                        {
                                            // Values whose first colon is at position 14 or 15 are
                                            // written whole. Other values with a colon are written
                                            // whole unless they contain ":{", in which case only
                                            // the text after the first colon is kept.
                                            if (oDS.Tables[iDSCount].Rows[i][j3].ToString().IndexOf(":") >= 0)
                                            {
                                                if (oDS.Tables[iDSCount].Rows[i][j3].ToString().IndexOf(":") == 14 || oDS.Tables[iDSCount].Rows[i][j3].ToString().IndexOf(":") == 15)
                                                {
                                                    strB.Append("<td align=left>" + oDS.Tables[iDSCount].Rows[i][j3].ToString().ToString() + "</td>");
                                                }
                                                else
                                                {
                                                    if (!oDS.Tables[iDSCount].Rows[i][j3].ToString().Contains(":{"))
                                                    {
                                                        strB.Append("<td align=left>" + oDS.Tables[iDSCount].Rows[i][j3].ToString().ToString() + "</td>");
                                                    }
                                                    else
                                                        strB.Append("<td align=left>" + oDS.Tables[iDSCount].Rows[i][j3].ToString().Substring(oDS.Tables[iDSCount].Rows[i][j3].ToString().IndexOf(":") + 1) + "</td>");
                                                }
                                            }
                                            else if (oDS.Tables[iDSCount].Rows[i][j3].ToString().IndexOf("}") >= 0)
                                            {
                                                strB.Append("<td align=left>" + oDS.Tables[iDSCount].Rows[i][j3].ToString().Substring(oDS.Tables[iDSCount].Rows[i][j3].ToString().IndexOf("}") + 1) + "</td>");
                                            }
                                            else
                                            {
                                                strB.Append("<td align=left>" + oDS.Tables[iDSCount].Rows[i][j3].ToString().ToString() + "</td>");
                                            }
                                        }
                                    }
                                }
                                // The remaining blocks handle the other flag combinations. In
                                // them, a cell reading GRANDTOTAL or AVAILABILITY stops output for
                                // the rest of that row, and columns named SL or GRANDTOTAL are
                                // left out.
                                if (isSrno && !isColumnHeader && oDS.Tables[iDSCount].Columns[j3].ColumnName != "GRANDTOTAL")
                                {
                                    string strValue = oDS.Tables[iDSCount].Rows[i][j3].ToString();
                                    if (strValue == "GRANDTOTAL" || strValue == "AVAILABILITY")
                                    {
                                        ExcelSubTotal = true;
                                        continue;
                                    }
                                    else
                                        strB.Append("<td >" + oDS.Tables[iDSCount].Rows[i][j3].ToString() + "</td>");
                                }
                                if (!isSrno)
                                {
                                    if (isColumnHeader && oDS.Tables[iDSCount].Columns[j3].ColumnName != "SL")
                                    {
                                        strB.Append("<td >" + oDS.Tables[iDSCount].Rows[i][j3].ToString() + "</td>");
                                    }
                                }
                                if (!isSrno && !isColumnHeader && oDS.Tables[iDSCount].Columns[j3].ColumnName != "SL" && oDS.Tables[iDSCount].Columns[j3].ColumnName != "GRANDTOTAL")
                                {
                                    string strValue = oDS.Tables[iDSCount].Rows[i][j3].ToString();
                                    if (strValue == "GRANDTOTAL" || strValue == "AVAILABILITY")
                                    {
                                        ExcelSubTotal = true;
                                        continue;
                                    }
                                    else
                                        strB.Append("<td >" + oDS.Tables[iDSCount].Rows[i][j3].ToString() + "</td>");
                                }
                            }
                        }
                        strB.Append("</tr>");
                    }
                }
                strB.Append("</table>");
                Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeClosureReport Export Excel Function", ex.ToString());
        }
        // If an exception occurs before strB is created, the null builder makes this return throw.
        return strB.ToString();
    }
    #endregion


}
