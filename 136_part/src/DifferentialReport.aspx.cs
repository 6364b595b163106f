/*
 * Serves a report page: the user picks a category, an area or branch, a distributor, a date range
 * and a date option, and a stored procedure fills a paged grid. Page_Load fills the filter lists
 * on the first request only. Choosing an area rebinds the distributor list. A search runs the
 * procedure once and keeps the result set in session; paging and Excel export then reuse that
 * cached set until the next search or reset clears it. The session also holds page numbers, the
 * filter caption and progress markers.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;//provides classes for working with data sources
using System.Data.Odbc;

public partial class DifferentialReport : System.Web.UI.Page
{
    /// <summary>
    /// Helpers used for the area lookup, the distributor list and the report query.
    /// </summary>
    Linking link = new Linking();  // Instanciate Linking Class
    Export exp = new Export();
    private DataSet ds;
    /// <summary>
    /// Shared across methods: each query step overwrites it before use.
    /// </summary>
    string strQuery = ""; //Intialize the string Query
    GenClass genObj = new GenClass();
    /// <summary>
    /// Row count of the current grid page, used only inside the navigator handlers.
    /// </summary>
    int Oldds;
    int PageCount;
    /// <summary>
    /// Read again from app settings on every load and in FillGrid.
    /// </summary>
    string connectionString = "";
    /// <summary>
    /// Set on every Page_Load. Load runs before postback event handlers, so FillGrid always sees
    /// the current UserId.
    /// </summary>
    string AreaId, UserId;


    private void Page_Load(object sender, System.EventArgs e)
    {
        // Disabling the button stops a second click, but a disabled button is not submitted with
        // the form. The explicit postback reference keeps the server click event firing.
        btSearch.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btSearch, "").ToString());
        btReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btReset, "").ToString());
        // Progress markers kept in session. They are overwritten at later steps, so they record
        // how far processing got.
        Session["ErrorLocation"] = "Error in DiffReport.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before defining the connectionstring";
        // Runs on every request, so the warning follows the category selection that came back with
        // the postback.
        if (ddlCategory.SelectedIndex == 0)
        {
            lblErrorMsg.Text = "Report will take time when 'All Category' Selected";
        }
        try
        {
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            UserId = (string)Session["UserId"];
            AreaId = link.GetAreaId(connectionString, UserId);
            // The filter lists are filled only on the first request; view state keeps them across
            // postbacks.
            if (!this.Page.IsPostBack)
            {
                btnExcel.Enabled = false;
                lblDistributor.Text = genObj.getLabelName("DISTRIBUTOR");
                ds = genObj.FillCombo(connectionString, "DifferentialCategory", " select changecategory from DifferentialCategory");
                ddlCategory.DataSource = ds.Tables["DifferentialCategory"];
                ddlCategory.DataTextField = "changecategory";
                ddlCategory.DataValueField = "changecategory";
                ddlCategory.DataBind();
                // A ListItem built from text alone has a value equal to its text. So "All
                // Category" is the value passed to the procedure when nothing narrower is picked.
                ddlCategory.Items.Insert(0, new ListItem("All Category"));
                ds = link.FillDistributor(connectionString, "DistributorMaster", AreaId, "distributordetails", "distributorid", UserId);
                cmbDistributor.DataSource = ds.Tables["DistributorMaster"];
                cmbDistributor.DataTextField = "ContactPerson";
                cmbDistributor.DataValueField = "Id";
                cmbDistributor.DataBind();
                Session["ErrorPosition"] = "After binding cmbDistributor";
                // Drops the label's last two characters to build the "All ..." entry; for example,
                // "Dealer :" (8 chars) becomes "All Dealer". A label shorter than two characters
                // makes Substring throw.
                cmbDistributor.Items.Insert(0, "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
                ds.Dispose();
                strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                // Finds the area level that distributors are linked at. An empty result leaves
                // ddlState unbound and lblState unchanged.
                string linklevel = genObj.ReturnScaler(connectionString, strQuery);
                if (linklevel != "")
                {
                    strQuery = "select Name from settings where id='LinkFilter'";
                    string linkFilter = genObj.ReturnScaler(connectionString, strQuery);
                    // An empty or "STATE" LinkFilter lists the area level; any other value lists
                    // branches.
                    if (linkFilter == "" || linkFilter == "STATE")
                    {
                        lblState.Text = linklevel + " : ";
                        // The level name is used as a column prefix. For example, a level "Region"
                        // gives "select distinct RegionID as ID,Region as NAME ... order by
                        // Region".
                        strQuery = "select distinct " + linklevel + "ID as ID," + linklevel + " as NAME from AreaLevelMaster where " + linklevel + "ID is not null order by " + linklevel;
                        DataSet dsState = genObj.FillCombo(connectionString, "State", strQuery);
                        ddlState.DataSource = dsState;
                        ddlState.DataTextField = "NAME";
                        ddlState.DataValueField = "ID";
                        ddlState.DataBind();
                        ddlState.Items.Insert(0, new ListItem("Select " + linklevel));
                        // Stores the raw setting, which may be empty. FillGrid puts it into the
                        // filter caption.
                        Session["strLinkFilter"] = linkFilter;
                    }
                    else
                    {
                        lblState.Text = "Branch : ";
                        strQuery = "select distinct branchid as Id,branch as Name from pdistributor order by Branch";
                        DataSet dsState = genObj.FillCombo(connectionString, "Branch", strQuery);
                        ddlState.DataSource = dsState;
                        ddlState.DataTextField = "NAME";
                        ddlState.DataValueField = "ID";
                        ddlState.DataBind();
                        ddlState.Items.Insert(0, new ListItem("Select Branch"));
                        Session["strLinkFilter"] = "Branch";
                    }
                }
                navigatorsetting(false);
                // Convert.ToInt32 turns a missing session value into 0, which turns paging off.
                int RowCountPerPage = Convert.ToInt32(Session["RowCount"]);
                if (RowCountPerPage > 0)
                {
                    dgDiffReport.AllowPaging = true;
                    dgDiffReport.PageSize = RowCountPerPage;
                }
                else
                {
                    dgDiffReport.AllowPaging = false;
                }
            }
        }
        catch (OdbcException odbcEx)
        {
            exp.WriteToLog("DiffReport.aspx.cs:In Page_Load() Function", odbcEx.ToString());
        }
    }






    #region Web Form Designer generated code
    /// <summary>
    /// InitializeComponent runs before base.OnInit, so the click and navigator handlers are wired
    /// before the page loads.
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
        this.btSearch.Click += new System.EventHandler(this.btSearch_Click);
        this.btReset.Click += new System.EventHandler(this.btReset_Click);
        this.DataGridNavigator2.Command += new CommandEventHandler(this.DataGridNavigator2_Command);
        this.DataGridNavigator1.Command += new CommandEventHandler(this.DataGridNavigator1_Command);
        this.DataGridNavigator3.Command += new CommandEventHandler(this.DataGridNavigator3_Command);
        this.Load += new System.EventHandler(this.Page_Load);
    }

    #endregion

    private void cmbItem_SelectedIndexChanged(object sender, System.EventArgs e)
    {
    }

    //To Enable or Disable Navigator Controls
    public void navigatorsetting(Boolean Value)
    {
        // All three navigators are shown or hidden together.
        this.DataGridNavigator1.Visible = Value;
        this.DataGridNavigator2.Visible = Value;
        this.DataGridNavigator3.Visible = Value;
    }
    public void ddlCategory_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        // Index 0 is the inserted "All Category" entry.
        if (ddlCategory.SelectedIndex > 0)
        {
            lblErrorMsg.Text = "";
        }
        else
        {
            lblErrorMsg.Text = "Report will take time when 'All Category' Selected";
        }
    }

    private void btSearch_Click(object sender, System.EventArgs e)
    {
        // Clearing the cache makes FillGrid run a fresh query instead of rebinding the old set.
        Session["dsDiffReport"] = null;
        dgDiffReport.CurrentPageIndex = 0;
        Session["DiffReportPgIndex"] = 0;
        FillGrid();
        // Items.Count counts rows on the current page only; an empty result hides the navigators.
        if (dgDiffReport.Items.Count > 0)
        {
            navigatorsetting(true);//Enable the Navigator Control
        }
        else
        {
            navigatorsetting(false);//Disable the Navigator Control
        }
        btnSelectedRecord.Visible = true;
    }

    //Doubles the single quotes of a value placed inside a quoted SQL literal
    private static string EscapeSql(string value)
    {
        // A null value becomes an empty literal. For example, it's becomes it''s, so the quote
        // stays inside the string.
        return value == null ? "" : value.Replace("'", "''");
    }

    private void FillGrid()
    {
        Session["ErrorLocation"] = "Error in DiffReport.aspx.cs:In FillGrid()";
        Session["ErrorPosition"] = "Before binding the grid";
        try
        {
            // A null cache means a new search. Otherwise only the page index changed and the
            // cached set is rebound.
            if (Session["dsDiffReport"] == null)
            {
                string strFilter = "";
                string distid = "";
                string stateid = "";
                string strFromDate = "";
                string strToDate = "";
                connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
                // Builds a caption such as "For , Distributor= X, As per Y" from the filters in
                // use. It is saved in session.
                strFilter = "For ";
                if (ddlState.SelectedIndex > 0)
                {
                    stateid = ddlState.SelectedValue.ToString();
                    strFilter = strFilter + " " + Convert.ToString(Session["strLinkFilter"]) + "= " + ddlState.SelectedItem.ToString();
                }
                // The "All ..." entry was inserted with text only, so its value is that text. Any
                // other value is a real distributor id.
                if (cmbDistributor.SelectedValue != "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2))
                {
                    distid = cmbDistributor.SelectedValue;
                    strFilter = strFilter + ", Distributor= " + cmbDistributor.SelectedItem.ToString();
                }
                if (txtFromDate.Text != "")
                {
                    strFromDate = txtFromDate.Text;
                    strFilter = strFilter + ", FromDate= " + strFromDate;
                }
                if (txtToDate.Text != "")
                {
                    strToDate = txtToDate.Text;
                    strFilter = strFilter + ", ToDate= " + strToDate;
                }
                strFilter = strFilter + ", As per " + rbtlDateOption.SelectedItem.ToString();
                // Seven quoted arguments in this order: user, category, area or branch id,
                // distributor id, from date, to date and date option. Filters not chosen go as
                // empty strings.
                strQuery = "exec prDifferentialReport '" + EscapeSql(UserId) + "','" +
                    EscapeSql(ddlCategory.SelectedValue.ToString()) + "','" + EscapeSql(stateid) + "','" +
                    EscapeSql(distid) + "','" + EscapeSql(strFromDate) + "','" + EscapeSql(strToDate) + "','" + EscapeSql(rbtlDateOption.SelectedValue) + "'";
                ds = link.FillGrid(connectionString, strQuery, "distributorsitemmaster");
                OdbcConnection odbccon = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                odbccon.Open();
                Session["ErrorPosition"] = "After call to the FillGrid function";
                OdbcDataAdapter odbcda = new OdbcDataAdapter(strQuery, odbccon);
                ds = new DataSet();
                // A timeout of 0 makes the command wait without limit, matching the warning that
                // "All Category" reports are slow.
                odbcda.SelectCommand.CommandTimeout = 0;
                try
                {
                    odbcda.Fill(ds, "distributorsitemmaster");
                }
                finally
                {
                    // The connection closes even when Fill throws. The OdbcException is then
                    // caught below.
                    odbccon.Close();
                }
                DataView dv = new DataView();
                dv.Table = ds.Tables["distributorsitemmaster"];
                dgDiffReport.DataSource = dv;
                dgDiffReport.DataBind();
                // The cached set serves paging and Excel export until a search or reset clears it.
                Session["dsDiffReport"] = ds;
                // Export is enabled only after a query succeeds, so the export never reads an
                // empty cache from this page.
                btnExcel.Enabled = true;
                Session["strFilter"] = strFilter;
                Session["ErrorPosition"] = "After dgDiffReport.DataBind()";
            }
            else
            {
                DataSet dsSaved = (DataSet)Session["dsDiffReport"];
                DataView dvSaved = new DataView();
                dvSaved.Table = dsSaved.Tables["distributorsitemmaster"];
                dgDiffReport.DataSource = dvSaved;
                dgDiffReport.DataBind();
            }
        }
        catch (OdbcException odbcEx)
        {
            exp.WriteToLog("DiffReport.aspx.cs:In FillGrid() Function", odbcEx.ToString());
        }
    }

    private void DataGridNavigator1_Command(object sender, CommandEventArgs e)
    {
        // The navigator supplies the target page index; FillGrid then rebinds from the cache.
        dgDiffReport.CurrentPageIndex = (int)e.CommandArgument;
        FillGrid();
        Session["DiffReportPgIndex"] = dgDiffReport.CurrentPageIndex;
        Session["DiffReportPgCount"] = dgDiffReport.PageCount;
        Session["OldDataSet"] = dgDiffReport.Items.Count;
        PageCount = Convert.ToInt32(Session["DiffReportPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        // Stores page count times rows on the current page; for example, 5 pages showing 20 rows
        // gives 100.
        Session["Pages"] = PageCount * Oldds;
    }

    private void DataGridNavigator2_Command(object sender, CommandEventArgs e)
    {
        // Same steps as DataGridNavigator1_Command for the second navigator.
        dgDiffReport.CurrentPageIndex = (int)e.CommandArgument;
        FillGrid();
        Session["DiffReportPgIndex"] = dgDiffReport.CurrentPageIndex;
        Session["DiffReportPgCount"] = dgDiffReport.PageCount;
        Session["OldDataSet"] = dgDiffReport.Items.Count;
        PageCount = Convert.ToInt32(Session["DiffReportPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    private void DataGridNavigator3_Command(object sender, CommandEventArgs e)
    {
        // Same steps as DataGridNavigator1_Command for the third navigator.
        dgDiffReport.CurrentPageIndex = (int)e.CommandArgument;
        FillGrid();
        Session["DiffReportPgIndex"] = dgDiffReport.CurrentPageIndex;
        Session["DiffReportPgCount"] = dgDiffReport.PageCount;
        Session["OldDataSet"] = dgDiffReport.Items.Count;
        PageCount = Convert.ToInt32(Session["DiffReportPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    private void btReset_Click(object sender, System.EventArgs e)
    {
        // Clears the distributor selection and returns the area list to its "Select" entry.
        cmbDistributor.SelectedIndex = -1;
        ddlState.SelectedIndex = 0;
        dgDiffReport.DataSource = null;
        // Dropping the cache means the next paging or export cannot reuse old results.
        Session["dsDiffReport"] = null;
        btnExcel.Enabled = false;
        dgDiffReport.DataBind();
        navigatorsetting(false);
        btnSelectedRecord.Visible = false;
    }

    protected void btnExcel_Click(object sender, System.EventArgs e)
    {
        string FileName = string.Empty;
        string filepath = string.Empty;
        string FileExtension = string.Empty; ;
        Session["ErrorLocation"] = "Error in DifferentialReport.aspx.cs :Error in Exporting to Excel on btnExcel_Click";
        Session["ErrorPosition"] = "Before calling btnExcel_Click()";
        try
        {
            // A missing session value converts to an empty string and falls back to "xls".
            FileExtension = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            if (string.IsNullOrEmpty(FileExtension))
            {
                FileExtension = "xls";
            }
            // MMM gives the month abbreviation and hh a 12-hour clock. Together with the user
            // name, this keeps file names apart between users and runs.
            FileName = Session["UserName"] + "_" + "DifferentialReport" + "_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + FileExtension;
            string stDivision = string.Empty;
            string strShowGirdValue = string.Empty;
            // The file is mapped relative to the page folder, so the relative URL in window.open
            // below points at the same file.
            filepath = (Server.MapPath(FileName)).ToString();
            if (System.IO.File.Exists(filepath))
            {
                // AppendText would otherwise add to an existing file of the same name.
                System.IO.File.Delete(filepath);
            }
            System.IO.StringWriter stringWrite = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
            // Exports the cached result set, not the grid, so all pages are written and not just
            // the visible one.
            strShowGirdValue = exp.Export_Master_Excel((string)Session["CompName"], "", "", "Differential Report", stDivision, (DataSet)Session["dsDiffReport"], true, true);
            System.IO.StreamWriter fileWriter = System.IO.File.AppendText(filepath);
            fileWriter.WriteLine(strShowGirdValue);
            fileWriter.Close();
            // Session["IsExcel"] must be set; a missing value throws here, and only OdbcException
            // is caught.
            bool IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
            if (IsExcel == true)
            {
                genObj.SaveAsExcel(filepath);
            }
            string showwindowscript = "<script language=JavaScript>" +
                                      "window.open('" + FileName + "','SupplierMaster'," +
                                      "'width=1010,height=710,top=0,left=0,toolbar=yes," +
                                      "scrollbars=yes,menubar=yes,location=center," +
                                      "resizable=yes,status=yes');" +
                                      "</script>";
            // The fixed key registers the popup script at most once per response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", showwindowscript);
            }
        }
        catch (OdbcException odbcEx)
        {
            exp.WriteToLog("btnExcel_Click()", odbcEx.ToString());
        }
    }

    protected void HiddenField1_ValueChanged(object sender, EventArgs e)
    {

    }
    protected void ddlState_SelectedIndexChanged(object sender, EventArgs e)
    {
        string strSql = string.Empty;
        strSql = "select distributorid,distributor from pdistributor ";
        // Index 0 is the "Select" entry, which leaves the query unfiltered so every distributor is
        // listed.
        if (ddlState.SelectedIndex > 0)
        {
            strQuery = "select Name from settings where id='LinkFilter'";
            string Temp = "";
            Temp = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            // Uses the same rule as Page_Load: an empty or "STATE" setting filters by area level,
            // anything else by branch.
            if (Temp == "" || Temp == "STATE")
            {
                strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                string linklevel = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                if (linklevel != "")
                {
                    // For example, a level "State" and a selected value 12 give "where
                    // pdistributor.StateID = '12'".
                    strSql = strSql + " where pdistributor." + linklevel + "ID = '" + EscapeSql(ddlState.SelectedValue) + "'";
                }
            }
            else
            {
                strSql = strSql + " where pdistributor.BranchID = '" + EscapeSql(ddlState.SelectedValue) + "'";
            }
        }
        strSql = strSql + " order by distributor";
        DataSet ds1 = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Distributor", strSql);
        cmbDistributor.DataSource = ds1;
        cmbDistributor.DataTextField = "distributor";
        cmbDistributor.DataValueField = "distributorId";
        cmbDistributor.DataBind();
        // The "All ..." entry is added again after binding, because DataBind replaces the list
        // items.
        cmbDistributor.Items.Insert(0, "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));

    }
}
