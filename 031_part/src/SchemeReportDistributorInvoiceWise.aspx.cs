/*
 * Builds and exports an invoice-based scheme report that can be filtered by fiscal year, scheme,
 * area, customer and distributor. On the first request Page_Load fills the year, scheme,
 * classification, distributor and unit-of-measure lists. On later postbacks the user adds or
 * removes classification values; these are kept in two DataTables held in Session and are turned
 * into SQL "and X in (...)" fragments saved in ViewState. GenerateReport reads those fragments and
 * the ticked distributors, runs the stored procedure prSchemeReportDistributorInvoiceWise, keeps
 * the result, criteria and titles in ViewState, and renders HTML into Label2. exportToExcel_click
 * needs an earlier GenerateReport, because it rebuilds HTML from that ViewState data and writes it
 * to a file that the browser opens; a fresh page object is built for each request, so only Session
 * and ViewState carry state between postbacks.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.IO;
using System.Collections.Generic;

public partial class SchemeReportDistributorInvoiceWise : System.Web.UI.Page
{
    /// <summary>
    /// Helper behind every database read here: FillCombo returns a DataSet for binding,
    /// ReturnScaler returns a single value as a string, and getLabelName supplies display captions.
    /// </summary>
    GenClass genClass = new GenClass();
    /// <summary>
    /// Used both to log caught exceptions through WriteToLog and to write the exported workbook
    /// through AddExcelObject.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Working reference to the customer classification picks. Each handler reloads it from
    /// Session["dtCustClassValue"], because every request builds a new page object with a new empty
    /// table. Rows hold GroupID (the classification), ControlID (the value id) and ControlText in
    /// the form "caption:value text".
    /// </summary>
    DataTable dtCustClassValue = new DataTable();
    /// <summary>
    /// Distributor counterpart of dtCustClassValue, reloaded from Session["dtDistClassValue"]; it
    /// has the same three columns and the same "caption:value text" form in ControlText.
    /// </summary>
    DataTable dtDistClassValue = new DataTable();
    Report rpt = new Report();
    /// <summary>
    /// Same AppSettings key that the rest of the class reads directly for each query.
    /// </summary>
    string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
    string strLoginId = "";
    string strQuery = "";
    string strValue = "";
    string strDistributorClassificationValue = "";
    string strUserAreaId = "";
    string strDistributorClassiData = "", strFinalCustQuery = "", strStartDate = "";
    private string strScript = "";
    /// <summary>
    /// These strings start empty on every request, and several of them are accumulators.
    /// strAddClassiQuery and strRemoveClassiQuery collect SQL fragments, and stroldClass remembers
    /// the last classification written, so the builders below rely on their being empty when a
    /// handler starts.
    /// </summary>
    string strAddClassiQuery = "", strcontrolText = "", controlID = "", strDataRow = "", strRemoveClassiQuery = "", strDistIds = "", strCustCLass = "", strFinalDistQuery = "", strEndDate = "";
    string strIds = "";
    string strRemoveDistributorClassiData = "", strSchemeId = "", strAreaId = "", strCustomer = "", strCustomerName = "", stroldClass = "", strDistClass = "", selectedAreaID = "", toDate = "", selectedAreaName = "", strFileName = "";
    /// <summary>
    /// strCriteria collects the readable filter summary that GenerateReport puts in the report
    /// headings and saves in ViewState; strCustCriteria and its distributor counterpart on the next
    /// line hold the classification part of that summary.
    /// </summary>
    string customerClassifications = "", strclass = "", values = "", strCustCriteria = "", strCriteria = "";
    string distClassifications = "", fromDate = "", strdistclass = "", distValues = "", strDistCriteria = "", strolddistClass = "", strAreaCriteria = "";
    string strSchemeName = "", strSchemeCriteria = "", strYear = "", strToDate = "", strFromDate = "", strDistributorCriteria = "";
    /// <summary>
    /// firstRowColumnAdded, MainHeaderValue, PostHeaderValue and tableData are working state for
    /// NewRenderMethod; firstRowColumnAdded keeps the group whose spanning header cell was written
    /// last, so each group gets that cell only once.
    /// </summary>
    string strWhereTitle = "", strAllCustClass = "", strAllDistClass = "", strCustomerLbl = "", strDistributorLbl = "", strHeader = "", strExportExcel = "", cellValue = "", firstRowColumnAdded = "", item = "", header = "", itemName = "", MainHeaderValue = "", PostHeaderValue = "", tableData = "", areaId = "", oldAreaId = "";
    string strCell = "", excelHeader = "", excelTitle = "", excelTD = "", excelTotal = "", excelMainHeader = "", excelTable = "", colGroup = "";
    /// <summary>
    /// Nothing in this class assigns it, so it stays false and the summary branch of GenerateReport
    /// always renders to the screen.
    /// </summary>
    bool IsDirectExport;
    /// <summary>
    /// Per-request copy of the report mode. The value that survives postbacks is
    /// ViewState["isGenerateSummery"], set to true by btnGenerateReport_Click and to false by
    /// btnGenerate_click.
    /// </summary>
    bool isGenerateSummery;

    OdbcConnection odbcconn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    string strDefaultUOM = string.Empty;
    /// <summary>
    /// Inputs to the fiscal-year calculation: month is the configured first month of the year,
    /// while year and indexOfDash come from the selected year label.
    /// </summary>
    int month, indexOfDash, year;
    int custClassiSelectedIndex, distClassiSelectedIndex, i;
    /// <summary>
    /// On the first request this fills every filter control and prepares the session tables. On
    /// postbacks it only picks up the area chosen in the popup and, if the area changed while no
    /// scheme is selected, reloads the scheme list. Any exception is logged and the rest of the
    /// step is skipped.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!Page.IsPostBack)
            {
                // Storing the initial false means the later (bool) casts of this ViewState entry
                // in GenerateReport and exportToExcel_click find a value rather than null, which
                // would throw when unboxed.
                this.ViewState["isGenerateSummery"] = isGenerateSummery;

                this.areaLink.Text = genClass.getLabelName("Area");
                this.lblCustomerClassification.Text = genClass.getLabelName("PARTY");
                // The last character of the caption from getLabelName is dropped here, then "
                // Classification:" is appended; a caption "Customers" gives "Customer
                // Classification:". An empty caption makes Substring throw, and the load ends in
                // the catch below.
                this.lblCustomerClassification.Text = this.lblCustomerClassification.Text.Substring(0, this.lblCustomerClassification.Text.Length - 1);
                this.lblCustomerClassification.Text = this.lblCustomerClassification.Text + " Classification:";
                this.lblDistributorClassification.Text = genClass.getLabelName("DISTRIBUTOR");
                this.lblDistributorClassification.Text = this.lblDistributorClassification.Text.Substring(0, this.lblDistributorClassification.Text.Length - 1);
                this.lblDistributorClassification.Text = this.lblDistributorClassification.Text + " Classification:";
                lblCustomer.Text = genClass.getLabelName("PARTY");
                lblDistributor.Text = genClass.getLabelName("DISTRIBUTOR");
                // Drops the caption's last two characters before building the watermark; a caption
                // shorter than two characters throws and the catch logs it.
                txtWaterExtdName.WatermarkText = "Enter " + lblCustomer.Text.Substring(0, lblCustomer.Text.Length - 2) + " Name";
                strLoginId = (string)Session["LoginId"];
                strUserAreaId = (string)Session["UserAreaID"];

                //Creating Datatables
                dtCustClassValue.Columns.Add("GroupID", typeof(string));
                // These three columns must match the three-value rows added by the Add handlers;
                // ControlText is later split at its ":" by the Remove handlers and by
                // GenerateReport.
                dtCustClassValue.Columns.Add("ControlID", typeof(string));
                dtCustClassValue.Columns.Add("ControlText", typeof(string));
                // Handlers read this table back from Session, so it must be stored here before any
                // classification button is used.
                Session["dtCustClassValue"] = dtCustClassValue;
                //To Implement the distributor classification
                dtDistClassValue.Columns.Add("GroupID", typeof(string));
                dtDistClassValue.Columns.Add("ControlID", typeof(string));
                dtDistClassValue.Columns.Add("ControlText", typeof(string));
                Session["dtDistClassValue"] = dtDistClassValue;


                // Lists every fiscal-year label in pdate; the code below expects each label to
                // contain a dash between a start year and an end year.
                strQuery = "select distinct FYear from pdate order by FYear";
                DataSet ds = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                ddlYear.DataSource = ds;
                ddlYear.DataTextField = "FYear";
                ddlYear.DataValueField = "FYear";
                ddlYear.DataBind();

                // Looks up the fiscal year of today's date, written as a two-digit day, the
                // abbreviated month name and a four-digit year to match pdate.date.
                strQuery = "select Fyear from pdate where date='" + DateTime.Now.ToString("ddMMMyyyy") + "'";
                strQuery = genClass.ReturnScaler(connectionString, strQuery);

                // If the returned label is not one of the bound years, the setter throws, the
                // catch logs it, and the remaining lists stay empty.
                this.ddlYear.SelectedValue = strQuery;
                string Melement = "select name from settings where id='FIRSTMONTH'";

                // FIRSTMONTH must hold a number from 1 to 12: Convert.ToInt16 throws on other
                // text, and the DateTime constructor below throws on an out-of-range month.
                Melement = genClass.ReturnScaler(connectionString, Melement);
                month = Convert.ToInt16(Melement);
                indexOfDash = this.ddlYear.SelectedValue.IndexOf('-');
                // The end year is the text after the last dash; the start year, used below, is the
                // text before the first dash.
                year = Convert.ToInt16(this.ddlYear.SelectedValue.Substring(this.ddlYear.SelectedValue.LastIndexOf('-') + 1));
                // Example: label "Y1-Y2" with FIRSTMONTH 4 gives last = 1 April Y2, so toDate is
                // 31 March Y2, and first = 1 April Y1, so the range covers exactly twelve months.
                var last = new DateTime(year, month, 1);
                // Formatted as dd/MMM/yyyy; these strings are inserted into the scheme query
                // inside convert(date, ..., 103).
                toDate = last.AddDays(-1).ToString("dd/MMM/yyyy");
                // Convert.ToDateTime reads the "1-month-year" text using the server's current
                // culture.
                var first = Convert.ToDateTime("1-" + month + "-" + this.ddlYear.SelectedValue.Substring(0, indexOfDash));
                fromDate = first.ToString("dd/MMM/yyyy");
                strStartDate = fromDate;
                strEndDate = toDate;
                // Saved in ViewState so later postbacks can see the range;
                // ddlYear_SelectedIndexChanged overwrites these entries.
                this.ViewState["fromDate"] = strStartDate;
                this.ViewState["toDate"] = strEndDate;

                //Fill the Scheme
                strQuery = "SELECT distinct SchemeMaster.Id,Schememaster.Name FROM SCHEMEMASTER where (schemearea in(select areacode from fnGetUserAreaParent('" + Session["UserAreaID"] + "')) or schemearea in(SELECT Areaid FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + strLoginId + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%')) and fromdate >=convert(date,'" + fromDate + "',103) and todate<=convert(date,'" + toDate + "',103)  and IsInvoiceBasedScheme ='1' ORDER BY name";
                DataSet ds2 = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                ddlScheme.DataSource = ds2;
                ddlScheme.DataTextField = "Name";
                ddlScheme.DataValueField = "id";
                ddlScheme.DataBind();
                // A ListItem built from one string gets that string as both text and value, which
                // is why GenerateReport compares the selected value with "select scheme".
                ddlScheme.Items.Insert(0, "Select Scheme");
                Session["SchemeAreaID"] = (string)Session["UserAreaID"];

                //Fill the Customer Classification
                DataSet dsGroup = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select ControlName,ControlId from REPORTCONTROLMASTER WHERE ControlId IN(select GroupId from GroupApplicability where Applicable = 'CUSTOMER' and GroupId <> 'AREA') order by ControlName");
                ddlCustClass.DataSource = dsGroup;
                ddlCustClass.DataTextField = "ControlName";
                ddlCustClass.DataValueField = "ControlId";
                ddlCustClass.DataBind();
                ddlCustClass.Items.Insert(0, "Select Classification");
                // Attaches client-side onclick script calls to the "all" checkboxes.
                chkAllCustomerClass.Attributes["onclick"] = "checkCustomerClass();";
                // Kept in ViewState so the customer Add handler can read it back.
                this.ViewState["dsGroup"] = dsGroup;

                // GroupId serves as both text and value, and
                // ddlDistributorClass_SelectedIndexChanged uses it as a PDistributor column
                // prefix.
                DataSet ds3 = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", " select distinct GroupId,applicable from REPORTCONTROLMASTER ,GroupApplicability where Applicable = 'Distributor' and GroupId <> 'AREA' ");
                ddlDistributorClassification.DataSource = ds3;
                ddlDistributorClassification.DataTextField = "GroupId";
                ddlDistributorClassification.DataValueField = "GroupId";
                ddlDistributorClassification.DataBind();
                ddlDistributorClassification.Items.Insert(0, "Select Classification");
                chkAllDistributorClass.Attributes["onclick"] = "checkDistributorClassification();";
                chkAllDistributor.Attributes["onclick"] = "checkDistributor();";

                // Fills the distributor checklist before any classification filter exists.
                LoadDistributor();

                // When present, the DefaultUOM settings row holds an ID from UOMMaster and
                // preselects that unit.
                strDefaultUOM = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'DefaultUOM'");
                //Filling the UOM
                strQuery = "select ID,UOMDescription as Name from UOMMaster where IsQuantity='1'";
                DataSet dsUOM = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "UOMMaster", strQuery);
                if (dsUOM.Tables.Count > 0)
                {
                    ddlUOM.DataSource = dsUOM;
                    ddlUOM.DataTextField = "Name";
                    ddlUOM.DataValueField = "ID";
                    ddlUOM.DataBind();
                    // "ReportingUnit", with value 0, is appended after the UOMMaster units and
                    // stays selected when no default is configured; the chosen value is passed to
                    // the stored procedure as its last argument.
                    ddlUOM.Items.Add(new ListItem("ReportingUnit", "0"));
                    ddlUOM.SelectedValue = "0";
                    if (strDefaultUOM != "")
                    {
                        // A configured ID that is not in the list makes the setter throw, and the
                        // catch logs it.
                        ddlUOM.SelectedValue = strDefaultUOM;
                    }
                    else
                    {
                        ddlUOM.SelectedValue = "0";
                    }
                }
            }
            else
            {
                // The popup's area choice arrives through Session["popareaname"] and
                // Session["popareaid"]; OldAreaId was saved by areaButton_Click when the popup was
                // opened.
                txtAreaName.Text = (string)Session["popareaname"];
                areaId = (string)Session["popareaid"];
                oldAreaId = (string)this.ViewState["OldAreaId"];
                // The scheme list is rebuilt for the new area only while no scheme is selected, so
                // a scheme the user has already picked is kept. A null OldAreaId counts as
                // different from any chosen id.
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
    /// Recomputes the fiscal range the same way Page_Load does and rebuilds the scheme list, using
    /// the popup area if one is set and the user's own areas otherwise. Page_Load also calls it
    /// directly, with null arguments, after an area change.
    /// </summary>
    protected void ddlYear_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            selectedAreaID = (string)Session["popareaid"];
            selectedAreaName = (string)Session["popareaname"];
            strQuery = "select name from settings where id='FIRSTMONTH'";

            strQuery = genClass.ReturnScaler(connectionString, strQuery);
            month = Convert.ToInt16(strQuery);
            indexOfDash = this.ddlYear.SelectedValue.IndexOf('-');
            year = Convert.ToInt16(this.ddlYear.SelectedValue.Substring(this.ddlYear.SelectedValue.LastIndexOf('-') + 1));
            var last = new DateTime(year, month, 1);
            var lastDay = last.AddDays(-1);
            var first = Convert.ToDateTime("1-" + month + "-" + this.ddlYear.SelectedValue.Substring(0, indexOfDash));
            // ToShortDateString uses the current culture, so these ViewState values can differ in
            // form from the dd/MMM/yyyy values stored by Page_Load.
            strFromDate = first.ToShortDateString().ToString();
            strToDate = lastDay.ToShortDateString().ToString();
            this.ViewState["toDate"] = strToDate;
            this.ViewState["fromDate"] = strFromDate;

            // With an area chosen, the list holds schemes for that area's parents (from
            // fnGetUserAreaParent) or for any area whose AreaParentId contains the chosen id.
            if (!string.IsNullOrEmpty(selectedAreaID))
            {
                // first and lastDay are concatenated as DateTime objects, so SQL receives their
                // default string form under the current culture, including the time part.
                strQuery = "SELECT distinct SchemeMaster.Id,Schememaster.Name FROM SCHEMEMASTER where (schemearea in(select areacode from fnGetUserAreaParent('" + selectedAreaID + "')) or schemearea in(SELECT Areaid FROM AreaParentList where AreaParentid like '%" + selectedAreaID + "%')) and fromdate >=convert(date,'" + first + "',103) and todate<=convert(date,'" + lastDay + "',103)  and IsInvoiceBasedScheme ='1' ORDER BY name";
            }
            else
            {
                strQuery = "SELECT distinct SchemeMaster.Id,Schememaster.Name FROM SCHEMEMASTER where (schemearea in(select areacode from fnGetUserAreaParent('" + (string)Session["UserAreaID"] + "')) or schemearea in(SELECT Areaid FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + (string)Session["LoginId"] + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%')) and fromdate >=convert(date,'" + first + "',103) and todate<=convert(date,'" + lastDay + "',103)  and IsInvoiceBasedScheme ='1' ORDER BY name";
            }
           
            DataSet ds = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            ddlScheme.DataSource = ds;
            ddlScheme.DataTextField = "Name";
            ddlScheme.DataValueField = "id";
            ddlScheme.DataBind();
            // Same placeholder as in Page_Load, so GenerateReport's "select scheme" test still
            // applies.
            ddlScheme.Items.Insert(0, "Select Scheme");
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeReportDistributorInvoiceWise.aspxddlYear_SelectedIndexChanged()", ex.Message);
        }

    }
    /// <summary>
    /// Shows the distinct values of the chosen customer classification as checkboxes and re-ticks
    /// those already stored for it, so the user edits the earlier selection instead of starting
    /// again.
    /// </summary>
    protected void ddlCustClass_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            dtCustClassValue = (DataTable)Session["dtCustClassValue"];

            // When the placeholder is selected, the caption is reset to "All Classification"
            // below, and GenerateReport uses that exact text to tell whether a classification is
            // chosen.
            chkAllCustomerClass.Text = "All " + ddlCustClass.SelectedValue;
            if (ddlCustClass.SelectedIndex != 0)
            {
                // The classification id is used as a column-name prefix: for a value X the query
                // reads distinct XID as ID and X as Name from PCustomer, skipping empty and null
                // ids.
                strQuery = "select distinct " + ddlCustClass.SelectedValue + "ID as ID," + ddlCustClass.SelectedValue + " as Name from PCustomer where " + ddlCustClass.SelectedValue + "ID <> '' and " + ddlCustClass.SelectedValue + "ID is not null order by Name";
                DataSet ds = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

                chkCustomerClass.DataSource = ds;
                chkCustomerClass.DataTextField = "Name";
                chkCustomerClass.DataValueField = "id";
                chkCustomerClass.DataBind();
                chkCustomerClass.Visible = true;
                // Rows already stored for this classification; their ControlID values are matched
                // against the newly bound checkbox values.
                DataRow[] drCustClassi = dtCustClassValue.Select("GroupID ='" + ddlCustClass.SelectedValue + "'");
                foreach (DataRow dr in drCustClassi)
                {
                    strValue = dr["ControlID"].ToString();
                    foreach (ListItem li in chkCustomerClass.Items)
                    {
                        if (li.Value == strValue)
                        {
                            // IndexOf(li) returns li's own position, so this ticks the same item
                            // that li refers to.
                            chkCustomerClass.Items[chkCustomerClass.Items.IndexOf(li)].Selected = true;
                        }
                    }

                }
            }
            else
            {
                // With the placeholder chosen, the checklist is hidden so no value list is shown.
                chkCustomerClass.Visible = false;
                chkAllCustomerClass.Text = "All Classification";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeReportDistributorInvoiceWise.aspxddlCustClass_SelectedIndexChanged()", ex.Message);
        }
    }
    /// <summary>
    /// Distributor version of the handler above. Values come from PDistributor, only for
    /// distributors that fnGetDistributorsOfUser returns for the login, and stored picks for the
    /// chosen classification are re-ticked.
    /// </summary>
    protected void ddlDistributorClass_SelectedIndexChanged(object sender, EventArgs e)
    {
        dtDistClassValue = (DataTable)Session["dtDistClassValue"];
        strDistributorClassificationValue = ddlDistributorClassification.SelectedValue;
        try
        {
            chkAllDistributorClass.Text = "All " + strDistributorClassificationValue;
            if (ddlDistributorClassification.SelectedIndex != 0)
            {
                strQuery = "select distinct " + strDistributorClassificationValue + "id as id," + strDistributorClassificationValue + " as name from pdistributor where Distributorid in(select distributorid from fnGetDistributorsOfUser('" + (string)Session["LoginId"] + "')) and " + strDistributorClassificationValue + "Id <>'' and " + strDistributorClassificationValue + "Id is not null";
                DataSet ds = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                chkDistributorClass.DataSource = ds;
                chkDistributorClass.DataTextField = "Name";
                chkDistributorClass.DataValueField = "id";
                chkDistributorClass.DataBind();
                DataRow[] drDistClassi = dtDistClassValue.Select("GroupID ='" + ddlDistributorClassification.SelectedValue + "'");
                foreach (DataRow dr in drDistClassi)
                {
                    strValue = dr["ControlID"].ToString();
                    foreach (ListItem li in chkDistributorClass.Items)
                    {
                        if (li.Value == strValue)
                        {
                            chkDistributorClass.Items[chkDistributorClass.Items.IndexOf(li)].Selected = true;
                        }
                    }
                }
            }
            else
            {
                chkDistributorClass.Visible = false;
                chkAllDistributorClass.Text = "All Classification";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeReportDistributorInvoiceWise.aspxddlDistributorClass_SelectedIndexChanged()", ex.Message);
        }
    }
    /// <summary>
    /// Replaces the stored values of the current customer classification with the ticked ones,
    /// rebinds the summary listbox, and rebuilds the SQL fragment that limits customers to the
    /// stored values.
    /// </summary>
    protected void btnAddCustClassification_Click(object sender, EventArgs e)
    {
        DataSet dsGroup = (DataSet)this.ViewState["dsGroup"];
        dtCustClassValue = (DataTable)Session["dtCustClassValue"];
        // Select returns an array, so removing its rows from the table in the loop below does not
        // disturb the iteration.
        DataRow[] drCustClassiValue = dtCustClassValue.Select("GroupID ='" + ddlCustClass.SelectedValue + "'");
        try
        {
            foreach (DataRow dr in drCustClassiValue)
            {
                dtCustClassValue.Rows.Remove(dr);
            }
            foreach (ListItem li in chkCustomerClass.Items)
            {
                if (li.Selected == true)
                {
                    // ControlText is "caption:value text"; for example, classification caption A
                    // and value x give "A:x".
                    dtCustClassValue.Rows.Add(new Object[] { ddlCustClass.SelectedValue, li.Value, ddlCustClass.SelectedItem.Text.ToString() + ":" + li.Text });
                }
            }

            Session["dtGroupValue"] = dtCustClassValue;
            lstCustomerClassification.Items.Clear();
            lstCustomerClassification.DataSource = dtCustClassValue;
            lstCustomerClassification.DataTextField = "ControlText";
            lstCustomerClassification.DataValueField = "ControlID";
            lstCustomerClassification.DataBind();

            DataView dv = dtCustClassValue.DefaultView;
            // Sorting by GroupID keeps each classification's values next to each other, so each
            // classification opens exactly one "in (" clause.
            dv.Sort = "GroupID asc";
            DataTable sortedDT = dv.ToTable();
            for (int i = 0; i < sortedDT.Rows.Count; i++)
            {
                strDataRow = sortedDT.Rows[i][0].ToString();
                strDataRow = "PCustomer." + strDataRow;
                strIds = sortedDT.Rows[i][1].ToString();
                // Example with rows (A,1), (A,2), (B,3): the loop builds "PCustomer.AId in
                // ('1','2',) and PCustomer.BId in ('3',", and the closing steps below turn that
                // into "and PCustomer.AId in ('1','2') and PCustomer.BId in ('3')".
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
                // Replace removes the comma before each inner ")", Substring drops the final
                // trailing comma, and the closing ")" is added along with the leading "and ", so
                // the fragment can be appended after an existing where clause.
                strAddClassiQuery = strAddClassiQuery.Replace(",)", ")");
                strAddClassiQuery = strAddClassiQuery.Substring(0, strAddClassiQuery.Length - 1);
                strAddClassiQuery = "and " + strAddClassiQuery + ")";
            }
            // The fragment becomes the context key of aceCustomerName, so customer-name
            // suggestions are narrowed the same way; it is also saved for GenerateReport.
            aceCustomerName.ContextKey = strAddClassiQuery;
            this.ViewState["strAddClassiQuery"] = strAddClassiQuery;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeReportDistributorInvoiceWise.aspxbtnAddCustClassification_Click()", ex.Message);
        }
    }
    /// <summary>
    /// Removes every listbox entry the user selected, along with its session-table row, then
    /// rebuilds the customer fragment from the entries that remain.
    /// </summary>
    protected void btnRemoveCustClassification_Click(object sender, EventArgs e)
    {
        dtCustClassValue = (DataTable)Session["dtCustClassValue"];
        try
        {
            // Each pass removes the first selected entry, since SelectedIndex returns the lowest
            // selected index; passes after the last selection is gone do nothing.
            for (int i = 0; i <= lstCustomerClassification.Items.Count; i++)
            {
                if (lstCustomerClassification.SelectedIndex != -1)
                {
                    strcontrolText = lstCustomerClassification.SelectedItem.Text;
                    // The text before ":" is the classification caption. When it matches the
                    // classification on screen, the matching checkbox is unticked so that a later
                    // Add does not put the value back.
                    strcontrolText = strcontrolText.Substring(0, strcontrolText.IndexOf(":"));
                    if (strcontrolText == ddlCustClass.SelectedItem.Text)
                    {
                        controlID = lstCustomerClassification.SelectedValue;
                        foreach (ListItem li in chkCustomerClass.Items)
                        {
                            if (li.Value == controlID)
                            {
                                chkCustomerClass.Items[chkCustomerClass.Items.IndexOf(li)].Selected = false;
                            }
                        }
                    }
                    // The row is deleted at the same position as the listbox entry, so listbox
                    // order and DefaultView order must match. Rows here are only added and never
                    // accepted, so Delete removes them from the table outright.
                    custClassiSelectedIndex = lstCustomerClassification.SelectedIndex;
                    //Delete from all Classification List selected based on Classification selected
                    lstCustomerClassification.Items.RemoveAt(custClassiSelectedIndex);
                    //Delete from all Class Note : Datarows count starts from 0
                    dtCustClassValue.DefaultView[custClassiSelectedIndex].Row.Delete();
                }
            }
            //Add the classification again
            lstCustomerClassification.Items.Clear();
            lstCustomerClassification.DataSource = dtCustClassValue;
            lstCustomerClassification.DataTextField = "ControlText";
            lstCustomerClassification.DataValueField = "ControlID";
            lstCustomerClassification.DataBind();
            Session["dtCustClassValue"] = dtCustClassValue;

            // The "all" box is unticked because specific values have changed.
            chkAllCustomerClass.Checked = false;
            #region
            // Same fragment builder as the Add handler; the result is stored under the ViewState
            // key "strAddClassiQuery" because that is the key GenerateReport reads.
            if (dtCustClassValue.Rows.Count > 0)
            {
                DataView dv = dtCustClassValue.DefaultView;
                dv.Sort = "GroupID asc";
                DataTable sortedDT = dv.ToTable();
                for (int i = 0; i < sortedDT.Rows.Count; i++)
                {
                    strDataRow = sortedDT.Rows[i][0].ToString();
                    strDataRow = "PCustomer." + strDataRow;
                    strIds = sortedDT.Rows[i][1].ToString();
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
                this.ViewState["strAddClassiQuery"] = strRemoveClassiQuery;
                txtCustomerName.Text = "";
            }
            else
            {
                txtCustomerName.Text = "";
                // With no values left, clearing both the key and the context key means no customer
                // classification filter is applied.
                this.ViewState["strAddClassiQuery"] = null;
                aceCustomerName.ContextKey = "";
            }


            #endregion

        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeReportDistributorInvoiceWise.aspxbtnRemoveCustClassification_Click()", ex.Message);
        }
    }
    /// <summary>
    /// Distributor counterpart of the customer Add handler. It stores the ticked values, rebinds
    /// the summary listbox, builds a PDistributor fragment into ViewState["sqlAddDistQuery"], and
    /// reloads the distributor checklist through that fragment.
    /// </summary>
    protected void btnAddDistributorClassification_Click(object sender, EventArgs e)
    {
        try
        {
            dtDistClassValue = (DataTable)Session["dtDistClassValue"];
            DataRow[] drDistClassiValue = dtDistClassValue.Select("GroupID ='" + ddlDistributorClassification.SelectedValue + "'");
            Dictionary<string, string> controlText = new Dictionary<string, string>();
            foreach (DataRow dr in drDistClassiValue)
            {
                dtDistClassValue.Rows.Remove(dr);
            }
            foreach (ListItem li in chkDistributorClass.Items)
            {
                if (li.Selected == true)
                {
                    dtDistClassValue.Rows.Add(new Object[] { ddlDistributorClassification.SelectedValue, li.Value, ddlDistributorClassification.SelectedItem.Text.ToString() + ":" + li.Text });
                }
            }
            Session["dtDistClassValue"] = dtDistClassValue;
            lstdistributorClassification.Items.Clear();
            lstdistributorClassification.DataSource = dtDistClassValue;
            lstdistributorClassification.DataTextField = "ControlText";
            lstdistributorClassification.DataValueField = "ControlID";
            lstdistributorClassification.DataBind();

            DataView dv = dtDistClassValue.DefaultView;
            dv.Sort = "GroupID asc";
            DataTable sortedDT = dv.ToTable();
            for (int i = 0; i < sortedDT.Rows.Count; i++)
            {
                strDataRow = sortedDT.Rows[i][0].ToString();
                strDataRow = "PDistributor." + strDataRow;
                strIds = sortedDT.Rows[i][1].ToString();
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
            // There is no empty check before these steps: with no stored rows the fragment is
            // empty, Substring throws, and the catch logs it after the table and listbox have
            // already been updated.
            strAddClassiQuery = strAddClassiQuery.Replace(",)", ")");
            strAddClassiQuery = strAddClassiQuery.Substring(0, strAddClassiQuery.Length - 1);
            strAddClassiQuery = "and " + strAddClassiQuery + ")";
            this.ViewState["sqlAddDistQuery"] = strAddClassiQuery;

            // The loader reads the fragment back from ViewState, so the fragment must be stored
            // first.
            LoadDistributorOnAddClick();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeReportDistributorInvoiceWise.aspxbtnAddDistributorClassification_Click()", ex.Message);
        }
    }
    /// <summary>
    /// Distributor counterpart of the customer Remove handler. After removal the checklist is
    /// reloaded through the rebuilt fragment or, when no values remain, without a classification
    /// filter.
    /// </summary>
    protected void btnRemoveDistributorClassification_Click(object sender, EventArgs e)
    {
        string strControlText = "";
        string controlDistID = "";
        dtDistClassValue = (DataTable)Session["dtDistClassValue"];
        try
        {
            for (int i = 0; i <= lstdistributorClassification.Items.Count; i++)
            {
                if (lstdistributorClassification.SelectedIndex != -1)
                {
                    strControlText = lstdistributorClassification.SelectedItem.Text;
                    strControlText = strControlText.Substring(0, strControlText.IndexOf(":"));
                    if (strControlText == ddlDistributorClassification.SelectedItem.Text)
                    {
                        controlDistID = lstdistributorClassification.SelectedValue;
                        foreach (ListItem li in chkDistributorClass.Items)
                        {
                            if (li.Value == controlDistID)
                            {
                                chkDistributorClass.Items[chkDistributorClass.Items.IndexOf(li)].Selected = false;
                            }
                        }
                    }
                    distClassiSelectedIndex = lstdistributorClassification.SelectedIndex;
                    //Delete from all Classification List selected based on Classification selected
                    lstdistributorClassification.Items.RemoveAt(distClassiSelectedIndex);
                    //Delete from all Class Note : Datarows count starts from 0
                    dtDistClassValue.Rows[distClassiSelectedIndex].Delete();
                }
            }

            //Add the classification again
            lstdistributorClassification.Items.Clear();
            lstdistributorClassification.DataSource = dtDistClassValue;
            lstdistributorClassification.DataTextField = "ControlText";
            lstdistributorClassification.DataValueField = "ControlID";
            lstdistributorClassification.DataBind();
            Session["dtDistClassValue"] = dtDistClassValue;

            chkAllDistributorClass.Checked = false;

            #region
            if (dtDistClassValue.Rows.Count > 0)
            {
                DataView dv = dtDistClassValue.DefaultView;
                dv.Sort = "GroupID asc";
                DataTable sortedDT = dv.ToTable();
                for (int i = 0; i < sortedDT.Rows.Count; i++)
                {
                    strDataRow = sortedDT.Rows[i][0].ToString();
                    strDataRow = "PDistributor." + strDataRow;
                    strIds = sortedDT.Rows[i][1].ToString();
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
                // Both keys receive the rebuilt fragment: LoadDistributorOnRemoveClick reads the
                // first, and GenerateReport reads the second.
                this.ViewState["sqlRemoveDistriQuery"] = strRemoveClassiQuery;
                this.ViewState["sqlAddDistQuery"] = strRemoveClassiQuery;
                LoadDistributorOnRemoveClick();
            }
            else
            {
                // Clearing the key removes the distributor classification filter from later
                // reports.
                this.ViewState["sqlAddDistQuery"] = null;
                LoadDistributor();
            }
            #endregion
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeReportDistributorInvoiceWise.aspxbtnRemoveDistributorClassification_Click()", ex.Message);
        }
    }
    /// <summary>
    /// Lists the login's distributors, narrowed by the stored classification fragment; unlike the
    /// other two loaders it applies no area filter.
    /// </summary>
    private void LoadDistributorOnAddClick()
    {
        try
        {
            DataSet ds = new DataSet();
            strDistributorClassiData = (string)this.ViewState["sqlAddDistQuery"];
            strQuery = "select distributorid as Id,distributor as Name from PDistributor where Distributorid ";
            strQuery = strQuery + " in(select distributorid from fnGetDistributorsOfUser('" + (string)Session["LoginId"] + "'))";
            // The fragment is appended only while the summary listbox has entries, so a leftover
            // ViewState value is ignored once the list is empty.
            if (lstdistributorClassification.Items.Count > 0)
            {
                strQuery = strQuery + strDistributorClassiData;
            }
            // "order by" follows with no space, which still parses because the text before it ends
            // with ")".
            strQuery = strQuery + "order by distributor";
            ds = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            chkDistributor.DataSource = ds;
            chkDistributor.DataTextField = "Name";
            chkDistributor.DataValueField = "Id";
            chkDistributor.DataBind();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeReportDistributorInvoiceWise.aspxloadDistributorOnAddClick()", ex.Message);
        }
    }
    /// <summary>
    /// Same list as LoadDistributorOnAddClick, but also limited to the chosen area when an area
    /// name is shown, and narrowed by ViewState["sqlRemoveDistriQuery"].
    /// </summary>
    private void LoadDistributorOnRemoveClick()
    {
        try
        {
            DataSet ds = new DataSet();
            strRemoveDistributorClassiData = (string)this.ViewState["sqlRemoveDistriQuery"];
            strQuery = "select distributorid as Id,distributor as Name from PDistributor where  ";
            strQuery = strQuery + " Distributorid in(select distributorid from fnGetDistributorsOfUser('" + (string)Session["LoginId"] + "'))";
            if (txtAreaName.Text != "" && txtAreaName.Text != null)
            {
                // Keeps distributors whose area has an AreaParentList row whose AreaParentId
                // matches the pattern built from the hidden area id; single quotes are doubled so
                // the value stays inside the SQL literal.
                strQuery = strQuery + " and areaid in(select areaid from AreaParentList where AreaParentId like '% " + txtAreaID.Value.Replace("'", "''") + "%')";
            }
            if (lstdistributorClassification.Items.Count > 0)
            {
                strQuery = strQuery + strRemoveDistributorClassiData;
            }
            strQuery = strQuery + "order by distributor";
            ds = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            chkDistributor.DataSource = ds;
            chkDistributor.DataTextField = "Name";
            chkDistributor.DataValueField = "Id";
            chkDistributor.DataBind();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeReportDistributorInvoiceWise.aspxLoadDistributorOnRemoveClick()", ex.Message);
        }
    }
    /// <summary>
    /// Lists the login's distributors with no classification filter, limited to the chosen area
    /// when one is shown; used on first load, after all distributor classifications are removed,
    /// and on reset.
    /// </summary>
    private void LoadDistributor()
    {
        try
        {
            string strSchemeAreaId = (string)Session["TempSchemeArea"];
            DataSet ds = new DataSet();
            strQuery = "select distributorid as Id,distributor as Name from PDistributor where ";
            strQuery = strQuery + " Distributorid in(select distributorid from fnGetDistributorsOfUser('" + (string)Session["LoginId"] + "'))";
            if (txtAreaName.Text != "" && txtAreaName.Text != null)
            {
                strQuery = strQuery + " and areaid in(select areaid from AreaParentList where AreaParentId like '% " + txtAreaID.Value.Replace("'", "''") + "%')";
            }
            strQuery = strQuery + "order by distributor";
            ds = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            chkDistributor.DataSource = ds;
            chkDistributor.DataTextField = "Name";
            chkDistributor.DataValueField = "Id";
            chkDistributor.DataBind();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeReportDistributorInvoiceWise.aspxloadDistributor()", ex.Message);
        }
    }

    /// <summary>
    /// When the view at index 1 becomes active, the client function seturl() runs once the page
    /// loads.
    /// </summary>
    protected void mvScheme_ActiveViewChanged(object sender, EventArgs e)
    {
        if (mvScheme.ActiveViewIndex == 1)
        {
            ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "Scripturl", "seturl()", true);
        }

    }
    /// <summary>
    /// Detail report: the ViewState flag is set before GenerateReport reads it, and the returned
    /// status chooses the message shown in the result view.
    /// </summary>
    protected void btnGenerate_click(object sender, EventArgs e)
    {
        this.ViewState["isGenerateSummery"] = false;
        bool isGenerate = GenerateReport(false);
        if (isGenerate)
        {
            lblView2Error.Text = "";
        }
        else
        {
            lblView2Error.Text = "Error while Generating Report.";
        }

    }
    /// <summary>
    /// Gathers filters from the controls, Session and ViewState, builds the readable criteria text
    /// and the stored-procedure call, runs it, and renders the result into Label2 on view 2. The
    /// mode comes from ViewState["isGenerateSummery"], set by the calling button. It returns false
    /// only when an exception is caught; a missing scheme shows a message and still returns true.
    /// </summary>
    private bool GenerateReport(bool IsSummary)
    {
        bool isGenerate = true;
        string strLoginType = string.Empty, DISId = string.Empty, CUSId = string.Empty;

        try
        {
            // For UserMaster.Type 3 the user's own DistributorId is looked up, and for type 4 the
            // user's own CustomerId; further down, these replace whatever the user selected.
            strLoginType = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Type from UserMaster where Id= '" + (string)Session["UserId"] + "'");
            if (strLoginType == "3")
            {
                DISId = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select DistributorId from Pdistributor where UserId= '" + (string)Session["UserId"] + "'");
            }
            else if (strLoginType == "4")
            {
                CUSId = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select CustomerId from Pcustomer where UserId= '" + (string)Session["UserId"] + "'");
            }


            strCustomerLbl = genClass.getLabelName("PARTY");
            // Same last-character trim as the screen labels, used in the criteria text.
            strCustomerLbl = strCustomerLbl.Substring(0, strCustomerLbl.Length - 1);
            strDistributorLbl = genClass.getLabelName("DISTRIBUTOR");
            strDistributorLbl = strDistributorLbl.Substring(0, strDistributorLbl.Length - 1);
            strCriteria = string.Empty;
            // The cast throws if the entry is missing; Page_Load and both generate buttons set it,
            // so it succeeds on the normal paths.
            isGenerateSummery = (bool)this.ViewState["isGenerateSummery"];

            


            string[] strDistributor = null;

            // Preset text for the empty-result case handled further down.
            lblErrorMessage.Text = "No record found.";
            // Fragments built by the classification handlers; when an entry is absent the field
            // stays empty and later becomes an empty "" argument.
            if (this.ViewState["strAddClassiQuery"] != null)
            {
                strFinalCustQuery = (string)this.ViewState["strAddClassiQuery"];
            }
            if (this.ViewState["sqlAddDistQuery"] != null)
            {
                strFinalDistQuery = (string)this.ViewState["sqlAddDistQuery"];
            }
            //Getting Loged in userId
            strLoginId = (string)Session["LoginId"];

            // OdbcDataAdapter.Fill opens a closed connection itself and closes it afterwards, so
            // no explicit Open is needed.
            OdbcConnection odbcConn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);


            strSchemeId = ddlScheme.SelectedValue;
            strSchemeName = ddlScheme.SelectedItem.Text;
            strAreaId = txtAreaID.Value;
            // The selected customer id has its single quotes doubled because it is placed inside a
            // single-quoted literal in the procedure call.
            strCustomer = hdfCustomerid.Value.Replace("'", "''");
            strCustomerName = txtCustomerName.Text;
            strAreaCriteria = txtAreaName.Text;
            strYear = ddlYear.SelectedItem.Text;

            dtCustClassValue = (DataTable)Session["dtCustClassValue"];
            // Copies sorted by GroupID, so the criteria text lists each classification's values
            // together.
            DataView dv = dtCustClassValue.DefaultView;
            dv.Sort = "GroupID asc";
            DataTable sortedDT = dv.ToTable();

            dtDistClassValue = (DataTable)Session["dtDistClassValue"];
            DataView dvDistClass = dtDistClassValue.DefaultView;
            dvDistClass.Sort = "GroupID asc";
            DataTable sortedDistClass = dvDistClass.ToTable();

            // The placeholder's value equals its text, so lower-casing the value catches the
            // "Select Scheme" entry.
            if (strSchemeId == "" || strSchemeId.ToLower() == "select scheme")
            {
                lblErrorMsg.Text = "Please Select Scheme Name.";
            }
            else
            {
                // The heading period comes from the scheme's own FromDate and ToDate, not from the
                // fiscal year; Convert.ToDateTime must be able to read the returned text.
                strToDate = genClass.ReturnScaler(connectionString, "Select ToDate from schemeMaster where id='" + this.ddlScheme.SelectedValue + "'");
                strFromDate = genClass.ReturnScaler(connectionString, "Select FromDate from schemeMaster where id='" + this.ddlScheme.SelectedValue + "'");

                // Both period dates use dd/MMM/yyyy; the generation time uses hh, a 12-hour clock
                // without an AM/PM marker.
                strWhereTitle = "For the Period " + Convert.ToDateTime(strFromDate).ToString("dd/MMM/yyyy") + " to " + Convert.ToDateTime(strToDate).ToString("dd/MMM/yyyy") + ",Generated on " + (DateTime.Now).ToString("dd/MMM/yyyy hh:mm:ss");
                // Criteria parts are appended in a fixed order, each ending with a comma: area,
                // scheme, output unit, customer or customer classification, then distributor or
                // distributor classification. The export trims the final comma.
                if (!string.IsNullOrEmpty(txtAreaName.Text))
                {
                    strCriteria = "Area= [" + strAreaCriteria + "],";
                }
                strSchemeCriteria = "Scheme Name= [" + strSchemeName + "],";
                if (!string.IsNullOrEmpty(strCriteria))
                {
                    strCriteria = strCriteria + strSchemeCriteria;
                }
                else
                {
                    strCriteria = strSchemeCriteria;
                }
                 if (!string.IsNullOrEmpty(strCriteria))
                    {
                        strCriteria = strCriteria + " OutputIn=" + ddlUOM.SelectedItem.Text + ",";
                    }
                    else
                    {
                        
                        strCriteria = " OutputIn=" + ddlUOM.SelectedItem.Text + ",";
                    }
                lblErrorMsg.Visible = false;



                //Checking for Customer
                i = 0;
                // With no specific customer, the customer classification sets the procedure's
                // customer-class argument; with a specific customer, that argument is empty and
                // the criteria names the customer.
                if (string.IsNullOrEmpty(strCustomer))
                {
                    // This branch runs when "all" is ticked or nothing is stored. If a
                    // classification is still chosen in the drop-down (caption other than "All
                    // Classification"), the stored fragment is passed, which is empty when nothing
                    // is stored. Otherwise an empty argument is passed, and a ticked "all" is
                    // written into the criteria.
                    if (chkAllCustomerClass.Checked == true || lstCustomerClassification.Items.Count == 0)
                    {
                        strAllCustClass = chkAllCustomerClass.Text;

                        if (strAllCustClass.ToLower() != "all classification")
                        {
                            // Wrapped in double quotes because the fragment contains single
                            // quotes; with quoted_identifier off, SQL Server reads a double-quoted
                            // string as a literal, so the fragment needs no escaping.
                            strCustCLass = "\"" + strFinalCustQuery + "\"";
                        }
                        else
                        {
                            if (chkAllCustomerClass.Checked == true)
                            {
                                if (!string.IsNullOrEmpty(strCriteria))
                                {
                                    strCriteria = strCriteria + strCustomerLbl + " Classification=[" + strAllCustClass + "],";
                                }
                                else
                                {
                                    strCriteria = strCustomerLbl + " Classification=[" + strAllCustClass + "],";
                                }
                            }
                            strCustCLass = "\"\"";
                        }

                    }
                    else
                    {
                        strCustCLass = "\"" + strFinalCustQuery + "\"";
                    }

                    // Example: stored texts "A:x", "A:y", "B:z" build "[A:x,y,,[B:z,"; replacing
                    // ",," with "]," and closing gives "[A:x,y],[B:z],", placed after "<label>
                    // Classification= ". The caption is the text before the first ":" and the
                    // value is the text after the last ":".
                    if (sortedDT.Rows.Count > 0)
                    {
                        for (i = 0; i < sortedDT.Rows.Count; i++)
                        {
                            customerClassifications = sortedDT.Rows[i][2].ToString();
                            strclass = customerClassifications.Substring(0, customerClassifications.IndexOf(":"));
                            values = customerClassifications.Substring(customerClassifications.LastIndexOf(":") + 1);
                            if (stroldClass != strclass)
                            {
                                if (strCustCriteria != "")
                                {
                                    strCustCriteria += ",";
                                }
                                strCustCriteria = strCustCriteria + "[" + strclass + ":";
                                stroldClass = strclass;
                            }
                            strCustCriteria = strCustCriteria + values + ",";
                        }
                        strCustCriteria = strCustCriteria.Replace(",,", "],");
                        strCustCriteria = strCustCriteria.Substring(0, strCustCriteria.Length - 1);
                        strCustCriteria = strCustCriteria + "],";
                        strCustCriteria = strCustomerLbl + " Classification= " + strCustCriteria;

                        if (!string.IsNullOrEmpty(strCriteria))
                        {
                            strCriteria = strCriteria + strCustCriteria;
                        }
                        else
                        {
                            strCriteria = strCustCriteria;
                        }


                    }
                }
                else
                {
                    // A specific customer is chosen, so its name goes into the criteria and no
                    // customer classification filter is passed.
                    if (!string.IsNullOrEmpty(strCriteria))
                    {
                        if (!string.IsNullOrEmpty(strCustomerName))
                        {
                            strCriteria = strCriteria + strCustomerLbl + "= [" + strCustomerName + "],";
                        }
                    }
                    else
                    {
                        strCriteria = strCustomerLbl + "= [" + strCustomerName + "],";
                    }
                    strCustCLass = "\"\"";
                }
                //checking for the distributor



                i = 0;
                // All distributors ticked: the id argument is empty and the criteria records
                // "all".
                if (chkAllDistributor.Checked == true)
                {
                    strDistIds = "\"\"";
                    if (!string.IsNullOrEmpty(strCriteria))
                    {
                        strCriteria = strCriteria + strDistributorLbl + "=[" + chkAllDistributor.Text + "],";
                    }
                    else
                    {
                        strCriteria = strDistributorLbl + "=[" + chkAllDistributor.Text + "],";
                    }
                }
                else
                {
                    // The array is sized to the item count and filled from the front, so unused
                    // slots stay null and are skipped below.
                    strDistributor = new string[chkDistributor.Items.Count];
                    foreach (ListItem li in chkDistributor.Items)
                    {
                        if (li.Selected == true)
                        {
                            strDistributor[i++] = li.Value;
                        }
                    }
                    //Building the distributor id's depending on the Distributors Selected
                    for (int j = 0; j < strDistributor.Length; j++)
                    {
                        if (strDistributor[j] != null)
                        {
                            // Example: ticked ids d1 and d2 give "'d1','d2'" once the trailing
                            // comma is dropped, then "\"'d1','d2'\"" for the procedure call, and
                            // the ticked names are listed in the criteria.
                            strDistIds = strDistIds + "'" + strDistributor[j] + "',";
                        }
                    }
                    if (!string.IsNullOrEmpty(strDistIds))
                    {
                        strDistIds = strDistIds.Substring(0, strDistIds.Length - 1);
                        foreach (ListItem li in chkDistributor.Items)
                        {
                            if (li.Selected == true)
                            {
                                strDistributorCriteria = strDistributorCriteria + li.Text + ",";
                            }
                        }

                        strDistributorCriteria = strDistributorCriteria.Substring(0, strDistributorCriteria.Length - 1);
                        if (!string.IsNullOrEmpty(strCriteria))
                        {
                            strCriteria = strCriteria + strDistributorLbl + "=[" + strDistributorCriteria + "],";

                        }
                        else
                        {
                            strCriteria = strDistributorLbl + "=[" + strDistributorCriteria + "],";

                        }
                        strDistIds = "\"" + strDistIds + "\"";
                    }
                }

                // The distributor classification is used only when no individual distributor is
                // ticked; otherwise its argument is empty.
                if (string.IsNullOrEmpty(strDistIds))
                {
                    if (chkAllDistributorClass.Checked == true || lstdistributorClassification.Items.Count == 0)
                    {
                        strAllDistClass = chkAllDistributorClass.Text;

                        // Same rule as the customer side: with a classification chosen in the
                        // drop-down the stored fragment is passed, otherwise the argument is
                        // empty.
                        if (strAllDistClass.ToLower() != "all classification")
                        {
                            strDistClass = "\"" + strFinalDistQuery + "\"";
                        }
                        else
                        {
                            if (chkAllDistributorClass.Checked == true)
                            {
                                if (!string.IsNullOrEmpty(strCriteria))
                                {
                                    strCriteria = strCriteria + strDistributorLbl + " Classification=[" + strAllDistClass + "],";
                                }
                                else
                                {
                                    strCriteria = strDistributorLbl + " Classification=[" + strAllDistClass + "],";
                                }
                            }
                            strDistClass = "\"\"";
                        }

                    }
                    else
                    {
                        strDistClass = "\"" + strFinalDistQuery + "\"";
                    }
                    if (sortedDistClass.Rows.Count > 0)
                    {
                        // Here a new "[caption:" group starts whenever the value differs from the
                        // previous value, so "A:x", "A:y" gives "[A:x],[A:y]," rather than one
                        // bracket per classification.
                        for (int j = 0; j < sortedDistClass.Rows.Count; j++)
                        {
                            distClassifications = sortedDistClass.Rows[j][2].ToString();
                            strdistclass = distClassifications.Substring(0, distClassifications.IndexOf(":"));
                            distValues = distClassifications.Substring(distClassifications.LastIndexOf(":") + 1);
                            if (strolddistClass != distValues)
                            {
                                if (strDistCriteria != "")
                                {
                                    strDistCriteria += ",";
                                }
                                strDistCriteria = strDistCriteria + "[" + strdistclass + ":";
                                strolddistClass = distValues;
                            }
                            strDistCriteria = strDistCriteria + distValues + ",";

                        }
                        strDistCriteria = strDistCriteria.Replace(",,", "],");
                        strDistCriteria = strDistCriteria.Substring(0, strDistCriteria.Length - 1);
                        strDistCriteria = strDistCriteria + "],";
                        strDistCriteria = "Distributor Classification= " + strDistCriteria;

                        if (!string.IsNullOrEmpty(strCriteria))
                        {
                            strCriteria = strCriteria + strDistCriteria;
                        }
                        else
                        {
                            strCriteria = strDistCriteria;
                        }


                    }
                }
                else
                {
                    strDistClass = "\"\"";
                }
                //Checking the Distributor
                if (string.IsNullOrEmpty(strDistIds))
                {
                    // An empty id list becomes an empty double-quoted string, which the procedure
                    // receives as an empty string.
                    strDistIds = "\"\"";
                }

                // When the login-type lookups above returned an id, it replaces the selected
                // distributors or the selected customer.
                if (DISId.Trim() != "")
                {
                    strDistIds = "\"'" + DISId + "'\"";
                }
                if (CUSId.Trim() != "")
                {
                    strCustomer = CUSId.Replace("'", "''");
                }
                DataSet dsSchemeReport = new DataSet();

                // Arguments in order: login id, scheme id, customer id, customer-class fragment,
                // distributor ids, distributor-class fragment, '1' for summary or '0' for detail,
                // and the UOM id. Putting "set quoted_identifier off" in the same batch is what
                // lets the double-quoted arguments be read as strings.
                if (isGenerateSummery)
                {
                    strQuery = "set quoted_identifier off EXEC prSchemeReportDistributorInvoiceWise  '" + strLoginId + "','" + strSchemeId + "','" + strCustomer + "'," + strCustCLass + "," + strDistIds + "," + strDistClass + ",'1','" + ddlUOM.SelectedValue + "'";
                }
                else
                {
                    strQuery = "set quoted_identifier off EXEC prSchemeReportDistributorInvoiceWise  '" + strLoginId + "','" + strSchemeId + "','" + strCustomer + "'," + strCustCLass + "," + strDistIds + "," + strDistClass + ",'0','" + ddlUOM.SelectedValue + "'";
                }
                OdbcDataAdapter odbcdaadap = new OdbcDataAdapter(strQuery, odbcConn);
                // A CommandTimeout of 0 lets the procedure run with no time limit.
                odbcdaadap.SelectCommand.CommandTimeout = 0;
                odbcdaadap.Fill(dsSchemeReport);
                // Saved for exportToExcel_click; the DataSet is serialized into the page's view
                // state, so its size is carried on every later postback.
                this.ViewState["dsSchemeReport"] = dsSchemeReport;

                string strExportXML = "";

                this.ViewState["strCriteria"] = strCriteria;
              
                // Summary results go through ConvertToHTMLSchemeReportDistributorInvoiceWise
                // without export headings; detail results go through
                // Export_Master_ExcelSchemeDistributorInvoiceWiseReport with grouped column
                // headings. Both end up in Label2 on view 2.
                if (isGenerateSummery)
                {
                    // The summary path does not check Tables.Count, and the renderer reads
                    // Tables[0] outside its try block, so an empty result throws here and this
                    // method returns false.
                    if (!IsDirectExport)
                    {
                        strExportXML = ConvertToHTMLSchemeReportDistributorInvoiceWise(isGenerateSummery, dsSchemeReport, "Scheme Report", strCriteria, "", "", false);
                        Label2.Text = strExportXML;
                        this.mvScheme.ActiveViewIndex = 2;
                        strHeader = "Distributor InvoiceWise";
                    }
                }
                else
                {
                    if (dsSchemeReport.Tables.Count > 0)
                    {
                        DataTable dtScheme = dsSchemeReport.Tables[0];
                        lblErrorMessage.Visible = false;
                        dgSchemeData.Visible = true;
                        strExportExcel = Export_Master_ExcelSchemeDistributorInvoiceWiseReport("Scheme Report", "Scheme Report", strHeader, strWhereTitle, strCriteria, dsSchemeReport, true, true);
                        Label2.Text = strExportExcel;
                    }
                    else
                    {
                        // With no result table the grid stays hidden and "No record found." is
                        // shown.
                        dgSchemeData.Visible = false;
                        lblErrorMessage.Visible = true;
                    }
                    strHeader = "Distributor InvoiceWise";
                    this.mvScheme.ActiveViewIndex = 2;
                }

                // Saved along with the criteria so the export can rebuild the same headings.
                this.ViewState["strHeader"] = strHeader;
                this.ViewState["strWhereTitle"] = strWhereTitle;


            }
        }
        catch (Exception ex)
        {
            // Any failure, such as a missing ViewState flag or a failed query, is logged and
            // reported to the caller as false.
            exp.WriteToLog("GenerateReport Function ", ex.Message);
            isGenerate = false;
        }
        return isGenerate;
    }
    /// <summary>
    /// Puts every filter back in its starting state: the current fiscal year, the placeholders, no
    /// ticks, empty session classification tables and no stored fragments. It then reloads the
    /// distributor list without a classification filter.
    /// </summary>
    protected void btnReset_click(object sender, EventArgs e)
    {
        try
        {
            strQuery = "select Fyear from pdate where date='" + DateTime.Now.ToString("ddMMMyyyy") + "'";
            strQuery = genClass.ReturnScaler(connectionString, strQuery);

            this.ddlYear.SelectedValue = strQuery;
            dtCustClassValue = (DataTable)Session["dtCustClassValue"];
            dtDistClassValue = (DataTable)Session["dtDistClassValue"];

            txtAreaName.Text = "";
            ddlScheme.SelectedIndex = 0;
            ddlCustClass.SelectedIndex = 0;
            ddlDistributorClassification.SelectedIndex = 0;
            chkAllCustomerClass.Checked = false;
            chkAllDistributorClass.Checked = false;
            chkAllDistributor.Checked = false;
            chkDistributor.SelectedIndex = -1;
            chkDistributorClass.SelectedIndex = -1;
            chkDistributor.ClearSelection();
            txtCustomerName.Text = "";

            //Removing All the classification selected
            for (int i = dtCustClassValue.Rows.Count; i > 0; i--)
            {
                // The loop runs once per table row; each pass removes the first listbox entry and
                // deletes the first row, and deleting an added row removes it, so index 0 is
                // always the next row.
                lstCustomerClassification.Items.RemoveAt(0);
                //Delete from all Class Note : Datarows count starts from 0
                dtCustClassValue.Rows[0].Delete();
            }
            chkCustomerClass.ClearSelection();
            lstCustomerClassification.Items.Clear();
            #region
            //Removing Distributor Classification values
            for (int i = dtDistClassValue.Rows.Count; i > 0; i--)
            {
                lstdistributorClassification.Items.RemoveAt(0);
                //Delete from all Class Note : Datarows count starts from 0
                dtDistClassValue.Rows[0].Delete();
            }
            chkDistributorClass.ClearSelection();
            lstdistributorClassification.Items.Clear();
            // Clearing the fragments here stops GenerateReport from applying filters that are no
            // longer shown.
            aceCustomerName.ContextKey = "";
            this.ViewState["strAddClassiQuery"] = null;
            this.ViewState["sqlAddDistQuery"] = null;
            #endregion
            //Loading the Distributor In the list
            LoadDistributor();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeReportDistributorInvoiceWise.aspxbtnReset_click()", ex.Message);
        }

    }

    /// <summary>
    /// Saves the current area id as OldAreaId so the next Page_Load can tell whether the popup
    /// changed it, then opens the area-tree popup with script written directly to the response. The
    /// area id is URL-encoded, and the whole URL is JavaScript-string encoded before it goes into
    /// the script.
    /// </summary>
    protected void areaButton_Click(object sender, EventArgs e)
    {
        this.txtAreaName.Text = "";
        this.ViewState["OldAreaId"] = this.txtAreaID.Value;
        string originalString = "ViewAreaTreeImage.aspx?parentName=SchemeReportDistributorInvoiceWise&Id=" + Session["UserAreaID"].ToString()+"&AreaId=" + HttpUtility.UrlEncode(this.txtAreaID.Value);
        strScript = "<Script language=javascript>mywin=window.open('','ViewAreaTreeImage','status=no,width=490,height=610,left=230,top=80'); mywin.location.href='" + HttpUtility.JavaScriptStringEncode(originalString) + "';mywin.focus();</script>";

        Response.Write(strScript);
    }


    /// <summary>
    /// Returns to the filter view and hides the result grid and its message.
    /// </summary>
    protected void btnBack_click(object sender, EventArgs e)
    {
        this.mvScheme.ActiveViewIndex = 0;
        lblErrorMessage.Visible = false;
        dgSchemeData.Visible = false;
    }
    /// <summary>
    /// Turns the last generated report into a workbook file. It reads the DataSet, criteria, titles
    /// and mode from ViewState, renders HTML, writes it through AddExcelObject at a path under the
    /// application, and opens that path in a new window. If no report has been generated, the
    /// ViewState entries are missing and the catch logs the failure.
    /// </summary>
    protected void exportToExcel_click(object sender, EventArgs e)
    {
        string finalExcelFilePath = string.Empty, strPath = string.Empty, strExcelFileNamePath = string.Empty;
        // Session ErrorLocation and ErrorPosition hold progress markers, updated again after
        // rendering.
        Session["ErrorLocation"] = "Error in SchemeReportDistributorInvoiceWise.aspx.cs :btnExcel_Click()";
        Session["ErrorPosition"] = "Before Export()";
        try
        {
            DataSet dsSchemeReport = (DataSet)this.ViewState["dsSchemeReport"];
            strCriteria = (string)this.ViewState["strCriteria"];
            strWhereTitle = (string)this.ViewState["strWhereTitle"];
            strHeader = (string)this.ViewState["strHeader"];
            isGenerateSummery = (bool)this.ViewState["isGenerateSummery"];
            // The extension comes from Session; Convert.ToString turns a missing value into "",
            // which leaves the file name ending in a dot.
            string strExcelExt = Convert.ToString(Session["ExcelFileExtension"]).ToLower();

            if (isGenerateSummery)
            {
                // The name follows the pattern
                // "<user>_DistribuorInvoiceWiseSchemeReport_<year><month
                // abbreviation><day><12-hour time>.<ext>"; both branches build the same name.
                strPath = Session["UserName"] + "_DistribuorInvoiceWiseSchemeReport_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strExcelExt;
            }
            else
            {
                strPath = Session["UserName"] + "_DistribuorInvoiceWiseSchemeReport_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strExcelExt;
            }
            // Drops the trailing comma that ends every criteria part.
            strCriteria = strCriteria.Substring(0, strCriteria.Length - 1);

            strExportExcel = string.Empty;
            if (isGenerateSummery)
            {
                strHeader = "Distributor InvoiceWise Summary";
                // The summary export passes isExport true, so title, header, period and criteria
                // rows appear above the table.
                strExportExcel = ConvertToHTMLSchemeReportDistributorInvoiceWise(isGenerateSummery, dsSchemeReport, "Scheme Report", strCriteria, strWhereTitle, strHeader, true);
            }
            else
            {
                // The detail export uses ConvertToHtmlGenerateReport, which repeats the grouped
                // headings under title rows; that method catches only OdbcException, so other
                // errors reach the catch below.
                strExportExcel = ConvertToHtmlGenerateReport("Scheme Report", "Scheme Report", strHeader, strWhereTitle, strCriteria, dsSchemeReport, true, true);
            }
            Session["ErrorPosition"] = "After calling btnExcel_Click()";

            // The relative name is mapped to a physical path for writing, and the same relative
            // name is the URL the browser opens.
            strExcelFileNamePath = Server.MapPath(strPath);
            exp.AddExcelObject(strExcelFileNamePath, strExportExcel, strExcelExt);
            //To open the excel 
            this.strScript = "<script language=JavaScript>window.open('" + strPath + "','SupplierMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // Registered only once per request, under the key "clientScript".
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                ClientScript.RegisterStartupScript(GetType(), "clientScript", this.strScript);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("exportToExcel_click ----  ", ex.Message);
        }
    }

    #region 

    ///To create the columns in the Grid
    protected void dgSchemeData_ItemCreated(object sender, DataGridItemEventArgs e)
    {
        // Replaces the grid's header rendering with NewRenderMethod so the header can be drawn as
        // two rows.
        ListItemType dgItemType = e.Item.ItemType;
        if (dgItemType == ListItemType.Header)
        {
            e.Item.SetRenderMethodDelegate(new RenderMethod(NewRenderMethod));
        }
    }
    /// <summary>
    /// countForPostHeader is a running count, reset to 0 after each spanning cell; as a field it
    /// also starts at 0 on every request.
    /// </summary>
    int countForPostHeader = 0, countForBlankHeader;
    ///To create the columns in the Grid
    void NewRenderMethod(HtmlTextWriter writer, Control ctl)
    {
        try
        {
            // Renders the grid header as two rows for columns named "Group_Sub". The first pass
            // collects distinct group names and distinct full names. The second pass writes plain
            // columns with rowspan 2 and one spanning cell per group, whose colspan is the number
            // of full names containing the group name. The last pass writes the sub-names, with
            // blank cells under plain columns.
            ArrayList MainHeader = new ArrayList();
            ArrayList PostMainHeader = new ArrayList();
            countForBlankHeader = ctl.Controls.Count;
            bool flag = false;
            for (int i = 0; i <= ctl.Controls.Count - 1; i++)
            {
                TableCell tc = (TableCell)ctl.Controls[i];
                if (tc.Text.Contains("_"))
                {
                    bool flagValueFromMainHeader = true;
                    bool flagValueFromPostMainHeader = true;
                    header = FirstString(tc.Text);
                    itemName = tc.Text;
                    if (MainHeader.Count > 0)
                    {
                        for (int k = 0; k < MainHeader.Count; k++)
                        {
                            item = (string)MainHeader[k];
                            if (item == header)
                            {
                                flagValueFromMainHeader = false;
                            }
                        }
                        if (flagValueFromMainHeader)
                        {
                            MainHeader.Add(FirstString(tc.Text));
                        }
                    }
                    else if (MainHeader.Count == 0)
                    {
                        MainHeader.Add(FirstString(tc.Text));
                    }

                    if (PostMainHeader.Count > 0)
                    {
                        for (int k = 0; k < PostMainHeader.Count; k++)
                        {
                            item = (string)PostMainHeader[k];
                            if (item == itemName)
                            {
                                flagValueFromPostMainHeader = false;
                            }
                        }
                        if (flagValueFromPostMainHeader)
                        {
                            PostMainHeader.Add(itemName);
                        }
                    }
                    else if (PostMainHeader.Count == 0)
                    {
                        PostMainHeader.Add(itemName);
                    }

                }
            }
            // Example: columns Name, Q1_Qty, Q1_Val and Q2_Qty give a first row of Name (rowspan
            // 2), Q1 spanning 2 and Q2 spanning 1, and a second row of a blank cell, Qty, Val and
            // Qty.
            for (int i = 0; i <= ctl.Controls.Count - 1; i++)
            {
                TableCell tc = (TableCell)ctl.Controls[i];
                for (int j = 0; j < MainHeader.Count; j++)
                {
                    MainHeaderValue = MainHeader[j].ToString();
                    if (!tc.Text.Contains(MainHeaderValue))
                    {
                        if (firstRowColumnAdded.Length > 0)
                        {
                            if (tc.Text.Contains(firstRowColumnAdded))
                            {
                                flag = false;
                            }
                            else if (tc.Text.Contains(MainHeaderValue))
                            {
                                flag = false;
                            }
                            else
                            {
                                flag = true;
                            }
                        }
                        else
                        {
                            flag = true;
                        }
                    }
                    else
                    {
                        flag = false;
                        if (firstRowColumnAdded != MainHeaderValue)
                        {
                            for (int k = 0; k < PostMainHeader.Count; k++)
                            {
                                PostHeaderValue = (string)PostMainHeader[k];
                                // Counting uses Contains, so a column whose full name merely
                                // contains the group name is counted too.
                                if (PostHeaderValue.Contains(MainHeaderValue))
                                {
                                    countForPostHeader = countForPostHeader + 1;
                                }
                            }
                            // Remembering the group means its later columns skip the spanning
                            // cell; the break leaves the group loop once the cell is written.
                            firstRowColumnAdded = MainHeaderValue;
                            tableData = "<TD colspan=\"" + countForPostHeader + "\"class=\"ReportHeader DataGridFixedHeader\" align=\"center\">" + MainHeader[j].ToString() + "</TD>";
                            countForPostHeader = 0;
                            writer.Write(tableData);
                            break;
                        }

                    }
                }
                // Only cells that matched no group are rendered as themselves, spanning both
                // header rows.
                if (flag)
                {
                    tc.Attributes.Add("rowspan", "2");
                    tc.RenderControl(writer);
                }
            }
            writer.RenderBeginTag("TR");
            writer.Write("<TR>\n");


            for (int i = 0; i <= ctl.Controls.Count - 1; i++)
            {
                TableCell tc = (TableCell)ctl.Controls[i];
                // LastString gives the part after the first "_", for example "Qty" for "Q1_Qty".
                cellValue = LastString(tc.Text);
                if (!tc.Text.Contains("_"))
                {
                    //For Blank column in First row
                    writer.Write("<TD class=\"ReportHeader DataGridFixedHeader\" align=\"center\"></TD>");
                }
                else
                {
                    writer.Write("<TD  class=\"ReportHeader DataGridFixedHeader\" align=\"Center\">" + cellValue + "</TD>");
                }
            }
            writer.Write("</TR>\n");
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeReportDistributorInvoiceWise.aspx.cs :NewRenderMethod() ", ex.ToString());
        }
    }
    /// <summary>
    /// To get the first string of the given string
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public static string FirstString(string name)
    {
        // Returns the text before the first "_", for example "Q1" for "Q1_Qty"; if there is no
        // "_", or the "_" comes first, it returns "".
        int length = name.Length;
        int index = name.IndexOf("_");
        if (index > 0)
        {
            return name.Substring(0, index);
        }
        else
        {
            return "";
        }
    }
    /// <summary>
    /// To get the last string of the given string
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public static string LastString(string name)
    {
        // Returns everything after the first "_", so "A_B_C" gives "B_C"; if there is no "_", or
        // the "_" comes first, it returns "".
        int length = name.Length;
        int index = name.IndexOf("_");
        if (index > 0)
        {
            index = index + 1;
            return name.Substring(index);
        }
        else
        {
            return "";
        }
    }
    #endregion

    protected void btnGenerateReport_Click(object sender, EventArgs e)
    {
        // Summary report: the mode is set on both the field and ViewState, and GenerateReport
        // reads the ViewState copy.
        isGenerateSummery = true;
        this.ViewState["isGenerateSummery"] = true;
        bool isGenerate = GenerateReport(true);
        if (isGenerate)
        {
            lblView2Error.Text = "";
        }
        else
        {
            lblView2Error.Text = "Error while Generating Summary Report.";
        }
    }

    public void fetchExcelCss()
    {
        // Each Session style string is wrapped in double quotes so it can be used directly as a
        // style attribute value; a missing entry gives an empty quoted value, because
        // concatenating null yields "".
        excelHeader = "\"" + (string)HttpContext.Current.Session["excelHeader"] + "\"";
        excelTitle = "\"" + (string)HttpContext.Current.Session["excelTitle"] + "\"";
        excelTD = "\"" + (string)HttpContext.Current.Session["excelTD"] + "\"";
        excelTotal = "\"" + (string)HttpContext.Current.Session["excelTotal"] + "\"";
        excelMainHeader = "\"" + (string)HttpContext.Current.Session["excelMainHeader"] + "\"";
        excelTable = "\"" + (string)HttpContext.Current.Session["excelTable"] + "\"";
    }

    /// <summary>
    /// Builds the detail export HTML: a heading block with the title, Control text, period and
    /// criteria, then grouped column headings worked out as in NewRenderMethod, then one cell per
    /// value. The caller passes true for both isColumnHeader and isSrno, the only values for which
    /// cells are written.
    /// </summary>
    public string ConvertToHtmlGenerateReport(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        fetchExcelCss();
        bool isColumnHeaderPresent = false;

        ArrayList MainHeader = new ArrayList();
        ArrayList PostMainHeader = new ArrayList();
        string firstRowColumnAdded = "";
        int countForPostHeader = 0;
        StringBuilder oStringBuilder = null;
        CName = "";

        try
        {
            // The first pass over the first table's columns collects distinct group names (the
            // text before "_") and distinct full names that contain "_".
            for (int i = 0; i <= oDS.Tables[0].Columns.Count - 1; i++)
            {
                string strColumnName = oDS.Tables[0].Columns[i].ColumnName.ToString();
                if (strColumnName.Contains("_"))
                {
                    bool flagValueFromMainHeader = true;
                    bool flagValueFromPostMainHeader = true;
                    string header = FirstString(strColumnName);
                    string itemName = strColumnName;
                    if (MainHeader.Count > 0)
                    {
                        for (int k = 0; k < MainHeader.Count; k++)
                        {
                            string item = (string)MainHeader[k];
                            if (item == header)
                            {
                                flagValueFromMainHeader = false;
                            }
                        }
                        if (flagValueFromMainHeader)
                        {
                            MainHeader.Add(FirstString(strColumnName));
                        }
                    }
                    else if (MainHeader.Count == 0)
                    {
                        MainHeader.Add(FirstString(strColumnName));
                    }

                    if (PostMainHeader.Count > 0)
                    {
                        for (int k = 0; k < PostMainHeader.Count; k++)
                        {
                            string item = (string)PostMainHeader[k];
                            if (item == itemName)
                            {
                                flagValueFromPostMainHeader = false;
                            }
                        }
                        if (flagValueFromPostMainHeader)
                        {
                            PostMainHeader.Add(itemName);
                        }
                    }
                    else if (PostMainHeader.Count == 0)
                    {
                        PostMainHeader.Add(itemName);
                    }

                }
            }

            System.IO.StringWriter stringWrite = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
            oStringBuilder = new StringBuilder();

            if (oDS.Tables.Count > 0)
            {
                // The opening title cell spans all columns of the first table; it is closed inside
                // the loop below when column headers are requested.
                oStringBuilder.Append("<table style=" + excelTable.ToString() + "><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);
                for (int j = 0; j < oDS.Tables.Count; j++)
                {
                    int iColCount = oDS.Tables[j].Columns.Count;
                    if (isColumnHeader == true)
                    {
                        oStringBuilder.Append("</TD></tr>");
                        oStringBuilder.Append("<tr><TD colspan=" + iColCount + " style=" + excelMainHeader.ToString() + ">" + Control);
                        oStringBuilder.Append("</TD></tr>");
                        oStringBuilder.Append("<tr><TD colspan=" + iColCount + " style=" + excelTitle.ToString() + ">" + WC);
                        oStringBuilder.Append("</TD></tr>");
                        oStringBuilder.Append("<tr><TD colspan=" + iColCount + " style=" + excelTitle.ToString() + ">" + Criteria);
                        oStringBuilder.Append("</TD></tr></table>");
                        oStringBuilder.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                        oStringBuilder.Append("<tr style=" + excelHeader.ToString() + ">");
                        for (int iCol = 0; iCol <= oDS.Tables[j].Columns.Count - 1; iCol++)
                        {
                            string temp = oDS.Tables[j].Columns[iCol].ColumnName.ToString();
                            CLImport.TestMailImport test = new CLImport.TestMailImport();
                            if (isSrno == true)
                            {
                                if (isColumnHeader == true)
                                {
                                    string strColumnName = oDS.Tables[j].Columns[iCol].ColumnName.ToString();                                    
                                    // For a grouped column, the spanning group cell is written
                                    // only at the group's first column, with colspan equal to the
                                    // number of full names containing the group name; later
                                    // columns of that group add nothing to this row.
                                    if (strColumnName.Contains("_"))
                                    {
                                        isColumnHeaderPresent = true;
                                        string header = "";
                                        string itemName = oDS.Tables[j].Columns[iCol].ColumnName.ToString();
                                        header = FirstString(itemName);
                                        for (int k = 0; k < MainHeader.Count; k++)
                                        {
                                            string item = MainHeader[k].ToString();
                                            if (firstRowColumnAdded != item)
                                            {
                                                if (header == item)
                                                {
                                                    for (int l = 0; l < PostMainHeader.Count; l++)
                                                    {
                                                        itemName = PostMainHeader[l].ToString();
                                                        if (itemName.Contains(item))
                                                        {
                                                            countForPostHeader = countForPostHeader + 1;
                                                        }
                                                    }
                                                    firstRowColumnAdded = item;
                                                    tableData = "<TD colspan=\"" + countForPostHeader + "\"class=\"ReportHeader DataGridFixedHeader\" align=\"center\">" + item + "</TD>";
                                                    countForPostHeader = 0;                                                    
                                                    oStringBuilder.Append(tableData);
                                                }
                                            }
                                        }
                                        continue;
                                    }
                                    else
                                    {
                                        // A plain column gets one cell in the first row and an
                                        // empty cell in the second.
                                        oStringBuilder.Append("<td> " + strColumnName + " </td>");
                                        continue;
                                    }
                                }
                            }
                        }
                        oStringBuilder.Append("</tr>");
                        // The second row is written only when some column name contains "_", and
                        // it follows the first table's columns.
                        if (isColumnHeaderPresent)
                        {
                            oStringBuilder.Append("<tr style=" + excelHeader.ToString() + ">");
                            for (int iCol = 0; iCol <= oDS.Tables[0].Columns.Count - 1; iCol++)
                            {
                                string strColumnName = oDS.Tables[0].Columns[iCol].ColumnName.ToString();
                                string cellValue = LastString(strColumnName);

                                if (!strColumnName.Contains("_"))
                                {
                                    //For Blank column in First row
                                    oStringBuilder.Append("<td></td>");
                                }
                                else
                                {
                                    string tableData1 = "<TD  class=\"ReportHeader DataGridFixedHeader\" align=\"Center\">" + cellValue + "</TD>\n";                                    
                                    oStringBuilder.Append(tableData1);
                                }
                            }
                            oStringBuilder.Append("</tr>");
                        }
                    }
                    // Each table's rows are written in column order, every value as a left-aligned
                    // cell.
                    for (int iRow = 0; iRow <= oDS.Tables[j].Rows.Count - 1; iRow++)
                    {
                       bool isTotalRow = false;
                        oStringBuilder.Append("<tr style = " + excelTD.ToString() + ">");
                        for (int iCol = 0; iCol <= oDS.Tables[j].Columns.Count - 1; iCol++)
                        {
                            if (!isTotalRow)
                            {
                                string rowValue = oDS.Tables[j].Rows[iRow][iCol].ToString();

                                if (isSrno == true)
                                {
                                    if (isColumnHeader == true)
                                    {
                                        oStringBuilder.Append("<td align=left>" + oDS.Tables[j].Rows[iRow][iCol].ToString() + "</td>");                                       
                                    }
                                }
                            }
                        }
                        oStringBuilder.Append("</tr>");
                    }
                }
                oStringBuilder.Append("</table>");
                HttpContext.Current.Session["ErrorPosition"] = "SchemeReportDistributorInvoiceWise Class, ConvertToHtmlGenerateReport Function, End";
            }
        }
        catch (OdbcException ex)
        {
            // Only OdbcException is caught here; any other exception passes to the caller.
            exp.WriteToLog("SchemeReportDistributorInvoiceWise.cs ConvertToHtmlGenerateReport Function", ex.ToString());
        }
        return oStringBuilder.ToString();
    }

    /// <summary>
    /// Builds the summary table from the first result table: a header row from the column names,
    /// then one row per data row, all centered. With isExport true, a block of title, header,
    /// period and criteria rows is first written for each table in the DataSet.
    /// </summary>
    public string ConvertToHTMLSchemeReportDistributorInvoiceWise(bool isGenerateSummery, DataSet oDS, string ReportTitle, string Criteria, string wc, string Header, bool isExport)
    {
        StringWriter oStringWriter = new StringWriter();
        System.Web.UI.HtmlTextWriter oHtmlTextWriter = new HtmlTextWriter(oStringWriter);
        StringBuilder oStringBuilder = new StringBuilder();
        string strStyle = "text-align:center";
        // These are read outside the try block, so a DataSet with no tables throws out of the
        // method; one column is held back for the label when a row is merged below.
        int ColSpanCnt = oDS.Tables[0].Columns.Count;
        int rowCnt = oDS.Tables[0].Rows.Count;
        ColSpanCnt = ColSpanCnt - 1;
        fetchExcelCss();

        try
        {
            if (isExport)
            {
                for (int j = 0; j < oDS.Tables.Count; j++)
                {
                    int iColCount = oDS.Tables[j].Columns.Count;
                    oStringBuilder.Append("<table>");
                    oStringBuilder.Append("<tr><TD colspan=" + iColCount + " style=" + excelTitle.ToString() + ">" + ReportTitle);
                    oStringBuilder.Append("</TD></tr>");
                    oStringBuilder.Append("<tr><TD colspan=" + iColCount + " style=" + excelTitle.ToString() + ">" + Header);
                    oStringBuilder.Append("</TD></tr>");
                    oStringBuilder.Append("<tr><TD colspan=" + iColCount + " style=" + excelTitle.ToString() + ">" + wc);
                    oStringBuilder.Append("</TD></tr>");
                    oStringBuilder.Append("<tr><TD colspan=" + iColCount + " style=" + excelTitle.ToString() + ">" + Criteria);
                    oStringBuilder.Append("</TD></tr></table>");
                }
            }

            //Create Table
            oStringBuilder.Append("<table style=" + excelTable.ToString() + " border=\"1\" cellspacing=\"0\" cellpadding=\"3\" >");
            //Loop the rows
            for (int iRow = 0; iRow <= oDS.Tables[0].Rows.Count; iRow++)
            {
                // The outer loop runs Rows.Count + 1 times: pass 0 writes the header row and pass
                // n writes data row n-1.
                if (iRow != 0)
                {
                    oStringBuilder.Append("<tr  style = " + excelTD.ToString() + " >");
                }
                else
                {
                    oStringBuilder.Append("<tr style=" + excelHeader.ToString() + ">");
                }

                for (int iCol = 0; iCol <= oDS.Tables[0].Columns.Count - 1; iCol++)
                {
                    String columnName = oDS.Tables[0].Columns[iCol].ColumnName.ToString();

                    if (iRow != 0)
                    {
                        string tempVar = oDS.Tables[0].Rows[iRow - 1][0].ToString();
                        // A row whose first value contains "Geographical Span" or "Time Period"
                        // becomes two cells: the first value, then the second value spanning the
                        // remaining columns; for example, 5 columns give a 1 + 4 layout.
                        if ((tempVar.Contains("Geographical Span")) || tempVar.Contains("Time Period"))
                        {
                            oStringBuilder.Append("<TD style=" + strStyle + ">" + oDS.Tables[0].Rows[iRow - 1][iCol].ToString());
                            oStringBuilder.Append("</TD>");
                            oStringBuilder.Append("<TD colspan=" + ColSpanCnt + " style=" + strStyle + ">" + oDS.Tables[0].Rows[iRow - 1][1].ToString());
                            oStringBuilder.Append("</TD>");
                            break;
                        }
                        else
                        {
                            oStringBuilder.Append("<TD style=" + strStyle + " >" + oDS.Tables[0].Rows[iRow - 1][iCol].ToString());
                            oStringBuilder.Append("</TD>");
                        }
                    }
                    else if (columnName.Contains("Title"))
                    {
                        // A column whose name contains "Title" gets an empty header cell.
                        oStringBuilder.Append("<TD width:25px >");
                        oStringBuilder.Append("</TD>");
                    }
                    else
                    {
                        oStringBuilder.Append("<TD style=" + strStyle + " >" + columnName);
                        oStringBuilder.Append("</TD>");

                    }
                }
                oStringBuilder.Append("</tr>");
            }
            oStringBuilder.Append("</table>");
            return oStringBuilder.ToString();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeReportDistributorInvoiceWise.cs ConvertToHTMLSchemeReportDistributorInvoiceWise Function", ex.ToString());
        }
        //End Of catch
        return oStringBuilder.ToString();
    }

    /// <summary>
    /// Renders the detail report shown on screen: a title cell, then two heading rows in which each
    /// run of columns from the same "Group_Sub" group sits under one spanning cell, then the data
    /// rows. How each data cell is formatted depends on isSrno, isColumnHeader and the cell text;
    /// GenerateReport passes true for both flags.
    /// </summary>
    public string Export_Master_ExcelSchemeDistributorInvoiceWiseReport(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        fetchExcelCss();
        ArrayList MainHeader = new ArrayList();
        ArrayList PostMainHeader = new ArrayList();
        StringBuilder oStringBuilder = null;
        CName = "";
        // Progress markers in Session, updated at the start and end of rendering.
        HttpContext.Current.Session["ErrorLocation"] = "SchemeClosureReport, Export_Master_ExcelSchemeClosureReport Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export_Master_ExcelSchemeClosureReport, Begin";
        string firstRowColumnAdded = "";
        string strTextValue = string.Empty;
        int intEntryCount = 0, count = 0;

        try
        {
            for (int i = 0; i <= oDS.Tables[0].Columns.Count - 1; i++)
            {
                string strColName = oDS.Tables[0].Columns[i].ColumnName.ToString();
                if (strColName.Contains("_"))
                {
                    bool flagValueFromMainHeader = true;
                    bool flagValueFromPostMainHeader = true;
                    string header = FirstString(strColName);
                    string itemName = strColName;
                    if (MainHeader.Count > 0)
                    {
                        for (int k = 0; k < MainHeader.Count; k++)
                        {
                            string item = (string)MainHeader[k];
                            if (item == header)
                            {
                                flagValueFromMainHeader = false;
                            }
                        }
                        if (flagValueFromMainHeader)
                        {
                            MainHeader.Add(FirstString(strColName));
                        }
                    }
                    else if (MainHeader.Count == 0)
                    {
                        MainHeader.Add(FirstString(strColName));
                    }

                    if (PostMainHeader.Count > 0)
                    {
                        for (int k = 0; k < PostMainHeader.Count; k++)
                        {
                            string item = (string)PostMainHeader[k];
                            if (item == itemName)
                            {
                                flagValueFromPostMainHeader = false;
                            }
                        }
                        if (flagValueFromPostMainHeader)
                        {
                            PostMainHeader.Add(itemName);
                        }
                    }
                    else if (PostMainHeader.Count == 0)
                    {
                        PostMainHeader.Add(itemName);
                    }
                }
            }

            System.IO.StringWriter stringWrite = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
            oStringBuilder = new StringBuilder();

            if (oDS.Tables.Count > 0)
            {
                HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                oStringBuilder.Append("<table style=" + excelTable.ToString() + "><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);
                for (int j = 0; j < oDS.Tables.Count; j++)
                {
                    int iColCount = oDS.Tables[j].Columns.Count;
                    if (isColumnHeader == true)
                    {
                        oStringBuilder.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                        oStringBuilder.Append("<tr style=" + excelHeader.ToString() + ">");
                        for (int iCol = 0; iCol <= oDS.Tables[0].Columns.Count - 1; iCol++)
                        {
                            string strColName = oDS.Tables[0].Columns[iCol].ColumnName.ToString().Trim();
                            // Columns without "_" span both heading rows.
                            if (strColName.IndexOf("_") == -1)
                            {
                                oStringBuilder.Append("<td rowspan = 2" + " style=" + excelHeader.ToString() + "> " + strColName + "</td>  ");                                
                            }
                            else
                            {
                                // strTextValue is the next column's name, or "" at the last
                                // column, and it decides whether the current run of same-group
                                // columns ends here.
                                strTextValue = iCol + 1 < oDS.Tables[0].Columns.Count ? oDS.Tables[0].Columns[iCol + 1].ColumnName.ToString().Trim() : string.Empty;
                                // Example: columns Name, Q1_Qty, Q1_Val, Total. At Q1_Qty a run
                                // starts with strCell "Q1". At Q1_Val the next column has no "_",
                                // so count becomes 1 and a cell "Q1" spanning 2 columns is
                                // written, after which both counters reset.
                                if (intEntryCount == 0)
                                {
                                    if (strColName.IndexOf("_") > 0)
                                    {
                                        strCell = strColName.Substring(0, strColName.IndexOf("_"));
                                    }
                                    intEntryCount = intEntryCount + 1;
                                }
                                else
                                {
                                    if (strTextValue.IndexOf("_") == -1 || strTextValue.Substring(0, strTextValue.IndexOf("_")) != strCell)
                                    {
                                        count = 1;
                                        intEntryCount = intEntryCount + 1;
                                    }
                                    else
                                    {
                                        intEntryCount = intEntryCount + 1;
                                    }
                                }

                                if (count == 1)
                                {
                                    oStringBuilder.Append("<td align=\"center\" colspan = " + intEntryCount + " style=" + excelHeader.ToString() + "> " + strCell + "</td>  ");                                   
                                    intEntryCount = 0;
                                    count = 0;
                                }
                            }
                        }
                        oStringBuilder.Append("</tr>");
                        oStringBuilder.Append("<tr style=" + excelHeader.ToString() + ">");
                        for (int iCol = 0; iCol <= oDS.Tables[0].Columns.Count - 1; iCol++)
                        {
                            string strColName = oDS.Tables[0].Columns[iCol].ColumnName.ToString().Trim();
                            // Second heading row: only grouped columns get a cell here, holding
                            // the text after the first "_", because plain columns already span
                            // this row.
                            if (strColName.IndexOf("_") > 0)
                            {
                                oStringBuilder.Append("<td style=" + excelHeader.ToString() + "> " + strColName.Substring(strColName.IndexOf("_") + 1) + "</td>  ");                                
                            }
                        }
                        oStringBuilder.Append("</tr>");
                    }
                    for (int iRow = 0; iRow <= oDS.Tables[j].Rows.Count - 1; iRow++)
                    {
                        bool isTotalRow = false;
                        oStringBuilder.Append("<tr style = " + excelTD.ToString() + ">");
                        for (int iCol = 0; iCol <= oDS.Tables[j].Columns.Count - 1; iCol++)
                        {
                            if (!isTotalRow)
                            {
                                string salesSubTotalValue = "";
                                // Applies only when the title contains "SALES SUMMARY"; with the
                                // title this page passes, salesSubTotalValue stays "".
                                if (ReportTitle.Contains("SALES SUMMARY"))
                                {
                                    string salesSubTotalkey = (string)HttpContext.Current.Session["SalesSubTotal"];

                                    if (salesSubTotalkey == null || salesSubTotalkey == "")
                                    {
                                        salesSubTotalValue = "";
                                    }
                                    else
                                    {
                                        salesSubTotalValue = oDS.Tables[j].Rows[iRow][salesSubTotalkey].ToString();
                                    }
                                }


                                string releaseFilter = oDS.Tables[j].Rows[iRow][iCol].ToString();
                                if (isSrno == true)
                                {
                                        if (isColumnHeader == true)
                                        {
                                            string rowValue = oDS.Tables[j].Rows[iRow][iCol].ToString();
                                            // SUBTOTAL and GRANDTOTAL values use the total style,
                                            // with "right" replaced by "left".
                                            if (salesSubTotalValue == "SUBTOTAL" || rowValue == "SUBTOTAL" || rowValue == "GRANDTOTAL")
                                            {
                                                oStringBuilder.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">" + oDS.Tables[j].Rows[iRow][iCol].ToString() + "</td>");
                                            }
                                            else
                                            {
                                                // For a value containing ":", the raw text is shown
                                                // when the first ":" is at position 14 or 15, or
                                                // when ":{" is absent; when ":{" is present, only
                                                // the text after the first ":" is shown. A value
                                                // with "}" but no ":" shows only the text after the
                                                // first "}".
                                                if (oDS.Tables[j].Rows[iRow][iCol].ToString().IndexOf(":") >= 0)
                                                {
                                                    if (oDS.Tables[j].Rows[iRow][iCol].ToString().IndexOf(":") != 14 && oDS.Tables[j].Rows[iRow][iCol].ToString().IndexOf(":") != 15)
                                                    {
                                                        if (!oDS.Tables[j].Rows[iRow][iCol].ToString().Contains(":{"))
                                                        {
                                                            oStringBuilder.Append("<td align=left>" + oDS.Tables[j].Rows[iRow][iCol].ToString() + "</td>");
                                                        }
                                                        else
                                                        {
                                                            oStringBuilder.Append("<td align=left>" + oDS.Tables[j].Rows[iRow][iCol].ToString().Substring((oDS.Tables[j].Rows[iRow][iCol].ToString().IndexOf(":") + 1)) + "</td>");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        oStringBuilder.Append("<td align=left>" + oDS.Tables[j].Rows[iRow][iCol].ToString() + "</td>");
                                                    }

                                                }
                                                else if (oDS.Tables[j].Rows[iRow][iCol].ToString().IndexOf("}") >= 0)
                                                {
                                                    oStringBuilder.Append("<td align=left>" + oDS.Tables[j].Rows[iRow][iCol].ToString().Substring((oDS.Tables[j].Rows[iRow][iCol].ToString().IndexOf("}") + 1)) + "</td>");
                                                }
                                                else
                                                {
                                                    oStringBuilder.Append("<td align=left>" + oDS.Tables[j].Rows[iRow][iCol].ToString() + "</td>");
                                                }
                                            }
                                        }
                                    }
                                // Branches for other flag combinations: with isColumnHeader false,
                                // a GRANDTOTAL or AVAILABILITY value stops the rest of that row's
                                // cells, and with isSrno false the SL column is left out.
                                if (isSrno == true && isColumnHeader == false && oDS.Tables[j].Columns[iCol].ColumnName != "GRANDTOTAL")
                                {
                                    string rowValue = oDS.Tables[j].Rows[iRow][iCol].ToString();
                                    if (rowValue == "GRANDTOTAL" || rowValue == "AVAILABILITY")
                                    {
                                        isTotalRow = true;
                                    }
                                    else
                                    {
                                        oStringBuilder.Append("<td >" + oDS.Tables[j].Rows[iRow][iCol].ToString() + "</td>");
                                    }
                                }

                                if (isSrno == false)
                                {
                                        if (isColumnHeader == true && oDS.Tables[j].Columns[iCol].ColumnName != "SL")
                                        {
                                            oStringBuilder.Append("<td >" + oDS.Tables[j].Rows[iRow][iCol].ToString() + "</td>");
                                        }
                                }


                                if (isSrno == false && isColumnHeader == false && oDS.Tables[j].Columns[iCol].ColumnName != "SL" && oDS.Tables[j].Columns[iCol].ColumnName != "GRANDTOTAL")
                                {
                                        string rowValue = oDS.Tables[j].Rows[iRow][iCol].ToString();
                                        if (rowValue == "GRANDTOTAL" || rowValue == "AVAILABILITY")
                                        {
                                            isTotalRow = true;
                                        }
                                        else
                                        {
                                            oStringBuilder.Append("<td >" + oDS.Tables[j].Rows[iRow][iCol].ToString() + "</td>");
                                        }
                                }
                            }
                        }
                        oStringBuilder.Append("</tr>");
                    }

                }
                oStringBuilder.Append("</table>");
                HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SchemeClosureReport Export Excel Function", ex.ToString());
        }
        return oStringBuilder.ToString();
    }
}
