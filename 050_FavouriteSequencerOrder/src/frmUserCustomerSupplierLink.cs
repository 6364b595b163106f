/*
 * Moves the customer-division rows of a base user to another user. On the first request the grid
 * is bound to the base user's customer divisions. Each row's drop-down lists users of type '2'
 * whose organization-tree parent is that base user. btnUpdate_Click walks the grid and saves each
 * row where a new user was picked, then returns to UserMaster.aspx.
 */
using Smile.net;
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public class frmUserCustomerSupplierLink : System.Web.UI.Page
{
	protected DataGrid grdCustArea;
	protected DataGridNavigator dgLeftNav;
	protected DataGridNavigator dgCenterNav;
	protected DataGridNavigator dgRightNav;
	protected Button btnUpdate;
	protected HtmlForm Form1;

	AreaTree areaTree = new AreaTree();
	GenClass genObj = new GenClass();
	OrganizationTree orgTree = new OrganizationTree();
	private string user;
	private string query;
	DataSet ds;
	private string divisionId;

	private void Page_Load(object sender, System.EventArgs e)
	{
		// The userId query value is required; without it ToString throws. The placeholder "Select
		// Base User" means no user was chosen, so the grid stays unbound.
		user = Request.QueryString["userId"].ToString();
		if (!this.Page.IsPostBack)
		{
			if (user != "Select Base User")
			{
				grdCustArea.DataSource = orgTree.getCustomerDivision(ConfigurationSettings.AppSettings["ConnectionString"], user);
				grdCustArea.DataBind();
				for (int i = 0; i < grdCustArea.Items.Count; i++)
				{
					// Reaches the drop-down by position (cell 4, control 1), so it depends on the
					// grid's column layout; the same query runs once per row.
					DropDownList ddlCust = (DropDownList)grdCustArea.Items[i].Cells[4].Controls[1];
					query = "SELECT USERMASTER.id,USERMASTER.Name FROM USERMASTER WHERE USERMASTER.Type = '2' AND USERMASTER.id IN (Select ORGANIZATIONTREE.userId From ORGANIZATIONTREE WHERE ORGANIZATIONTREE.parentId = '" + user.Replace("'", "''") + "' )";
					ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
					ddlCust.DataSource = ds;
					ddlCust.DataTextField = "Name";
					ddlCust.DataValueField = "Id";
					ddlCust.DataBind();
					// Index 0 is a placeholder; btnUpdate_Click ignores rows still on it.
					ddlCust.Items.Insert(0, "Select New User");
				}
			}
			// A missing RowCount converts to 0, which turns paging off; a positive value becomes
			// the page size.
			if (Convert.ToInt32(Session["RowCount"]) > 0)
			{
				grdCustArea.AllowPaging = true;
				grdCustArea.PageSize = Convert.ToInt32(Session["RowCount"]);
			}
			else
				grdCustArea.AllowPaging = false;
		}
	}

	protected override void OnInit(EventArgs e)
	{
		// Handlers are attached before base.OnInit so the Load handler is in place when Load
		// fires.
		InitializeComponent();
		base.OnInit(e);
	}

	private void InitializeComponent()
	{
		this.btnUpdate.Click += new System.EventHandler(btnUpdate_Click);
		this.Load += new System.EventHandler(Page_Load);
	}

	private void btnUpdate_Click(object sender, EventArgs e)
	{

		foreach (DataGridItem di in grdCustArea.Items)
		{
			DropDownList ddlUser = (DropDownList)(di.FindControl("ddlNewUser"));
			string userId = ddlUser.SelectedValue.ToString();
			// The row key comes from DataKeys by item index and the division id from the label in
			// cell 3.
			string dataKey = grdCustArea.DataKeys[di.ItemIndex].ToString();
			Label lblDivId = (Label)grdCustArea.Items[di.ItemIndex].Cells[3].Controls[1];
			divisionId = lblDivId.Text.ToString();

			// A row is saved only when key, division and selected user are all non-empty and a
			// real user, not the placeholder, is chosen.
			if (dataKey != "" && userId != "" && ddlUser.SelectedIndex > 0 && divisionId != "")
			{
				orgTree.UpdateCustomerDivisionSalesman(ConfigurationSettings.AppSettings["ConnectionString"], dataKey.Trim(), divisionId.Trim(), userId.Trim());
			}
		}
		Response.Redirect("UserMaster.aspx");
	}
}
