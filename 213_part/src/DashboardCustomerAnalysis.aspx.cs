/*
 * Serves a customer analysis dashboard with four modes kept in the hidden field
 * dashboardCustomerAnalysisId. Modes 1 (customer segment) and 4 (item group) run
 * pr_DashboardCustomerSegmentAnalysis and draw a pie chart, while modes 2 and 3 run
 * pr_DashboardCustomerAnalysis and fill a paged grid. The first load fills the filter lists and
 * runs mode 1 with default year and unit. Each mode button switches which filters show and, except
 * for mode 3, runs its query at once, while btnGo reruns the current mode with all chosen filters.
 * Results are cached in Session["dsCustomerAnalysis"], which paging and the Excel export read back
 * instead of querying again.
 */
using System;
using System.Web.UI;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Configuration;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;
using Newtonsoft.Json;

public partial class DashboardCustomerAnalysis : System.Web.UI.Page
{
    GenClass genClass = new GenClass();
    Export export = new Export();
    bool IsHeader = true;
    string strSqlQuery = string.Empty;
    string strUserId = string.Empty;
    string strUserType = string.Empty;
    DataTable dtData = new DataTable();
    string strUOMIds = string.Empty;
    /// <summary>
    /// Result holder for whichever handler runs in this request; each request gets a new page
    /// instance, so it starts empty and the adapter Fill adds the procedure's tables to it.
    /// </summary>
    DataSet dsReport = new DataSet();
    /// <summary>
    /// Left closed by this class, so each adapter Fill that uses it opens and closes it on its own.
    /// </summary>
    OdbcConnection odbcconn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Read on every request, postbacks included, because the click handlers run after
            // Page_Load and bind this id into their queries.
            strUserId = Session["UserId"].ToString();
            if (!Page.IsPostBack)
            {
                strSqlQuery = "select Name from settings where Id='PieGraphColorCode'";
                string strColorCodes = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
                // Cached in session, trimmed of surrounding spaces.
                Session["PieGraphColorCode"] = strColorCodes.Trim();
                strSqlQuery = "Select Type from UserMaster where id=?";
                // The user type is loaded only on the first visit, because fillCombo is its only
                // reader and is called only here.
                strUserType = ReturnScalarValue(strSqlQuery, strUserId);
                // Must run before the query below, because the year and unit lists it binds supply
                // the SelectedValue arguments; after DataBind each drop-down list selects its
                // first item, which for years is the newest.
                fillCombo();
                dashboardCustomerAnalysisId.Value = "1";
                divExcel.Visible = true;
                divDisCount.Visible = true;
                // The three ? markers take, in order, the user id, year and unit added below; the
                // distributor, brand and item group arguments are passed as empty strings and
                // CUSTOMERSEGMENT is the fixed grouping.
                var QryPeriod = "exec pr_DashboardCustomerSegmentAnalysis ?,'','','CUSTOMERSEGMENT','',?,?,''";
                // A CommandTimeout of 0 lets the procedure run with no time limit.
                OdbcDataAdapter da = new OdbcDataAdapter(QryPeriod, odbcconn) { SelectCommand = { CommandTimeout = 0 } };
                // ODBC binds parameters by position, so these names are ignored and the order of
                // the AddWithValue calls must match the order of the ? markers.
                da.SelectCommand.Parameters.AddWithValue("@UserId", strUserId);
                da.SelectCommand.Parameters.AddWithValue("@Year", ddlYear.SelectedValue);
                da.SelectCommand.Parameters.AddWithValue("@Uom", ddlUnit.SelectedValue);
                da.Fill(dsReport);
                Session["dsCustomerAnalysis"] = dsReport;
                if (dsReport != null)
                {
                    btExcel.Visible = true;
                }
                else
                {
                    btExcel.Visible = false;
                }
                divCustomerAnalysis.Style.Add("display", "block");
                idYear.Style.Add("display", "contents");

                // Mode 1 on first load; loadGraphs reads three tables from this result.
                loadGraphs("1", dsReport);

            }
        }
        catch (Exception ex)
        {
            // Any failure, including a missing UserId in session, is only logged, and the page
            // then renders without results.
            export.WriteToLog("DashboardCustomerAnalysis: Page_Load()", (ex.InnerException ?? ex).Message);
        }
    }
    /// <summary>
    /// Binds the distributor, brand, year, unit and item group lists and stores the configurable
    /// captions for distributor, item group and brand in ViewState. It reads strUserType, so
    /// Page_Load must set that first.
    /// </summary>
    private void fillCombo()
    {
        DataSet dsCombo = new DataSet();
        string result = string.Empty;
        strSqlQuery = "select controlname from reportcontrolmaster where controlid='Distributor'";
        string lblDistributor = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
        ViewState["lblDistributor"] = lblDistributor;

        strSqlQuery = "select  controlname from reportcontrolmaster where controlid = 'ITEMGROUP'";
        lblDistributor = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
        // The same local variable is reused for each caption; only the ViewState key tells them
        // apart.
        ViewState["LisItemGroup"] = lblDistributor;
        
        // Only distributors that have a row in DistributorDivisionVerification are listed. The
        // join sits in the WHERE clause so that the user filters below can be appended with "and".
        strSqlQuery = "select distinct cast(PDistributor.DistributorId as int) as DistributorId,Distributor from PDistributor,DistributorDivisionVerification where DistributorDivisionVerification.DistributorId=PDistributor.DistributorId";

        bool filterByUser = false;
        // User type 3 sees only distributors whose own Userid matches, types 7 and 8 see those
        // mapped to them in DISTRIBUTORDIVISIONSALESMAN, and any other type sees all.
        if (strUserType == "3")
        {
            strSqlQuery = strSqlQuery + " and PDistributor.Userid = ?";
            filterByUser = true;
        }
        else if (strUserType == "7")
        {
            strSqlQuery = strSqlQuery + " and PDistributor.distributorid in (select distributorid from DISTRIBUTORDIVISIONSALESMAN where userid= ?)";
            filterByUser = true;
        }
        else if (strUserType == "8")
        {
            strSqlQuery = strSqlQuery + " and PDistributor.distributorid in (select distributorid from DISTRIBUTORDIVISIONSALESMAN where userid= ?)";
            filterByUser = true;
        }
        strSqlQuery += " order by Distributor";
        OdbcDataAdapter daDistributor = new OdbcDataAdapter(strSqlQuery, odbcconn);
        // The user id is bound only when a ? marker was appended, so the statement and parameter
        // count stay in step.
        if (filterByUser)
        {
            daDistributor.SelectCommand.Parameters.AddWithValue("@UserId", strUserId);
        }
        dsCombo = new DataSet();
        daDistributor.Fill(dsCombo, "Distributor");
        lstDistributor.DataSource = dsCombo;
        lstDistributor.DataTextField = "Distributor";
        lstDistributor.DataValueField = "DistributorId";
        lstDistributor.DataBind();

        // A non-empty criteria string from session becomes the brand list's WHERE clause. Double
        // quotes are turned into single quotes so values read as SQL string literals; for example,
        // x="A" becomes x='A'.
        if (Session["ItemClassificationCriteria"].ToString() == "")
        {
            result = "";
        }
        else
        {
            result = Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + " ";
        }

        strSqlQuery = "select controlname from reportcontrolmaster where controlid='Brand'";
        lblDistributor = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
        ViewState["lblBrand"] = lblDistributor;

        strSqlQuery = "select distinct cast(brandid as int) as Id,brand as Name from PItem";

        if (result != "")
        {
            strSqlQuery += " where " + result + "";
        }
        strSqlQuery += " ORDER BY Name";
        dsCombo = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Brand", strSqlQuery);
        lstBrand.DataSource = dsCombo;
        lstBrand.DataTextField = "Name";
        lstBrand.DataValueField = "Id";
        lstBrand.DataBind();

        // Only financial years that have started by today are offered, newest first.
        strSqlQuery = "select distinct Fyear as FyearId,Fyear from Pdate where Date <= getdate() order by Fyear desc";
        dsCombo = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "FYear", strSqlQuery);
        ddlYear.DataSource = dsCombo;
        ddlYear.DataTextField = "Fyear";
        ddlYear.DataValueField = "FyearId";
        ddlYear.DataBind();

        // A per-user-type list of allowed unit ids is spliced into an IN list. When none is
        // configured, all quantity units are offered instead.
        string strUOMIds = ReturnScalarValue(@"select AllowedUOM from UserTypeWiseUOM where UserType= ?", strUserType);
        if (!String.IsNullOrEmpty(strUOMIds))
        {
            strSqlQuery = "select UOMKey as Id,UOMDescription as Name from UOMMaster where id in (" + strUOMIds + ") ";

            string strUomKey = ReturnScalarValue(@"select DefaultUOM from UserTypeWiseUOM where UserType= ?", strUserType);
        }
        else
        {
            strUOMIds = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], @"select Name from SETTINGS where Id= 'DefaultUOM'");
            strSqlQuery = "select UOMKey as Id,UOMDescription as Name from UOMMaster where IsQuantity=1";
        }

       
        dsCombo = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "UOMDescription", strSqlQuery);
        ddlUnit.DataSource = dsCombo;
        ddlUnit.DataTextField = "Name";
        ddlUnit.DataValueField = "Id";
        ddlUnit.DataBind();

        // Item groups are narrowed neither by user type nor by the session criteria.
        strSqlQuery = "select distinct cast(ITEMGROUPID as int) as Id,ITEMGROUP as Name from PItem";

        dsCombo = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "ItemGroup", strSqlQuery);
        LisItemGroup.DataSource = dsCombo;
        LisItemGroup.DataTextField = "Name";
        LisItemGroup.DataValueField = "Id";
        LisItemGroup.DataBind();


    }

    /// <summary>
    /// Runs a one-value query on its own connection and binds each extra argument in order to the ?
    /// markers. It returns an empty string when the query yields no row or a database NULL, so
    /// callers can test the result with IsNullOrEmpty.
    /// </summary>
    private string ReturnScalarValue(string query, params string[] values)
    {
        using (OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]))
        using (OdbcCommand cmd = new OdbcCommand(query, conn))
        {
            for (int i = 0; i < values.Length; i++)
            {
                cmd.Parameters.AddWithValue("@p" + i, values[i]);
            }
            conn.Open();
            object value = cmd.ExecuteScalar();
            return (value == null || value == DBNull.Value) ? string.Empty : value.ToString();
        }
    }

    /// <summary>
    /// Switches to mode 1: it shows the brand and year filters, hides top count and reruns the
    /// segment query with only user, year and unit, so any list selections are not applied until Go
    /// is pressed.
    /// </summary>
    protected void btnEndCustomerAnalysis_Click(object sender, EventArgs e)
    {
        dashboardCustomerAnalysisId.Value = "1";
        divCustomerAnalysis.Style.Add("display", "block");
        idBrand.Style.Add("display", "contents");
        idTopCount.Style.Add("display", "none");
        idYear.Style.Add("display", "contents");
        divExcel.Visible = true;
        divDisCount.Visible = true;

        var QryPeriod = "exec pr_DashboardCustomerSegmentAnalysis ?,'','','CUSTOMERSEGMENT','',?,?,''";
        OdbcDataAdapter da = new OdbcDataAdapter(QryPeriod, odbcconn) { SelectCommand = { CommandTimeout = 0 } };
        da.SelectCommand.Parameters.AddWithValue("@UserId", strUserId);
        da.SelectCommand.Parameters.AddWithValue("@Year", ddlYear.SelectedValue);
        da.SelectCommand.Parameters.AddWithValue("@Uom", ddlUnit.SelectedValue);
        da.Fill(dsReport);
        Session["dsCustomerAnalysis"] = dsReport;
        if (dsReport != null)
        {
            btExcel.Visible = true;
        }
        else
        {
            btExcel.Visible = false;
        }
        divCustomerAnalysis.Style.Add("display", "block");
        loadGraphs("1", dsReport);

    }
    /// <summary>
    /// Mode 2 hides brand and year, shows top count, and runs pr_DashboardCustomerAnalysis with a
    /// fixed top count of 10 and '1' as its fourth argument, binding only user and unit.
    /// </summary>
    protected void btnYTD_Click(object sender, EventArgs e)
    {
        divCustomerAnalysis.Style.Add("display", "block");
        idBrand.Style.Add("display", "none");
        idTopCount.Style.Add("display", "contents");
        idYear.Style.Add("display", "none");
        divExcel.Visible = true;
        divDisCount.Visible = true;
        dashboardCustomerAnalysisId.Value = "2";


        var QryPeriod = "exec pr_DashboardCustomerAnalysis ?,' ','10','1',?,' '";
        OdbcDataAdapter da = new OdbcDataAdapter(QryPeriod, odbcconn) { SelectCommand = { CommandTimeout = 0 } };
        da.SelectCommand.Parameters.AddWithValue("@UserId", strUserId);
        da.SelectCommand.Parameters.AddWithValue("@Uom", ddlUnit.SelectedValue);
        da.Fill(dsReport);
        Session["dsCustomerAnalysis"] = dsReport;
        if (dsReport != null)
        {
            btExcel.Visible = true;
        }
        else
        {
            btExcel.Visible = false;
        }
        divCustomerAnalysis.Style.Add("display", "block");
        loadGraphs("2", dsReport);

        // An empty box is filled with 10, the same count the query above used.
        if (string.IsNullOrEmpty(txtTopCount.Text.ToString()))
        {
            txtTopCount.Text = "10";
        }
    }
    /// <summary>
    /// Mode 3 runs no query here. It clears the cached result, grid and labels and waits for Go,
    /// which passes '0' where mode 2 passes '1'.
    /// </summary>
    protected void btnCurrentvsLastYearAnalysis_Click(object sender, EventArgs e)
    {
        divCustomerAnalysis.Style.Add("display", "block");
        idBrand.Style.Add("display", "none");
        idTopCount.Style.Add("display", "contents");
        idYear.Style.Add("display", "none");
        dashboardCustomerAnalysisId.Value = "3";
        dgDashboardCustomerAnalysis.PageIndex = 0;
        Session["dsCustomerAnalysis"] = null;
        dgDashboardCustomerAnalysis.DataSource = null;
        dgDashboardCustomerAnalysis.DataBind();
        lblMessage.Visible = false;
        lblMessage.Text = "";
        lblDistCount.Visible = false;
        lblDistCount.Text = "";

        if (string.IsNullOrEmpty(txtTopCount.Text.ToString()))
        {
            txtTopCount.Text = "10";
        }
    }
    /// <summary>
    /// Mode 4 uses the same filters and procedure as mode 1 but groups by ITEMGROUP.
    /// </summary>
    protected void btnProductLineAnalysis_Click(object sender, EventArgs e)
    {
        divCustomerAnalysis.Style.Add("display", "block");
        idBrand.Style.Add("display", "contents");
        idTopCount.Style.Add("display", "none");
        idYear.Style.Add("display", "contents");
        divExcel.Visible = true;
        divDisCount.Visible = true;
        dashboardCustomerAnalysisId.Value = "4";
        var QryPeriod = "exec pr_DashboardCustomerSegmentAnalysis ?,' ',' ','ITEMGROUP','',?,?,''";
        OdbcDataAdapter da = new OdbcDataAdapter(QryPeriod, odbcconn) { SelectCommand = { CommandTimeout = 0 } };
        da.SelectCommand.Parameters.AddWithValue("@UserId", strUserId);
        da.SelectCommand.Parameters.AddWithValue("@Year", ddlYear.SelectedValue);
        da.SelectCommand.Parameters.AddWithValue("@Uom", ddlUnit.SelectedValue);
        da.Fill(dsReport);
        Session["dsCustomerAnalysis"] = dsReport;
        if (dsReport != null)
        {
            btExcel.Visible = true;
        }
        else
        {
            btExcel.Visible = false;
        }
        divCustomerAnalysis.Style.Add("display", "block");
        loadGraphs("4", dsReport);
        


    }
    /// <summary>
    /// Reruns the current mode with every filter. This local connection hides the field and is
    /// opened before Fill, so Fill leaves it open and the finally block closes it.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        OdbcConnection odbcconn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        string strBrandIds = string.Empty;
        string strDistributorIds = string.Empty;
        string groupItemsQuery = string.Empty;
        string strSelectedYear = string.Empty;
        string strTopCount = string.Empty;
        string strProductLine = string.Empty;
        string strSelectedItems = dashboardCustomerAnalysisId.Value;
        int valueItems = 0;
        string selectedtext = String.Empty;
        string[] queryParams = new string[0];
        dgDashboardCustomerAnalysis.PageIndex = 0;
        lblShowSelectedItem.Visible = true;
        divExcel.Visible = true;
        divDisCount.Visible = true;
        // Mode 2 has no year or brand filter, so those summary labels are hidden. The brand loop
        // below still shows the brand labels again if brands remain selected.
        if (strSelectedItems == "2")
        {
            lblT_Platform.Visible = false;
            lblT_Year.Visible = false;
            lblYear.Visible = false;
            lblPlatform.Visible = false;
        }
        else
        {
            lblT_Platform.Visible = true;
            lblT_Year.Visible = true;
            lblYear.Visible = true;
            lblPlatform.Visible = true;
        }
        lblYear.Text = ddlYear.SelectedItem.Text;
        lblUom.Text = ddlUnit.SelectedItem.Text;
        try
        {
            strSelectedYear = ddlYear.SelectedValue;
            strTopCount = txtTopCount.Text;
            if (string.IsNullOrEmpty(strTopCount))
            {
                strTopCount = "10";
                txtTopCount.Text = "10";
            }
            if (lstDistributor.SelectedItem == null)
            {
                lblT_Outlet.Visible = false;
                lblOutlet.Visible = false;
            }

            // Builds a comma list of the selected distributor values and refreshes the summary
            // label on each hit. For example, selecting ids 5 and 9 gives "5,9," (trimmed to "5,9"
            // below), the text "2 Selected" and a tooltip with both names.
            foreach (ListItem item in lstDistributor.Items)
            {

                if (item.Selected)
                {
                    lblT_Outlet.Visible = true;
                    lblOutlet.Visible = true;
                    strDistributorIds += item.Value + ",";
                    valueItems = valueItems + 1;
                    lblOutlet.Text = valueItems.ToString() + " Selected";
                    selectedtext += item.Text + ",";
                    lblOutlet.ToolTip = selectedtext.TrimEnd(',');
                }
            }
            // The counter and text are reset so the brand and item group loops count from zero.
            valueItems = 0;
            selectedtext = String.Empty;
            if (strDistributorIds.Length > 0)
            {
                strDistributorIds = strDistributorIds.Substring(0, (strDistributorIds.Length - 1));
            }
            if (lstBrand.SelectedItem == null)
            {
                lblT_Platform.Visible = false;
                lblPlatform.Visible = false;
            }
            foreach (ListItem item in lstBrand.Items)
            {

                if (item.Selected)
                {
                    lblT_Platform.Visible = true;
                    lblPlatform.Visible = true;
                    strBrandIds += item.Value + ",";
                    valueItems = valueItems + 1;
                    lblPlatform.Text = valueItems.ToString() + " Selected";
                    selectedtext += item.Text + ",";
                    lblPlatform.ToolTip = selectedtext.TrimEnd(',');
                }
            }
            valueItems = 0;
            selectedtext = String.Empty;
            string selecteducUOM2 = ddlUnit.SelectedValue.ToString();
            if (LisItemGroup.SelectedItem == null)
            {
                lblT_ProductLine.Visible = false;
                lblProductLine.Visible = false;
            }

            foreach (ListItem item in LisItemGroup.Items)
            {

                if (item.Selected)
                {
                    lblT_ProductLine.Visible = true;
                    lblProductLine.Visible = true;
                    groupItemsQuery += item.Value + ",";
                    valueItems = valueItems + 1;
                    lblProductLine.Text = valueItems.ToString() + " Selected";
                    selectedtext += item.Text + ",";
                    lblProductLine.ToolTip = selectedtext.TrimEnd(',');
                }
            }
            // Drops the trailing comma; the Length check keeps Substring off an empty string when
            // nothing was selected.
            if (groupItemsQuery.Length > 0)
            {

                groupItemsQuery = groupItemsQuery.Substring(0, (groupItemsQuery.Length - 1));


            }
            if (strBrandIds.Length > 0)
            {
                strBrandIds = strBrandIds.Substring(0, (strBrandIds.Length - 1));

            }
            if (odbcconn.State == ConnectionState.Open)
            {
                odbcconn.Close();
            }

            odbcconn.Open();
            // Each mode picks its procedure and an argument array whose order must match the ?
            // markers. Modes 1 and 4 differ only in the grouping literal, and modes 2 and 3 only
            // in the fixed '1' or '0'. A list with no selection is passed as an empty string.
            if (strSelectedItems == "1")
            {
                strSqlQuery = "exec pr_DashboardCustomerSegmentAnalysis ?,?,?,'CUSTOMERSEGMENT','',?,?,?";
                queryParams = new string[] { strUserId, strDistributorIds, strBrandIds, strSelectedYear, selecteducUOM2, groupItemsQuery };
            }
            else if (strSelectedItems == "2")
            {
                strSqlQuery = "exec pr_DashboardCustomerAnalysis ?,?,?,'1',?,?";
                queryParams = new string[] { strUserId, strDistributorIds, strTopCount, selecteducUOM2, groupItemsQuery };
            }
            else if (strSelectedItems == "3")
            {
                strSqlQuery = "exec pr_DashboardCustomerAnalysis ?,?,?,'0',?,?";
                queryParams = new string[] { strUserId, strDistributorIds, strTopCount, selecteducUOM2, groupItemsQuery };
            }
            else if (strSelectedItems == "4")
            {
                strSqlQuery = "exec pr_DashboardCustomerSegmentAnalysis ?,?,?,'ITEMGROUP','',?,?,?";
                queryParams = new string[] { strUserId, strDistributorIds, strBrandIds, strSelectedYear, selecteducUOM2, groupItemsQuery };
            }
            OdbcDataAdapter da = new OdbcDataAdapter(strSqlQuery, odbcconn) { SelectCommand = { CommandTimeout = 0 } };
            for (int i = 0; i < queryParams.Length; i++)
            {
                da.SelectCommand.Parameters.AddWithValue("@p" + i, queryParams[i]);
            }
            da.Fill(dsReport);
            Session["dsCustomerAnalysis"] = dsReport;
            if (dsReport != null)
            {
                btExcel.Visible = true;
            }
            else
            {
                btExcel.Visible = false;
            }
            loadGraphs(strSelectedItems, dsReport);

        }
        catch (Exception ex)
        {
            if (odbcconn.State == ConnectionState.Open)
            {
                odbcconn.Close();
            }
            export.WriteToLog("DashboardCustomerAnalysis: btnGo_Click()", (ex.InnerException ?? ex).Message);
        }
        finally
        {

            if (odbcconn.State == ConnectionState.Open)
            {
                odbcconn.Close();
            }
        }
    }

    /// <summary>
    /// Renders a result according to mode. Modes 1 and 4 read three tables: the second becomes pie
    /// chart JSON and the first cell of the third is the distributor count. Modes 2 and 3 read grid
    /// rows from the first table and the count from the second.
    /// </summary>
    private void loadGraphs(string strSelectedReport, DataSet dsReport)
    {
        string JSONString = string.Empty;
        if (strSelectedReport == "1" || strSelectedReport == "4")
        {
            lblDistCount.Visible = false;
            lblDistCount.Text = "";
            divGraph.Style.Add("display", "block");
            divTable.Style.Add("display", "none");
            // The first table's first two columns are renamed name and y. The Excel export calls
            // this method first, so those names also head the exported sheet for these modes.
            dsReport.Tables[0].Columns[0].ColumnName = "name";
            dsReport.Tables[0].Columns[1].ColumnName = "y";
            JSONString = ConvertTableToJSON(dsReport.Tables[1]);
            // An empty JSON string means the chart table had no rows, which is reported as Data
            // not found.
            if (!String.IsNullOrEmpty(JSONString))
            {
                lblDistCount.Visible = true;
                lblDistCount.Text = "Count of distributors: " + dsReport.Tables[2].Rows[0][0].ToString();
                lblMessage.Visible=false;
                lblMessage.Text = "";
                // The JSON is escaped as a JavaScript string literal and passed to the client-side
                // loadPieGraph once the document is ready. The mode number is the script key, so
                // one block is registered per mode in a response.
                this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), strSelectedReport, "<script language='javascript'>$(document).ready(function() {loadPieGraph('" + HttpUtility.JavaScriptStringEncode(JSONString) + "','divGraph');});</script>");
            }
            else
            {
                lblMessage.Visible = true;
                lblMessage.Text = "Data not found";
            }
        }
        else if (strSelectedReport == "2" || strSelectedReport == "3")
        {
            // An empty first table also clears the cached result, so paging finds nothing to
            // rebind.
            if (dsReport.Tables[0] == null || dsReport.Tables[0].Rows.Count == 0)
            {
                lblMessage.Visible = true;
                lblMessage.Text = "Data not found";
                Session["dsCustomerAnalysis"] = null;
                dgDashboardCustomerAnalysis.DataSource = null;
                dgDashboardCustomerAnalysis.DataBind();
            }
            else
            {
                divGraph.Style.Add("display", "none");
                divTable.Style.Add("display", "block");
                lblDistCount.Visible = true;
                lblDistCount.Text = "Count of distributors: " + dsReport.Tables[1].Rows[0][0].ToString();
                dgDashboardCustomerAnalysis.DataSource = dsReport;
                dgDashboardCustomerAnalysis.DataBind();
            }
        }

    }

    /// <summary>
    /// Produces a JSON array of {name, y} objects from the first two columns, with both values as
    /// strings. For example, rows (North, 120) and (South, 80) give
    /// [{"name":"North","y":"120"},{"name":"South","y":"80"}]. With no rows it returns an empty
    /// string rather than "[]", which loadGraphs treats as no data.
    /// </summary>
    private string ConvertTableToJSON(DataTable dt)
    {
        dt.Columns[0].ColumnName = "name";
        dt.Columns[1].ColumnName = "y";
        string strJSON = string.Empty;
        List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            Dictionary<string, string> row = new Dictionary<string, string>();
            // Looking up "Name" finds the renamed name column because DataTable column lookup
            // falls back to a case-insensitive match.
            row["name"] = Convert.ToString(dt.Rows[i]["Name"]);
            row["y"] = Convert.ToString(dt.Rows[i]["y"]);
            rows.Add(row);
        }

        if (rows.Count > 0)
        strJSON = JsonConvert.SerializeObject(rows);

        return strJSON;
    }

    /// <summary>
    /// Resets the filters, cached result, grid and summary labels. The mode in the hidden field is
    /// kept, so Go reruns the same mode.
    /// </summary>
    protected void btnClear_Click(object sender, EventArgs e)
    {

        lstDistributor.ClearSelection();
        LisItemGroup.ClearSelection();
        lstBrand.ClearSelection();
        txtTopCount.Text = string.Empty;
        dgDashboardCustomerAnalysis.PageIndex = 0;
        Session["dsCustomerAnalysis"] = null;
        dgDashboardCustomerAnalysis.DataSource = null;
        dgDashboardCustomerAnalysis.DataBind();
        lblMessage.Visible = false;
        lblMessage.Text = "";
        ddlYear.SelectedIndex = 0; 
        lblDistCount.Visible = false;
        lblDistCount.Text = "";
        lblOutlet.Text = string.Empty;
        lblPlatform.Text = string.Empty;
        lblProductLine.Text = string.Empty;
        ddlYear.SelectedIndex = 0;
        ddlUnit.SelectedIndex = 0;
        lblShowSelectedItem.Visible = false;
        lblOutlet.ToolTip = string.Empty;
        lblPlatform.ToolTip = string.Empty;
        lblProductLine.ToolTip = string.Empty;
        divExcel.Visible = false;
        divDisCount.Visible = false;
    }

    /// <summary>
    /// Rebinds the grid at the new page index from the cached result without querying again. When
    /// nothing is cached, nothing is rebound.
    /// </summary>
    protected void dgDashboardCustomerAnalysis_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        dgDashboardCustomerAnalysis.PageIndex = e.NewPageIndex;
        DataTable dtData = new DataTable();
        DataSet dstCustomerAnalysis = new DataSet();
        string selectedanalysey = dashboardCustomerAnalysisId.Value;
        
        if (Session["dsCustomerAnalysis"] != null)
        {
            dstCustomerAnalysis = (DataSet)Session["dsCustomerAnalysis"];
            dgDashboardCustomerAnalysis.DataSource = dstCustomerAnalysis;
            dgDashboardCustomerAnalysis.DataBind();
            return;
        }
    }

    /// <summary>
    /// Exports the cached result as an HTML table saved under an .xls name in the application
    /// folder and opens it in a new browser window. The grid and chart are rebound first so the
    /// page still shows the results after this postback.
    /// </summary>
    protected void btExcel_Click(object sender, System.EventArgs e)
    {
        
        try
        {
            string format = string.Empty; string location = string.Empty; string strSelectedFilters = string.Empty; string fileName = string.Empty;
            string WorkSheetName = string.Empty; string SQl = string.Empty; DataSet dsReport=null;
            format = "xls";

                dsReport = (DataSet)Session["dsCustomerAnalysis"];
                dgDashboardCustomerAnalysis.DataSource = dsReport;
                dgDashboardCustomerAnalysis.DataBind();
                string selectedanalysey = dashboardCustomerAnalysisId.Value;
                loadGraphs(selectedanalysey, dsReport);
                // The name joins the user name, report name and a timestamp; yyyyMMMddhhmmss gives
                // year, abbreviated month name, day and 12-hour time with no separators.
                fileName = (string)Session["UserName"] + "_DashboardCustomerSegmentAnalysis_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + format;
                String fileN = string.Empty;
                fileN = Server.MapPath(fileName);
                // Deleting any same-named file first makes AppendText below start a new file
                // instead of adding to old content.
                if (File.Exists(fileN))
                {
                    File.Delete(fileN);
                }

                StringWriter swr = new StringWriter();
                HtmlTextWriter htmlwr = new HtmlTextWriter(swr);
                IsHeader = true;
                string tabletest = string.Empty;
                // Mode 2 exports the third table; every other mode exports the first.
                if(selectedanalysey.Equals("2"))
                {
                    tabletest = ConvertDataTableToHTML(dsReport.Tables[2]);
                }
                else
                {
                    tabletest = ConvertDataTableToHTML(dsReport.Tables[0]);
                }
                StreamWriter myWriter = File.AppendText(fileN);
                myWriter.WriteLine(tabletest);
                myWriter.Close();
                // The IsExcel session value must read as true or false text. When it is true, the
                // written file is passed to genClass.SaveAsExcel.
                bool boolExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                if (boolExcel)
                {
                    genClass.SaveAsExcel(fileN);
                }
                // The browser opens the file by its relative name, which resolves against the page
                // URL just as MapPath resolved it on disk.
                string ScriptText = "<script language=JavaScript>" + "window.open('" + fileName + "','" + "DashboardCustomerSegmentAnalysis" + "','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');" + "</script>";
                // Registered at most once per response under the clientScript key.
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", ScriptText);
                }
            
        }
        catch (Exception ex)
        {
            export.WriteToLog("DashboardStockAndSales: btnExcel_Click()", (ex.InnerException ?? ex).Message);
        }

    }
    /// <summary>
    /// Builds a bordered HTML table with a styled header row of column names and one row per data
    /// row. Every name and value is HTML-encoded, so cell text cannot alter the markup.
    /// </summary>
    public string ConvertDataTableToHTML(DataTable dt)
    {
        System.Text.StringBuilder html = new System.Text.StringBuilder();
        html.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
        html.Append("<tr>");
        for (int i = 0; i < dt.Columns.Count; i++)
        {
            html.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + HttpUtility.HtmlEncode(dt.Columns[i].ColumnName) + "</td>");
        }
        html.Append("</tr>");
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            html.Append("<tr>");
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                html.Append("<td>" + HttpUtility.HtmlEncode(dt.Rows[i][j].ToString()) + "</td>");
            }
            html.Append("</tr>");
        }
        html.Append("</table>");
        return html.ToString();
    }
}
