/*
 * Lists received orders per distributor and lets the user search, page through, open, add and
 * delete them. The first request fills the distributor list with only the distributors in the
 * logged-in user's mapped areas, hides the navigators and sets the grid's page size from
 * Session["RowCount"]. A search loads every order from the database, filters it in memory through
 * a DataView, and stores the table and view in session. The navigator handlers and the delete
 * handler work only from that stored view, so a search must run first. Opening or adding an order
 * writes script that shows OrderReceived.aspx in a popup.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;

public partial class OrderMaster : System.Web.UI.Page
{
	Order order = new Order();
	GenClass cmGen = new GenClass();

	/// <summary>
	/// Scratch values used only inside the navigator handlers to work out Session["Pages"].
	/// </summary>
	int Oldds, PageCount;
	private void Page_Load(object sender, System.EventArgs e)
	{

		if (!(IsPostBack))
		{
			lblHeading.Text = cmGen.getPageHeading(Path.GetFileName(Request.Path), 0);

			// Keeps a distributor when its area appears in AreaParentList with an AreaParentId
			// containing one of the user's mapped area ids. Quotes in the login id are doubled so
			// they stay inside the SQL literal.
			ddlDistributor.DataSource = order.FillDropDown("select Distributorid,Distributor from PDistributor " +
			" where Areaid in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + ((string)Session["LoginId"] ?? "").Replace("'", "''") + "') as usermultiarea where AreaParentId like " +
			" '%' + usermultiarea.UserAreaId + '%') ORDER BY Distributor");

			ddlDistributor.DataTextField = "Distributor";
			ddlDistributor.DataValueField = "Distributorid";
			ddlDistributor.DataBind();
			// The placeholder sits at index 0, and the search treats index 0 as no distributor
			// filter.
			ddlDistributor.Items.Insert(0, "--Select--");

			navigatorSetting(false);

			// Convert.ToInt32 returns 0 for a missing session value, so an unset row count turns
			// paging off.
			int gid = Convert.ToInt32(Session["RowCount"]);

			if (gid > 0)
			{
				dgOrder.AllowPaging = true;
				dgOrder.PageSize = gid;
			}
			else
				dgOrder.AllowPaging = false;
		}

	}

	#region Web Form Designer generated code
	override protected void OnInit(EventArgs e)
	{
		//
		// CODEGEN: This call is required by the ASP.NET Web Form Designer.
		//
		InitializeComponent();
		base.OnInit(e);
	}
	private void InitializeComponent()
	{
		this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
		this.btnAddNew.Click += new System.EventHandler(this.btnAddNew_Click);
		this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
		this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
		this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
		this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);
		this.Load += new System.EventHandler(this.Page_Load);

	}
	#endregion

	private void btnSearch_Click(object sender, System.EventArgs e)
	{
		// The status column is '1' when some orderplacement row for the order has recv minus
		// placed at or below zero. Otherwise it is '0'. The dates are trimmed to eleven characters
		// of style 113: day, short month name, four-digit year.
		string strSQL = "select orderreceivedmaster.id as orderid,PDistributor.distributor as distributorname,convert(char(11),indentdate,113) as indentdate,convert(char(11),dispatchdate,113) as dispatchdate, remarks,PDistributor.distributorid,contact, " +
			" case " +
			" when orderreceivedmaster.id in (select rid from orderplacement where (recv-placed)<=0) then '1' else '0' end as status " +
			"from orderreceivedmaster,PDistributor where orderreceivedmaster.distributorid=PDistributor.distributorid " +
			" order by orderreceivedmaster.id";
		DataTable dt = order.FillDropDown(strSQL);

		DataView dv = new DataView(dt);

		string strSearch = "";

		if (ddlDistributor.SelectedIndex != 0)
		{
			strSearch = "distributorid='" + ddlDistributor.SelectedValue + "'";
		}
		if (txtIndentDate.Text != "")
		{
			DateTime Fdt;
			// An unparseable date ends the search without rebinding, so the grid keeps its
			// previous rows.
			if (!DateTime.TryParse(txtIndentDate.Text, out Fdt))
				return;
			if (strSearch != "")
			{
				// This is an exact string match, so the date is formatted the same way as the SQL
				// column.
				strSearch = strSearch + " and indentdate='" + Fdt.ToString("dd MMM yyyy") + "'";
			}
			else
			{
				strSearch = "indentdate='" + Fdt.ToString("dd MMM yyyy") + "'";
			}
		}

		if (txtDispatchDate.Text != "")
		{
			DateTime Tdt;
			if (!DateTime.TryParse(txtDispatchDate.Text, out Tdt))
				return;
			if (strSearch != "")
			{
				strSearch = strSearch + " and dispatchdate='" + Tdt.ToString("dd MMM yyyy") + "'";
			}
			else
			{
				strSearch = "dispatchdate='" + Tdt.ToString("dd MMM yyyy") + "'";
			}
		}

		if (txtContact.Text != "")
		{
			if (strSearch != "")
			{
				// Matches contacts that start with the text, with quotes doubled for the RowFilter
				// literal.
				strSearch = strSearch + " and contact like '" + txtContact.Text.Replace("'", "''") + "%'";
			}
			else
			{
				strSearch = "contact like '" + txtContact.Text.Replace("'", "''") + "%'";
			}
		}

		// Option value 1 keeps rows with status 0 and value 2 keeps rows with status 1. Index 0
		// adds no status filter.
		if (ddlOption.SelectedIndex > 0)
		{
			if (strSearch != "")
			{
				strSearch = strSearch + " and";
			}
			if (ddlOption.SelectedValue == "1")
			{
				strSearch = strSearch + " status=0";
			}
			else if (ddlOption.SelectedValue == "2")
			{
				strSearch = strSearch + " status=1";
			}
		}

		dv.RowFilter = strSearch;

		dgOrder.DataSource = dv;
		// Goes back to the first page because the new filter may give fewer pages than before.
		dgOrder.CurrentPageIndex = 0;
		dgOrder.DataBind();

		if (dgOrder.Items.Count != 0)
		{

			navigatorSetting(true);
		}
		else
		{

			navigatorSetting(false);
		}

		// Session["ds"] is the view that paging and delete read later.
		Session["Order"] = dt;
		Session["ds"] = dv;
	}

	private void btnAddNew_Click(object sender, System.EventArgs e)
	{

		// An empty ORDERID opens the popup for a new order. Session["OrderRecv"] is cleared after
		// the script is written.
		string str = "<Script language=javascript>mywin=window.open('','_blank','status=no,scrollbars=1,width=700,height=400,left=270,top=220');" + "mywin.location.href='OrderReceived.aspx?ORDERID=';mywin.focus();</script>";

		Response.Write(str);
		Session["OrderRecv"] = null;
	}

	private void btnDelete_Click(object sender, System.EventArgs e)
	{
		DataView dv = Session["ds"] as DataView;
		if (dv == null)
			return;
		// ToTable copies the rows in the view's filtered order, so a grid item's DataSetIndex
		// points at the same row here.
		DataTable dt = dv.ToTable();

		foreach (DataGridItem itm in dgOrder.Items)
		{
			CheckBox chk = (CheckBox)itm.FindControl("ChkOrder");
			if (chk != null)
			{
				if (chk.Checked == true)
				{
					// Detail rows are deleted before their master row.
					string strSQL = "delete orderreceiveddetails where orderid='" + dt.Rows[itm.DataSetIndex]["OrderId"].ToString() + "'";
					order.ExecuteNonQuery(strSQL);
					strSQL = "delete orderreceivedmaster where id='" + dt.Rows[itm.DataSetIndex]["OrderId"].ToString() + "'";
					order.ExecuteNonQuery(strSQL);
				}
			}
		}
	}


	protected void dgOrder_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
	{
		// The grid supplies the order id as the command argument.
		string OrderId = (string)e.CommandArgument;
		string path = "OrderReceived.aspx?ORDERID=" + OrderId;
		string str = "<Script language=javascript>mywin=window.open('','_blank','status=no,scrollbars=1,width=700,height=400,left=270,top=220');" + "mywin.location.href='" + path + "';mywin.focus();</script>";

		Response.Write(str);
	}

	private void BindGrid()
	{
		dgOrder.DataSource = (DataView)Session["ds"];
		dgOrder.DataBind();
	}

	private void dgLeftNav_Command(object sender, CommandEventArgs e)
	{
		// The navigator control passes the target page index as an int.
		dgOrder.CurrentPageIndex = (int)e.CommandArgument;
		BindGrid();

		// Session["Pages"] is the page count times the number of rows on the current page. For
		// example, 3 pages with 7 rows shown gives 21.
		Session["CustMasterPgIndex"] = dgOrder.CurrentPageIndex;
		Session["CustMasterPgCount"] = dgOrder.PageCount;
		Session["OldDataSet"] = dgOrder.Items.Count;

		PageCount = Convert.ToInt32(Session["CustMasterPgCount"]);
		Oldds = Convert.ToInt32(Session["OldDataSet"]);

		Session["Pages"] = PageCount * Oldds;

	}

	private void dgCenterNav_Command(object sender, CommandEventArgs e)
	{
		// Same page handling as the left navigator.
		dgOrder.CurrentPageIndex = (int)e.CommandArgument;
		BindGrid();

		Session["CustMasterPgIndex"] = dgOrder.CurrentPageIndex;
		Session["CustMasterPgCount"] = dgOrder.PageCount;
		Session["OldDataSet"] = dgOrder.Items.Count;
		PageCount = Convert.ToInt32(Session["CustMasterPgCount"]);
		Oldds = Convert.ToInt32(Session["OldDataSet"]);

		Session["Pages"] = PageCount * Oldds;
	}

	private void dgRightNav_Command(object sender, CommandEventArgs e)
	{
		// Same page handling as the left navigator.
		dgOrder.CurrentPageIndex = (int)e.CommandArgument;
		BindGrid();

		Session["CustMasterPgIndex"] = dgOrder.CurrentPageIndex;
		Session["CustMasterPgCount"] = dgOrder.PageCount;
		Session["OldDataSet"] = dgOrder.Items.Count;
		PageCount = Convert.ToInt32(Session["CustMasterPgCount"]);
		Oldds = Convert.ToInt32(Session["OldDataSet"]);

		Session["Pages"] = PageCount * Oldds;
	}

	/// <summary>
	/// Shows or hides the three navigators together, depending on whether the last search returned
	/// rows.
	/// </summary>
	private void navigatorSetting(bool bVal)
	{
		dgCenterNav.Visible = bVal;
		dgLeftNav.Visible = bVal;
		dgRightNav.Visible = bVal;

	}
}
