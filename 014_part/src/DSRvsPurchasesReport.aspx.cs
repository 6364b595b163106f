/*
 * Builds a report from the stored procedure pr_DealerPurchase_Vs_DSR, filtered by user, division,
 * region, distributor and a required date range. On first load it fills the three filter lists,
 * each with "All" at index 0. btnGo_Click runs the query, binds the paged grid and caches the
 * DataSet in Session["dsDsrVsPurchase"]. It also keeps the criteria text in ViewState for
 * btnExcel_Click. The navigators rebind from that cached DataSet without querying again, so Go
 * must run before paging or exporting shows anything.
 */
#region Namespace
using System;
using System.Data;
using System.Drawing;
using System.Configuration;
using System.IO;
using System.Data.Odbc;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
#endregion
public partial class DSRvsPurchasesReport : System.Web.UI.Page
{
    #region Variable Declaration
        protected System.Web.UI.WebControls.Label lblDistributor;
        protected System.Web.UI.WebControls.DropDownList ddlDist;
        protected System.Web.UI.WebControls.Label lblFranchise;
        protected System.Web.UI.WebControls.DropDownList ddlFranchise;
        protected System.Web.UI.WebControls.Label lblRegion;
        protected System.Web.UI.WebControls.DropDownList ddlRegion;
        protected System.Web.UI.WebControls.Label lblDate;
        protected System.Web.UI.WebControls.TextBox txtFromDate;
        protected AjaxControlToolkit.CalendarExtender CalendarExtenderFrom;
        protected System.Web.UI.WebControls.Label lblToDate;
        protected System.Web.UI.WebControls.TextBox txtToDate;
        protected AjaxControlToolkit.CalendarExtender CalendarExtenderTo;
        protected System.Web.UI.WebControls.Button btnGo;
        protected System.Web.UI.WebControls.Button btReset;
        protected System.Web.UI.WebControls.Button btnExcel;
        protected System.Web.UI.WebControls.Label lblerror;
        protected System.Web.UI.WebControls.DataGrid dgReport;
        protected Smile.net.DataGridNavigator dgLeftNav;
        protected Smile.net.DataGridNavigator dgCenterNav;
        protected Smile.net.DataGridNavigator dgRightNav;
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        /// <summary>
        /// Per-request scratch values the navigator handlers use to compute Session["Pages"].
        /// </summary>
        private int Oldds;
        private int PageCount;

        string strQuery = string.Empty;
        string strUserId = string.Empty;
        string strAreaId = string.Empty;
        string strAppendQuery = string.Empty;
        string strStateRegionName = string.Empty;
        string itemClassificationCriteria = string.Empty;
        /// <summary>
        /// Collects ",Label: value" segments for the export heading; a new page instance is created
        /// per request, so it starts empty on each postback.
        /// </summary>
        string strCriteria = string.Empty;

        GenClass genClass = new GenClass();
        Export export = new Export();
        string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        /// <summary>
        /// The data adapter opens and closes this connection itself when it is closed at Fill time.
        /// </summary>
        OdbcConnection odbcconn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

    #endregion

