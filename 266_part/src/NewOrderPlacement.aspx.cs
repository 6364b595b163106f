/*
 * Lists received orders that still have unplaced quantity and lets the user filter them by
 * distributor. On first load it fills the distributor list with distributors in the areas mapped
 * to the logged-in user, then binds the order grid. Search runs the same order query again and
 * filters it in memory with a DataView. Each data row's cells 1 to 4 open NewPlacementDetails.aspx
 * for that order in the parent page's Detail frame when the mouse button is released.
 */
using System;
using System.Data; using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml; using System.IO;

public partial class NewOrderPlacement : System.Web.UI.Page
{
    /// <summary>
    /// FillDropDown is used here as a general query-to-DataTable helper, for both the list and the
    /// grid.
    /// </summary>
    Order order = new Order();

    void Page_Load(object sender, System.EventArgs e)
    {
        // Postbacks keep the list and grid as they are until Search binds the grid again.
        if (!IsPostBack)
        {
        // A distributor's area counts if some AreaParentList row has an AreaParentId that contains
        // one of the user's area ids as text, through LIKE '%id%'. An id of "12" therefore also
        // matches text containing "112". Apostrophes in LoginId are doubled before it is added.
        ddlDistributor.DataSource = order.FillDropDown("select Distributorid,Distributor from PDistributor  where Areaid in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + Convert.ToString(Session["LoginId"]).Replace("'", "''") + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') ORDER BY Distributor");

        ddlDistributor.DataTextField="Distributor";       
        ddlDistributor.DataValueField="Distributorid";       
        ddlDistributor.DataBind();
        // The placeholder goes in after binding, so it sits at index 0; btnSearch_Click reads
        // index 0 as "no filter".
        ddlDistributor.Items.Insert(0,"--Select--");

        // An order is listed while some orderplacement row has recv greater than placed. Style 113
        // cut to char(11) keeps only the day, month name and year.
        string strSQL = "select r.id as orderid,d.distributor as distributorname,"+
                         "convert(char(11),r.indentdate,113) as indentdate, "+
                          "convert(char(11),r.dispatchdate,113) as dispatchdate,"+
                          "r.distributorid,r.remarks from orderreceivedmaster r, PDistributor d "+
                          "where r.distributorid=d.distributorid "+
                          "and r.id in(select rid from orderplacement where (recv-placed)>0)";

        DataTable dt=order.FillDropDown(strSQL);
        dgOrder.DataSource=dt;
        dgOrder.DataBind();

        // A missing session value converts to 0, which turns paging off.
        int intRowCount = Convert.ToInt32(Session["RowCount"]);

        if (intRowCount > 0)
        {
            dgOrder.AllowPaging = true;
            dgOrder.PageSize = intRowCount;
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
        base.OnInit(e);
    }
		
    ///		Required method for Designer support - do not modify
    ///		the contents of this method with the code editor.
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
        // Sends the parent window, not just this frame, to OrderPlaced.aspx.
        string strJS="<script language=javascript>window.parent.location='OrderPlaced.aspx';</script>";
        Response.Write(strJS);
    }

    private void btnSearch_Click(object sender, System.EventArgs e)
    {
        // Repeats the Page_Load order query, so the search always works on fresh data rather than
        // on the grid's earlier rows.
        string strSQL = "select r.id as orderid,d.distributor as distributorname,"+
                         "convert(char(11),r.indentdate,113) as indentdate, "+
                          "convert(char(11),r.dispatchdate,113) as dispatchdate,"+
                          "r.distributorid,r.remarks from orderreceivedmaster r, PDistributor d "+
                          "where r.distributorid=d.distributorid "+
                          "and r.id in(select rid from orderplacement where (recv-placed)>0)";
         

        DataTable dt=order.FillDropDown(strSQL);

        DataView dv=new DataView(dt);
        string strFilter="";

        // With the placeholder selected, the filter stays empty and the DataView shows every row.
        if (ddlDistributor.SelectedIndex!=0)
        {
            // Filters on the distributorid column, using the Distributorid value bound to the
            // list.
            strFilter="distributorid='" + ddlDistributor.SelectedValue + "'";
        }
        dv.RowFilter=strFilter;
        dgOrder.DataSource=dv;
        dgOrder.DataBind();
    }

    protected void dgOrder_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
    {
        // Header and footer items have no DataItem, so only data rows get the handlers.
        if (e.Item.DataItem != null)
        {
            e.Item.Cells[1].CssClass = "Cursor";
            e.Item.Cells[2].CssClass = "Cursor";
            e.Item.Cells[3].CssClass = "Cursor";
            e.Item.Cells[4].CssClass = "Cursor";
            // The four cells get the same handler, so a click on any of cells 1 to 4 loads that
            // order's details. Cell 0 is left as it is.
            e.Item.Cells[1].Attributes.Add("onmouseup", "javascript:window.parent.frames['Detail'].location.href='NewPlacementDetails.aspx?ORDERID=" + DataBinder.Eval(e.Item.DataItem, "ORDERID").ToString() + "';");
            e.Item.Cells[2].Attributes.Add("onmouseup", "javascript:window.parent.frames['Detail'].location.href='NewPlacementDetails.aspx?ORDERID=" + DataBinder.Eval(e.Item.DataItem, "ORDERID").ToString() + "';");
            e.Item.Cells[3].Attributes.Add("onmouseup", "javascript:window.parent.frames['Detail'].location.href='NewPlacementDetails.aspx?ORDERID=" + DataBinder.Eval(e.Item.DataItem, "ORDERID").ToString() + "';");
            e.Item.Cells[4].Attributes.Add("onmouseup", "javascript:window.parent.frames['Detail'].location.href='NewPlacementDetails.aspx?ORDERID=" + DataBinder.Eval(e.Item.DataItem, "ORDERID").ToString() + "';");
        }
    }
}
