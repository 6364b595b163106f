/*
 * Lets a user pick an optional state or branch and a distributor, runs
 * prCheckTransItemLinkedMissing for the current user and chosen distributor, shows the rows in a
 * paged grid and exports them to a spreadsheet file. Page_Load fills both dropdowns on first load
 * and uses the LinkFilter setting to choose state or branch filtering;
 * ddlState_SelectedIndexChanged then narrows the distributor list. FillGrid caches its result in
 * Session["dsDiffReport"]: btSearch_Click clears that cache to force a new query, the three
 * navigator handlers only change the page and rebind from the cache, and btnExcel_Click exports
 * the same cached set. btReset_Click clears the cache and hides paging again.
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
using System.Data.Odbc;
using System.IO;

public partial class DataQCItemLinkTransMismatch : System.Web.UI.Page
{

  
  /// <summary>
  /// Helpers shared by all handlers: link looks up the user's area and distributors, exp builds
  /// export HTML and writes the error log, and genObj runs scalar and dropdown queries.
  /// </summary>
  private Linking link = new Linking();
    private Export exp = new Export();
    /// <summary>
    /// Scratch text reused for each SQL statement built in Page_Load and
    /// ddlState_SelectedIndexChanged.
    /// </summary>
    private string strQuery = "";
    GenClass genObj = new GenClass();
    /// <summary>
    /// Set only in Page_Load; FillGrid and the other handlers read the configuration setting again
    /// themselves.
    /// </summary>
    string connectionString = "";

   /// <summary>
   /// Reassigned by each load; only the grid result outlives the request, through the session.
   /// </summary>
   DataSet ds;
   /// <summary>
   /// Oldds and PageCount are scratch values used only by the navigator handlers to work out
   /// Session["Pages"].
   /// </summary>
   Int32 Oldds;
   Int32 PageCount;
   /// <summary>
   /// AreaId and UserId are recomputed on every request, postbacks included, because Page_Load sets
   /// them before its IsPostBack check; FillGrid depends on UserId being set this way.
   /// </summary>
   String AreaId;
   String UserId;

    private void Page_Load(object sender, EventArgs e)
    {
        // Disabling the button stops double submission, and the appended postback reference still
        // posts the form, so the server Click event fires even though the button is disabled.
        btSearch.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btSearch, "").ToString());
        btReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btReset, "").ToString());

        // Progress markers kept in session and overwritten as each stage finishes, so the last
        // value written shows how far the method got before a failure.
        Session["ErrorLocation"] = "Error in DiffReport.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before defining the connectionstring";
        try
        {
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            UserId = (string)(Session["UserId"]);
            // The area id limits which distributors FillDistributor returns for this user.
            AreaId = link.GetAreaId(connectionString, UserId);
            if (!Page.IsPostBack)
            {
                // Export stays disabled until FillGrid has cached a result for it to read.
                btnExcel.Enabled = false;
                lblDistributor.Text = genObj.getLabelName("DISTRIBUTOR");
                    ds = link.FillDistributor(connectionString, "DistributorMaster",AreaId, "distributordetails", "distributorid",UserId);
                    cmbDistributor.DataSource = ds.Tables["DistributorMaster"];
                    cmbDistributor.DataTextField = "ContactPerson";
                    cmbDistributor.DataValueField = "Id";
                    cmbDistributor.DataBind();
                    Session["ErrorPosition"] = "After binding cmbDistributor";
                    // The label text minus its last two characters forms the "All" entry, e.g. a
                    // label "Stockist: " gives "All Stockist"; a label shorter than two characters
                    // would make Substring throw.
                    cmbDistributor.Items.Insert(0, "All" + " " + lblDistributor.Text.Substring(0, ((lblDistributor.Text).Length - 2)));

                    ds.Dispose();
                    // Two-step lookup: the pdistributorstate setting holds a sequence number, and
                    // the LevelName at that number is the column stem used below; if it is empty,
                    // ddlState gets no items at all.
                    strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                    string field = genObj.ReturnScaler(connectionString, strQuery);
                    if (!(field == ""))
                    {
                        strQuery = "select Name from settings where id='LinkFilter'";
                        string filter = genObj.ReturnScaler(connectionString, strQuery);
                        // An empty or "STATE" setting filters by area level; any other value
                        // switches the list to branches.
                        if (filter == "" || filter == "STATE")
                        {
                            lblState.Text = field + " : ";
                            // With a level name of "Region" this reads: select distinct RegionID
                            // as ID,Region as NAME from AreaLevelMaster where RegionID is not null
                            // order by Region.
                            strQuery = "select distinct " + field + "ID as ID," + field + " as NAME" + " from AreaLevelMaster where " + field + "ID is not null order by " + field + "";
                            DataSet dsState = genObj.FillCombo(connectionString, "State", strQuery);
                            ddlState.DataSource = dsState;
                            ddlState.DataTextField = "NAME";
                            ddlState.DataValueField = "ID";
                            ddlState.DataBind();
                            // The placeholder sits at index 0, so FillGrid and
                            // ddlState_SelectedIndexChanged treat SelectedIndex > 0 as a real
                            // choice.
                            ddlState.Items.Insert(0, new ListItem("Select " + field));
                            // Stored for FillGrid's filter description; in this branch it holds
                            // the raw setting, which may be empty or "STATE".
                            Session["strLinkFilter"] = filter;
                        }
                        else
                        {
                            lblState.Text = "Branch : ";
                            strQuery = "select distinct branchid as Id,branch as Name from pdistributor order by Branch";
                            DataSet dsbranch = genObj.FillCombo(connectionString, "Branch", strQuery);
                            ddlState.DataSource = dsbranch;
                            ddlState.DataTextField = "NAME";
                            ddlState.DataValueField = "ID";
                            ddlState.DataBind();
                            ddlState.Items.Insert(0, new ListItem("Select " + "Branch"));
                            Session["strLinkFilter"] = "Branch";
                        }

                    }

                // Navigators stay hidden until a search returns rows.
                navigatorsetting(false);
                // Rows per page come from the session; a missing value converts to 0, which turns
                // paging off.
                Int32 nPageSize = Convert.ToInt32(Session["RowCount"]);
                if (nPageSize > 0)
                {
                    dgDiffReport.AllowPaging = true;
                    dgDiffReport.PageSize = nPageSize;
                }
                else
                {
                    dgDiffReport.AllowPaging = false;
                }



            }
        }
        catch (OdbcException odbcExp)
        {
            // Only ODBC errors are caught and logged here; any other exception propagates to the
            // page.
            exp.WriteToLog("DiffReport.aspx.cs:In Page_Load() Function", odbcExp.ToString());

        }

    }

    override protected void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        // InitializeComponent runs before base.OnInit, so the Load handler is attached before the
        // Load event fires.
        base.OnInit(e);
    }
    
	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
    private void InitializeComponent()
    {    
        this.btSearch.Click += new System.EventHandler(this.btSearch_Click);
        this.btReset.Click += new System.EventHandler(this.btReset_Click);
        this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
        this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
        this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    private void cmbItem_SelectedIndexChanged(Object sender, EventArgs e)
    {
    }
        

    /// <summary>
    /// Shows or hides all three navigators together so they never disagree.
    /// </summary>
    public void navigatorsetting(Boolean Value)
    {
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
    }
   
    private void btSearch_Click(object sender, System.EventArgs e)
    {
        // Clearing the cache forces FillGrid to query again, and resetting the page index keeps
        // the grid from pointing past the end of a shorter new result.
        Session["dsDiffReport"] = null;
        this.dgDiffReport.CurrentPageIndex = 0;
        Session["DiffReportPgIndex"] = 0;
        FillGrid();
        // Items.Count counts rows on the current page, so zero here means the query returned
        // nothing.
        if (dgDiffReport.Items.Count > 0)
        {
            navigatorsetting(true);
        }
        else
        {
            navigatorsetting(false);
        }

        btnSelectedRecord.Visible = true;
    }

    /// <summary>
    /// Queries and caches the result when the cache is empty, otherwise rebinds from the cached set
    /// at the grid's current page index.
    /// </summary>
    private void FillGrid()
    {
        Session["ErrorLocation"] = "Error in DiffReport.aspx.cs:In FillGrid()";
        Session["ErrorPosition"] = "Before binding the grid";
        try
        {
            if (Session["dsDiffReport"] == null)
            {
                string strFromdate = "";
                string strDistributor = "";
                string cn = ConfigurationSettings.AppSettings["ConnectionString"];
                // Builds the readable filter text saved in Session["strFilter"]; e.g. branch
                // "North" and distributor "Acme" give "For  Branch= North, Distributor= Acme".
                strFromdate = "For ";
                if (ddlState.SelectedIndex > 0)
                {
                    strFromdate = strFromdate + " " + (string)Session["strLinkFilter"] + "= " + this.ddlState.SelectedItem.ToString();

                }

                // Items.Insert(0, string) sets both text and value, so picking the "All" entry
                // makes SelectedValue equal this text and leaves strDistributor empty, meaning
                // every distributor.
                if (this.cmbDistributor.SelectedValue != "All" + " " + lblDistributor.Text.Substring(0, ((lblDistributor.Text).Length - 2)))
                {
                    strDistributor = this.cmbDistributor.SelectedValue;
                    strFromdate = strFromdate + ", Distributor= " + this.cmbDistributor.SelectedItem.ToString();
                }

                
                // Single quotes are doubled so names containing an apostrophe stay inside the SQL
                // literals; a null UserId becomes an empty string.
                string strSql = "exec prCheckTransItemLinkedMissing '" + (UserId ?? "").Replace("'", "''") + "','" + strDistributor.Replace("'", "''") + "'";
                ds = link.FillGrid(cn, strSql, "distributorsitemmaster");

                OdbcConnection cnDeleteChk = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                // Fill opens the connection and closes it again.
                Session["ErrorPosition"] = "After call to the FillGrid function";

                // The adapter's DataSet is the one bound and cached; a CommandTimeout of 0 lets
                // the procedure run with no time limit.
                OdbcDataAdapter odaclosing = new OdbcDataAdapter(strSql, cnDeleteChk);
                ds = new DataSet();
                odaclosing.SelectCommand.CommandTimeout = 0;
                odaclosing.Fill(ds, "distributorsitemmaster");

                DataView myDataView = new DataView();
                myDataView.Table = ds.Tables["distributorsitemmaster"];
                dgDiffReport.DataSource = myDataView;
                dgDiffReport.DataBind();

                // Cached so paging and export reuse this result without running the procedure
                // again.
                Session["dsDiffReport"] = ds;

                btnExcel.Enabled = true;
                Session["strFilter"] = strFromdate;
                Session["ErrorPosition"] = "After dgDiffReport.DataBind()";
            }
            else
            {
                // Cache hit: rebinding re-renders the page chosen by the navigator from the stored
                // rows.
                DataSet dsTesting = new DataSet();
                dsTesting = (DataSet)Session["dsDiffReport"];
                DataView myDataView = new DataView();
                myDataView.Table = dsTesting.Tables["distributorsitemmaster"];
                dgDiffReport.DataSource = myDataView;
                dgDiffReport.DataBind();
            }
        }
        catch (OdbcException odbcExp)
        {
            exp.WriteToLog("DiffReport.aspx.cs:In FillGrid() Function", odbcExp.ToString());
        }
    }
   
    /// <summary>
    /// CommandArgument carries the target page index as an int. After rebinding, the handler stores
    /// the index, the page count and the rows on this page; 4 pages with 10 rows shown gives
    /// Session["Pages"] = 40, while a 3-row last page gives 12.
    /// </summary>
    private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgDiffReport.CurrentPageIndex = (int)e.CommandArgument;
        FillGrid();
        Session["DiffReportPgIndex"] = dgDiffReport.CurrentPageIndex;
        Session["DiffReportPgCount"] = dgDiffReport.PageCount;
        Session["OldDataSet"] = dgDiffReport.Items.Count;
        PageCount = Convert.ToInt32(Session["DiffReportPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;

    }
    /// <summary>
    /// Same steps as DataGridNavigator1_Command, for the second navigator.
    /// </summary>
    private void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgDiffReport.CurrentPageIndex = (int)e.CommandArgument;
        FillGrid();
        Session["DiffReportPgIndex"] = dgDiffReport.CurrentPageIndex;
        Session["DiffReportPgCount"] = dgDiffReport.PageCount;
        Session["OldDataSet"] = dgDiffReport.Items.Count;
        PageCount = Convert.ToInt32(Session["DiffReportPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;

    }
    /// <summary>
    /// Same steps as DataGridNavigator1_Command, for the third navigator.
    /// </summary>
    private void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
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
        // Clearing the selection lets the list fall back to its first entry, the "All" item.
        cmbDistributor.SelectedIndex = -1;

        

        ddlState.SelectedIndex = 0;
        // Binding a null source empties the grid, and clearing the cache means the next search
        // queries afresh.
        dgDiffReport.DataSource = null;
        Session["dsDiffReport"] = null;
        btnExcel.Enabled = false;
        dgDiffReport.DataBind();
        navigatorsetting(false);
        btnSelectedRecord.Visible = false;
    }
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        string xlFile = string.Empty;
        string fileName = string.Empty;
        string SubCondition = string.Empty;

        Session["ErrorLocation"] = "Error in DifferentialReport.aspx.cs :Error in Exporting to Excel on btnExcel_Click";
        Session["ErrorPosition"] = "Before calling btnExcel_Click()";

        try
        {

            string strFileExt = string.Empty;

            // Convert.ToString of a missing session value gives an empty string, so the extension
            // then defaults to xls.
            strFileExt = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            if (string.IsNullOrEmpty(strFileExt))
            {
                strFileExt = "xls";
            }

            // The file name combines user name, page name and a yyyyMMMddhhmmss timestamp, so each
            // export normally gets its own file.
            xlFile = (string)Session["UserName"] + "_" + "DataQCItemLinkTransMismatch" + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strFileExt;

            string sHTML = string.Empty;

            // The path is mapped relative to the page, so the same relative xlFile works as the
            // URL that window.open loads.
            fileName = Server.MapPath(xlFile);
            // Deleting first matters because AppendText would otherwise add to a file left by an
            // earlier export with the same name.
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }


            StringWriter stringWrite = new StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

            // Renders the cached search result; btnExcel is enabled only after FillGrid has stored
            // it.
            sHTML = exp.Export_Master_Excel((string)Session["CompName"],  "", "", "Differential Report", SubCondition, (DataSet)Session["dsDiffReport"], true, true);


            // File.AppendText creates the file when it is absent, which it is after the delete
            // above.
            StreamWriter sw = File.AppendText(fileName);
            sw.WriteLine(sHTML);
            sw.Close();


            // If IsExcel is true then this file goes through conversion.
            Boolean IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
            if (IsExcel)
            {
                genObj.SaveAsExcel(fileName);
            }



            // The startup script opens the saved file in a new window once the page reloads;
            // registering under a fixed key adds it at most once per response.
            string script = "<script language=JavaScript>window.open('" + xlFile + "','SupplierMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!Page.ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                Page.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", script);
            }

        }
        catch (OdbcException odbcExp)
        {
            exp.WriteToLog("btnExcel_Click()", odbcExp.ToString());
        }
    }
    protected void HiddenField1_ValueChanged(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Rebuilds the distributor list for the chosen state or branch; the placeholder entry leaves
    /// the list unfiltered.
    /// </summary>
    protected void ddlState_SelectedIndexChanged(object sender, EventArgs e)
    {
        string strValue = String.Empty;
        strValue = "select distributorid,distributor from pdistributor ";

        if (ddlState.SelectedIndex > 0)
        {
            // LinkFilter is read again from settings here rather than from
            // Session["strLinkFilter"].
            strQuery = "select Name from settings where id='LinkFilter'";
            string filter = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            if (filter == "" || filter == "STATE")
            {
                strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                string field = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                // An empty level name adds no where clause, so every distributor is listed.
                if (field != "")
                {
                    // With level "Region" and value "R1" this appends: where pdistributor.RegionID
                    // = 'R1'.
                    strValue = strValue + " where pdistributor." + field + "ID = '" + ddlState.SelectedValue.Replace("'", "''") + "'";
                }
            }
            else
            {
                strValue = strValue + " where pdistributor.BranchID = '" + ddlState.SelectedValue.Replace("'", "''") + "'";
            }
        }
        strValue = strValue + " order by distributor";
                

        DataSet dsDistributor;

        dsDistributor = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Distributor", strValue);
        cmbDistributor.DataSource = dsDistributor;
        cmbDistributor.DataTextField = "distributor";
        cmbDistributor.DataValueField = "distributorId";
        cmbDistributor.DataBind();
        // The "All" entry is rebuilt exactly as in Page_Load, so FillGrid's comparison still
        // recognises it.
        cmbDistributor.Items.Insert(0, "All" + " " + lblDistributor.Text.Substring(0, ((lblDistributor.Text).Length - 2)));
    }
}
