/*
 * Shows, in a paged grid, the MDMCustomer rows whose ID does not appear as an mdmid in
 * SelsalixCustomerMDMIntegration. Page_Load runs the query on the first request and shows the
 * three DataGridNavigator controls only when the grid has rows. bindGrid re-runs the query and
 * caches the result table in Session["Data"]. Each navigator handler sets the page index,
 * re-queries, binds again from the cached table and stores paging figures in session. The radio
 * list and the button both re-run bindGrid.
 */
using System;
using System.Configuration;
using System.Data;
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
    /// <summary>
    /// Copies of the session page count and item count, used to compute Session["Pages"].
    /// </summary>
    int Oldds, PageCount;
    string strDivision = "";
    OdbcDataAdapter da;
    DataSet ds;
    string connectionString;
    string query;
    string DivisionId;
    string strLoginId;
    string strAreaId;
    private string chkValue = String.Empty;
    OdbcConnection conn;

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            strLoginId = (string)Session["LoginId"];
            Session["ErrorLocation"] = "MDMCustomerList ASPX.CS Class, Page_load Event";
            Session["ErrorPosition"] = "Before OdbcConnection";
            connectionString = ConfigurationManager.AppSettings["ConnectionString"];
            conn = new OdbcConnection(connectionString);

            // Only the first request loads data here; later reloads go through the handlers below.
            if (!(IsPostBack))
            {
                navigatorsetting(false);
                dgMDMCustomers.CurrentPageIndex = 0;
                bindGrid();

                // The navigators stay hidden when the query returned no rows.
                if (dgMDMCustomers.Items.Count > 0)
                    navigatorsetting(true);
                else
                    navigatorsetting(false);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("MDMCustomerList.aspx.cs :Page_Load()", ex.ToString());
        }
    }
    protected override void OnInit(EventArgs e)
    {
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    /// Attaches the button's click handler in code; OnInit calls this before base initialization.
    /// </summary>
    private void InitializeComponent()
    {
        this.btnSelectedRecord.Click += new EventHandler(this.btnSelectedRecord_Click);
    }
    
   
    /// <summary>
    /// Clears the grid first, so an empty result leaves no rows on screen. Session["Data"] is
    /// written only when rows come back, so after an empty result it still holds the earlier table.
    /// </summary>
    public void bindGrid()
    {
        try
        {
            Session["ErrorLocation"] = "MDMCustomerList ASPX.CS Class, bindGrid Event";
                dgMDMCustomers.DataSource = null;
                dgMDMCustomers.DataBind();
                

                query = "select * from dbo.MDMCustomer where ID not in(select mdmid from dbo.SelsalixCustomerMDMIntegration)";

                Session["ErrorPosition"] = "Before ExecuteSQL";

                ds = new DataSet();
                // The ExecuteSQL result replaces the empty DataSet; a null or empty result hides
                // the navigators.
                ds = objGen.ExecuteSQL(connectionString, query);

                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {

                    dgMDMCustomers.DataSource = ds.Tables[0];
                    dgMDMCustomers.DataBind();
                    Session["Data"] = ds.Tables[0];

                }
                else
                {
                    navigatorsetting(false);
                }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("MDMCustomerList.aspx.cs :bindGrid()", ex.ToString());
        }
    }   
    /// <summary>
    /// All three navigators share one visibility flag.
    /// </summary>
    public void navigatorsetting(bool Value)
    {
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
    }
    protected void DataGridNavigator2_Command1(object sender, CommandEventArgs e)
    {
        // CommandArgument must hold the target page index as a boxed int, or the cast throws.
        dgMDMCustomers.CurrentPageIndex = (int)e.CommandArgument;
        bindGrid();
        // Binds again from the cached table so the grid shows the page index just set.
        dgMDMCustomers.DataSource = (DataTable)Session["Data"];
        dgMDMCustomers.DataBind();
        Session["CustomersDivPgIndex"] = dgMDMCustomers.CurrentPageIndex;
        Session["CustomersDivPgCount"] = dgMDMCustomers.PageCount;
        Session["OldDataSet"] = dgMDMCustomers.Items.Count;

        PageCount = Convert.ToInt32(Session["CustomersDivPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        // Pages is the page count times the rows on the current page: 5 pages with 10 rows shown
        // gives 50, and a last page with 3 rows gives 15.
        Session["Pages"] = PageCount * Oldds;
    }
    protected void DataGridNavigator3_Command2(object sender, CommandEventArgs e)
    {
        // Same steps as DataGridNavigator2_Command1, for the third navigator.
        dgMDMCustomers.CurrentPageIndex = (int)e.CommandArgument;
        bindGrid();
        dgMDMCustomers.DataSource = (DataTable)Session["Data"];
        dgMDMCustomers.DataBind();
        Session["CustomersDivPgIndex"] = dgMDMCustomers.CurrentPageIndex;
        Session["CustomersDivPgCount"] = dgMDMCustomers.PageCount;
        Session["OldDataSet"] = dgMDMCustomers.Items.Count;

        PageCount = Convert.ToInt32(Session["CustomersDivPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    protected void DataGridNavigator1_Command1(object sender, CommandEventArgs e)
    {
        // Same steps again, for the first navigator.
        dgMDMCustomers.CurrentPageIndex = (int)e.CommandArgument;
        bindGrid();
        dgMDMCustomers.DataSource = (DataTable)Session["Data"];
        dgMDMCustomers.DataBind();
        Session["CustomersDivPgIndex"] = dgMDMCustomers.CurrentPageIndex;
        Session["CustomersDivPgCount"] = dgMDMCustomers.PageCount;
        Session["OldDataSet"] = dgMDMCustomers.Items.Count;

        PageCount = Convert.ToInt32(Session["CustomersDivPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    protected void rbnType_SelectedIndexChanged(object sender, EventArgs e)
    {
        bindGrid();
    }
    protected void btnSelectedRecord_Click(object sender, EventArgs e)
    {
        bindGrid();
    }
}
