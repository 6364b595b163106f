/*
 * Shows master customers that have no link in the integration table, in a DataGrid paged by three
 * navigator controls. Page_Load binds the first page on the initial request and shows the
 * navigators only when rows came back. bindGrid runs the query, binds the result and keeps the
 * table in Session["Data"]. Each navigator command sets the page index, rebinds and stores paging
 * figures in the session. The radio list and the selected-record button just rebind.
 * Session["ErrorLocation"] and Session["ErrorPosition"] note how far a request got.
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

public partial class MDMCustomerList : System.Web.UI.Page
{
    private Export exp = new Export();
    private GenClass objGen = new GenClass();
    private String strDivision = "";
    string chkValue = string.Empty;
    private int Oldds, PageCount;
    private System.Data.Odbc.OdbcDataAdapter da;
    private DataSet ds;
    private string connectionString, query, DivisionId, strLoginId, strAreaId;
    System.Data.Odbc.OdbcConnection conn;

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            strLoginId = (string)Session["LoginId"];
            Session["ErrorLocation"] = "MDMCustomerList ASPX.CS Class, Page_load Event";
            Session["ErrorPosition"] = "Before OdbcConnection";
            // Set on every request because fields reset each time. Page_Load runs before postback
            // event handlers, so the connection string is in place before the navigator handlers
            // call bindGrid.
            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            conn = new System.Data.Odbc.OdbcConnection(connectionString);
            if (!IsPostBack)
            {
                // The navigators are hidden first and shown again only if the first page has
                // items.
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
        catch (Exception ex)
        {
            exp.WriteToLog("MDMCustomerList.aspx.cs :Page_Load()", ex.ToString());
        }
    }

    /// <summary>
    /// InitializeComponent attaches the Click handler before base.OnInit, so it is registered
    /// before postback events are raised.
    /// </summary>
    protected override void OnInit(EventArgs e)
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
        btnSelectedRecord.Click += new System.EventHandler(btnSelectedRecord_Click);

    }

    /// <summary>
    /// Clears the grid and Session["Data"] first, so when the query returns no table or no rows,
    /// both stay empty and the navigators are hidden. Binding uses the grid's current
    /// CurrentPageIndex, so callers set the index before calling it.
    /// </summary>
    public void bindGrid()
    {
        try
        {
            Session["ErrorLocation"] = "MDMCustomerList ASPX.CS Class, bindGrid Event";
            dgMDMCustomers.DataSource = null;
            dgMDMCustomers.DataBind();
            Session["Data"] = null;
            // Lists only master customers whose ID has no mdmid entry in the integration table; rows
            // with a NULL mdmid are skipped so NOT IN still matches.
            query = "select * from dbo.MDMCustomer where ID not in(select mdmid from dbo.SelsalixCustomerMDMIntegration where mdmid is not null)";
            Session["ErrorPosition"] = "Before ExecuteSQL";
            ds = new DataSet();
            // The empty DataSet is replaced by ExecuteSQL's result, which is checked for null
            // below.
            ds = objGen.ExecuteSQL(connectionString, query);
            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    if (ds.Tables[0].Rows.Count > 0)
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
                else
                {
                    navigatorsetting(false);
                }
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
    /// Shows or hides all three navigators together.
    /// </summary>
    public void navigatorsetting(bool Value)
    {
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
    }
    #region Page Navigation

    protected void DataGridNavigator2_Command1(object sender, CommandEventArgs e)
    {
        // The command argument carries the target page index. The grid is then bound once by
        // bindGrid and again from the session table.
        dgMDMCustomers.CurrentPageIndex = (int)e.CommandArgument;
        bindGrid();
        dgMDMCustomers.DataSource = (DataTable)Session["Data"];
        dgMDMCustomers.DataBind();
        Session["CustomersDivPgIndex"] = dgMDMCustomers.CurrentPageIndex;
        Session["CustomersDivPgCount"] = dgMDMCustomers.PageCount;
        Session["OldDataSet"] = dgMDMCustomers.Items.Count;
        PageCount = Convert.ToInt32(Session["CustomersDivPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        // Pages is page count times the item count on the current page. With 5 pages of 10 rows it
        // is 50; viewing a last page of 4 rows gives 20.
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Same steps as DataGridNavigator2_Command1, for the third navigator.
    /// </summary>
    protected void DataGridNavigator3_Command2(object sender, CommandEventArgs e)
    {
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

    /// <summary>
    /// Same steps as DataGridNavigator2_Command1, for the first navigator.
    /// </summary>
    protected void DataGridNavigator1_Command1(object sender, CommandEventArgs e)
    {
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
    #endregion

    /// <summary>
    /// The query does not read rbnType, so this rebinds the same list.
    /// </summary>
    protected void rbnType_SelectedIndexChanged(object sender, EventArgs e)
    {
        bindGrid();
    }
    /// <summary>
    /// Wired up in InitializeComponent, and it rebinds the grid from the database.
    /// </summary>
    protected void btnSelectedRecord_Click(object sender, EventArgs e)
    {
        bindGrid();
    }
}
