/*
 * Lists the links between a distributor, a distillery and an item, filtered by three dropdowns,
 * and deletes the rows the user checks. Page_Load fills the dropdowns only on the first request.
 * BindGrid turns the dropdown choices into an extra SQL condition and passes it to dist.FillGrid.
 * The search button, the three pager navigators and the delete button all show results through
 * BindGrid. After deleting, the page runs the search handler again so the grid shows the current
 * rows.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public class DistributorItemLink : System.Web.UI.Page
{
    protected HtmlHead Head1;
    protected Label lblDistName;
    protected DropDownList cmbDistributor;
    protected Label lblItem;
    protected DropDownList cmbItem;
    protected Label lblDistillery;
    protected DropDownList cmbDistillery;
    protected Button btSearch;
    protected Button btReset;
    protected LinkButton btnDelete;
    protected DataGrid dgItem;
    protected HtmlGenericControl DIV1;
    protected Smile.net.DataGridNavigator DataGridNavigator2;
    protected Smile.net.DataGridNavigator DataGridNavigator1;
    protected Smile.net.DataGridNavigator DataGridNavigator3;
    protected HtmlForm Form1;

    /// <summary>
    /// Every query on this page goes through this object's Fill, FillGrid and ExecuteNonQuery.
    /// </summary>
    CDistributorItemLink dist = new CDistributorItemLink();
    Export exp = new Export();
    GenClass cmGen = new GenClass();
    AreaTree areaObj = new AreaTree();

    /// <summary>
    /// Doubles each single quote so the value can sit inside a '...' SQL literal; a null input
    /// stays null.
    /// </summary>
    private static string SqlEscape(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }
    
    /// <summary>
    /// Runs on every request, but its work is inside the !IsPostBack branch; on postbacks the
    /// dropdowns and grid headers keep the state view state restores.
    /// </summary>
    private void Page_Load(object sender, EventArgs e)
    {
        string userLoginId = (string)Session["LoginId"];
        if (!IsPostBack)
        {
            navigatorsettings(false);
            Session["ErrorLocation"] = "Error in DistributorItemLink.aspx.cs :Page_Load()";
            Session["ErrorPosition"] = "Before Select Distillery ";
            
            try
            {
                lblDistName.Text = cmGen.getLabelName("DISTRIBUTOR");
                lblItem.Text = cmGen.getLabelName("ITEM");
                // Labels end in two characters that are cut off for the column header; for
                // example, a label "Distributor :" of 13 characters becomes "Distributor" (13 - 2
                // = 11 characters).
                dgItem.Columns[2].HeaderText = lblDistName.Text.Substring(0, lblDistName.Text.Length - 2);
                dgItem.Columns[4].HeaderText = lblItem.Text.Substring(0, lblItem.Text.Length - 2);
                
                cmbDistillery.DataSource = dist.Fill("select distillerymaster.id,usermaster.name from usermaster,distillerymaster where distillerymaster.userid=usermaster.id order by usermaster.name");
                cmbDistillery.DataTextField = "name";
                cmbDistillery.DataValueField = "id";
                cmbDistillery.DataBind();
                // The placeholder at index 0 is what BindGrid reads as "no filter" through
                // SelectedIndex == 0.
                cmbDistillery.Items.Insert(0, "Select Distillery");
                
                Session["ErrorPosition"] = "Before Select Distributor ";
                // Shows only distributors in areas mapped to the logged-in user: an area matches
                // when its AreaParentId string contains one of the user's UserAreaId values
                // anywhere within it.
                cmbDistributor.DataSource = dist.Fill("select DistributorId as Id,Distributor as Name" +
                                                     " from PDistributor,AreaParentList,(select UserAreaId" +
                                                     " from UserAreaMapping where UserId = '" + SqlEscape(userLoginId) + "') as a where" +
                                                     " AreaParentId like '%' + a.UserAreaId + '%' and" +
                                                     " PDistributor.AREAID = AreaParentList.Areaid ORDER BY NAME");
                cmbDistributor.DataTextField = "name";
                cmbDistributor.DataValueField = "id";
                cmbDistributor.DataBind();
                cmbDistributor.Items.Insert(0, "Select " + lblDistName.Text.Substring(0, lblDistName.Text.Length - 2));
                
                Session["ErrorPosition"] = "Before Select Item ";
                cmbItem.DataSource = dist.Fill("select PItem.Item name, PItem.ItemId id from PItem order by name");
                cmbItem.DataTextField = "name";
                cmbItem.DataValueField = "id";
                cmbItem.DataBind();
                cmbItem.Items.Insert(0, "Select " + lblItem.Text.Substring(0, lblItem.Text.Length - 2));
                                
                
                // Convert.ToInt32 of a missing session value gives 0, so a missing or non-positive
                // RowCount turns paging off.
                int a = Convert.ToInt32(Session["RowCount"]);
                if (a > 0)
                {
                    dgItem.AllowPaging = true;
                    dgItem.PageSize = a;
                }
                else
                    dgItem.AllowPaging = false;
                
            }
            
            catch (OdbcException ex)
            {
                // Only ODBC errors are logged here; any other exception leaves the handler.
                exp.WriteToLog("DistributorItemLink.aspx.cs :Page_Load()", ex.ToString());
            }
        
        }
    }
    /// <summary>
    /// Builds the filter as a string of clauses that each begin with " and ", then hands it to
    /// FillGrid unchanged.
    /// </summary>
    public void BindGrid()
    {
        string wherecndt = "";
        // With no distributor chosen, the grid is still limited to the user's areas, using the
        // same area rule as the distributor dropdown.
        if (cmbDistributor.SelectedIndex != 0)
            wherecndt = wherecndt + " and distributorid='" + SqlEscape(cmbDistributor.SelectedValue) + "'";
        else
            wherecndt = wherecndt + " and DistributorMaster.id in" +
                        " (select distributorid from PDistributor,AreaParentList," +
                        " (select UserAreaId from UserAreaMapping where UserId = '" + SqlEscape((string)Session["LoginId"]) + "' ) as usermultiarea" +
                        " where AreaParentId" +
                        " like '%' + usermultiarea.UserAreaId + '%' and PDistributor.AREAID = AreaParentList.Areaid)";

        if (cmbDistillery.SelectedIndex != 0)
            wherecndt = wherecndt + " and distilleryid='" + SqlEscape(cmbDistillery.SelectedValue) + "'";

        if (cmbItem.SelectedIndex != 0)
            wherecndt = wherecndt + " and itemid='" + SqlEscape(cmbItem.SelectedValue) + "'";

        dgItem.DataSource = dist.FillGrid(wherecndt);
        dgItem.DataBind();
    }

    /// <summary>
    /// Shows or hides all three pager navigators together.
    /// </summary>
    public void navigatorsettings(bool Value)
    {
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
    }
    private void btSearch_Click(object sender, EventArgs e)
    {
        // Going back to page 0 keeps a new filter with fewer rows from leaving CurrentPageIndex
        // past the last page, which DataGrid rejects at bind time.
        dgItem.CurrentPageIndex = 0;
        BindGrid();
        // Items.Count counts only the rows on the current page, so the navigators stay hidden when
        // the search finds nothing.
        if (dgItem.Items.Count != 0)
        {
            navigatorsettings(true);
        }
        else
        {
            navigatorsettings(false);
        }
    }
    void DataGridNavigator1_Command(object sender, CommandEventArgs e)
    {
        // The navigator sends the target page index as an int in CommandArgument; the grid is then
        // bound again with the current filter.
        dgItem.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
    }
    void DataGridNavigator2_Command(object sender, CommandEventArgs e)
    {
        dgItem.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
    }
    void DataGridNavigator3_Command(object sender, CommandEventArgs e)
    {
        dgItem.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
    }
    /// <summary>
    /// Deletes one link for each checked row. Cells 5, 6 and 7 must hold the distributor,
    /// distillery and item ids, because the DELETE matches on all three. An ODBC error on one row
    /// is logged, and the loop moves on to the next row.
    /// </summary>
    private void btnDelete_Click(object sender, EventArgs e)
    {
        string sql_stmt = "";
        foreach (DataGridItem i in dgItem.Items)
        {
            CheckBox chk = (CheckBox)i.FindControl("chkDelete");
            if (chk != null)
            {
                if (chk.Checked)
                {
                    Session["ErrorLocation"] = "Error in DistributorItemLink.aspx.cs :btnDelete_Click()";
                    Session["ErrorPosition"] = "Before delete distributoritemlink";
                    try
                    {
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Deleting DistributorItemLink", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        sql_stmt = "delete distributoritemlink where " +
                                   "distributorid='" + SqlEscape(i.Cells[5].Text) + "' and distilleryid='" + SqlEscape(i.Cells[6].Text) + "' and itemid='" + SqlEscape(i.Cells[7].Text) + "'";
            
                        dist.ExecuteNonQuery(sql_stmt);
                    
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Deleted DistributorItemLink", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    }
                    catch (OdbcException ex)
                    {
                        exp.WriteToLog("DistributorItemLink.aspx.cs :btnDelete_Click()", ex.ToString());
                    }
                }
            }
        }
        // Runs the search again so the grid drops the deleted rows and starts from page 0.
        btSearch_Click(sender, e);
    }

    #region Web Form Designer generated code
    /// <summary>
    /// InitializeComponent must run before base.OnInit so the Page_Load handler is attached before
    /// the Load event is raised.
    /// </summary>
    override protected void OnInit(EventArgs e)
    {
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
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
        this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
        this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
        this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
        this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);        
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion
}
