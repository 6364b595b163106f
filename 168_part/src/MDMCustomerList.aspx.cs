/*
 * Lists the MDMCustomer rows that have no mapping row yet, in a paged DataGrid with three
 * navigator controls. bindGrid runs the query, binds the grid and caches the table in session.
 * Each navigator command sets the page index, calls bindGrid, rebinds from the cached table and
 * records paging figures in session. The navigators are hidden whenever no rows come back.
 */
using System;
using System.Linq;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;

public partial class MDMCustomerList : System.Web.UI.Page
{
    Export exp = new Export();
    GenClass objGen = new GenClass();
    int Oldds;
    int PageCount;
    OdbcDataAdapter da;
    DataSet ds;
    string connectionString;
    string query;
    string strDivision = "";
    string DivisionId;
    string chkValue = string.Empty;
    string strLoginId;
    string strAreaId;
    OdbcConnection conn;

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            strLoginId = (string)(Session["LoginId"]);
            Session["ErrorLocation"] = "MDMCustomerList ASPX.CS Class, Page_load Event";
            Session["ErrorPosition"] = "Before OdbcConnection";
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            conn = new OdbcConnection(connectionString);

            // Only the first request binds here. On postbacks the grid keeps its items until a
            // handler rebinds it.
            if (!IsPostBack)
            {
                navigatorsetting(false);
                dgMDMCustomers.CurrentPageIndex = 0;
                bindGrid();
                if (dgMDMCustomers.Items.Count > 0)
                {
                    navigatorsetting(true);
                }
                else
                {
                    navigatorsetting(false);
                }
            }
        }
        catch(Exception ex)
        {
            exp.WriteToLog("MDMCustomerList.aspx.cs :Page_Load()", ex.ToString());
        }
    }
    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }
    private void InitializeComponent()
    {
       
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
    }
    //---------------------Bind Grid---------------
    public void bindGrid()
    {
        try
        {
            Session["ErrorLocation"] = "MDMCustomerList ASPX.CS Class, bindGrid Event";
            // The grid is emptied first, so an empty or failing query leaves no rows from an
            // earlier bind on screen.
            dgMDMCustomers.DataSource = null;
            dgMDMCustomers.DataBind();
            // If any mdmid in the subquery is NULL, NOT IN matches nothing and the list comes back
            // empty.
            query = "select * from dbo.MDMCustomer where ID not in(select mdmid from dbo.SelsalixCustomerMDMIntegration)";
            Session["ErrorPosition"] = "Before ExecuteSQL";
            ds = new DataSet();
            ds = objGen.ExecuteSQL(connectionString, query);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                dgMDMCustomers.DataSource = ds.Tables[0];
                dgMDMCustomers.DataBind();
                // The cached table is replaced only when rows come back, so the navigator handlers
                // may rebind an earlier copy.
                Session["Data"] = ds.Tables[0];
            }
            else
            {
                navigatorsetting(false);

            }
        }
        catch(Exception ex)
        {
            exp.WriteToLog("MDMCustomerList.aspx.cs :bindGrid()", ex.ToString());
        }
    }
    //--------------END of Bind Grid-----------
    //-------------------Navigator Setting=--------------------
    public void navigatorsetting(bool Value)
    {
        // All three navigators are shown or hidden together.
        this.DataGridNavigator1.Visible = Value;
        this.DataGridNavigator2.Visible = Value;
        this.DataGridNavigator3.Visible = Value;
    }
    //------------END of Navigator Settings-
    //--------------Navigation Bar 2---------------
    protected void DataGridNavigator2_Command1(object sender, CommandEventArgs e)
    {
        // The page index is set before binding so both binds land on the chosen page. Pages is the
        // page count times the rows on this page: 4 pages with 10 rows gives 40, or 12 if the last
        // page holds 3.
        dgMDMCustomers.CurrentPageIndex = (int)e.CommandArgument;
        bindGrid();
        dgMDMCustomers.DataSource = (System.Data.DataTable)Session["Data"];
        dgMDMCustomers.DataBind();
        Session["CustomersDivPgIndex"] = dgMDMCustomers.CurrentPageIndex;
        Session["CustomersDivPgCount"] = dgMDMCustomers.PageCount;
        Session["OldDataSet"] = dgMDMCustomers.Items.Count;
        PageCount = System.Convert.ToInt32(Session["CustomersDivPgCount"]);
        Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    //-----------END-of Navigation 2-------------
    //--------------Navigation Bar 3---------------
    protected void DataGridNavigator3_Command2(object sender, CommandEventArgs e)
    {
        // Works the same way as the second navigator's handler.
        dgMDMCustomers.CurrentPageIndex = (int)e.CommandArgument;
        bindGrid();
        dgMDMCustomers.DataSource = (System.Data.DataTable)Session["Data"];
        dgMDMCustomers.DataBind();
        Session["CustomersDivPgIndex"] = dgMDMCustomers.CurrentPageIndex;
        Session["CustomersDivPgCount"] = dgMDMCustomers.PageCount;
        Session["OldDataSet"] = dgMDMCustomers.Items.Count;
        PageCount = System.Convert.ToInt32(Session["CustomersDivPgCount"]);
        Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    //-----------END-of Navigation 3-------------
    //----------Navigation 1--------
    protected void DataGridNavigator1_Command1(object sender, CommandEventArgs e)
    {
        // Works the same way as the second navigator's handler.
        dgMDMCustomers.CurrentPageIndex = (int)e.CommandArgument;
        bindGrid();
        dgMDMCustomers.DataSource = (System.Data.DataTable)Session["Data"];
        dgMDMCustomers.DataBind();
        Session["CustomersDivPgIndex"] = dgMDMCustomers.CurrentPageIndex;
        Session["CustomersDivPgCount"] = dgMDMCustomers.PageCount;
        Session["OldDataSet"] = dgMDMCustomers.Items.Count;
        PageCount = System.Convert.ToInt32(Session["CustomersDivPgCount"]);
        Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    protected void rbnType_SelectedIndexChanged(object sender, EventArgs e)
    {
        bindGrid();
    }
    /// <summary>
    /// Clicked from script by the edit popup before it closes, so the list reloads without a full
    /// page request.
    /// </summary>
    protected void btnSelectedRecord_Click(object sender, EventArgs e)
    {
        bindGrid();
    }
}
