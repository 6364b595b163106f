/*
 * Lets a user pick received order lines that still have unplaced quantity and record them as
 * placements with a chosen distillery. On the first request, Page_Load fills the distillery and
 * distributor filters and binds the grid unfiltered; btnSearch_Click builds an extra where
 * fragment with positional ? parameters and rebinds. BindDataGrid lists received order items whose
 * received quantity exceeds the sum already placed, then BindDDL fills each row's distillery list,
 * quantity box and today's date. btnAdd_Click walks the checked rows, opening a new
 * orderplacedmaster record whenever the order or distillery changes and adding orderplaceddetails
 * rows under it. All database access goes through Fill, Execute and GetNewPlacedId, which log
 * OdbcException and record progress in Session.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Collections;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

public partial class GenerateOrderPlaced : System.Web.UI.Page
{
	Export exp = new Export();
	GenClass cmGen = new GenClass();
	/// <summary>
	/// Set by Execute; btnAdd_Click reads it right after inserting a master row to decide whether
	/// to add details, so it reflects only the most recent Execute call.
	/// </summary>
	private bool lastExecuteFailed = false;
	
	private void Page_Load(object sender, System.EventArgs e)
	{
		// Filters and grid are bound only on the first request; postbacks from the search and add
		// buttons rebind nothing here.
		if(!IsPostBack)
		{
			try 
			{
				Session["ErrorLocation"] = "GenerateOrderPlaced ASPX.CS, Page_Load Event";
				Session["ErrorPosition"] = "Before OdbcConnection";
				Session["ErrorPosition"] = "Before Filling ddlDistillery For Distillery";
				//				Filling ddlDistillery With Distillery Names

				string Query = "select distillerymaster.id,usermaster.name from distillerymaster,usermaster where distillerymaster.userid=usermaster.id order by usermaster.name";
				ddlDistillery.DataSource = Fill(Query);
				ddlDistillery.DataTextField = "name";
				ddlDistillery.DataValueField = "id";
				ddlDistillery.DataBind();
				// The prompt item sits at index 0, which is why btnSearch_Click treats
				// SelectedIndex 0 as no choice.
				ddlDistillery.Items.Insert(0,"Select Distillery");
				Session["ErrorPosition"] = "Before Filling ddlDistillery For Distributor";
				//				Filling ddlDistributor With Distributor Names
				Query = "select DistributorId as Id,Distributor as Name from PDistributor,"+
						"(select areaid from AreaParentList,(select userareaid from UserAreaMapping where UserId =?" + 
						") as usermultiarea where AreaParentId like " +
						" '%' + usermultiarea.UserAreaId + '%') as a where PDistributor.AREAID = a.Areaid" +
						" ORDER BY NAME";
				// The single ? is bound to the logged-in user's id. A distributor qualifies when
				// its area's AreaParentId contains any of the user's area ids as a substring, via
				// LIKE '%' + id + '%'.
				ddlDistributor.DataSource = Fill(Query, (string)Session["LoginId"]);
				ddlDistributor.DataTextField = "name";
				ddlDistributor.DataValueField = "id";
				ddlDistributor.DataBind();
				ddlDistributor.Items.Insert(0,"Select Distributor");

				Session["ErrorPosition"] = "After Filling ddlDistillery For Distributor";
				BindDataGrid("");
				// A positive RowCount from Session becomes the grid page size; a missing value
				// converts to 0 and disables paging.
				int RCount = Convert.ToInt32(Session["RowCount"]);
				if (RCount > 0) 
				{
					dgOrder.AllowPaging = true;
					dgOrder.PageSize = RCount;
				}
				else 
				{
					dgOrder.AllowPaging = false;
				}

			}
			catch(OdbcException Err)
			{
				exp.WriteToLog("GenerateOrderPlaced ASPX.CS, Page_Load Event",Err.ToString());
			}
		}
	}
	public void BindDataGrid(string where) 
	{
		// No extra conditions and no parameters, so every order item with unplaced quantity is
		// listed.
		BindDataGrid(where, new object[0]);
	}
	private void BindDataGrid(string where, params object[] values) 
	{
		// recvqty and placedqty are the same expression: received quantity minus the sum placed
		// for that order and item. With recv 100 and placements of 30 and 20 the row shows 50;
		// once it reaches 0 the having clause drops it.
		string Query = "select convert(char(11),m.indentdate,113) as date,u.name as distributor,i.name as item,i.id as itemid, (p.recv-sum(p.placed)) as recvqty,(p.recv-sum(p.placed)) as placedqty, l.distilleryid,m.id " +
			" from orderreceivedmaster m,orderreceiveddetails d,distributoritemlink l,itemmaster i,distributormaster,usermaster u,orderplacement p "+
			" where l.distributorid=distributormaster.id and  distributormaster.userid=u.id and l.itemid=i.id and  l.distributorid=m.distributorid and m.id=d.orderid and  d.itemid=l.itemid and " +
			" p.rid=m.id and p.itemid=i.id";
		string having = " group by m.id,m.indentdate,i.name,i.id,u.name,l.distilleryid,p.recv having (p.recv-sum(p.placed))>0 order by m.id,u.name,i.name ";
		// The where fragment lands between the join conditions and the group by, so it must begin
		// with " and", and its ? markers must match values in order.
		Query += where+having;

		dgOrder.DataSource = Fill(Query, values);
		dgOrder.DataBind();
		BindDDL();
	}

	public System.Data.DataTable Fill(string query)
	{
		return Fill(query, new object[0]);
	}
	public System.Data.DataTable Fill(string query, params object[] values)
	{
		DataSet ds = new DataSet();
		try
		{
			Session["ErrorLocation"] = "GenerateOrderPlaced ASPX.CS,  Fill Function";
			Session["ErrorPosition"] = "Before OdbcConnection";
			OdbcConnection cn = new OdbcConnection();
			cn.ConnectionString = ConfigurationSettings.AppSettings["connectionString"];
			OdbcDataAdapter da = new OdbcDataAdapter(query,cn);
			// A timeout of 0 lets the query run without a time limit.
			da.SelectCommand.CommandTimeout = 0;
			foreach (object value in values)
			{
				// ODBC parameters are positional, so each value binds to the next ? in the text;
				// null is sent as an empty string.
				da.SelectCommand.Parameters.AddWithValue("?", value ?? "");
			}
			// The adapter opens and closes the connection itself around the fill.
			da.Fill(ds);
			Session["ErrorPosition"] = "Afer Filling DataSet";
		}
		catch (OdbcException Err)
		{
			exp.WriteToLog("GenerateOrderPlaced ASPX.CS,  Fill Function",Err.ToString());
		}
		return ds.Tables[0];
	}

	public void BindDDL()
	{
		// Unlike the filter list, this one is not sorted by name.
		string Query = "select distillerymaster.id,usermaster.name from distillerymaster,usermaster where distillerymaster.userid=usermaster.id";
		DataTable dt = Fill(Query);
		foreach (DataGridItem dgItem in dgOrder.Items)
		{
			DropDownList Distillery = (DropDownList)dgItem.FindControl ("Distillery");
			if (Distillery != null) 
			{
				Distillery.DataSource = dt;
				Distillery.DataTextField = "name";
				Distillery.DataValueField = "id";
				Distillery.DataBind();
				// The cell indexes read here and in btnAdd_Click (9 distillery id, 5 unplaced
				// quantity, 10 order id, 11 item id) must match the grid's column order.
				Distillery.SelectedValue = dgItem.Cells[9].Text;
			}
			TextBox txtUnplaced = (TextBox)dgItem.FindControl ("txtRecvQty");
			if (txtUnplaced != null) 
			{
				txtUnplaced.Text = dgItem.Cells[5].Text;
			}
			TextBox lblPlDate =  (TextBox)dgItem.FindControl ("txtPlDate");
			if (lblPlDate != null) 
			{
				// Placement date defaults to today as day/abbreviated month/four-digit year.
				lblPlDate.Text = DateTime.Now.ToString("dd/MMM/yyyy");
			}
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
		
	/// <summary>
	///		Required method for Designer support - do not modify
	///		the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{   
		this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
		this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
		this.Load += new System.EventHandler(this.Page_Load);

	}
	#endregion

	private void btnSearch_Click(object sender, System.EventArgs e)
	{
		string where = "";
		ArrayList values = new ArrayList();
		if(ddlDistillery.SelectedIndex > 0) 
		{
			where = where + " and l.distilleryid=?";
			values.Add(ddlDistillery.SelectedValue);
		}
		if(ddlDistributor.SelectedIndex > 0) 
		{
			where = where + " and l.distributorid=?";
			values.Add(ddlDistributor.SelectedValue);
		}
		else 
		{
			where += " and DistributorMaster.id in (select distributorid from PDistributor,"+
				"(select areaid from AreaParentList,(select userareaid from UserAreaMapping where UserId =?) as usermultiarea where AreaParentId like " +
				" '%' + usermultiarea.UserAreaId + '%') as a where PDistributor.AREAID = a.Areaid)";
			// With no distributor chosen, results are limited to distributors in the user's areas,
			// using the same subquery as the Page_Load distributor list.
			values.Add((string)Session["LoginId"]);
		}
		DateTime date;
		if(txtDate.Text != "") 
		{
			try
			{
				// The parse only validates; the raw text is what gets bound, and unparseable text
				// silently drops the date filter.
				date = Convert.ToDateTime(txtDate.Text);
				where = where + " and m.indentdate=?";
				values.Add(txtDate.Text);
			}
			catch(FormatException)
			{
			}
		}
		// values was filled in the same order the ? markers were appended.
		BindDataGrid(where, values.ToArray());
	}
	public string GetNewPlacedId() 
	{
		try
		{
			Session["ErrorLocation"] = "GenerateOrderPlaced ASPX.CS, GetNewPlacedId Function";
			Session["ErrorPosition"] = "Before OdbcConnection";
			// Next id is the highest numeric id plus one, or 1 for an empty table; a maximum of 41
			// yields "42".
			string UpdateQry = "select isnull(max(CAST(id AS NUMERIC)),0) +1 from orderplacedmaster";
			OdbcConnection cn = new OdbcConnection();
			cn.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
			cn.Open();
			Session["ErrorPosition"] = "After OdbcConnection";
			OdbcCommand cmd = new OdbcCommand(UpdateQry,cn);
			object obj = cmd.ExecuteScalar();
			cn.Close();
			Session["ErrorPosition"] = "After ExecuteScalar";
			if(obj != null) 
			{
				return obj.ToString();
			}
		}
		catch(OdbcException Err)
		{
			exp.WriteToLog("GenerateOrderPlaced ASPX.CS, GetNewPlacedId Function",Err.ToString());
		}
		// Reached on an ODBC failure or a null scalar.
		return "";
	}
	public void Execute(string query)
	{
		Execute(query, new object[0]);
	}
	public void Execute(string query, params object[] values)
	{
		try
		{
			// Cleared first so an earlier failure does not carry over to this call.
			lastExecuteFailed = false;
			Session["ErrorLocation"] = "GenerateOrderPlaced ASPX.CS, Execute Function";
			Session["ErrorPosition"] = "Before OdbcConnection";
			OdbcConnection cn = new OdbcConnection();
			cn.ConnectionString = ConfigurationSettings.AppSettings["connectionString"];
			cn.Open();
			Session["ErrorPosition"] = "After OdbcConnection";
			OdbcCommand cmd = new OdbcCommand(query,cn);
			foreach (object value in values)
			{
				cmd.Parameters.AddWithValue("?", value ?? "");
			}
			cmd.ExecuteNonQuery();
			cn.Close();
			Session["ErrorPosition"] = "After ExecuteNonQuery";
		}
		catch(OdbcException Err)
		{
			exp.WriteToLog("GenerateOrderPlaced ASPX.CS, Execute Function",Err.ToString());
			lastExecuteFailed = true;
		}
	}
	private void btnAdd_Click(object sender, System.EventArgs e)
	{
		string currentOrder = "";
		string currentDistiller = "";
		string newPlacedId = "";
		// BindDataGrid orders rows by order id, so an order's rows are adjacent. Checked rows A/X,
		// A/X, A/Y produce two master rows: the first with two details, the second with one.
		foreach (DataGridItem dgItem in dgOrder.Items)
		{
			CheckBox cb = (CheckBox)dgItem.FindControl("ChkOrder");
			TextBox txtRecvd = (TextBox)dgItem.FindControl ("txtRecvQty");
			TextBox plDate = (TextBox)dgItem.FindControl ("txtPlDate");
			TextBox remarks = (TextBox)dgItem.FindControl ("txtRemarks");
			DropDownList distillery = (DropDownList)dgItem.FindControl ("Distillery");
			if(cb != null) 
			{
				if(cb.Checked) 
				{
					if((currentOrder != dgItem.Cells[10].Text) || currentDistiller != distillery.SelectedValue) 
					{

						newPlacedId = GetNewPlacedId();
						// Pads to 15 characters, so "42" becomes "000000000000042".
						newPlacedId = newPlacedId.PadLeft(15,'0');
						if(newPlacedId != "") 
						{
							string qry = "insert into orderplacedmaster values(?,?,?,?,?)";
							// Master columns are bound as new id, received order id, distillery,
							// placement date and remarks.
							Execute(qry, newPlacedId, dgItem.Cells[10].Text, distillery.SelectedValue, plDate.Text, remarks.Text);
							if(lastExecuteFailed) { newPlacedId = ""; ClientScript.RegisterStartupScript(GetType(), "placeFailed", "alert('The order could not be placed.');", true); }
							if(newPlacedId != "" && txtRecvd.Text != "") 
							{
								qry = "insert into orderplaceddetails values (?,?,?)";
								// Detail columns are bound as placed id, item id and quantity.
								Execute(qry, newPlacedId, dgItem.Cells[11].Text, txtRecvd.Text);
							}
						}
						// Tracking advances even after a failed insert, so later rows of the same
						// group add no details because newPlacedId is empty.
						currentOrder = dgItem.Cells[10].Text;
						currentDistiller = distillery.SelectedValue;
					}
					else
					{
						if(newPlacedId != "" && txtRecvd.Text != "") 
						{
							string qry = "insert into orderplaceddetails values (?,?,?)";
							Execute(qry, newPlacedId, dgItem.Cells[11].Text, txtRecvd.Text);
						}
					}
				}
			}
		}
		
		
	}
}
