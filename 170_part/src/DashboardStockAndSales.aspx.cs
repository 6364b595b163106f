/*
 * Drives a stock-and-sales dashboard page. Filter controls are filled from the database, and each
 * search runs the pr_DashboardSnS procedure four times: grouped by distributor, brand, item group
 * and customer segment. Every result is kept in Session, so the four view buttons, the grid
 * pagers, the distributor-type filter and the export only read Session and rebind instead of
 * querying again. The hidden field dashboardStockAndSalesId carries the active view across
 * postbacks (0 outlet-wise, 1 brand, 2 item group, 3 customer segment), and each handler uses it
 * to pick the Session entry and to re-register the pie-graph script, which is not kept between
 * requests. Page_Load sets the user id and user type on every request before any handler runs,
 * because query scoping and the procedure's first argument depend on them.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;
using System.Text;
using System.IO;

public partial class DashboardStockAndSales : System.Web.UI.Page
{
    /// <summary>
    /// Writes caught exception messages to the log; every catch block in this page goes through it.
    /// </summary>
    private Export export = new Export();
    /// <summary>
    /// Runs scalar lookups and list queries against the configured ODBC connection string; all
    /// settings, labels and filter lists come through it.
    /// </summary>
    private GenClass genClass = new GenClass();
    /// <summary>
    /// User id with single quotes doubled, set in Page_Load on every request and spliced into each
    /// query and procedure call as a quoted literal.
    /// </summary>
    private string strUserId = string.Empty;
    private string strLabelName = string.Empty;
    /// <summary>
    /// Shared by fillCombo, Page_Load, the distributor-type handler and GenerateReports; each
    /// builds its query from scratch before use, so no call relies on an earlier value.
    /// </summary>
    private string strSqlQuery = string.Empty;
    /// <summary>
    /// Raw text of the AllowUOMForDistributorUserType setting, placed as is inside an SQL IN list,
    /// so it has to be a comma-separated list of UOM ids.
    /// </summary>
    private string strUOMIds = string.Empty;
    /// <summary>
    /// Type code from UserMaster. "3" limits lists to distributors whose Userid is the user, and
    /// "7" and "8" limit them to distributors linked to the user in DISTRIBUTORDIVISIONSALESMAN;
    /// any other code sees every distributor.
    /// </summary>
    private string strUserType = string.Empty;
    /// <summary>
    /// Working copies used by the view buttons, refilled from Session on each click.
    /// </summary>
    private DataSet dsData = new DataSet();
    private DataTable dtData = new DataTable();
    private bool IsHeader;

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Runs before the postback check so that event handlers, which run after Page_Load on
            // a postback, find the user id and type set; page fields start empty on every request.
            // A missing UserId session entry throws here and is only logged.
            strUserId = Session["UserId"].ToString().Replace("'", "''");
            strSqlQuery = "Select Type from UserMaster where id='" + strUserId + "'";
            strUserType = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
            if (!Page.IsPostBack)
            {
                // To pass the color code of SNS Graph color code
                strSqlQuery = "select Name from settings where Id='PieGraphColorCode'";
                // Read and stored only on the first load; postbacks keep the Session value.
                string strgraphColor = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
                Session["PieGraphColorCode"] = strgraphColor.Trim();

                // Lists must be bound before their selected values are read. ddlYear then selects
                // its first item, which is the latest Fyear because the query sorts descending,
                // while LisItemGroup has no selection yet.
                fillCombo();

                string strYearId = ddlYear.SelectedValue;
                string strItemGroup = LisItemGroup.SelectedValue.ToString();
                string strFilter;



                // Default argument list in the same seven positions btnGo_Click builds: year, unit
                // (null), item groups, the @GroupBy and @Filter placeholders that GenerateReports
                // replaces per grouping, distributors (null) and distributor type (empty). For
                // year FY1 and no item group picked it reads
                // 'FY1',null,'','@GroupBy','@Filter',null,''.
                strFilter = "'" + strYearId + "'," + "null" + ",'" + strItemGroup + "','@GroupBy','@Filter'," + "null" + ",''";

                // GenerateReports reads the hidden view id before the next lines set it to "0", so
                // the view it binds here follows the field's initial value.
                GenerateReports(strFilter);

                // Marks outlet-wise as the active view for the handlers that read the hidden field
                // on later postbacks.
                dashboardStockAndSalesId.Value = "0";
                lstDisplay.Style.Add("visibility", "visible");
                divDisCount.Visible = true;
                DivExcel.Visible = true;
                lblMessage.Text = string.Empty;
            }
        }
        catch (System.Exception ex)
        {
            export.WriteToLog("DashboardStockAndSales: Page_Load()", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
        }
    }

    /// <summary>
    /// Fills the filter lists in order: distributor, year, unit, item group and distributor type.
    /// It applies the same user-type scoping as ddlDistributorType_OnSelectedIndexChanged, and
    /// keeps the labels read from reportcontrolmaster in ViewState or in the distributor-type
    /// placeholder text.
    /// </summary>
    private void fillCombo()
    {

        DataSet myDS = new DataSet();

        strSqlQuery = "select controlname from reportcontrolmaster where controlid='Distributor'";
        strLabelName = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
        ViewState["lblDistributor"] = strLabelName;
        strSqlQuery = "select  controlname from reportcontrolmaster where controlid = 'ITEMGROUP'";
        strLabelName = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);
        ViewState["LisItemGroup"] = strLabelName;

        // The join keeps only distributors that also have a DistributorDivisionVerification row;
        // distinct removes the repeats the join yields when a distributor has several such rows.
        strSqlQuery = "select distinct cast(PDistributor.DistributorId as int) as DistributorId,Distributor from PDistributor,DistributorDivisionVerification where DistributorDivisionVerification.DistributorId=PDistributor.DistributorId";
        // Same user-type scoping as in the distributor-type handler; the two must stay in step, or
        // the list will change once a type is picked.
        if (strUserType == "3")
        {
            strSqlQuery = strSqlQuery + " and PDistributor.Userid = '" + strUserId + "'";
        }
        else if (strUserType == "7")
        {
            strSqlQuery = strSqlQuery + " and PDistributor.distributorid in (select distributorid from DISTRIBUTORDIVISIONSALESMAN where userid= '" + strUserId + "')";
        }
        else if (strUserType == "8")
        {
            strSqlQuery = strSqlQuery + " and PDistributor.distributorid in (select distributorid from DISTRIBUTORDIVISIONSALESMAN where userid= '" + strUserId + "')";
        }
        strSqlQuery += " order by Distributor";
        // The column aliases DistributorId and Distributor in the query must match the value and
        // text fields set below.
        myDS = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Distributor", strSqlQuery);
        lstDistributor.DataSource = myDS;
        lstDistributor.DataTextField = "Distributor";
        lstDistributor.DataValueField = "DistributorId";
        lstDistributor.DataBind();



        // Only years with dates up to today are listed; descending order makes the newest year the
        // default pick.
        strSqlQuery = "select distinct Fyear as FyearId,Fyear from Pdate where Date <= getdate() order by Fyear desc";
        myDS = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "FYear", strSqlQuery);
        ddlYear.DataSource = myDS;
        ddlYear.DataTextField = "Fyear";
        ddlYear.DataValueField = "FyearId";
        ddlYear.DataBind();

        strSqlQuery = "select name from settings where id='AllowUOMForDistributorUserType'";
        strUOMIds = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);

        strSqlQuery = "select UOMKey as Id,UOMDescription as Name from UOMMaster where IsQuantity=1";
        // Only types 7 and 3 are narrowed by the setting; type 8 sees every quantity unit even
        // though it shares the distributor scoping of type 7.
        if (strUserType == "7" || strUserType == "3")
        {
            strSqlQuery = strSqlQuery + " and Id in(" + strUOMIds + ")";
        }
        myDS = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "UOMDescription", strSqlQuery);
        ddlUnit.DataSource = myDS;
        ddlUnit.DataTextField = "Name";
        ddlUnit.DataValueField = "Id";
        ddlUnit.DataBind();


        // The cast to int makes each item value a plain integer, which btnGo_Click joins with
        // commas into one argument.
        strSqlQuery = "select distinct cast(ITEMGROUPID as int) as Id,ITEMGROUP as Name from PItem";
        myDS = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "ItemGroup", strSqlQuery);
        LisItemGroup.DataSource = myDS;
        LisItemGroup.DataTextField = "Name";
        LisItemGroup.DataValueField = "Id";
        LisItemGroup.DataBind();

        // Label used below for the placeholder text of the distributor-type list; btnGo_Click
        // compares against that text.
        strSqlQuery = "select controlname from reportcontrolmaster where controlid='DISTRIBUTORTYPE'";
        strLabelName = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);

        strSqlQuery = "Select distinct DistributorTypeId as Id,DistributorType as Name from PDistributor where DistributorTypeId is not null";
        if (strUserType == "3")
        {
            strSqlQuery = strSqlQuery + " and PDistributor.Userid = '" + strUserId + "'";
        }
        else if (strUserType == "7")
        {
            strSqlQuery = strSqlQuery + " and PDistributor.distributorid in (select distributorid from DISTRIBUTORDIVISIONSALESMAN where userid= '" + strUserId + "')";
        }
        else if (strUserType == "8")
        {
            strSqlQuery = strSqlQuery + " and PDistributor.distributorid in (select distributorid from DISTRIBUTORDIVISIONSALESMAN where userid= '" + strUserId + "')";
        }

        myDS = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "DistributorType", strSqlQuery);

        ddlDistributorType.DataSource = myDS;
        ddlDistributorType.DataTextField = "Name";
        ddlDistributorType.DataValueField = "Id";
        ddlDistributorType.DataBind();
        // The placeholder at index 0 is how handlers tell that no type is chosen: they test
        // SelectedIndex > 0, not the value. Its value equals its text because only text is passed.
        ddlDistributorType.Items.Insert(0, "Select " + strLabelName);
        ddlDistributorType.SelectedValue = "0";
    }

    /// <summary>
    /// Shows the outlet-wise grid from the Session table stored by GenerateReports, without a new
    /// query. Its count line is the number of rows in that table, while GenerateReports shows the
    /// count from the third result table.
    /// </summary>
    protected void btnOutletWiseSNS_Click(object sender, EventArgs e)
    {
        divDashboardStockAndSales.Style.Add("display", "block");
        divOutletWise.Style.Add("display", "block");
        dgDashboardSnSDistributor.Style.Add("display", "none");

        // Records view 0 so that paging and export on later postbacks read the distributor data.
        dashboardStockAndSalesId.Value = "0";
        gvOutletwise.PageIndex = 0;
        gvOutletwise.Style.Add("display", "inline-table");
        // Null when GenerateReports has not stored the table in this session; the check below
        // covers that.
        dtData = (DataTable)Session["dtDashboardSnsDistributor"];

        lblMessage.Style.Add("visibility", "hidden");
        lblMessage.Text = string.Empty;
        lblDistCount.Style.Add("visibility", "visible");
        lblDistCount.Text = string.Empty;

        if (dtData == null || dtData.Rows.Count == 0)
        {
            lblMessage.Style.Add("visibility", "visible");
            lblMessage.Text = "Data not found";
            gvOutletwise.DataSource = null;
            gvOutletwise.DataBind();

            return;
        }

        lblDistCount.Style.Add("visibility", "visible");
        lblDistCount.Text = "Count of distributors: " + dtData.Rows.Count;
        gvOutletwise.DataSource = dtData;
        gvOutletwise.DataBind();
    }

    /// <summary>
    /// Shows the brand view from Session. Procedure results are read by position: Tables[0] feeds
    /// the grid, Tables[1] the pie graph, and Rows[0][0] of Tables[2] the distributor count, so the
    /// result order must stay as it is.
    /// </summary>
    protected void btnPlatformWiseAnalysis_Click(object sender, EventArgs e)
    {
        divDashboardStockAndSales.Style.Add("display", "block");
        divOutletWise.Style.Add("display", "none");
        divOther.Style.Add("display", "block");
        dgDashboardSnSDistributor.Style.Add("display", "inline-table");

        dashboardStockAndSalesId.Value = "1";
        dgDashboardSnSDistributor.PageIndex = 0;
        // The first table is taken only when the DataSet exists, since a missing Session entry
        // gives null.
        dsData = (DataSet)Session["dsDashboardSnsBrand"];
        dtData = dsData != null ? dsData.Tables[0] : null;

        lblMessage.Style.Add("visibility", "hidden");
        lblMessage.Text = string.Empty;
        lblDistCount.Style.Add("visibility", "visible");
        lblDistCount.Text = string.Empty;

        // Emptiness is judged on the graph table, not on the grid table. dsData is tested first,
        // so a missing Session entry never reaches Tables[1].
        if (dsData == null || dsData.Tables[1].Rows.Count == 0)
        {
            lblMessage.Style.Add("visibility", "visible");
            lblMessage.Text = "Data not found";
            dgDashboardSnSDistributor.DataSource = null;
            dgDashboardSnSDistributor.DataBind();

            return;
        }

        lblDistCount.Style.Add("visibility", "visible");
        lblDistCount.Text = "Count of distributors: " + dsData.Tables[2].Rows[0][0].ToString();
        dgDashboardSnSDistributor.DataSource = dtData;
        dgDashboardSnSDistributor.DataBind();
        // The graph script is registered on every postback that shows this view, because client
        // script blocks are not kept between requests.
        string graphData = ConvertTableToJSON(dsData.Tables[1]);
        Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "Brand", "<script language='javascript'>$(document).ready(function() {loadPieGraph('" + graphData + "','divGraphForBrand');});</script>");

    }

    /// <summary>
    /// Same steps as the brand view, but for the item-group results, which GenerateReports fetches
    /// with the brand filter from settings. It draws into the same divGraphForBrand element under
    /// the same script key.
    /// </summary>
    protected void btnProductLineAnalysis_Click(object sender, EventArgs e)
    {
        divDashboardStockAndSales.Style.Add("display", "block");
        divOutletWise.Style.Add("display", "none");
        divOther.Style.Add("display", "block");
        dgDashboardSnSDistributor.Style.Add("display", "inline-table");

        dashboardStockAndSalesId.Value = "2";
        dgDashboardSnSDistributor.PageIndex = 0;
        dsData = (DataSet)Session["dsDashboardSnsItemGroup"];
        dtData = dsData != null ? dsData.Tables[0] : null;

        lblMessage.Style.Add("visibility", "hidden");
        lblMessage.Text = string.Empty;
        lblDistCount.Style.Add("visibility", "visible");
        lblDistCount.Text = string.Empty;

        if (dsData == null || dsData.Tables[1].Rows.Count == 0)
        {
            lblMessage.Style.Add("visibility", "visible");
            lblMessage.Text = "Data not found";
            dgDashboardSnSDistributor.DataSource = null;
            dgDashboardSnSDistributor.DataBind();

            return;
        }

        lblDistCount.Style.Add("visibility", "visible");
        lblDistCount.Text = "Count of distributors: " + dsData.Tables[2].Rows[0][0].ToString();
        dgDashboardSnSDistributor.DataSource = dtData;
        dgDashboardSnSDistributor.DataBind();
        string graphData = ConvertTableToJSON(dsData.Tables[1]);
        Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "Brand", "<script language='javascript'>$(document).ready(function() {loadPieGraph('" + graphData + "','divGraphForBrand');});</script>");

    }

    /// <summary>
    /// Same steps for the customer-segment results, view 3.
    /// </summary>
    protected void btnEndCustomerSegmentWiseAnalysis_Click(object sender, EventArgs e)
    {
        divDashboardStockAndSales.Style.Add("display", "block");
        divOutletWise.Style.Add("display", "none");
        divOther.Style.Add("display", "block");
        dgDashboardSnSDistributor.Style.Add("display", "inline-table");

        dashboardStockAndSalesId.Value = "3";
        dgDashboardSnSDistributor.PageIndex = 0;
        dsData = (DataSet)Session["dsDashboardSnsCustomerSegment"];
        dtData = dsData != null ? dsData.Tables[0] : null;

        lblMessage.Style.Add("visibility", "hidden");
        lblMessage.Text = string.Empty;
        lblDistCount.Style.Add("visibility", "visible");
        lblDistCount.Text = string.Empty;

        if (dsData == null || dsData.Tables[1].Rows.Count == 0)
        {
            lblMessage.Style.Add("visibility", "visible");
            lblMessage.Text = "Data not found";
            dgDashboardSnSDistributor.DataSource = null;
            dgDashboardSnSDistributor.DataBind();

            return;
        }


        lblDistCount.Style.Add("visibility", "visible");
        lblDistCount.Text = "Count of distributors: " + dsData.Tables[2].Rows[0][0].ToString();
        dgDashboardSnSDistributor.DataSource = dtData;
        dgDashboardSnSDistributor.DataBind();
        string graphData = ConvertTableToJSON(dsData.Tables[1]);
        Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "Brand", "<script language='javascript'>$(document).ready(function() {loadPieGraph('" + graphData + "','divGraphForBrand');});</script>");
    }

    /// <summary>
    /// Reloads the distributor list for the chosen type with the same user scoping as fillCombo.
    /// Rebinding replaces the list items, so earlier distributor picks are dropped. The report data
    /// is not queried again; only the active view's graph is re-registered.
    /// </summary>
    protected void ddlDistributorType_OnSelectedIndexChanged(object sender, EventArgs e)
    {
        DataSet myDS = new DataSet();
        strSqlQuery = "select distinct cast(PDistributor.DistributorId as int) as DistributorId,Distributor from PDistributor,DistributorDivisionVerification where DistributorDivisionVerification.DistributorId=PDistributor.DistributorId";

        // Index 0 is the placeholder, so no type filter is added for it.
        if (ddlDistributorType.SelectedIndex > 0)
        {
            strSqlQuery = strSqlQuery + " and DistributorTypeId='" + ddlDistributorType.SelectedValue.Replace("'", "''") + "'";
        }

        if (strUserType == "3")
        {
            strSqlQuery = strSqlQuery + " and PDistributor.Userid = '" + strUserId + "'";
        }
        else if (strUserType == "7")
        {
            strSqlQuery = strSqlQuery + " and PDistributor.distributorid in (select distributorid from DISTRIBUTORDIVISIONSALESMAN where userid= '" + strUserId + "')";
        }
        else if (strUserType == "8")
        {
            strSqlQuery = strSqlQuery + " and PDistributor.distributorid in (select distributorid from DISTRIBUTORDIVISIONSALESMAN where userid= '" + strUserId + "')";
        }
        strSqlQuery += " order by Distributor";



        myDS = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Distributor", strSqlQuery);
        lstDistributor.DataSource = myDS;
        lstDistributor.DataTextField = "Distributor";
        lstDistributor.DataValueField = "DistributorId";
        lstDistributor.DataBind();

        // This postback would otherwise render the page without the pie graph, so the active
        // view's graph script is registered again from Session. View 0 has no graph.
        string strDistId = dashboardStockAndSalesId.Value;
        DataSet dsDafaultSnsItemGroup = new DataSet();
        string strtableToJson = string.Empty;

        if (strDistId == "1" && Session["dsDashboardSnsBrand"] != null)
        {
            dsDafaultSnsItemGroup = (DataSet)Session["dsDashboardSnsBrand"];
            strtableToJson = ConvertTableToJSON(dsDafaultSnsItemGroup.Tables[1]);
            Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "Brand", "<script language='javascript'>$(document).ready(function() {loadPieGraph('" + strtableToJson + "','divGraphForBrand');});</script>");
        }
        if (strDistId == "2" && Session["dsDashboardSnsItemGroup"] != null)
        {
            dsDafaultSnsItemGroup = (DataSet)Session["dsDashboardSnsItemGroup"];
            strtableToJson = ConvertTableToJSON(dsDafaultSnsItemGroup.Tables[1]);
            Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "Brand", "<script language='javascript'>$(document).ready(function() {loadPieGraph('" + strtableToJson + "','divGraphForBrand');});</script>");
        }
        if (strDistId == "3" && Session["dsDashboardSnsCustomerSegment"] != null)
        {
            dsDafaultSnsItemGroup = (DataSet)Session["dsDashboardSnsCustomerSegment"];
            strtableToJson = ConvertTableToJSON(dsDafaultSnsItemGroup.Tables[1]);
            Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "Brand", "<script language='javascript'>$(document).ready(function() {loadPieGraph('" + strtableToJson + "','divGraphForBrand');});</script>");
        }


    }

    protected void btnGo_Click(object sender, EventArgs e)
    {
        lstDisplay.Style.Add("visibility", "visible");

        OdbcConnection myConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        DataSet myDS = new DataSet();
        DataSet dsDashboardSnsDistributor = new DataSet();
        DataSet dsDashboardSnsBrand = new DataSet();
        DataSet dsDashboardSnsItemGroup = new DataSet();
        DataSet dsDashboardSnsCustomerSegment = new DataSet();
        string strDistributorType = string.Empty;
        string strYear = string.Empty;
        string strUOM = string.Empty;
        string strDistributorId = string.Empty;
        string strItemGroup = string.Empty;
        string strSqlQuery = string.Empty;
        string result = string.Empty;
        string returnPath = String.Empty;


        string strYearId = string.Empty;
        string strUomId = string.Empty;
        string strItemGroupId = string.Empty;
        string strDisId = string.Empty;
        string strDistTypeId = string.Empty;

        int n = 0;
        string str = string.Empty;

        string strYearText = string.Empty;
        string strUomText = string.Empty;
        string strProduct = string.Empty;
        string strOutlet = string.Empty;
        string strOutletSegment = string.Empty;

        // Both grids restart at the first page because their data is being replaced.
        dgDashboardSnSDistributor.PageIndex = 0;
        gvOutletwise.PageIndex = 0;

        lblShowSelectedItem.Visible = true;
        DivExcel.Visible = true;
        lblDistCount.Text = string.Empty;
        divDisCount.Visible = true;

        lblYear.Text = ddlYear.SelectedItem.Text;
        lblUom.Text = ddlUnit.SelectedItem.Text;


        // The placeholder text is "Select " plus the label from reportcontrolmaster, so this hides
        // the segment labels only while that label is OUTLETSEGMENT and no type is picked.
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
            // strUomId collects the whole argument list, year first; each piece ends with a comma
            // except the last two, which are added with their own separators.
            strYear = ddlYear.SelectedValue.ToString().Replace("'", "''");
            if (!string.IsNullOrEmpty(strYear))
            {
                strUomId = "'" + strYear + "',";
            }


            strUOM = ddlUnit.SelectedValue.ToString().Replace("'", "''");

            // An empty unit becomes SQL null rather than an empty quoted string.
            if (!string.IsNullOrEmpty(strUOM))
            {
                strUomId = strUomId + "'" + strUOM + "',";
            }
            else
            {
                strUomId = strUomId + "null,";
            }
            if (LisItemGroup.SelectedItem == null)
            {
                lblT_ProductLine.Visible = false;
                lblProductLine.Visible = false;

            }


            // n and str count and list the picked items for the label and its tooltip; they are
            // reset after this loop so that the distributor loop can reuse them.
            foreach (ListItem l in LisItemGroup.Items)
            {
                if (l.Selected == true)
                {
                    lblT_ProductLine.Visible = true;
                    lblProductLine.Visible = true;

                    strItemGroup = strItemGroup + l.Value.Replace("'", "''") + ",";
                    n = n + 1;
                    lblProductLine.Text = n.ToString() + " Selected";
                    str = str + l.Text + ",";
                    lblProductLine.ToolTip = str.TrimEnd(',');
                }

            }
            n = 0;
            str = string.Empty;
            if (strItemGroup.Length > 0)
            {
                // Drops the trailing comma: "5,7," becomes "5,7", passed as '5,7'.
                strItemGroup = strItemGroup.Substring(0, strItemGroup.Length - 1);
                strUomId = strUomId + "'" + strItemGroup + "',";
            }
            else
            {
                strUomId = strUomId + "null,";
            }
            // Placeholders that GenerateReports swaps for the grouping name and the filter on each
            // of its four calls.
            strUomId = strUomId + "'@GroupBy','@Filter',";

            lblOutlet.Text = "No Selection";


            // SelectedItem is null when nothing is picked, which hides the outlet labels.
            if (lstDistributor.SelectedItem == null)
            {
                lblT_Outlet.Visible = false;
                lblOutlet.Visible = false;
            }

            foreach (ListItem l in lstDistributor.Items)
            {
                if (l.Selected == true)
                {
                    lblT_Outlet.Visible = true;
                    lblOutlet.Visible = true;
                    strDistributorId = strDistributorId + l.Value.Replace("'", "''") + ",";
                    n = n + 1;
                    lblOutlet.Text = n.ToString() + " Selected";
                    str = str + l.Text + ",";
                    lblOutlet.ToolTip = str.TrimEnd(',');
                }

            }
            if (strDistributorId.Length > 0)
            {
                strDistributorId = strDistributorId.Substring(0, strDistributorId.Length - 1);
                strUomId = strUomId + "'" + strDistributorId + "'";
            }
            else
            {
                strUomId = strUomId + "null";
            }

            // With the placeholder selected, the type stays empty and is passed as ''.
            if (ddlDistributorType.SelectedIndex > 0)
            {
                strDistributorType = ddlDistributorType.SelectedValue.ToString().Replace("'", "''");
            }

            strUomId = strUomId + ",'" + strDistributorType + "'";

            // The view bound after the query is whichever the hidden field holds, so the user
            // stays on the current tab.
            GenerateReports(strUomId);

        }
        catch (System.Exception ex)
        {
            if (myConnection.State == ConnectionState.Open)
            {
                myConnection.Close();
            }
            export.WriteToLog("DashboardStockAndSales: btnGo_Click()", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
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
    /// Resets the filters, grids and summary labels. The distributor list keeps whatever type
    /// filter was last applied, and Session still holds the last results, so the view buttons can
    /// show them again.
    /// </summary>
    protected void btnClear_Click(object sender, EventArgs e)
    {
        lstDistributor.ClearSelection();
        LisItemGroup.ClearSelection();
        ddlYear.SelectedIndex = 0;
        ddlUnit.SelectedIndex = 0;
        dgDashboardSnSDistributor.DataSource = null;
        dgDashboardSnSDistributor.DataBind();
        lblMessage.Text = string.Empty;
        divGraphForBrand.InnerText = string.Empty;
        dashboardStockAndSalesId.Value = "0";
        gvOutletwise.DataSource = null;
        gvOutletwise.DataBind();
        lblDistCount.Text = string.Empty;
        lblOutlet.Text = string.Empty;
        lblOutletSeg.Text = "No Selection";
        lblProductLine.Text = string.Empty;
        ddlYear.SelectedIndex = 0;
        ddlUnit.SelectedIndex = 0;
        // -1 clears the selection, so the list renders with its first item, the placeholder,
        // selected.
        ddlDistributorType.SelectedIndex = -1;
        lblShowSelectedItem.Visible = false;
        lblOutlet.ToolTip = string.Empty;
        lblProductLine.ToolTip = string.Empty;
        DivExcel.Visible = false;
    }


    /// <summary>
    /// Exports the active view's grid table as an HTML table to a file named for the user and the
    /// current time, then opens that file in a new window. The graph script for views 1 to 3 is
    /// registered again because the export is a postback.
    /// </summary>
    protected void btExcel_Click(object sender, EventArgs e)
    {

        string str = string.Empty;
        string strWhereTitle = (string)ViewState["strWhereTitle"];
        string returnPath = string.Empty;
        string result = string.Empty;

        string attachment = string.Empty;
        string attOutNF = string.Empty;
        string attQtyNF = string.Empty;
        string fileName = string.Empty;

        DataSet dsDashboardSnsDistributor = null;

        try
        {
            fileName = "xls";

            string strDistId = dashboardStockAndSalesId.Value;
            string strtableToJson = string.Empty;
            // Picks the DataSet for the active view. If no Session entry matches, the null DataSet
            // makes the table access below throw, which the catch only logs.
            if (strDistId == "0" && Session["dsDashboardSnsDistributor"] != null)
            {
                dsDashboardSnsDistributor = (DataSet)Session["dsDashboardSnsDistributor"];

            }
            if (strDistId == "1" && Session["dsDashboardSnsBrand"] != null)
            {
                dsDashboardSnsDistributor = (DataSet)Session["dsDashboardSnsBrand"];
                strtableToJson = ConvertTableToJSON(dsDashboardSnsDistributor.Tables[1]);
                Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "Brand", "<script language='javascript'>$(document).ready(function() {loadPieGraph('" + strtableToJson + "','divGraphForBrand');});</script>");

            }
            if (strDistId == "2" && Session["dsDashboardSnsItemGroup"] != null)
            {
                dsDashboardSnsDistributor = (DataSet)Session["dsDashboardSnsItemGroup"];

                strtableToJson = ConvertTableToJSON(dsDashboardSnsDistributor.Tables[1]);
                Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "Brand", "<script language='javascript'>$(document).ready(function() {loadPieGraph('" + strtableToJson + "','divGraphForBrand');});</script>");
            }
            if (strDistId == "3" && Session["dsDashboardSnsCustomerSegment"] != null)
            {
                dsDashboardSnsDistributor = (DataSet)Session["dsDashboardSnsCustomerSegment"];

                strtableToJson = ConvertTableToJSON(dsDashboardSnsDistributor.Tables[1]);
                Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "Brand", "<script language='javascript'>$(document).ready(function() {loadPieGraph('" + strtableToJson + "','divGraphForBrand');});</script>");
            }

            // The name carries the time to the second, with a 12-hour hour. The path is resolved
            // relative to the page, so the file lands beside it and can be opened by the same
            // relative name below.
            attachment = Session["UserName"] + "_StockAndSales_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + fileName;

            result = string.Empty;
            result = Server.MapPath(attachment);
            // An older file with the same name is deleted first, because AppendText would
            // otherwise add to it.
            if (System.IO.File.Exists(result))
            {
                File.Delete(result);
            }

            StringWriter swt = new StringWriter();
            HtmlTextWriter hw = new HtmlTextWriter(swt); IsHeader = true;
            // Always exports Tables[0], the grid data, not the graph or count tables.
            string data = ConvertDataTableToHTML(dsDashboardSnsDistributor.Tables[0]);

            // AppendText creates the file when it does not exist, which after the delete above it
            // does not.
            StreamWriter sw = File.AppendText(result);
            sw.WriteLine(data);
            sw.Close();

            // The IsExcel entry must be in Session; a missing entry throws here after the file is
            // already written, and the catch only logs it.
            bool blnIsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());


            if (blnIsExcel == true)
            {
                genClass.SaveAsExcel(result);
            }

            returnPath = "<script language=JavaScript>window.open('" + attachment + "','DasBoardStockAndSales','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // Registered only once per request, under the key clientScript.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", returnPath);
        }
        catch (System.Exception ex)
        {
            export.WriteToLog("DashboardStockAndSales: btnExcel_Click()", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
        }
    }

    /// <summary>
    /// Turns a table with columns name and y into a JSON array of objects with both values as
    /// strings; a table without either column throws. Rows "A"/10 and "B"/5 give [{"name":
    /// "A","y":"10"},{"name": "B","y":"5"}]. The whole text is then encoded once more so it can sit
    /// inside the single-quoted JavaScript literal passed to loadPieGraph; an empty table gives [].
    /// </summary>
    private string ConvertTableToJSON(DataTable dt)
    {
        string returnResult = string.Empty;

        for (int i = 0; i < dt.Rows.Count; i++)
        {
            returnResult = returnResult + "{\"name\": \"" + HttpUtility.JavaScriptStringEncode(Convert.ToString(dt.Rows[i]["name"])) + "\",\"y\":\"" + HttpUtility.JavaScriptStringEncode(Convert.ToString(dt.Rows[i]["y"])) + "\"},";


        }
        if (returnResult != string.Empty)
        {
            // Removes the comma after the last object. It is skipped for an empty table, where
            // Substring with a negative length would throw.
            returnResult = returnResult.Substring(0, returnResult.Length - 1);
        }


        returnResult = "[" + returnResult + "]";
        return HttpUtility.JavaScriptStringEncode(returnResult);
    }

    /// <summary>
    /// The grid is bound by hand, so each page change rebinds it from Session for the active view;
    /// without this, the new page would show no rows. Views 1 to 3 also re-register their graph.
    /// </summary>
    protected void dgDashboardSnSDistributor_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        dgDashboardSnSDistributor.PageIndex = e.NewPageIndex;
        DataTable dsDashboardSnsDistributor = new DataTable();
        DataSet dsDashboardSnsBrand = new DataSet();
        DataSet dsDashboardSnsItemGroup = new DataSet();
        DataSet dsDashboardSnsCustomerSegment = new DataSet();

        string strDistId = dashboardStockAndSalesId.Value;
        string strtableToJson = string.Empty;

        // View 0 is normally shown in gvOutletwise, which has its own pager handler; this branch
        // binds the distributor table to this grid instead.
        if (strDistId == "0" && Session["dtDashboardSnsDistributor"] != null)
        {
            dsDashboardSnsDistributor = (DataTable)Session["dtDashboardSnsDistributor"];
            dgDashboardSnSDistributor.DataSource = dsDashboardSnsDistributor;
            dgDashboardSnSDistributor.DataBind();
        }
        if (strDistId == "1" && Session["dsDashboardSnsBrand"] != null)
        {
            dsDashboardSnsBrand = (DataSet)Session["dsDashboardSnsBrand"];
            dgDashboardSnSDistributor.DataSource = dsDashboardSnsBrand.Tables[0];
            dgDashboardSnSDistributor.DataBind();
            strtableToJson = ConvertTableToJSON(dsDashboardSnsBrand.Tables[1]);
            Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "Brand", "<script language='javascript'>$(document).ready(function() {loadPieGraph('" + strtableToJson + "','divGraphForBrand');});</script>");

        }
        if (strDistId == "2" && Session["dsDashboardSnsItemGroup"] != null)
        {
            dsDashboardSnsItemGroup = (DataSet)Session["dsDashboardSnsItemGroup"];
            dgDashboardSnSDistributor.DataSource = dsDashboardSnsItemGroup.Tables[0];
            dgDashboardSnSDistributor.DataBind();

            strtableToJson = ConvertTableToJSON(dsDashboardSnsItemGroup.Tables[1]);
            Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "Brand", "<script language='javascript'>$(document).ready(function() {loadPieGraph('" + strtableToJson + "','divGraphForBrand');});</script>");
        }
        if (strDistId == "3" && Session["dsDashboardSnsCustomerSegment"] != null)
        {
            dsDashboardSnsCustomerSegment = (DataSet)Session["dsDashboardSnsCustomerSegment"];
            dgDashboardSnSDistributor.DataSource = dsDashboardSnsCustomerSegment.Tables[0];
            dgDashboardSnSDistributor.DataBind();

            strtableToJson = ConvertTableToJSON(dsDashboardSnsCustomerSegment.Tables[1]);
            Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "Brand", "<script language='javascript'>$(document).ready(function() {loadPieGraph('" + strtableToJson + "','divGraphForBrand');});</script>");
        }

    }

    /// <summary>
    /// Rebinds the outlet grid from the stored distributor table on a page change; only view 0 is
    /// handled.
    /// </summary>
    protected void gvOutletwise_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        gvOutletwise.PageIndex = e.NewPageIndex;
        DataTable dsDashboardSnsDistributor = new DataTable();
        DataSet dsDashboardSnsBrand = new DataSet();
        string strDistId = dashboardStockAndSalesId.Value;
        string strtableToJson = string.Empty;

        if (strDistId == "0" && Session["dtDashboardSnsDistributor"] != null)
        {
            dsDashboardSnsDistributor = (DataTable)Session["dtDashboardSnsDistributor"];
            gvOutletwise.DataSource = dsDashboardSnsDistributor;
            gvOutletwise.DataBind();
        }

    }

    /// <summary>
    /// Registers all three graphs at once, each under its own script key and target element, so
    /// none of them is dropped as a repeated registration.
    /// </summary>
    private void DisplayPieGraph()
    {
        DataSet dsDafaultSnsItemGroup = new DataSet();
        string strtableToJson = string.Empty;
        if (Session["dsDashboardSnsCustomerSegment"] != null)
        {
            dsDafaultSnsItemGroup = (DataSet)Session["dsDashboardSnsCustomerSegment"];
            strtableToJson = ConvertTableToJSON(dsDafaultSnsItemGroup.Tables[1]);
            Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "CustomerSegment", "<script language='javascript'>$(document).ready(function() {loadPieGraph('" + strtableToJson + "','divGraphForCustSegment');});</script>");

        }

        if (Session["dsDashboardSnsBrand"] != null)
        {
            dsDafaultSnsItemGroup = (DataSet)Session["dsDashboardSnsBrand"];
            strtableToJson = ConvertTableToJSON(dsDafaultSnsItemGroup.Tables[1]);
            Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "Brand", "<script language='javascript'>$(document).ready(function() {loadPieGraph('" + strtableToJson + "','divGraphForBrand');});</script>");

        }
        if (Session["dsDashboardSnsItemGroup"] != null)
        {
            dsDafaultSnsItemGroup = (DataSet)Session["dsDashboardSnsItemGroup"];
            strtableToJson = ConvertTableToJSON(dsDafaultSnsItemGroup.Tables[1]);
            Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "Itemgroup", "<script language='javascript'>$(document).ready(function() {loadPieGraph('" + strtableToJson + "','divGraphForItemGroup');});</script>");

        }
    }

    private void GenerateReports(string executeStmt)
    {

        OdbcConnection myConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

        DataSet myDS = new DataSet();
        OdbcDataAdapter myCommand;

        DataSet dsDashboardSnsDistributor = new DataSet();
        DataSet dsDashboardSnsBrand = new DataSet();
        DataSet dsDashboardSnsItemGroup = new DataSet();
        DataSet dsDashboardSnsCustomerSegment = new DataSet();

        String result = String.Empty;
        string strBrandId = string.Empty;
        dgDashboardSnSDistributor.PageIndex = 0;
        lblMessage.Style.Add("visibility", "Hidden");
        lblMessage.Text = string.Empty;
        try
        {
            string strDistId = dashboardStockAndSalesId.Value;
            // Brand id from settings, used only as the item-group filter.
            strSqlQuery = "select Name from settings  where id='DashboardSnSBrandId'";
            strBrandId = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery);

            if (myConnection.State == ConnectionState.Open)
            {
                myConnection.Close();
            }
            myConnection.Open();

            // With the Go example, this becomes exec [pr_DashboardSnS]
            // 'u','FY1','2','5,7','Distributor','','10,12','',1, where u is the user id; the empty
            // @Filter turns into ''.
            result = "exec [pr_DashboardSnS] '" + strUserId + "'," + executeStmt.Replace("@GroupBy", "Distributor").Replace("@Filter", "") + ",1";
            myCommand = new OdbcDataAdapter(result, myConnection);
            // 0 removes the command time limit, so a slow procedure holds the request until it
            // finishes.
            myCommand.SelectCommand.CommandTimeout = 0;
            myCommand.Fill(myDS);
            Session["dsDashboardSnsDistributor"] = myDS;
            // The table is also stored on its own for the outlet button and the pagers, which read
            // it as a DataTable.
            Session["dtDashboardSnsDistributor"] = myDS.Tables[0];
            // Only the branch matching the hidden view id binds controls; the other groupings are
            // fetched and stored but not shown.
            if (strDistId == "0")
            {
                divOutletWise.Style.Add("display", "block");
                divOther.Style.Add("display", "none");
                if (myDS == null || myDS.Tables[0].Rows.Count == 0)
                {
                    lblMessage.Style.Add("visibility", "visible");
                    lblMessage.Text = "Data not found";
                    lblDistCount.Style.Add("visibility", "visible");
                    lblDistCount.Text = "";
                    gvOutletwise.DataSource = null;
                    gvOutletwise.DataBind();

                }
                else
                {
                    // The count comes from the third result set; a procedure that returns fewer
                    // sets makes this throw into the catch.
                    string distCount = myDS.Tables[2].Rows[0][0].ToString();
                    lblDistCount.Style.Add("visibility", "visible");
                    lblDistCount.Text = "Count of distributors: " + distCount;
                    gvOutletwise.DataSource = myDS.Tables[0];
                    gvOutletwise.DataBind();
                }


            }

            result = " exec [pr_DashboardSnS] '" + strUserId + "'," + executeStmt.Replace("@GroupBy", "Brand").Replace("@Filter", "") + ",1";
            myCommand = new OdbcDataAdapter(result, myConnection);
            myCommand.SelectCommand.CommandTimeout = 0;
            myCommand.Fill(dsDashboardSnsBrand);
            Session["dsDashboardSnsBrand"] = dsDashboardSnsBrand;

            if (strDistId == "1")
            {
                divOutletWise.Style.Add("display", "none");
                divOther.Style.Add("display", "block");
                if (dsDashboardSnsBrand.Tables[0] == null || dsDashboardSnsBrand.Tables[0].Rows.Count == 0 || dsDashboardSnsBrand.Tables[0].Rows.Count == 0)
                {
                    lblMessage.Style.Add("visibility", "visible");
                    lblMessage.Text = "Data not found";
                    lblDistCount.Style.Add("visibility", "visible");
                    lblDistCount.Text = "";
                    dgDashboardSnSDistributor.DataSource = null;
                    dgDashboardSnSDistributor.DataBind();
                }
                else
                {
                    string distCount = dsDashboardSnsBrand.Tables[2].Rows[0][0].ToString();
                    lblDistCount.Style.Add("visibility", "visible");
                    lblDistCount.Text = "Count of distributors: " + distCount;
                    dgDashboardSnSDistributor.DataSource = dsDashboardSnsBrand.Tables[0];
                    dgDashboardSnSDistributor.DataBind();
                    string graphData = ConvertTableToJSON(dsDashboardSnsBrand.Tables[1]);
                    Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "Brand", "<script language='javascript'>$(document).ready(function() {loadPieGraph('" + graphData + "','divGraphForBrand');});</script>");
                }
            }

            // This grouping alone gets a filter: @Filter becomes BRANDID= followed by the id from
            // settings, so for id 4 the arguments include 'ItemGroup','BRANDID=4'.
            result = "exec [pr_DashboardSnS] '" + strUserId + "'," + executeStmt.Replace("@GroupBy", "ItemGroup").Replace("@Filter", "BRANDID=" + strBrandId) + ",1";
            myCommand = new OdbcDataAdapter(result, myConnection);
            myCommand.SelectCommand.CommandTimeout = 0;
            myCommand.Fill(dsDashboardSnsItemGroup);
            Session["dsDashboardSnsItemGroup"] = dsDashboardSnsItemGroup;
            if (strDistId == "2")
            {
                divOutletWise.Style.Add("display", "none");
                divOther.Style.Add("display", "block");
                if (dsDashboardSnsItemGroup.Tables[0] == null || dsDashboardSnsItemGroup.Tables[0].Rows.Count == 0)
                {
                    lblMessage.Style.Add("visibility", "visible");
                    lblMessage.Text = "Data not found";
                    lblDistCount.Style.Add("visibility", "visible");
                    lblDistCount.Text = "";
                    dgDashboardSnSDistributor.DataSource = null;
                    dgDashboardSnSDistributor.DataBind();
                }
                else
                {
                    string distCount = dsDashboardSnsItemGroup.Tables[2].Rows[0][0].ToString();
                    lblDistCount.Style.Add("visibility", "visible");
                    lblDistCount.Text = "Count of distributors: " + distCount;

                    dgDashboardSnSDistributor.DataSource = dsDashboardSnsItemGroup.Tables[0];
                    dgDashboardSnSDistributor.DataBind();
                    string graphData = ConvertTableToJSON(dsDashboardSnsItemGroup.Tables[1]);
                    Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "Brand", "<script language='javascript'>$(document).ready(function() {loadPieGraph('" + graphData + "','divGraphForBrand');});</script>");
                }


            }

            // The customer-segment call ends with 0 instead of 1.
            result = " exec [pr_DashboardSnS] '" + strUserId + "'," + executeStmt.Replace("@GroupBy", "CustomerSegment").Replace("@Filter", "") + ",0";
            myCommand = new OdbcDataAdapter(result, myConnection);
            myCommand.SelectCommand.CommandTimeout = 0;
            myCommand.Fill(dsDashboardSnsCustomerSegment);
            Session["dsDashboardSnsCustomerSegment"] = dsDashboardSnsCustomerSegment;

            if (strDistId == "3")
            {
                divOutletWise.Style.Add("display", "none");
                divOther.Style.Add("display", "block");
                if (dsDashboardSnsCustomerSegment.Tables[0] == null || dsDashboardSnsCustomerSegment.Tables[0].Rows.Count == 0)
                {
                    lblMessage.Style.Add("visibility", "visible");
                    lblMessage.Text = "Data not found";
                    lblDistCount.Style.Add("visibility", "visible");
                    lblDistCount.Text = "";
                    dgDashboardSnSDistributor.DataSource = null;
                    dgDashboardSnSDistributor.DataBind();
                    // Unlike the other views, this empty-result branch also clears the outlet
                    // grid.
                    gvOutletwise.DataSource = null;
                    gvOutletwise.DataBind();
                }
                else
                {
                    string distCount = dsDashboardSnsCustomerSegment.Tables[2].Rows[0][0].ToString();
                    lblDistCount.Style.Add("visibility","visible");
                    lblDistCount.Text = "Count of distributors: " + distCount;
                    dgDashboardSnSDistributor.DataSource = dsDashboardSnsCustomerSegment.Tables[0];
                    dgDashboardSnSDistributor.DataBind();
                    string graphData = ConvertTableToJSON(dsDashboardSnsCustomerSegment.Tables[1]);
                    Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "Brand", "<script language='javascript'>$(document).ready(function() {loadPieGraph('" + graphData + "','divGraphForBrand');});</script>");
                }
            }
        }
        catch (System.Exception ex)
        {
            if (myConnection.State == ConnectionState.Open)
            {
                myConnection.Close();
            }
            export.WriteToLog("DashboardStockAndSales: btnGo_Click()", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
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
    /// Writes the table as HTML: a bold, shaded header row of column names, then one row per data
    /// row with each cell's ToString text. A table with columns A and B and one row gives one
    /// header row and one data row of two cells each; a table with no rows gives only the header.
    /// </summary>
    public string ConvertDataTableToHTML(DataTable dt)
    {
        StringBuilder strHTMLBuilder = new StringBuilder();

        strHTMLBuilder.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
        strHTMLBuilder.Append("<tr>");
        for (int j = 0; j < dt.Columns.Count; j++)
        {
            strHTMLBuilder.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + dt.Columns[j].ColumnName + "</td>");
        }

        strHTMLBuilder.Append("</tr>");
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            strHTMLBuilder.Append("<tr>");
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                strHTMLBuilder.Append("<td>" + dt.Rows[i][j].ToString() + "</td>");
            }
            strHTMLBuilder.Append("</tr>");
        }
        strHTMLBuilder.Append("</table>");
        return strHTMLBuilder.ToString();
    }
}