    #region Page Load
    /// <summary>
    /// Function for Page Load(First Fuction Loaded)
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Page_Load(object sender, EventArgs e)
    {
        strUserId = (string)Session["UserId"];
        strAreaId = (string)Session["UserAreaID"];
        // Read on every request, before the postback check.
        itemClassificationCriteria = (string)Session["ItemClassificationCriteria"];

        // The label text is looked up each request, so the captions follow the configured names.
        lblDistributor.Text = genClass.getLabelName("DISTRIBUTOR");
        lblFranchise.Text = genClass.getLabelName("DIVISION");

        if (!IsPostBack)
        {
            if (string.IsNullOrEmpty(itemClassificationCriteria))
            {
                strAppendQuery = "";
            }
            else
            {
                // Double quotes in the session criteria are turned into single quotes, then
                // prefixed with " and ".
                strAppendQuery = " and " + itemClassificationCriteria.Replace("\"", "'").ToString();
            }

            // The division subgroups fill the franchise list.
            strQuery = "select distinct id,name from subgroupmaster where groupid='division' order by name";
            ddlFranchise.Items.Clear();
            // The old items and selection are cleared before rebinding so no stale selected value
            // clashes with the new items.
            ddlFranchise.SelectedIndex = -1;
            ddlFranchise.SelectedValue = null;
            ddlFranchise.ClearSelection();
            ddlFranchise.DataSource = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            ddlFranchise.DataValueField = "Id";
            ddlFranchise.DataTextField = "Name";
            ddlFranchise.DataBind();
            // "All" at index 0 means no filter; btnGo_Click reads only indexes above 0.
            ddlFranchise.Items.Insert(0, new ListItem("All"));

            // Finds the area level name whose sequence number is stored in the
            // PortalRegionSequence setting, using '2' when that setting is null.
            strQuery = "select LevelName from arealevelsequence where seqNo=( select isnull(name,'2') from SETTINGS where id='PortalRegionSequence')";
            strStateRegionName = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            if (String.IsNullOrEmpty(strStateRegionName))
            {
                strStateRegionName = "2";
            }
            // The level name is used as a column prefix: a name of State selects StateID as ID and
            // State as NAME.
            strQuery = "select distinct " + strStateRegionName + "ID as ID," + strStateRegionName + " as NAME from AreaLevelMaster where " + strStateRegionName + "ID is not null order by " + strStateRegionName;
            DataSet dataSet = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "State", strQuery);
            ddlRegion.DataSource = dataSet.Tables[0];
            ddlRegion.DataTextField = "Name";
            ddlRegion.DataValueField = "Id";
            ddlRegion.DataBind();
            ddlRegion.Items.Insert(0, new ListItem("All"));

            // Limits distributors to areas whose parent list contains the user's area id as a
            // substring.
            strQuery = "select distinct PDistributor.DistributorId, Distributor from dbo.PDistributor where " +
                " AREAID in (SELECT AreaId FROM AreaParentList where AreaParentId like ('%" + strAreaId + "%')) order by Distributor";
            ddlDist.Items.Clear();
            ddlDist.SelectedIndex = -1;
            ddlDist.SelectedValue = null;
            ddlDist.ClearSelection();
            ddlDist.DataSource = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            ddlDist.DataValueField = "DistributorId";
            ddlDist.DataTextField = "Distributor";
            ddlDist.DataBind();
            ddlDist.Items.Insert(0, new ListItem("All"));
            // The grid has not been bound yet on first load, so this normally hides the
            // navigators.
            if (dgReport.Items.Count != 0)
            {
                navigatorSetting(true);
            }
            else
            {
                navigatorSetting(false);
            }
        }
    }
    #endregion

    #region ddlDist_SelectedIndexChanged
    /// <summary>
    /// No action; the selection is read only when Go is clicked.
    /// </summary>
    protected void ddlDist_SelectedIndexChanged(object sender, EventArgs e)
    {

    }
    #endregion

    #region ddlFranchise_SelectedIndexChanged
    protected void ddlFranchise_SelectedIndexChanged(object sender, EventArgs e)
    {

    }
    #endregion

    #region ddlRegion_SelectedIndexChanged
    protected void ddlRegion_SelectedIndexChanged(object sender, EventArgs e)
    {

    }
    #endregion


    #region btnGo_Click
    /// <summary>
    /// Runs the report when both dates are present and shows a message otherwise. Any exception is
    /// replaced by a generic message and is not logged.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        string sqlQuery = string.Empty;
        string subgroupfranchiseid = string.Empty;
        string subgroupregionid = string.Empty;
        string strsubgroupdistid = string.Empty;        
        string strFromDate = string.Empty;        
        string strToDate = string.Empty;

        try
        {
            if (!string.IsNullOrEmpty(txtFromDate.Text) && !string.IsNullOrEmpty(txtToDate.Text))
            {
                if (!string.IsNullOrEmpty(txtFromDate.Text))
                {
                    strFromDate = txtFromDate.Text;
                    // For example, picking dates and a region yields ",From Date: x,To Date:
                    // y,Region: name".
                    strCriteria = strCriteria + "," + "From Date: " + strFromDate;
                }
                if (!string.IsNullOrEmpty(txtToDate.Text))
                {
                    strToDate = txtToDate.Text;
                    strCriteria = strCriteria + "," + "To Date: " + strToDate;
                }

                if (ddlDist.SelectedIndex > 0)
                {
                    strsubgroupdistid = ddlDist.SelectedValue.ToString();
                    strCriteria = strCriteria + "," + "Distributor: " + ddlDist.SelectedItem.ToString();
                }
                if (ddlFranchise.SelectedIndex > 0)
                {
                    subgroupfranchiseid = ddlFranchise.SelectedValue.ToString();
                    strCriteria = strCriteria + "," + "Franchise: " + ddlFranchise.SelectedItem.ToString();
                }
                if (ddlRegion.SelectedIndex > 0)
                {
                    subgroupregionid = ddlRegion.SelectedValue.ToString();
                    strCriteria = strCriteria + "," + "Region: " + ddlRegion.SelectedItem.ToString();
                }
                // Six positional markers are bound in order: user, franchise, region, distributor,
                // from date and to date. The two empty strings and the trailing 0 are fixed
                // arguments.
                sqlQuery = "Exec pr_DealerPurchase_Vs_DSR ?,?,?,?,'','',?, ?,0";

                DataSet ds = new DataSet();
                OdbcDataAdapter da = new OdbcDataAdapter(sqlQuery, odbcconn);
                da.SelectCommand.CommandTimeout = 0;
                // An empty string is sent when the session has no user id.
                da.SelectCommand.Parameters.AddWithValue("@UserId", strUserId ?? string.Empty);
                da.SelectCommand.Parameters.AddWithValue("@FranchiseId", subgroupfranchiseid);
                da.SelectCommand.Parameters.AddWithValue("@RegionId", subgroupregionid);
                da.SelectCommand.Parameters.AddWithValue("@DistributorId", strsubgroupdistid);
                da.SelectCommand.Parameters.AddWithValue("@FromDate", strFromDate);
                da.SelectCommand.Parameters.AddWithValue("@ToDate", strToDate);
                da.Fill(ds);
                dgReport.DataSource = ds;
                // The index is reset before DataBind, so a page index from an earlier result
                // cannot exceed the new row count.
                dgReport.CurrentPageIndex = 0;
                dgReport.DataBind();
                // The cached DataSet feeds paging and the export; the criteria go into ViewState
                // so they survive until the Excel click.
                Session["dsDsrVsPurchase"] = ds;
                this.ViewState["Criteria"] = strCriteria;
                if (dgReport.Items.Count != 0)
                {
                    navigatorSetting(true);
                }
                else
                {
                    navigatorSetting(false);
                }
            }
            else
            {
                lblerror.Text = "Please select from date and to date..";
                lblerror.Visible = true;
            }
        }
        catch (Exception)
        {
            lblerror.Text = "Unable to load the report. Please try again.";
            lblerror.Visible = true;
        }
    }
    #endregion

    #region Navigator Setting
    private void navigatorSetting(bool bVal)
    {
        this.dgCenterNav.Visible = bVal;
        this.dgLeftNav.Visible = bVal;
        this.dgRightNav.Visible = bVal;
    }
    #endregion

    #region btnExcel_Click
    /// <summary>
    /// Writes the cached report with the saved criteria to a per-user, timestamped .xls file and
    /// opens it in a new window. The company name comes from Session["CompName"]. Nothing is
    /// written when no report is cached, but Session["IsExcel"] must be set once one is.
    /// </summary>
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        string strHeader = string.Empty;
        string strExcelFileName = (string)Session["UserName"] + "__DSRVsDealerPurchaseReport_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        string strTitle = "DSRVsDealerPurchaseReport";
        string strPhysicalPath = Server.MapPath(strExcelFileName);
        DataSet ds = (DataSet)Session["dsDsrVsPurchase"];
        string compName = (string)Session["CompName"];
        strCriteria = (string)this.ViewState["Criteria"];
        // Any earlier file of the same name is removed because the content is appended.
        if (File.Exists(strPhysicalPath))
        {
            File.Delete(strPhysicalPath);
        }
        if (Session["dsDsrVsPurchase"] != null)
        {
            System.IO.StringWriter stringWrite = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
            strHeader = export.Export_Master_Excel(compName, strTitle, strCriteria, "", "", ds , true, true);
            System.IO.StreamWriter streamWrite = File.AppendText(strPhysicalPath);
            streamWrite.WriteLine(strHeader);
            streamWrite.Close();

            bool boolRenameXlsToXls = Convert.ToBoolean(Session["IsExcel"].ToString());
            if (boolRenameXlsToXls)
            {
                genClass.SaveAsExcel(strPhysicalPath);
            }

            string strScript = "<script language=JavaScript>" +
            "window.open('" + strExcelFileName + "','DSRVsDealerPurchaseReport','width=1010,height=710,top=0,left=0," +
            "toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The fixed key keeps the script from being registered twice in one response.
            if (!(ClientScript.IsStartupScriptRegistered("clientScript")))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }
        }
    }
    #endregion

    #region btReset_Click

    /// <summary>
    /// Clearing the cached DataSet makes later Excel clicks and navigator binds produce nothing
    /// until Go runs again.
    /// </summary>
    protected void btReset_Click(object sender, EventArgs e)
    {
        dgReport.DataSource = null;
        dgReport.DataBind();
        navigatorSetting(false);
        ddlDist.SelectedIndex = 0;
        ddlRegion.SelectedIndex = 0;
        ddlFranchise.SelectedIndex = 0;
        txtFromDate.Text = "";
        txtToDate.Text = "";
        lblerror.Text = "";
        lblerror.Visible = false;
        Session["dsDsrVsPurchase"] = null;
    }

    #endregion
    #region Page Navigator Setting
    /// <summary>
    /// Moves to the page given by the command argument (a boxed int) and rebinds from the cached
    /// DataSet without querying again. It then records the paging values under the keys
    /// DSRVsPurPgIndex, DSRVsPurPgCount, OldDataSet and Pages.
    /// </summary>
    protected void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgReport.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["DSRVsPurPgIndex"] = dgReport.CurrentPageIndex;
        Session["DSRVsPurPgCount"] = dgReport.PageCount;
        Session["OldDataSet"] = dgReport.Items.Count;
        PageCount = Convert.ToInt32(Session["DSRVsPurPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        int pages = PageCount * Oldds;
        Session["Pages"] = pages;
    }

    /// <summary>
    /// Same steps as dgLeftNav_Command.
    /// </summary>
    protected void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgReport.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["DSRVsPurPgIndex"] = dgReport.CurrentPageIndex;
        Session["DSRVsPurPgCount"] = dgReport.PageCount;
        Session["OldDataSet"] = dgReport.Items.Count;
        PageCount = Convert.ToInt32(Session["DSRVsPurPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        int pages = PageCount * Oldds;
        Session["Pages"] = pages;
    }

    /// <summary>
    /// Same steps as dgLeftNav_Command.
    /// </summary>
    protected void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgReport.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["DSRVsPurPgIndex"] = dgReport.CurrentPageIndex;
        Session["DSRVsPurPgCount"] = dgReport.PageCount;
        Session["OldDataSet"] = dgReport.Items.Count;
        PageCount = Convert.ToInt32(Session["DSRVsPurPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        int pages = PageCount * Oldds;
        Session["Pages"] = pages;
    }
    #endregion

    /// <summary>
    /// Binds whatever DataSet is cached; a null cache leaves the grid empty.
    /// </summary>
    private void BindGrid()
    {
        dgReport.DataSource = (DataSet)Session["dsDsrVsPurchase"];
        dgReport.DataBind();
    }


}
