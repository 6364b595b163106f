/*
 * Lists MDMItem rows whose ID has no matching mdmid in SelsalixItemMDMIntegration, in a paged grid
 * with three navigator controls. Page_Load binds the grid on the first request and shows the
 * navigators only when rows came back. Each navigator command sets the page index, requeries
 * through bindGrid, rebinds from the table bindGrid left in Session["Data"], and stores paging
 * figures in session. Session["ErrorLocation"] and Session["ErrorPosition"] are updated as steps
 * progress, and exceptions are written to the log through Export rather than raised.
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


public partial class MDMItemList : System.Web.UI.Page
{
    Export exp = new Export();
    GenClass objGen = new GenClass();
    /// <summary>
    /// Scratch values, used only to compute Session["Pages"] in the navigator handlers.
    /// </summary>
    int Oldds, PageCount;
    OdbcDataAdapter da;
    OdbcConnection conn;
    DataSet ds;
    string connectionString;
    string query;
    string DivisionId, strLoginId, strAreaId;
    string strDivision = "";
    string chkValue = string.Empty;

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {           
            strLoginId = (string)Session["LoginId"];
            // ErrorLocation and ErrorPosition act as breadcrumbs in session that name the last
            // step reached before a failure.
            Session["ErrorLocation"] = "MDMItemList ASPX.CS Class, Page_load Event";
            Session["ErrorPosition"] = "Before OdbcConnection";

            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            conn = new OdbcConnection(connectionString);
            if (!IsPostBack)
            {
                // Navigators start hidden so that an empty or failed first query leaves no paging
                // controls showing.
                navigatorsetting(false);              
                dgMDMItems.CurrentPageIndex = 0;                
                // bindGrid may call navigatorsetting(false) itself, but the item count check below
                // decides the final visibility.
                bindGrid();

                if (dgMDMItems.Items.Count > 0)
                {
                    navigatorsetting(true);
                }
                else
                {
                    navigatorsetting(false);
                }
            }
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("MDMCustomerList.aspx.cs :Page_Load()", Ex.ToString());
        }
    }
    /// <summary>
    /// Shows or hides all three navigators together; the shown callers pass true only after the
    /// grid has bound at least one item.
    /// </summary>
    public void navigatorsetting(bool Value)
    {
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
    }
    protected void DataGridNavigator2_Command1(object sender, CommandEventArgs e)
    {
        // CommandArgument must carry the target page as a boxed int, or this cast throws.
        this.dgMDMItems.CurrentPageIndex = (int)e.CommandArgument;
        bindGrid();
        // Rebinds from the table cached by bindGrid; if the query returned no rows, the session
        // table is cleared and the grid stays empty.
        this.dgMDMItems.DataSource = (DataTable)Session["Data"];
        this.dgMDMItems.DataBind();

        // Keeps the page index, the page count and the row count of the page just shown in
        // session.
        Session["CustomersDivPgIndex"] = dgMDMItems.CurrentPageIndex;
        Session["CustomersDivPgCount"] = dgMDMItems.PageCount;
        Session["OldDataSet"] = dgMDMItems.Items.Count;

        PageCount = Convert.ToInt32(Session["CustomersDivPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        // Pages is the page count times the rows on the current page. For example, 4 pages with 10
        // rows shown gives 40, and a last page showing 3 rows gives 12.
        Session["Pages"] = PageCount * Oldds;
    }
    protected void DataGridNavigator3_Command2(object sender, CommandEventArgs e)
    {
        // Runs the same sequence as DataGridNavigator2_Command1, for the third navigator.
        this.dgMDMItems.CurrentPageIndex = (int)e.CommandArgument;
        bindGrid();
        this.dgMDMItems.DataSource = (DataTable)Session["Data"];
        this.dgMDMItems.DataBind();

        Session["CustomersDivPgIndex"] = dgMDMItems.CurrentPageIndex;
        Session["CustomersDivPgCount"] = dgMDMItems.PageCount;
        Session["OldDataSet"] = dgMDMItems.Items.Count;

        PageCount = Convert.ToInt32(Session["CustomersDivPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    protected void DataGridNavigator1_Command1(object sender, CommandEventArgs e)
    {
        // Runs the same sequence again, for the first navigator.
        this.dgMDMItems.CurrentPageIndex = (int)e.CommandArgument;
        bindGrid();
        this.dgMDMItems.DataSource = (DataTable)Session["Data"];
        this.dgMDMItems.DataBind();

        Session["CustomersDivPgIndex"] = dgMDMItems.CurrentPageIndex;
        Session["CustomersDivPgCount"] = dgMDMItems.PageCount;
        Session["OldDataSet"] = dgMDMItems.Items.Count;

        PageCount = Convert.ToInt32(Session["CustomersDivPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    protected void rbnType_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The radio selection and the button both just requery, because the query reads neither
        // control.
        bindGrid();
    }

    protected void btnSelectedRecord_Click(object sender, EventArgs e)
    {
        bindGrid();
    }

    public void bindGrid()
    {
        try
        {
            Session["ErrorLocation"] = "MDMItemList ASPX.CS Class, bindGrid Event";  
            // Clearing the grid first means that a failed or empty query leaves no stale rows on
            // screen.
            dgMDMItems.DataSource = null;
            dgMDMItems.DataBind();

            // Items already in SelsalixItemMDMIntegration by mdmid are excluded; a NULL mdmid in
            // that table makes NOT IN return no rows.
            query = "select * from dbo.MDMItem where ID not in(select mdmid from dbo.SelsalixItemMDMIntegration)";                

            Session["ErrorPosition"] = "Before ExecuteSQL";
            ds = new DataSet();
            // The DataSet returned by ExecuteSQL replaces the empty one created above.
            ds = objGen.ExecuteSQL(connectionString, query);

            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                dgMDMItems.DataSource = ds.Tables[0];
                dgMDMItems.DataBind();
                // The cached table is replaced when rows exist; an empty result clears it below.
                Session["Data"] = ds.Tables[0];
            }
            else
            {
                Session["Data"] = null;
                // Hiding the navigators here makes the paging controls disappear whenever the
                // query returns nothing.
                navigatorsetting(false);
            }
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("MDMItemList.aspx.cs :bindGrid()", Ex.ToString());
        }
    } 
}
