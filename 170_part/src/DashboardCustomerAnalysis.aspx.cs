/*
 * Runs customer dashboard reports through stored procedures over ODBC, shows them as a pie chart
 * or a paged grid, and writes them out as an HTML table file for download. On first load it reads
 * the user's type and settings, fills the filter lists and runs the customer segment report with
 * default filters. Each report button stores a report id ("1" to "4") in a hidden field, which
 * btnGo_Click, loadGraphs, paging and export read to pick the procedure, the parameter list and
 * the chart-or-grid layout. The last result DataSet is kept in Session["dsCustomerAnalysis"], so
 * paging and export reuse it instead of querying again. Fields such as strUserType are filled per
 * request, so values set only on first load are empty on postbacks.
 */
using System;
using System.Data;
using System.Configuration;
using System.Data.Odbc;
using System.Web.UI.WebControls;
using System.IO;
using System.Web.UI;
using System.Text;
using System.Linq;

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
    /// Shared result set filled by whichever handler runs the report in this request; a new page
    /// instance starts it empty, so each request fills it at most once.
    /// </summary>
    DataSet dsReport = new DataSet();
    /// <summary>
    /// Shared connection for the adapters in Page_Load and the report buttons; OdbcDataAdapter.Fill
    /// opens a closed connection and closes it again itself.
    /// </summary>
    OdbcConnection odbcconn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // A missing session value throws here; the catch below logs it and the page renders
            // without data.
            strUserId = Session["UserId"].ToString();

            if (!Page.IsPostBack)
            {
                strSqlQuery = "select Name from settings where Id='PieGraphColorCode'";
                string strPieGraphColorCode = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
                Session["PieGraphColorCode"] = strPieGraphColorCode.Trim();


                strSqlQuery = "Select Type from UserMaster where id='" + strUserId.Replace("'", "''") + "'";
                // strUserType is set only on first load, so it must be read before fillCombo,
                // which filters the distributor and unit lists by it.
                strUserType = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);

                // Must run before the query, because the year and unit parameters come from
                // ddlYear and ddlUnit, whose first bound items become the selected values.
                fillCombo();
                // The hidden field records which report is on screen, so later Go, paging and
                // export requests know which procedure and table layout apply.
                dashboardCustomerAnalysisId.Value = "1";
                divExcel.Visible = true;
                divDisCount.Visible = true;
                //Customer Segment Analysis ,CUSTOMERSEGMENT parameter using in this SP
                string sqlQuery = "exec pr_DashboardCustomerSegmentAnalysis ?,'','','CUSTOMERSEGMENT','',?,?,''";
                // ODBC markers are positional, so parameter names are ignored and the AddWithValue
                // calls must stay in the order user, year, unit; the empty literals leave the
                // other filters unset.
                OdbcDataAdapter odapt = new OdbcDataAdapter(sqlQuery, odbcconn);
                // A timeout of zero lets the procedure run with no time limit.
                odapt.SelectCommand.CommandTimeout = 0;
                odapt.SelectCommand.Parameters.AddWithValue("@UserId", strUserId);
                odapt.SelectCommand.Parameters.AddWithValue("@Year", ddlYear.SelectedValue);
                odapt.SelectCommand.Parameters.AddWithValue("@UOM", ddlUnit.SelectedValue);
              
                odapt.Fill(dsReport);

                Session["dsCustomerAnalysis"] = dsReport;

                // dsReport is created with the page, so this check passes even when no rows come
                // back; empty results are reported by loadGraphs instead.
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
                loadGraphs("1", dsReport);
            }
        }
        catch(Exception strlException)
        {
            // Logs the inner exception's message when there is one, otherwise the exception's own
            // message.
            export.WriteToLog("DashboardCustomerAnalysis: Page_Load()", (strlException.InnerException ?? strlException).Message);
        }
    }

    /// <summary>
    /// Stores control captions in ViewState and binds the filter lists: distributors narrowed by
    /// user type, brands narrowed by the session classification criterion, financial years up to
    /// today, units allowed for the user type, and item groups.
    /// </summary>
    private void fillCombo()
    {
        DataSet ds = new DataSet();
        string sqlCondition = String.Empty;
       
        strSqlQuery = "select controlname from reportcontrolmaster where controlid='Distributor'";
        string replabel = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
        ViewState["lblDistributor"] = replabel;

        strSqlQuery = "select  controlname from reportcontrolmaster where controlid = 'ITEMGROUP'";
        replabel = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
        ViewState["LisItemGroup"] = replabel;

        // The join keeps only distributors that have a verification row, and distinct lists each
        // once.
        strSqlQuery = "select distinct cast(PDistributor.DistributorId as int) as DistributorId,Distributor from PDistributor,DistributorDivisionVerification where DistributorDivisionVerification.DistributorId=PDistributor.DistributorId";
        // Type "3" sees only distributors on its own user id, "7" and "8" only those assigned to
        // it in DISTRIBUTORDIVISIONSALESMAN, and any other type sees all; single quotes are
        // doubled so the id stays inside the SQL literal.
        if (strUserType == "3")
        {
            strSqlQuery = strSqlQuery + " and PDistributor.Userid = '" + strUserId.Replace("'", "''") + "'";
        }
        else if (strUserType == "7")
        {
            strSqlQuery = strSqlQuery + " and PDistributor.distributorid in (select distributorid from DISTRIBUTORDIVISIONSALESMAN where userid= '" + strUserId.Replace("'", "''") + "')";
        }
        else if (strUserType == "8")
        {
            strSqlQuery = strSqlQuery + " and PDistributor.distributorid in (select distributorid from DISTRIBUTORDIVISIONSALESMAN where userid= '" + strUserId.Replace("'", "''") + "')";
        }
        strSqlQuery += " order by Distributor";
        ds = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Distributor", strSqlQuery);
        lstDistributor.DataSource = ds;
        lstDistributor.DataTextField = "Distributor";
        lstDistributor.DataValueField = "DistributorId";
        lstDistributor.DataBind();

        // The session value must exist; an empty string means no brand filter, otherwise its
        // double quotes become single quotes so it reads as a SQL condition, e.g. Code="X" becomes
        // Code='X' followed by a space.
        if (Session["ItemClassificationCriteria"].ToString() == "")
        {
            sqlCondition = "";
        }
        else
        {
            sqlCondition = Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + " ";
        }
        strSqlQuery = "select controlname from reportcontrolmaster where controlid='Brand'";
        replabel = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
        ViewState["lblBrand"] = replabel;

        strSqlQuery = "select distinct cast(brandid as int) as Id,brand as Name from PItem";
        if (sqlCondition != "")
        {
            strSqlQuery = strSqlQuery + " where " + sqlCondition;
        }
        strSqlQuery += " ORDER BY Name";
        ds = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Brand", strSqlQuery);
        lstBrand.DataSource = ds;
        lstBrand.DataTextField = "Name";
        lstBrand.DataValueField = "Id";
        lstBrand.DataBind();

        // Only years with a date on or before today are listed, newest first, so the default
        // selection is the latest year.
        strSqlQuery = "select distinct Fyear as FyearId,Fyear from Pdate where Date <= getdate() order by Fyear desc";

        ds = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "FYear", strSqlQuery);
        ddlYear.DataSource = ds;
        ddlYear.DataTextField = "Fyear";
        ddlYear.DataValueField = "FyearId";
        ddlYear.DataBind();

        // AllowedUOM is a comma list placed inside an IN clause, e.g. "1,3" gives "where id in
        // (1,3)"; with no row for the user type, every quantity unit is listed instead.
        string uomIds = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],"select AllowedUOM from UserTypeWiseUOM where UserType= " + strUserType);
        if (!string.IsNullOrEmpty(uomIds))
        {
            strSqlQuery = "select UOMKey as Id,UOMDescription as Name from UOMMaster where id in (" + uomIds + ") ";
            string uom = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select DefaultUOM from UserTypeWiseUOM where UserType= " + strUserType);
        }
        else
        {
            string uom = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'DefaultUOM'");
            strSqlQuery = "select UOMKey as Id,UOMDescription as Name from UOMMaster where IsQuantity=1";
        }
        // The first unit bound here is the default selection and becomes the unit parameter of the
        // first report.
        ds = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "UOMDescription", strSqlQuery);
        ddlUnit.DataSource = ds;
        ddlUnit.DataTextField = "Name";
        ddlUnit.DataValueField = "Id";
        ddlUnit.DataBind();

        // Item groups are listed unsorted and without the classification criterion used for
        // brands.
        strSqlQuery = "select distinct cast(ITEMGROUPID as int) as Id,ITEMGROUP as Name from PItem";
        ds = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "ItemGroup", strSqlQuery);
        LisItemGroup.DataSource = ds;
        LisItemGroup.DataTextField = "Name";
        LisItemGroup.DataValueField = "Id";
        LisItemGroup.DataBind();
    }

    /// <summary>
    /// Reruns report 1 with empty distributor and brand filters but the currently chosen year and
    /// unit, and shows the brand and year filters while hiding top count.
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

        //Customer Segment Analysis ,CUSTOMERSEGMENT parameter using in this SP
        string sqlQuery = "exec pr_DashboardCustomerSegmentAnalysis ?,'','','CUSTOMERSEGMENT','',?,?,''";
        OdbcDataAdapter odapt = new OdbcDataAdapter(sqlQuery, odbcconn);
        odapt.SelectCommand.CommandTimeout = 0;
        odapt.SelectCommand.Parameters.AddWithValue("@UserId", strUserId);
        odapt.SelectCommand.Parameters.AddWithValue("@Year", ddlYear.SelectedValue);
        odapt.SelectCommand.Parameters.AddWithValue("@UOM", ddlUnit.SelectedValue);
      
        odapt.Fill(dsReport);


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
    /// Switches to report 2, which shows top count and hides the brand and year filters because
    /// this procedure takes neither.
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

        // The procedure gets the literal top count '10' and flag '1'; only user and unit are
        // bound, in that positional order.
        string sqlQuery = "exec pr_DashboardCustomerAnalysis ?,' ','10','1',?,' '";
        OdbcDataAdapter odapt = new OdbcDataAdapter(sqlQuery, odbcconn);
        odapt.SelectCommand.CommandTimeout = 0;
        odapt.SelectCommand.Parameters.AddWithValue("@UserId", strUserId);
        odapt.SelectCommand.Parameters.AddWithValue("@UOM", ddlUnit.SelectedValue);
       
        odapt.Fill(dsReport);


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
        // The text box is filled with 10 afterwards so it shows the count the query just used.
        if(string.IsNullOrEmpty(txtTopCount.Text.ToString()))
        {
            txtTopCount.Text = "10";
        }
    }
    /// <summary>
    /// Switches to report 3 without querying: it clears the grid, the stored result and the
    /// messages, so nothing shows until Go is pressed, and paging finds no stored data.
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
    /// Product Line Analysis
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btnProductLineAnalysis_Click(object sender, EventArgs e)
    {
        divCustomerAnalysis.Style.Add("display", "block");
        idBrand.Style.Add("display", "contents");
        idTopCount.Style.Add("display", "none");
        idYear.Style.Add("display", "contents");
        divExcel.Visible = true;
        divDisCount.Visible = true;
        // Report 4 uses the same procedure as report 1 but groups by ITEMGROUP instead of
        // CUSTOMERSEGMENT.
        dashboardCustomerAnalysisId.Value = "4";

        //Product Line Analysis ,ITEMGROUP parameter using in this SP
        string sqlQuery = "exec pr_DashboardCustomerSegmentAnalysis ?,' ',' ','ITEMGROUP','',?,?,''";
        OdbcDataAdapter odapt = new OdbcDataAdapter(sqlQuery, odbcconn);
        odapt.SelectCommand.CommandTimeout = 0;
        odapt.SelectCommand.Parameters.AddWithValue("@UserId", strUserId);
        odapt.SelectCommand.Parameters.AddWithValue("@Year", ddlYear.SelectedValue);
        odapt.SelectCommand.Parameters.AddWithValue("@UOM", ddlUnit.SelectedValue);
  
        odapt.Fill(dsReport);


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
    /// Joins the selected distributors, brands and item groups into comma-separated id lists,
    /// updates the selection summary labels, then runs the procedure chosen by the hidden report id
    /// and hands the result to loadGraphs.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        // This local connection hides the page field; it is opened explicitly below and closed in
        // the finally block.
        OdbcConnection odbcconn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        string platform = string.Empty;
        string distIds = string.Empty;
        string productlineIds = string.Empty;
        string sqlQuery = string.Empty;
        string[] sqlParams = new string[0];
        string strTopCount = string.Empty;
        string strSelectedYear = string.Empty;
        string strSelectedReport = dashboardCustomerAnalysisId.Value;
        int selectcnt = 0;
        string tooltiptext = string.Empty;
        dgDashboardCustomerAnalysis.PageIndex = 0;
        lblShowSelectedItem.Visible = true;
        divExcel.Visible = true;
        divDisCount.Visible = true;

        // Report 2 takes no year or brand, so their summary labels are hidden.
        if (strSelectedReport == "2")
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

            // An empty top count falls back to 10 and is written back so the box shows what was
            // used.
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

            // For selected items 4 and 9 this builds "4,9," (trimmed below to "4,9"), sets the
            // label to "2 Selected" and puts the item names, joined by commas, in its tooltip.
            foreach (ListItem li in lstDistributor.Items)
            {
                if (li.Selected == true)
                {
                    lblT_Outlet.Visible = true;
                    lblOutlet.Visible = true;
                    distIds = distIds + li.Value + ",";
                    selectcnt++;
                    lblOutlet.Text = selectcnt.ToString() + " Selected";
                    tooltiptext = tooltiptext + li.Text + ",";
                    lblOutlet.ToolTip = tooltiptext.TrimEnd(',');
                }
            }
            // Counter and tooltip are reset so the brand list counts from zero.
            selectcnt = 0;
            tooltiptext = string.Empty;

            // Drops the trailing comma; with nothing selected the list stays empty and the
            // procedure gets an empty string.
            if (distIds.Length > 0)
            {
                distIds = distIds.Substring(0, distIds.Length - 1);
            }

            if (lstBrand.SelectedItem == null)
            {
                lblT_Platform.Visible = false;
                lblPlatform.Visible = false;
            }

            foreach (ListItem li in lstBrand.Items)
            {
                if (li.Selected == true)
                {
                    lblT_Platform.Visible = true;
                    lblPlatform.Visible = true;
                    platform = platform + li.Value + ",";
                    selectcnt++;
                    lblPlatform.Text = selectcnt.ToString() + " Selected";
                    tooltiptext = tooltiptext + li.Text + ",";
                    lblPlatform.ToolTip = tooltiptext.TrimEnd(',');
                }
            }
            selectcnt = 0;
            tooltiptext = string.Empty;
         
            string strUOMId = ddlUnit.SelectedValue.ToString();

            // The same label logic as for distributors; selected item groups are passed to every
            // report.
            if (LisItemGroup.SelectedItem == null)
            {
                lblT_ProductLine.Visible = false;
                lblProductLine.Visible = false;
            }
            foreach (ListItem li in LisItemGroup.Items)
            {
                if (li.Selected == true)
                {
                    lblT_ProductLine.Visible = true;
                    lblProductLine.Visible = true;
                    productlineIds = productlineIds + li.Value + ",";
                    selectcnt++;
                    lblProductLine.Text = selectcnt.ToString() + " Selected";
                    tooltiptext = tooltiptext + li.Text + ",";
                    lblProductLine.ToolTip = tooltiptext.TrimEnd(',');
                }
            }

            if (productlineIds.Length > 0)
            {
                productlineIds = productlineIds.Substring(0, productlineIds.Length - 1);
            }
            
            if (platform.Length > 0)
            {
                platform = platform.Substring(0, platform.Length - 1);
            }


            if (odbcconn.State == System.Data.ConnectionState.Open)
            {
                odbcconn.Close();
            }
            odbcconn.Open();

            // Any other report id leaves the query text and parameter array empty, so Fill fails
            // and the catch logs it.
            if (strSelectedReport == "1")
            {
                //Customer Segment Analysis ,CUSTOMERSEGMENT parameter using in this SP
                sqlQuery = "exec pr_DashboardCustomerSegmentAnalysis ?,?,?,'CUSTOMERSEGMENT','',?,?,?";
                // Order must match the markers: user, distributors, brands, year, unit, item
                // groups.
                sqlParams = new string[] { strUserId, distIds, platform, strSelectedYear, strUOMId, productlineIds };
            }
            else if (strSelectedReport == "2")
            {
                // Reports 2 and 3 differ only in the literal '1' or '0' passed between top count
                // and unit.
                sqlQuery = "exec pr_DashboardCustomerAnalysis ?,?,?,'1',?,?";
                sqlParams = new string[] { strUserId, distIds, strTopCount, strUOMId, productlineIds };
            }
            else if (strSelectedReport == "3")
            {
                sqlQuery = "exec pr_DashboardCustomerAnalysis ?,?,?,'0',?,?";
                sqlParams = new string[] { strUserId, distIds, strTopCount, strUOMId, productlineIds };
            }
            else if (strSelectedReport == "4")
            {
                //Product Line Analysis ,ITEMGROUP parameter using in this SP
                sqlQuery = "exec pr_DashboardCustomerSegmentAnalysis ?,?,?,'ITEMGROUP','',?,?,?";
                sqlParams = new string[] { strUserId, distIds, platform, strSelectedYear, strUOMId, productlineIds };
            }
            
            OdbcDataAdapter odapt = new OdbcDataAdapter(sqlQuery, odbcconn);
            odapt.SelectCommand.CommandTimeout = 0;
            foreach (string sqlParam in sqlParams)
            {
                // Every marker is added positionally, and a null value is sent as an empty string.
                odapt.SelectCommand.Parameters.AddWithValue("?", sqlParam ?? string.Empty);
            }
          
            odapt.Fill(dsReport);


            Session["dsCustomerAnalysis"] = dsReport;
            if (dsReport != null)
            {
                btExcel.Visible = true;
            }
            else
            {
                btExcel.Visible = false;
            }
            loadGraphs(strSelectedReport, dsReport);
        }
        catch (Exception strlException)
        {
            // The finally block checks the state again, so the connection is never closed twice.
            if (odbcconn.State == System.Data.ConnectionState.Open)
            {
                odbcconn.Close();
            }
            export.WriteToLog("DashboardCustomerAnalysis: btnGo_Click()", (strlException.InnerException ?? strlException).Message);
        }
        finally
        {
            if (odbcconn.State == System.Data.ConnectionState.Open)
            {
                odbcconn.Close();
            }
        }
    }

    /// <summary>
    /// Reports 1 and 4 expect three tables: table 1 becomes the pie chart data and table 2 holds
    /// the distributor count in its first cell. Reports 2 and 3 expect table 0 as grid rows and
    /// table 1 as the count. The dataset must be non-null.
    /// </summary>
    private void loadGraphs(string strSelectedReport, DataSet dsReport)
    {
        string json = string.Empty;
       
        if (strSelectedReport == "1" || strSelectedReport == "4")
        {
            lblDistCount.Visible = false;
            lblDistCount.Text = "";
            //shows graph and hides table
            divGraph.Style.Add("display", "block");
            divTable.Style.Add("display", "none");
            // Only table 1 feeds the chart; ConvertTableToJSON renames that table's columns
            // itself.
            dsReport.Tables[0].Columns[0].ColumnName = "name";
            dsReport.Tables[0].Columns[1].ColumnName = "y";
            // An empty table 1 yields an empty string, which shows "Data not found" instead of a
            // chart.
            json = ConvertTableToJSON(dsReport.Tables[1]);
            if (!string.IsNullOrEmpty(json))
            {
                lblDistCount.Visible = true;
                // Assumes table 2 has at least one row whenever table 1 has data.
                lblDistCount.Text = "Count of distributors: " + dsReport.Tables[2].Rows[0][0];
                lblMessage.Visible = false;
                lblMessage.Text = "";
                // The JSON is encoded as a single-quoted JavaScript string. The report id is the
                // script key, so the same report registers only once per request.
                ClientScript.RegisterClientScriptBlock(this.GetType(), strSelectedReport, "<script language='javascript'>" + "$(document).ready(function() {" + "loadPieGraph('" + System.Web.HttpUtility.JavaScriptStringEncode(json) + "','divGraph');" + "});" + "</script>");
            }
            else
            {
                lblMessage.Visible = true;
                lblMessage.Text = "Data not found";
            }
        }
        else if (strSelectedReport == "2" || strSelectedReport == "3")
        {
            if (dsReport.Tables[0] == null || dsReport.Tables[0].Rows.Count == 0)
            {
                lblMessage.Visible = true;
                lblMessage.Text = "Data not found";
                // Clearing the stored result leaves paging and export with nothing to rebind.
                Session["dsCustomerAnalysis"] = null;
                dgDashboardCustomerAnalysis.DataSource = null;
                dgDashboardCustomerAnalysis.DataBind();
                return;
            }
            //Hides graph and shows table
            divGraph.Style.Add("display", "none");
            divTable.Style.Add("display", "block");
            
            lblDistCount.Visible = true;
            lblDistCount.Text = "Count of distributors: " + dsReport.Tables[1].Rows[0][0];
            // A DataSet bound with no DataMember shows its first table, so the grid shows table 0.
            dgDashboardCustomerAnalysis.DataSource = dsReport;
            dgDashboardCustomerAnalysis.DataBind();

        }
    }

    /// <summary>
    /// Renames the first two columns of dt to "name" and "y" and builds a JSON array with one
    /// object per row. Names are escaped as JSON strings. The table needs at least two columns.
    /// </summary>
    private string ConvertTableToJSON(DataTable dt)
    {
        dt.Columns[0].ColumnName = "name";
        dt.Columns[1].ColumnName = "y";
        string json = string.Empty;
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            // The y value is written as a quoted string, e.g. row ("North", 12) gives {"name":
            // "North","y":"12"}; only the name is escaped.
            json = json + "{\"name\": \"" + System.Web.HttpUtility.JavaScriptStringEncode(Convert.ToString(dt.Rows[i]["name"])) + "\",\"y\":\"" + dt.Rows[i]["y"] + "\"},";
        }
        if (!string.IsNullOrEmpty(json))
        {
            // Removes the trailing comma after the last object.
            json = json.Substring(0, json.Length - 1);
        }
        // An empty table returns an empty string rather than "[]", which loadGraphs treats as no
        // data.
        if (!string.IsNullOrEmpty(json))
        {
            json = "[" + json + "]";
        }
        return json;
    }

    /// <summary>
    /// Resets filters, summary labels, grid and stored result, and selects the first year and unit;
    /// the hidden report id is kept, so the next Go reruns the same report.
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
    /// Rebinds the stored result at the new page without querying; with nothing stored the grid
    /// shows nothing.
    /// </summary>
    protected void dgDashboardCustomerAnalysis_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        dgDashboardCustomerAnalysis.PageIndex = e.NewPageIndex;
        DataTable dsCustomerAnalysis = new DataTable();
        DataSet dsCustomerAnalysisss = new DataSet();
        string strSelectedReport = dashboardCustomerAnalysisId.Value;
        if (Session["dsCustomerAnalysis"] != null)
        {
            dsCustomerAnalysisss = (DataSet)Session["dsCustomerAnalysis"];

            dgDashboardCustomerAnalysis.DataSource = dsCustomerAnalysisss;
            dgDashboardCustomerAnalysis.DataBind();
        }

    }

    /// <summary>
    /// Rebuilds the grid and chart from the stored result, because the chart script is registered
    /// only for the request that adds it, then writes the report table to a file on the server and
    /// opens it in a popup.
    /// </summary>
    protected void btExcel_Click(object sender, EventArgs e)
    {
        try
        {
            string strPath = string.Empty;
            string strFileName = string.Empty;
            string strQry = string.Empty;
            string strfileformat = string.Empty;
            string strSelectedReport = dashboardCustomerAnalysisId.Value;
            DataSet dsData = null;
            strfileformat = "xls";
            dsData = (DataSet)Session["dsCustomerAnalysis"];
            dgDashboardCustomerAnalysis.DataSource = dsData;
            dgDashboardCustomerAnalysis.DataBind();
            // With nothing stored, dsData is null and loadGraphs throws; the catch below logs it
            // and no file is written.
            loadGraphs(strSelectedReport, dsData);
            strPath = string.Empty;
            // The name joins the session user name, a fixed report name and a timestamp of year,
            // abbreviated month name, day, 12-hour hour, minutes and seconds.
            strPath = (string)Session["UserName"] + "_" + "DashboardCustomerSegmentAnalysis" + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strfileformat;

            strFileName = string.Empty;
            // MapPath resolves the bare file name against the page's own folder, so the same
            // relative path works in the popup.
            strFileName = Server.MapPath(strPath);

            // Deleting an older file of the same name makes AppendText below start from an empty
            // file.
            if (File.Exists(strFileName))
            {
                File.Delete(strFileName);
            }

            StringWriter stringWrite = new StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
            IsHeader = true;
            string strData = string.Empty;
            // Report 2 exports its third table; every other report exports table 0.
            if (strSelectedReport.Equals("2"))
            {
                strData = ConvertDataTableToHTML(dsData.Tables[2]);
            }
            else
            {
                strData = ConvertDataTableToHTML(dsData.Tables[0]);
            }

            StreamWriter myWriter = File.AppendText(strFileName);
            myWriter.WriteLine(strData);

            myWriter.Close();

            // Session["IsExcel"] must hold "True" or "False"; when true the written file is passed
            // to SaveAsExcel.
            bool IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
            if (IsExcel)
            {
                genClass.SaveAsExcel(strFileName);
            }
            string strpopup = "<script language=JavaScript>window.open('" + strPath + "','DashboardCustomerSegmentAnalysis','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            // Registers the popup script at most once per request.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(GetType(), "clientScript", strpopup);
            }
        }
        catch (Exception strlException)
        {
            export.WriteToLog("DashboardStockAndSales: btnExcel_Click()", (strlException.InnerException ?? strlException).Message);
        }
    }

    /// <summary>
    /// Builds an HTML table with a styled header row of column names, then one row per data row
    /// with each cell's ToString value; the export writes this string to its file.
    /// </summary>
    public string ConvertDataTableToHTML(DataTable dt)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
        //add header row
        sb.Append("<tr>");
        for (int i = 0; i < dt.Columns.Count; i++)
            sb.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + dt.Columns[i].ColumnName + "</td>");
        sb.Append("</tr>");
        //add rows
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            sb.Append("<tr>");
            for (int j = 0; j < dt.Columns.Count; j++)
                sb.Append("<td>" + dt.Rows[i][j].ToString() + "</td>");

            sb.Append("</tr>");
        }
        sb.Append("</table>");
        return sb.ToString();
    }
}
