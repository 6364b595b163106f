/*
 * Searches organisation level entries, joined to their level names, by level and by exact level
 * name, and shows them in a paged DataGrid. BindDatasource builds a parameterised ODBC query from
 * the two filters, fills a page-level DataSet and keeps the result table in Session["GrdData"].
 * The three navigators page through that session copy via FillGrid without querying again.
 * Page_Load fills the level list and sets the page size from Session["RowCount"] on first load,
 * and also binds at once when the query string has ID=1 plus another key.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using Smile.net;

public class frmOrganizationTree : System.Web.UI.Page
{
    /// <summary>
    /// Page count and the item count of the current page, used by the navigators to compute
    /// Session["Pages"].
    /// </summary>
    int Oldds;
    int PageCount;
    OrganizationTree orgTree = new OrganizationTree();
    Export exp = new Export(); 
    GenClass genObj = new GenClass();
    /// <summary>
    /// One connection and one command serve every bind in a request, so BindDatasource clears the
    /// parameters before adding new ones.
    /// </summary>
    OdbcConnection odbcCon = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    OdbcCommand odbccmd = new OdbcCommand();
    DataSet ds = new DataSet();
    protected System.Web.UI.WebControls.Label lblOrganizationLevel;
    protected System.Web.UI.WebControls.DropDownList ddlAutoOrganizationLevel;
    protected System.Web.UI.WebControls.Label lblName;
    protected System.Web.UI.WebControls.TextBox txtName;
    protected System.Web.UI.WebControls.Button btnSearch;
    protected System.Web.UI.WebControls.Button btnReset;
    protected System.Web.UI.WebControls.DataGrid grdOrgTree;
    protected System.Web.UI.WebControls.TextBox txtLogin;
    protected DataGridNavigator dgLeftNav;
    protected DataGridNavigator dgCenterNav;
    protected DataGridNavigator dgRightNav;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;
    protected System.Web.UI.WebControls.ListBox lbNodes;

    protected new DefaultProfile Profile
    {
        get { return (DefaultProfile)this.Context.Profile; }
    }

    protected new ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax)this.Context.ApplicationInstance; } 
    }

    private void Page_Load(object sender, System.EventArgs e)
    {
        try
        {
            // This bind runs on every load, postbacks included, and before the level list is
            // filled, so on a first request no level filter applies; it needs more than one
            // query-string key, and a missing ID converts to 0.
            if (Request.QueryString.Count > 1 && Convert.ToInt32(Request.QueryString["ID"]) == 1)
            {
                BindDatasource();
            }

            if (!Page.IsPostBack)
            {
                // Navigators stay hidden until a search returns rows.
                navigatorSetting(false);
                // The list is bound with Id as value; the placeholder inserted at index 0 is what
                // SelectedIndex 0 means elsewhere.
                string strOrglvl = "select Distinct Id,Name from OrganizationLevel  order by Id ";
                ddlAutoOrganizationLevel.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strOrglvl);
                ddlAutoOrganizationLevel.DataTextField = "Name";
                ddlAutoOrganizationLevel.DataValueField = "Id";
                ddlAutoOrganizationLevel.DataBind();
                ddlAutoOrganizationLevel.Items.Insert(0, "Select Org Level");

                // A missing or zero RowCount converts to 0 and turns paging off, so the whole
                // result shows on one page; a positive value becomes the page size.
                int rowcount = Convert.ToInt32(Session["RowCount"]);
                if (rowcount > 0)
                {
                    grdOrgTree.AllowPaging = true;
                    grdOrgTree.PageSize = rowcount;
                }
                else
                {
                    grdOrgTree.AllowPaging = false;
                }

            }
        }
        catch (OdbcException Ex)
        {
            // Only ODBC failures are caught and logged here; others propagate.
            exp.WriteToLog("In Page Load Event Of OrganizationTree.aspx",Ex.Message);
        }
    }
    #region Web Form Designer generated code
    /// <summary>
    /// Attaches the search, navigator and Load handlers during Init, before the Load event is
    /// raised.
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
        this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
        this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
        this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
        this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion

    private void btnSearch_Click(object sender, System.EventArgs e)
    {
        try
        {
            BindDatasource();
            // Navigators show only when the bound page has rows.
            if (grdOrgTree.Items.Count > 0)
            {
                navigatorsetting(true);
            }
            else
            {
                navigatorsetting(false);
            }
        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("In btnSearch_Click Event Of OrganizationTree.aspx", Ex.Message);
        }

    }

    private void btnAdd_Click(object sender, System.EventArgs e)
    {
        // Writes a script straight into the response that opens AddNewUser.aspx with an empty ID
        // in a small popup window.
        string url = "AddNewUser.aspx?&ID=";
        string s = "<Script language=javascript>mywin=window.open('','AddNew','status=no,scrollbars=0,width=550,height=450,location=centre,top=125');mywin.location.href='" + url + "';mywin.focus();</script>";
        Response.Write(s);
    }
    /// <summary>
    /// Same effect as navigatorsetting; Page_Load uses this one, the other handlers use
    /// navigatorsetting.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        //change the visible property of the Datagrid Navigator.
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }
    protected void ddlAutoOrganizationLevel_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Picking a real level empties the grid until the next search; the navigators are left as
        // they were.
        if (ddlAutoOrganizationLevel.SelectedIndex != 0)
        {

            grdOrgTree.DataSource = null;
            grdOrgTree.DataBind();
        }

    }
    /// <summary>
    /// Returns both filters to their defaults and empties the grid, while Session["GrdData"] keeps
    /// the previous result.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        ddlAutoOrganizationLevel.SelectedIndex = 0;
        txtName.Text = "";
        grdOrgTree.DataSource = null;
        grdOrgTree.DataBind();
        navigatorsetting(false);

    }
    private void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {

        // CommandArgument must box an int page index; the grid is rebound from Session["GrdData"]
        // without a new query.
        grdOrgTree.CurrentPageIndex = (int)e.CommandArgument;
        FillGrid();//call this method to bing data to the Grid, based on page index so it will show appropriate next page.
        Session["DiffReportPgIndex"] = grdOrgTree.CurrentPageIndex;
        Session["DiffReportPgCount"] = grdOrgTree.PageCount;
        // Items.Count is the row count of the page just shown, so Pages is the page count times
        // that, e.g. 4 pages with 10 rows gives 40, but 12 when the last page shown holds 3.
        Session["OldDataSet"] = grdOrgTree.Items.Count;
        PageCount = Convert.ToInt32(Session["DiffReportPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;

    }
    private void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // Same paging and session bookkeeping as the left navigator.
        grdOrgTree.CurrentPageIndex = (int)e.CommandArgument;
        FillGrid();//call this method to bing data to the Grid, based on page index so it will show appropriate next page.
        Session["DiffReportPgIndex"] = grdOrgTree.CurrentPageIndex;
        Session["DiffReportPgCount"] = grdOrgTree.PageCount;
        Session["OldDataSet"] = grdOrgTree.Items.Count;
        PageCount = Convert.ToInt32(Session["DiffReportPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;

    }
    private void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // Same paging and session bookkeeping as the left navigator.
        grdOrgTree.CurrentPageIndex = (int)e.CommandArgument;
        FillGrid(); //call this method to bing data to the Grid, based on page index so it will show appropriate next page.
        Session["DiffReportPgIndex"] = grdOrgTree.CurrentPageIndex;
        Session["DiffReportPgCount"] = grdOrgTree.PageCount;
        Session["OldDataSet"] = grdOrgTree.Items.Count;
        PageCount = Convert.ToInt32(Session["DiffReportPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    /// <summary>
    /// Needs Session["GrdData"] set by an earlier BindDatasource in this session, and the page
    /// index already set on the grid.
    /// </summary>
    private void FillGrid()
    {
        DataTable dt = new DataTable();
        dt = (DataTable)Session["GrdData"]; // get dataset from session

        grdOrgTree.DataSource = dt;
        grdOrgTree.DataBind();
    }
    public void navigatorsetting(bool Value)
    {
        dgLeftNav.Visible = Value;
        dgCenterNav.Visible = Value;
        dgRightNav.Visible = Value;
    }
    /// <summary>
    /// Picks one of four queries: level and name, level only, name only, or no filter. The name is
    /// an exact match, and rows are ordered by level id, then by sequence number from highest.
    /// </summary>
    public void BindDatasource()
    {
 	    string sOrder = "  order by OLID,SequenceNo desc";
        string strsql = "";
        try
        {
            odbccmd.Parameters.Clear();
            // Index 0 is the placeholder item, so only a real level adds the OLID filter.
            if (ddlAutoOrganizationLevel.SelectedIndex > 0)
            {
                if (txtName.Text == string.Empty)
                {
                    strsql = "select OrganizationLevelMaster.Id,OrganizationLevelMaster.OLID,OrganizationLevel.Name ,OrganizationLevelMaster.LevelName,OrganizationLevelMaster.SequenceNo From OrganizationLevelMaster inner join OrganizationLevel on OrganizationLevelMaster.OLID=OrganizationLevel.ID where OrganizationLevelMaster.OLID=? " + sOrder;
                    odbccmd.Parameters.AddWithValue("@OLID", ddlAutoOrganizationLevel.SelectedItem.Value);
                }
                else
                {

                    strsql = "select OrganizationLevelMaster.Id,OrganizationLevelMaster.OLID,OrganizationLevel.Name ,OrganizationLevelMaster.LevelName,OrganizationLevelMaster.SequenceNo From OrganizationLevelMaster inner join OrganizationLevel on OrganizationLevelMaster.OLID=OrganizationLevel.ID where OrganizationLevelMaster.OLID=? and OrganizationLevelMaster.LevelName=? " + sOrder; ;
                    // ODBC binds by position, so OLID must be added before LevelName to match the
                    // order of the ? marks.
                    odbccmd.Parameters.AddWithValue("@OLID", ddlAutoOrganizationLevel.SelectedItem.Value);
                    odbccmd.Parameters.AddWithValue("@LevelName", txtName.Text);
                }
            }
            else
            {
                if (txtName.Text == string.Empty)
                {
                    strsql = "select OrganizationLevelMaster.Id,OrganizationLevelMaster.OLID,OrganizationLevel.Name ,OrganizationLevelMaster.LevelName,OrganizationLevelMaster.SequenceNo From OrganizationLevelMaster inner join OrganizationLevel on OrganizationLevelMaster.OLID=OrganizationLevel.ID " + sOrder;
                }
                else
                {
                    strsql = "select OrganizationLevelMaster.Id,OrganizationLevelMaster.OLID,OrganizationLevel.Name ,OrganizationLevelMaster.LevelName,OrganizationLevelMaster.SequenceNo From OrganizationLevelMaster inner join OrganizationLevel on OrganizationLevelMaster.OLID=OrganizationLevel.ID where OrganizationLevelMaster.LevelName=? " + sOrder; ;
                    odbccmd.Parameters.AddWithValue("@LevelName", txtName.Text);
                }
            }
            odbccmd.CommandText = strsql;
            odbccmd.Connection = odbcCon;
            // The connection is opened here and closed right after Fill.
            odbcCon.Open();
            OdbcDataAdapter odbcDa = new OdbcDataAdapter(odbccmd);
            // Fill appends to the "GrdData" table in the page-level data set, so the set is cleared
            // first to keep two binds in one request from stacking their rows.
            ds.Clear();
            odbcDa.Fill(ds, "GrdData");
            odbcCon.Close();
            grdOrgTree.DataSource = ds.Tables["GrdData"];
            grdOrgTree.DataBind();
            // The session copy is what the navigators page through until the next search.
            Session["GrdData"] = ds.Tables["GrdData"];
        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("BindDatasource() fuction in the OrganizationTree page ", Ex.Message);
        }
    }
}
