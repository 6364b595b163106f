/*
 * Lists orders that still have undispatched quantity, meaning placed minus dispatched is greater
 * than zero in orderdispatch, and lets the user narrow them to one distillery. First load and
 * search run the same order query; search filters the result in memory with a DataView instead of
 * changing the SQL. Each data row's first four cells, counting from 1, open NewDispatchDetail.aspx
 * in the parent's Detail frame with the order, distributor and distillery ids.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
public partial class NewDispatch : System.Web.UI.Page
{
	/// <summary>
	/// Supplies FillDropDown, which returns the data for both the distillery list and the order
	/// grid.
	/// </summary>
	private Order order=new Order();
	private void Page_Load(object sender, System.EventArgs e)
	{
		if(!Page.IsPostBack)
		{
			ddlDistillery.DataSource=order.FillDropDown("select distillerymaster.id,usermaster.name from distillerymaster,usermaster  where distillerymaster.userid=usermaster.id");
			ddlDistillery.DataTextField="name";
			ddlDistillery.DataValueField="id";
			ddlDistillery.DataBind();
			// btnSearch_Click treats index 0 as no distillery filter.
			ddlDistillery.Items.Insert(0,"--Select--");


			string strQuery;
			DataTable dt;
			strQuery="select p.id as orderid,u1.name as distillery,Pdistributor.distributor as distributor,convert(char(11),p.[date],113) as date, p.remarks,p.distilleryid,orderreceivedmaster.distributorid from orderplacedmaster p,orderreceivedmaster,usermaster u1, Pdistributor,distillerymaster where p.orderreceivedid=orderreceivedmaster.id and orderreceivedmaster.distributorid=Pdistributor.distributorid and p.distilleryid=distillerymaster.id  and distillerymaster.userid=u1.id and p.id in(select pid from orderdispatch where (placed-dispatched)>0) order by date,distillery,distributor";
			dt=order.FillDropDown(strQuery);
			dgOrder.DataSource=dt;
			dgOrder.DataBind();
			// Convert.ToInt32 turns a missing entry into 0, which turns paging off. A positive
			// count becomes the page size.
			int rowcount=Convert.ToInt32(Session["RowCount"]);
			if (rowcount>0)
			{
                dgOrder.AllowPaging = true;
				dgOrder.PageSize=rowcount;
			}
			else
			{
				dgOrder.AllowPaging = false;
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
		// The handlers are attached in InitializeComponent before the base Init runs, so they are
		// in place before Load fires.
		base.OnInit(e);
	}
		
	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
        this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
        this.dgOrder.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.dgOrder_ItemDataBound);
        this.Load += new System.EventHandler(this.Page_Load);

	}
	#endregion

	private void btnBack_Click(object sender, System.EventArgs e)
	{
		// Writes a script into the response that sends the parent window to OrderDispatched.aspx.
		string script="<script language=javascript>window.parent.location='OrderDispatched.aspx';</script>";
		Response.Write(script);
	}

	

	private void btnSearch_Click(object sender, System.EventArgs e)
	{
		
		string strQuery;
		DataTable dt;
		DataView dv;
		string rowfilter;
		strQuery="select p.id as orderid,u1.name as distillery,Pdistributor.distributor as distributor,convert(char(11),p.[date],113) as date, p.remarks,p.distilleryid,orderreceivedmaster.distributorid from orderplacedmaster p,orderreceivedmaster,usermaster u1, Pdistributor,distillerymaster where p.orderreceivedid=orderreceivedmaster.id and orderreceivedmaster.distributorid=Pdistributor.distributorid and p.distilleryid=distillerymaster.id  and distillerymaster.userid=u1.id and p.id in(select pid from orderdispatch where (placed-dispatched)>0) order by date,distillery,distributor";
		dt=order.FillDropDown(strQuery);
		dv=new DataView(dt);
		rowfilter="";
		if(this.ddlDistillery.SelectedIndex!=0)
			rowfilter="distilleryid='" + this.ddlDistillery.SelectedValue + "'";
		dv.RowFilter=rowfilter;
		dgOrder.DataSource=dv;
		dgOrder.DataBind();
	}

	private void dgOrder_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
	{
		// DataItem is null for header and footer items, so only data rows get the cursor style and
		// click handlers.
		if(e.Item.DataItem!=null)
		{
			e.Item.Cells[1].CssClass="Cursor";
			e.Item.Cells[2].CssClass="Cursor";
			e.Item.Cells[3].CssClass="Cursor";
			e.Item.Cells[4].CssClass="Cursor";


			// Column names are looked up in the DataRowView without regard to case, so "ORDERID"
			// matches the orderid alias in the query.
			e.Item.Cells[1].Attributes.Add("onmouseup","javascript:window.parent.frames['Detail'].location='NewDispatchDetail.aspx?ORDERID=" + DataBinder.Eval(e.Item.DataItem,"ORDERID").ToString() + "&DISTRIBUTORID=" + DataBinder.Eval(e.Item.DataItem,"DISTRIBUTORID").ToString() + "&DISTILLERYID=" + DataBinder.Eval(e.Item.DataItem,"DISTILLERYID").ToString() + "';");
			e.Item.Cells[2].Attributes.Add("onmouseup","javascript:window.parent.frames['Detail'].location='NewDispatchDetail.aspx?ORDERID=" + DataBinder.Eval(e.Item.DataItem,"ORDERID").ToString() + "&DISTRIBUTORID=" + DataBinder.Eval(e.Item.DataItem,"DISTRIBUTORID").ToString() + "&DISTILLERYID=" + DataBinder.Eval(e.Item.DataItem,"DISTILLERYID").ToString() + "';");
			e.Item.Cells[3].Attributes.Add("onmouseup","javascript:window.parent.frames['Detail'].location='NewDispatchDetail.aspx?ORDERID=" + DataBinder.Eval(e.Item.DataItem,"ORDERID").ToString() + "&DISTRIBUTORID=" + DataBinder.Eval(e.Item.DataItem,"DISTRIBUTORID").ToString() + "&DISTILLERYID=" + DataBinder.Eval(e.Item.DataItem,"DISTILLERYID").ToString() + "';");
			e.Item.Cells[4].Attributes.Add("onmouseup","javascript:window.parent.frames['Detail'].location='NewDispatchDetail.aspx?ORDERID=" + DataBinder.Eval(e.Item.DataItem,"ORDERID").ToString() + "&DISTRIBUTORID=" + DataBinder.Eval(e.Item.DataItem,"DISTRIBUTORID").ToString() + "&DISTILLERYID=" + DataBinder.Eval(e.Item.DataItem,"DISTILLERYID").ToString() + "';");
		}
	}
}
