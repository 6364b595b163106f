/*
 * Runs a sales dashboard page. On the first request it fills the filter controls and runs two
 * stored procedures over ODBC with default filters; btnGo_Click runs them again with the user's
 * selections. The customer-segment result feeds a pie chart plus a grid, and the YTD result feeds
 * a table. GenerateReports caches both result sets in Session, so the tab buttons, grid paging and
 * export can re-render without querying again. The hidden field dashboardOutletSegmentId records
 * the active view ("0" is the pie, "1" is the table), and every handler branches on it.
 */
using System;
using System.IO;
using System.Data;
using System.Data.Odbc;
using System.Web.UI;
using System.Configuration;
using System.Web.UI.WebControls;
using System.Text;
using System.Data.SqlClient;
using System.Web.UI.HtmlControls;
public partial class DashboardOutletSegment : System.Web.UI.Page
{
    /// <summary>
    /// Helper used for every scalar lookup and list-filling query on this page.
    /// </summary>
    GenClass genClass = new GenClass();
    Export export = new Export();
    /// <summary>
    /// Scratch buffer for SQL text; each step overwrites it before use, so no value carries between
    /// queries.
    /// </summary>
    string strSqlQuery = string.Empty;
    /// <summary>
    /// Refilled from Session on every request in Page_Load, with single quotes doubled so the value
    /// stays inside the quoted SQL literals it is appended to.
    /// </summary>
    string strUserId = string.Empty;
    /// <summary>
    /// Used only by the first-load path in Page_Load; btnGo_Click declares a local of the same name
    /// that hides this field.
    /// </summary>
    string strItemGroupIds = string.Empty;
    /// <summary>
    /// Loaded in Page_Load on every request, including postbacks, because page fields do not
    /// survive between requests. Page_Load runs before postback event handlers, so fillCombo and
    /// ddlDistributorType_OnSelectedIndexChanged can rely on it being set.
    /// </summary>
    string strUserType = string.Empty;
    bool IsHeader = true;
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // If the session has no UserId, ToString throws here; the catch below logs it and the
            // rest of the page is left unfilled.
            strUserId = Session["UserId"].ToString().Replace("'", "''");
            strSqlQuery = "Select Type from UserMaster where id='" + strUserId + "'";
            // This lookup is outside the IsPostBack check because the user-type filters in the
            // event handlers need it on every request.
            strUserType = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
            if (!this.Page.IsPostBack)
            {


                strSqlQuery = "select Name from settings where Id='PieGraphColorCode'";
                string sColorCode = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
                // The colour setting is trimmed of surrounding whitespace before it is cached in
                // Session.
                Session["PieGraphColorCode"] = sColorCode.Trim();



                // Must run before the next two lines, because the year and unit values only exist
                // once the lists are bound. After DataBind, each drop-down selects its first item:
                // the newest year and the first unit.
                fillCombo();
                string strYear = ddlYear.SelectedValue.Replace("'", "''");
                string uomType = ddlUnit.SelectedValue.Replace("'", "''");

                // LisItemGroup was just rebound, so no item is selected yet. This loop therefore
                // leaves strItemGroupIds empty on first load, and the procedures get '' for item
                // groups.
                foreach (ListItem node in LisItemGroup.Items)
                {
                    if (node.Selected == true)
                    {
                        strItemGroupIds += node.Value.Replace("'", "''") + ",";
                    }
                }
                if (strItemGroupIds.Length > 0)
                {
                    // Drops the trailing comma, for example "4,9," becomes "4,9".
                    strItemGroupIds = strItemGroupIds.Substring(0, strItemGroupIds.Length - 1);
                }
                // Positional arguments are: user, outlet ids, brand ids, the literal
                // CUSTOMERSEGMENT, distributor type, year, unit, item groups. On first load the
                // outlet, brand and type slots are empty strings. The YTD call below takes no unit
                // and no literal.
                string execStmtForCustomerSegment = "exec pr_DashboardCustomerSegmentAnalysis " + "'" +  strUserId + "','','','CUSTOMERSEGMENT','','" + strYear + "','" + uomType + "','" + strItemGroupIds + "'";
                string execStmtForYTD = "exec prDashboardYTDSalesAnalysis " + " '" + strUserId + "','','','','" + strYear + "','" + strItemGroupIds + "'";
                GenerateReports(execStmtForCustomerSegment, execStmtForYTD);

                lstDisplay.Style.Add("visibility", "visible");
                // GenerateReports has already read this field on the line above, so this value
                // only governs later postbacks. The first render used whatever value the field
                // already carried.
                dashboardOutletSegmentId.Value = "0";
                DivExcel.Visible = true;
                divDisCount.Visible = true;
            }

        }

        catch (Exception ex)
        {
            // Logs the inner exception's message when there is one, otherwise the outer message;
            // the page still renders.
            export.WriteToLog("DashboardOutletSegment: Page_Load()", (ex.InnerException ?? ex).Message);
        }
    }

    /// <summary>
    /// Binds every filter control from the database and keeps some control captions in ViewState so
    /// they survive postbacks. Distributor and distributor-type lists are narrowed by strUserType;
    /// brands are narrowed by the session's item-classification criteria.
    /// </summary>
    private void fillCombo()
    {



        strSqlQuery = "select controlname from reportcontrolmaster where controlid='Distributor'";
        string lblDistributor = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
        ViewState["lblDistributor"] = lblDistributor;

        strSqlQuery = "select  controlname from reportcontrolmaster where controlid = 'ITEMGROUP'";
        lblDistributor = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
        // The local lblDistributor is reused for each caption lookup, so it holds the item-group
        // caption from here on.
        ViewState["LisItemGroup"] = lblDistributor;

        string sItemClassificaionCirteria = string.Empty;
        // A missing session entry makes ToString throw. Page_Load's catch then logs the error, and
        // the controls that come after the failure are left unbound.
        if (Session["ItemClassificationCriteria"].ToString() == "")
        {

            sItemClassificaionCirteria = "";
        }

        else
        {

            // Double quotes become single quotes and a trailing space is added; the result is
            // appended after WHERE in the brand query below.
            sItemClassificaionCirteria = Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + " ";
        }



        DataSet dsGetDistributors = new DataSet();
        strSqlQuery = @"select distinct cast(PDistributor.DistributorId as int) as DistributorId,Distributor from PDistributor,DistributorDivisionVerification where DistributorDivisionVerification.DistributorId=PDistributor.DistributorId";

        // Only user types "3", "7" and "8" narrow the list; "7" and "8" share the same subquery.
        // Any other type sees every distributor that has a DistributorDivisionVerification row.
        if (strUserType == "3")
        {
            strSqlQuery += " and PDistributor.Userid = '" + strUserId + "'";
        }
        else if (strUserType == "7")
        {
            strSqlQuery += " and PDistributor.distributorid in (select distributorid from DISTRIBUTORDIVISIONSALESMAN where userid= '" + strUserId + "')";
        }
        else if(strUserType=="8")
        {
            strSqlQuery += " and PDistributor.distributorid in (select distributorid from DISTRIBUTORDIVISIONSALESMAN where userid= '" + strUserId + "')";
        }
        strSqlQuery += " order by Distributor";
        dsGetDistributors = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Distributor", strSqlQuery);
        lstDistributor.DataSource = dsGetDistributors;
        lstDistributor.DataTextField = "Distributor";
        lstDistributor.DataValueField = "DistributorId";
        lstDistributor.DataBind();

        // The brand caption goes to ViewState["lblBrand"], overwriting the local used for the
        // previous caption.
        strSqlQuery = "select controlname from reportcontrolmaster where controlid='Brand'";
        lblDistributor = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
        ViewState["lblBrand"] = lblDistributor;

        strSqlQuery = "select distinct cast(brandid as int) as Id,brand as Name from PItem";
        // With no classification criteria, every brand in PItem is listed.
        if (sItemClassificaionCirteria != "")
        {

            strSqlQuery += " where " + sItemClassificaionCirteria;
        }

        strSqlQuery += " ORDER BY Name";
        dsGetDistributors = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Brand", strSqlQuery);
        lstBrand.DataSource = dsGetDistributors;
        lstBrand.DataTextField = "Name";
        lstBrand.DataValueField = "Id";
        lstBrand.DataBind();

        strSqlQuery = "select controlname from reportcontrolmaster where controlid='DISTRIBUTORTYPE'";
        // This caption becomes the prompt text at index 0 below. btnGo_Click compares that text
        // with "Select OUTLETSEGMENT" to decide whether to show the segment labels.
        lblDistributor = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);

        // Applies the same user-type narrowing as the distributor list, but without the
        // verification join.
        strSqlQuery = "Select distinct DistributorTypeId as Id,DistributorType as Name from PDistributor where DistributorTypeId is not null";
        if (strUserType == "3")
        {
            strSqlQuery += " and PDistributor.Userid = '" + strUserId + "'";
        }
        else if (strUserType == "7")
        {
            strSqlQuery += " and PDistributor.distributorid in (select distributorid from DISTRIBUTORDIVISIONSALESMAN where userid= '" + strUserId + "')";
        }
        else if(strUserType=="8")
        {
            strSqlQuery += " and PDistributor.distributorid in (select distributorid from DISTRIBUTORDIVISIONSALESMAN where userid= '" + strUserId + "')";
        }

        dsGetDistributors = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "DistributorType", strSqlQuery);
        ddlDistributorType.DataSource = dsGetDistributors;
        ddlDistributorType.DataTextField = "Name";
        ddlDistributorType.DataValueField = "Id";
        ddlDistributorType.DataBind();
        // Inserting a plain string makes the prompt's Text and Value identical. Handlers therefore
        // test SelectedIndex > 0 rather than the value to detect "no type chosen".
        ddlDistributorType.Items.Insert(0, "Select " + lblDistributor);
        ddlDistributorType.SelectedValue = "0";


        // Only years that contain dates up to today are listed, newest first, so index 0 is the
        // latest year.
        strSqlQuery = "select distinct Fyear as FyearId,Fyear from Pdate where Date <= getdate() order by Fyear desc";
        dsGetDistributors = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "FYear", strSqlQuery);
        ddlYear.DataSource = dsGetDistributors;
        ddlYear.DataTextField = "Fyear";
        ddlYear.DataValueField = "FyearId";
        ddlYear.DataBind();

        string sAllowedUOM = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AllowedUOM from UserTypeWiseUOM where UserType= " + strUserType + "");
        // When the user type has an AllowedUOM entry, it is placed unchanged inside IN (...) as an
        // id list. Otherwise the list falls back to every unit flagged IsQuantity=1.
        if (!string.IsNullOrEmpty(sAllowedUOM))
        {
            strSqlQuery = "select UOMKey as Id,UOMDescription as Name from UOMMaster where id in (" + sAllowedUOM + ") ";
            string defaultUOM = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select DefaultUOM from UserTypeWiseUOM where UserType= " + strUserType + "");
        }
        else
        {
            string defaultUOM = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'DefaultUOM'");
            strSqlQuery = "select UOMKey as Id,UOMDescription as Name from UOMMaster where IsQuantity=1";
        }

        dsGetDistributors = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "UOMDescription", strSqlQuery);
        ddlUnit.DataSource = dsGetDistributors;
        ddlUnit.DataTextField = "Name";
        ddlUnit.DataValueField = "Id";
        ddlUnit.DataBind();

        // Unlike brands, item groups are not narrowed by the classification criteria.
        strSqlQuery = "select distinct cast(ITEMGROUPID as int) as Id,ITEMGROUP as Name from PItem";
        dsGetDistributors = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "ItemGroup", strSqlQuery);
        LisItemGroup.DataSource = dsGetDistributors;
        LisItemGroup.DataTextField = "Name";
        LisItemGroup.DataValueField = "Id";
        LisItemGroup.DataBind();
    }

    /// <summary>
    /// Switches to the pie view using the cached customer-segment result, without querying again.
    /// Tables[0] feeds the grid, Tables[1] the chart and Tables[2] row 0 the distributor count.
    /// </summary>
    protected void btnOutletSegmentListing_Click(object sender, EventArgs e)
    {
        divGraph.Style.Add("display", "block");
        divTable.Style.Add("display", "none");
        divDashboardOutletSegment.Style.Add("display", "block");
        dashboardOutletSegmentId.Value = "0";

        DataSet dsCustomerAnalysis = (DataSet)Session["dsCustomerAnalysis"];

        // A missing cache and a zero-row chart table both yield an empty string, and either case
        // falls to the "Data not found" branch.
        string jsonResultForCustomerSegment = dsCustomerAnalysis == null ? string.Empty : ConvertTableToJSON(dsCustomerAnalysis.Tables[1]);
        if (!string.IsNullOrEmpty(jsonResultForCustomerSegment))
        {
            lblMessage.Style.Add("visibility", "hidden");
            lblMessage.Text = String.Empty;
            divOther.Style.Add("display", "block");
            lblDistCount.Style.Add("visibility", "visible");
            lblDistCount.Text = "Count of distributors: " + dsCustomerAnalysis.Tables[2].Rows[0][0].ToString();
            gvGraph.DataSource = dsCustomerAnalysis.Tables[0];
            gvGraph.DataBind();

            // Every handler uses the same key "1". A second registration with the same type and
            // key in one request is ignored, so only the first chart call is emitted.
            this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "1",
                         "<script language='javascript'>$(document).ready(function() {" +
                         "loadPieGraph('" + jsonResultForCustomerSegment + "','divGraph');});</script>");
        }

        else
        {
            lblMessage.Style.Add("visibility", "visible");
            lblMessage.Text = "Data not found";
            lblDistCount.Style.Add("visibility", "visible");
            lblDistCount.Text = "";
        }
    }
    /// <summary>
    /// Switches to the table view from the cached YTD result. Page 0 is reset so an old page index
    /// cannot point past the data.
    /// </summary>
    protected void btnYTDSalesAnalysis_Click(object sender, EventArgs e)
    {
        divDashboardOutletSegment.Style.Add("display", "block");
        divGraph.Style.Add("display", "none");
        divOther.Style.Add("display", "none");
        divTable.Style.Add("display", "block");
        dashboardOutletSegmentId.Value = "1";
        dgDashboardOutletSegment.PageIndex = 0;
        DataSet dsYTDSalesAnalysis = (DataSet)Session["dsYTDSalesAnalysis"];

        // The count at Tables[1] row 0 is read only when Tables[0] has rows, so an empty result
        // never touches it.
        if (dsYTDSalesAnalysis == null || dsYTDSalesAnalysis.Tables[0].Rows.Count == 0)
        {
            lblMessage.Style.Add("visibility", "visible");
            lblMessage.Text = "Data not found";
            dgDashboardOutletSegment.DataSource = null;
            dgDashboardOutletSegment.DataBind();
            lblDistCount.Style.Add("visibility", "visible");
            lblDistCount.Text = "";

        }
        else
        {
            lblMessage.Style.Add("visibility", "hidden");
            lblMessage.Text = String.Empty;
            lblDistCount.Style.Add("visibility", "visible");
            lblDistCount.Text = "Count of distributors: " + dsYTDSalesAnalysis.Tables[1].Rows[0][0].ToString();
            // The GridView is given the whole DataSet and, with no DataMember set, shows its first
            // table.
            dgDashboardOutletSegment.DataSource = dsYTDSalesAnalysis;
            dgDashboardOutletSegment.DataBind();

        }
    }
    /// <summary>
    /// Rebuilds the distributor list for the chosen type, applying the same user-type narrowing as
    /// fillCombo. The chart is redrawn because its script exists only on requests that register it.
    /// </summary>
    protected void ddlDistributorType_OnSelectedIndexChanged(object sender, EventArgs e)
    {
        DataSet dsGetDistributors = new DataSet();
        strSqlQuery = "select distinct cast(PDistributor.DistributorId as int) as DistributorId,Distributor from PDistributor,DistributorDivisionVerification where DistributorDivisionVerification.DistributorId=PDistributor.DistributorId";

        // Index 0 is the prompt, so the type filter is added only when a real type is chosen.
        if (ddlDistributorType.SelectedIndex > 0)
        {
            strSqlQuery += " and DistributorTypeId='" + ddlDistributorType.SelectedValue.Replace("'", "''") + "'";
        }
        if (strUserType == "3")
        {
            strSqlQuery += " and PDistributor.Userid = '" + strUserId + "'";
        }
        else if (strUserType == "7")
        {
            strSqlQuery += " and PDistributor.distributorid in (select distributorid from DISTRIBUTORDIVISIONSALESMAN where userid= '" + strUserId + "')";
        }

        else if( strUserType=="8")
        {
            strSqlQuery += " and PDistributor.distributorid in (select distributorid from DISTRIBUTORDIVISIONSALESMAN where userid= '" + strUserId + "')";
        }
        strSqlQuery += " order by Distributor";
        dsGetDistributors = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Distributor", strSqlQuery);
        lstDistributor.DataSource = dsGetDistributors;
        lstDistributor.DataTextField = "Distributor";
        lstDistributor.DataValueField = "DistributorId";
        // Rebinding replaces the items, so any distributors selected before the type change lose
        // their selection.
        lstDistributor.DataBind();

        string reportId = dashboardOutletSegmentId.Value;

        // Without this registration the postback response would carry no loadPieGraph call, and
        // the pie view would come back empty.
        if (reportId == "0" && Session["dsCustomerAnalysis"] != null)
        {
            DataSet dsCustomerAnalysis = (DataSet)Session["dsCustomerAnalysis"];
            string jsonResultForCustomerSegment = ConvertTableToJSON(dsCustomerAnalysis.Tables[1]);
            this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "1",
                         "<script language='javascript'>$(document).ready(function() {" +
                         "loadPieGraph('" + jsonResultForCustomerSegment + "','divGraph');});</script>");
        }

    }

    /// <summary>
    /// Rebuilds every filter as a comma-separated id list, fills the "N Selected" summary labels
    /// and tooltips, then runs both reports. The results render in whichever view the hidden field
    /// currently names.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        DataSet ds = new DataSet();

        string strBrandIds = string.Empty;


        // Local copy that hides the field of the same name, so each click starts from an empty
        // list.
        string strItemGroupIds = string.Empty;
        string strItemNames = string.Empty;
        string strOutletIds = string.Empty;
        string strDistributorTypeId = string.Empty;
        string execStmtForCustomerSegment = string.Empty;

        string strYear = string.Empty;
        string strUOM = string.Empty;

        int i = 0;

        lstDisplay.Style.Add("visibility", "visible");
        gvGraph.PageIndex = 0;
        dgDashboardOutletSegment.PageIndex = 0;
        lblShowSelectedItem.Visible = true;
        DivExcel.Visible = true;
        divDisCount.Visible = true;
        lblYear.Text = ddlYear.SelectedItem.Text;
        lblUom.Text = ddlUnit.SelectedItem.Text;

        // The prompt text is "Select " plus the DISTRIBUTORTYPE caption, so this check only
        // matches when that caption is exactly OUTLETSEGMENT.
        if (ddlDistributorType.SelectedItem.Text == "Select OUTLETSEGMENT")
        {
            lblT_OutletSeg.Visible = false;
            lblOutletSeg.Visible = false;

        }
        else
        {
            lblT_OutletSeg.Visible = true;
            lblOutletSeg.Visible = true;
            lblOutletSeg.Text = ddlDistributorType.SelectedItem.Text;
        }

        try
        {
            if (ddlDistributorType.SelectedIndex > 0)
            {
                strDistributorTypeId = ddlDistributorType.SelectedValue.Replace("'", "''");
            }
            strUOM = ddlUnit.SelectedValue.Replace("'", "''");
            strYear = ddlYear.SelectedValue.Replace("'", "''");

            // SelectedItem is null when nothing is selected, which hides the labels. The loop
            // below turns them back on as soon as it meets a selected item.
            if (LisItemGroup.SelectedItem == null)
            {
                lblT_ProductLine.Visible = false;
                lblProductLine.Visible = false;

            }

            // For example, item groups 4 and 9 named A and B are selected: strItemGroupIds becomes
            // "4,9," (trimmed later), the label reads "2 Selected" and the tooltip reads "A,B".
            foreach (ListItem node in LisItemGroup.Items)
            {
                if (node.Selected == true)
                {
                    lblT_ProductLine.Visible = true;
                    lblProductLine.Visible = true;
                    strItemGroupIds += node.Value.Replace("'", "''") + ",";
                    i = i + 1;
                    lblProductLine.Text = i + " Selected";
                    strItemNames += node.Text + ",";


                    lblProductLine.ToolTip = strItemNames.TrimEnd(',');
                }
            }
            // The counter and name buffer are reset so the distributor loop counts and lists from
            // scratch.
            i = 0;
            strItemNames = string.Empty;
            if (strItemGroupIds.Length > 0)
            {
                strItemGroupIds = strItemGroupIds.Substring(0, strItemGroupIds.Length - 1);
            }

            if (lstDistributor.SelectedItem == null)
            {
                lblT_Outlet.Visible = false;
                lblOutlet.Visible = false;
            }


            // Uses the same pattern as the item-group loop, building strOutletIds and the
            // lblOutlet summary.
            foreach (ListItem node in lstDistributor.Items)
            {

                if (node.Selected == true)
                {
                    lblT_Outlet.Visible = true;
                    lblOutlet.Visible = true;
                    strOutletIds += node.Value.Replace("'", "''") + ",";

                    i = i + 1;
                    lblOutlet.Text = i + " Selected";
                    strItemNames += node.Text + ",";


                    lblOutlet.ToolTip = strItemNames.TrimEnd(',');
                }

            }
            // Reset again before the brand loop.
            i = 0;
            strItemNames = string.Empty;
            if (strOutletIds.Length > 0)
            {
                strOutletIds = strOutletIds.Substring(0, strOutletIds.Length - 1);
            }

            if (lstBrand.SelectedItem == null)
            {
                lblT_Platform.Visible = false;
                lblPlatform.Visible = false;
            }


            foreach (ListItem node in lstBrand.Items)
            {

                if (node.Selected == true)
                {
                    lblT_Platform.Visible = true;
                    lblPlatform.Visible = true;
                    strBrandIds += node.Value.Replace("'", "''") + ",";
                    i = i + 1;
                    lblPlatform.Text = i + " Selected";
                    strItemNames += node.Text + ",";


                    lblPlatform.ToolTip = strItemNames.TrimEnd(',');
                }

            }
            if (strBrandIds.Length > 0)
            {
                strBrandIds = strBrandIds.Substring(0, strBrandIds.Length - 1);
            }

            // An empty strDistributorTypeId, meaning the prompt is selected, is passed as ''.
            // Argument order must match the positions used in Page_Load.
            execStmtForCustomerSegment = "exec pr_DashboardCustomerSegmentAnalysis " + "'" +  strUserId + "','" + strOutletIds + "','" + strBrandIds + "'" + ",'CUSTOMERSEGMENT'" + ",'" + strDistributorTypeId + "'" + ",'" + strYear + "','" + strUOM + "','" + strItemGroupIds + "'";
            string execStmtForYTD = "exec prDashboardYTDSalesAnalysis " + " '" +  strUserId + "','" + strOutletIds + "','" + strBrandIds + "'," + "'" + strDistributorTypeId + "'" + ",'" + strYear + "','" + strItemGroupIds + "'";

            // The procedures run again on every Go click, and both Session caches are replaced
            // with the new results.
            GenerateReports(execStmtForCustomerSegment, execStmtForYTD);


        }

        catch (Exception ex)
        {
            export.WriteToLog("DashboardOutletSegment: btnGo_Click()", (ex.InnerException ?? ex).Message);
        }
    }


    /// <summary>
    /// Resets the filters and empties both caches, so the tab buttons show "Data not found" until
    /// Go runs again. The distributor list is not rebound; it keeps whatever list the last type
    /// change produced, with no items selected.
    /// </summary>
    protected void btnClear_Click(object sender, EventArgs e)
    {
        lstDistributor.ClearSelection();
        LisItemGroup.ClearSelection();
        lstBrand.ClearSelection();

        ddlDistributorType.SelectedIndex = 0;
        dgDashboardOutletSegment.DataSource = null;
        dgDashboardOutletSegment.DataBind();

        gvGraph.DataSource = null;
        gvGraph.DataBind();

        Session["dsCustomerAnalysis"] = null;
        Session["dsYTDSalesAnalysis"] = null;



        ddlYear.SelectedIndex = 0;
        lblMessage.Text = String.Empty;
        lblDistCount.Style.Add("visibility", "visible");
        lblDistCount.Text = "";
        lblOutlet.Text = String.Empty;
        lblOutletSeg.Text = "No Selection";
        lblProductLine.Text = String.Empty;
        lblPlatform.Text = String.Empty;
        ddlYear.SelectedIndex = 0;
        ddlUnit.SelectedIndex = 0;
        // After index 0 is set above, -1 clears the selection on the type drop-down.
        ddlDistributorType.SelectedIndex = -1;

        lblShowSelectedItem.Visible = false;
        lblOutlet.ToolTip = String.Empty;
        lblProductLine.ToolTip = String.Empty;
        lblPlatform.ToolTip = String.Empty;

        DivExcel.Visible = false;
        // The Excel area is hidden, but the count area stays visible with empty text.
        divDisCount.Visible = true;

    }

    /// <summary>
    /// Pages the pie view's grid using the cached result and redraws the chart, which would
    /// otherwise be missing from the postback. In view "1" only the page index changes and nothing
    /// is rebound.
    /// </summary>
    protected void gvData_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        gvGraph.PageIndex = e.NewPageIndex;
        DataTable dsSplitQuery = new DataTable();
        DataSet dsPurchaseDetails = new DataSet();
        string reportId = dashboardOutletSegmentId.Value;

        string jsonResultForCustomerSegment = string.Empty;
        if (reportId == "0" && Session["dsCustomerAnalysis"] != null)
        {
            dsPurchaseDetails = (DataSet)Session["dsCustomerAnalysis"];
            jsonResultForCustomerSegment = ConvertTableToJSON(dsPurchaseDetails.Tables[1]);
            this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "1",
                         "<script language='javascript'>$(document).ready(function() {" +
                         "loadPieGraph('" + jsonResultForCustomerSegment + "','divGraph');});</script>");
            // The whole DataSet is bound, so the grid shows Tables[0], the same table the other
            // handlers bind.
            gvGraph.DataSource = dsPurchaseDetails;
            gvGraph.DataBind();
        }

    }

    /// <summary>
    /// Turns the first two columns into a JSON array of name/y objects, with y emitted as a string.
    /// Rows (A,10),(B,5) give [{"name": "A","y":"10"},{"name": "B","y":"5"}], and zero rows give
    /// "". The table must have at least two columns. Renaming happens in place on the passed table,
    /// including tables held in Session.
    /// </summary>
    private string ConvertTableToJSON(DataTable dt)
    {
        dt.Columns[0].ColumnName = "name";
        dt.Columns[1].ColumnName = "y";
        string jsonResult = string.Empty;
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            jsonResult = jsonResult + "{\"name\": \"" + dt.Rows[i]["name"]
                                            + "\",\"y\":\"" + dt.Rows[i]["y"]
                                            + "\"},";
        }
        if (!string.IsNullOrEmpty(jsonResult))
        {
            // Removes the comma after the last object before the array is wrapped in brackets.
            jsonResult = jsonResult.Substring(0, jsonResult.Length - 1);

        }
        if (!string.IsNullOrEmpty(jsonResult))
        {
            jsonResult = "[" + jsonResult + "]";
        }
        return jsonResult;
    }

    /// <summary>
    /// Runs the customer-segment procedure, then the YTD procedure, on one connection and caches
    /// both results in Session. Only the view named by the hidden field is rendered. If the first
    /// call throws, the YTD call is skipped and its Session entry keeps the previous result.
    /// </summary>
    private void GenerateReports(string exeStmtForCustomerSegment, string execStmtForYTD)
    {
        OdbcConnection sqlConn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        DataSet dsForCustomerSegmentAnalysis = new DataSet();
        DataSet dsForYTDSalesAnalysis = new DataSet();

        string jsonResultForCustomerSegment = string.Empty;
        lblMessage.Style.Add("visibility", "hidden");
        lblMessage.Text = String.Empty;

        try
        {
            OdbcDataAdapter da;
            string reportId = dashboardOutletSegmentId.Value;
            da = new OdbcDataAdapter(exeStmtForCustomerSegment, sqlConn);
            // A timeout of 0 means the command waits with no limit for the procedure to finish.
            da.SelectCommand.CommandTimeout = 0;
            // Fill opens the closed connection itself and closes it again when done.
            da.Fill(dsForCustomerSegmentAnalysis);

            divGraph.Style.Add("display", "block");
            divTable.Style.Add("display", "none");


            // The result is cached before any checks, so even an empty result replaces the old
            // one.
            Session["dsCustomerAnalysis"] = dsForCustomerSegmentAnalysis;

            // Requires the procedure to return at least two result sets. Tables[2], holding the
            // distributor count, is read only when Tables[1] has rows.
            jsonResultForCustomerSegment = ConvertTableToJSON(dsForCustomerSegmentAnalysis.Tables[1]);

            if (reportId == "0")
            {
                if (dsForCustomerSegmentAnalysis == null || dsForCustomerSegmentAnalysis.Tables[1].Rows.Count == 0)
                {
                    lblMessage.Style.Add("visibility", "visible");
                    lblMessage.Text = "Data not found";
                    lblDistCount.Style.Add("visibility", "visible");
                    lblDistCount.Text = "";
                    gvGraph.DataSource = null;
                    gvGraph.DataBind();
                    // The Excel button is hidden when there is nothing to export and shown again
                    // once data exists.
                    btExcel.Visible = false;

                }
                else
                {
                    lblMessage.Style.Add("visibility", "hidden");
                    lblMessage.Text = String.Empty;
                    lblDistCount.Style.Add("visibility", "visible");
                    lblDistCount.Text = "Count of distributors: " + dsForCustomerSegmentAnalysis.Tables[2].Rows[0][0].ToString();
                    divOther.Style.Add("display", "block");
                    gvGraph.DataSource = dsForCustomerSegmentAnalysis.Tables[0];
                    gvGraph.DataBind();
                    btExcel.Visible = true;
                    this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "1",
                         "<script language='javascript'>$(document).ready(function() {" +
                         "loadPieGraph('" + jsonResultForCustomerSegment + "','divGraph');});</script>");
                }
            }
            // YTD runs even in the pie view, so btnYTDSalesAnalysis_Click can switch tabs from the
            // cache alone.
            dsForYTDSalesAnalysis = new DataSet();
            da = new OdbcDataAdapter(execStmtForYTD, sqlConn);
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(dsForYTDSalesAnalysis);
            Session["dsYTDSalesAnalysis"] = dsForYTDSalesAnalysis;

            if (reportId == "1")
            {
                // Expects Tables[0] to hold the rows and Tables[1] row 0 to hold the distributor
                // count.
                if (dsForYTDSalesAnalysis == null || dsForYTDSalesAnalysis.Tables[0].Rows.Count == 0)
                {
                    lblMessage.Style.Add("visibility", "visible");
                    lblMessage.Text = "Data not found";
                    lblDistCount.Style.Add("visibility", "visible");
                    lblDistCount.Text = "";
                    dgDashboardOutletSegment.DataSource = null;
                    dgDashboardOutletSegment.DataBind();
                }
                else
                {
                    divTable.Style.Add("display", "block");
                    lblDistCount.Style.Add("visibility", "visible");
                    lblDistCount.Text = "Count of distributors: " + dsForYTDSalesAnalysis.Tables[1].Rows[0][0].ToString();
                    dgDashboardOutletSegment.DataSource = dsForYTDSalesAnalysis;
                    dgDashboardOutletSegment.DataBind();
                }
            }

        }
        catch (Exception Ex)
        {
            if (sqlConn.State == ConnectionState.Open)
                sqlConn.Close();
            // The source text says btnGo_Click whichever caller, including Page_Load, reached this
            // method.
            export.WriteToLog("DashboardOutletSegment: btnGo_Click()", (Ex.InnerException ?? Ex).Message);
        }
        finally
        {
            if (sqlConn.State == System.Data.ConnectionState.Open) { sqlConn.Close(); }
        }
    }

    /// <summary>
    /// Writes Tables[0] of the active view's cached result as an HTML table to a file under the
    /// page's folder, optionally passes it to genClass.SaveAsExcel, and opens it in a new browser
    /// window. The hidden field must be "0" or "1" with a populated cache; otherwise reportDs stays
    /// null and the failure is logged.
    /// </summary>
    protected void btExcel_Click(object sender, EventArgs e)
    {
        string sFile;
        string strServerFolder = string.Empty;
        string filePDFName = string.Empty;
        string strFileName = string.Empty;
        DataSet reportDs = null;
        string jsonResult = string.Empty;

        try
        {

            strFileName = "xls";

            string reportId = dashboardOutletSegmentId.Value;
            if (reportId == "0")
            {
                reportDs = (DataSet)Session["dsCustomerAnalysis"];
                // Tables[1] is renamed in place, but the export below uses Tables[0], so the
                // export headers are unaffected.
                jsonResult = ConvertTableToJSON(reportDs.Tables[1]);
            }

            if (reportId == "1")
            {
                reportDs = (DataSet)Session["dsYTDSalesAnalysis"];
                // Copy keeps the rename inside ConvertTableToJSON away from the cached Tables[0],
                // whose column names become the export's header row.
                jsonResult = ConvertTableToJSON(reportDs.Tables[0].Copy());
            }


            this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "1",
            "<script language='javascript'>$(document).ready(function() {" +
            "loadPieGraph('" + jsonResult + "','divGraph');});</script>");


            // Parsing DateTime.Now's text drops the fractions of a second. The format uses a
            // three-letter month and a 12-hour clock ("hh"), and the name is prefixed with the
            // session's UserName and ends in ".xls".
            sFile = (string)Session["UserName"] + "_DashboardCustomerSegmentAnalysis_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strFileName;

            string strFilePathName = string.Empty;


            strFilePathName = string.Empty;

            // MapPath resolves the bare file name against the current page's folder. The
            // window.open below uses the same relative name, so the browser fetches that same
            // file.
            strFilePathName = Server.MapPath(sFile);

            if (File.Exists(strFilePathName))
            {
                File.Delete(strFilePathName);
            }

            StringWriter strWtr = new StringWriter();
            HtmlTextWriter htmlWtr = new HtmlTextWriter(strWtr);
            IsHeader = true;

            StreamWriter sw;
            string strValue = ConvertDataTableToHTML(reportDs.Tables[0]);

            // Any file with this name was deleted above, so AppendText starts a new file rather
            // than adding to an old one.
            sw = File.AppendText(strFilePathName);
            sw.WriteLine(strValue);
            sw.Close();
            // Throws if Session["IsExcel"] is missing or not "true"/"false"; the catch then logs
            // it, and no window is opened.
            bool isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
            if (isExcel)
            {
                genClass.SaveAsExcel(strFilePathName);
            }

            string strScript = "<script language=JavaScript>" + "window.open('" + sFile + "','DashboardOutlateSegment','width=1010,height=710,top=0,left=0" + ",toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes," + "status=yes'" + ");</script>";

            // The guard registers the window-opening script at most once per request.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(GetType(), "clientScript", strScript);
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("DashboardStockAndSales: btnExcel_Click()", (ex.InnerException ?? ex).Message);
        }
    }

    /// <summary>
    /// Builds a bordered HTML table whose styled header row uses the column names, followed by one
    /// row per data row. Each cell is the value's ToString, so DBNull shows as an empty cell.
    /// </summary>
    public string ConvertDataTableToHTML(DataTable dt)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
        //headers.
        sb.Append("<tr>");

        for (int i = 0; i < dt.Columns.Count; i++)
        {

            sb.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + dt.Columns[i].ColumnName + "</td>");
        }
        sb.Append("</tr>");
        //data rows.
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            sb.Append("<tr>");
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                sb.Append("<td>" + dt.Rows[i][j].ToString() + "</td>");
            }
            sb.Append("</tr>");
        }
        sb.Append("</table>");

        return sb.ToString();
    }


}
