/*
 * Lists placed orders with a filter, paging and deletion. On first load it fills the distillery
 * dropdown and sets paging from Session["RowCount"]. A search loads every placed order with its
 * distillery name and distributor, filters it in memory through DataView.RowFilter, binds the
 * grid, and stores the table and the view in session. Paging and delete read the view back from
 * Session["ds"], so a search must come first.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;


public partial class OrderPlaced : System.Web.UI.Page
{
    #region Calling Declaration
    /// <summary>
    /// FillDropDown returns a DataTable for SQL text and ExecuteNonQuery runs a statement; both
    /// calls are made on this object.
    /// </summary>
    Order order = new Order();
    GenClass cmGen = new GenClass();
    #endregion
    #region pageload
    /// <summary>
    /// This is the first function that is called to load all the stuff for the page 
    /// such as Connection Object/Session Variables.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e)
    {
        if (!IsPostBack)
        {
            // Value is the distillerymaster id; the text shown is the name of that distillery's
            // user.
            ddlDistillery.DataSource = order.FillDropDown("select distillerymaster.id,usermaster.name from distillerymaster,usermaster  where distillerymaster.userid=usermaster.id");
            ddlDistillery.DataTextField = "name";
            ddlDistillery.DataValueField = "id";
            ddlDistillery.DataBind();
            ddlDistillery.Items.Insert(0, "--Select--");

            // The navigators stay hidden until a search returns rows.
            navigatorSetting(false);
            // to get the value of databaind for the paging given in the library of settings
            int RowCount = Convert.ToInt32(Session["RowCount"]);
            if (RowCount > 0)
            {
                dgOrder.AllowPaging = true;
                dgOrder.PageSize = RowCount;
            }
            else
            {
                dgOrder.AllowPaging = false;
            }
        }
    }
    #endregion
    #region Web Form Designer generated code
    /// <summary>
    /// InitializeComponent attaches the button, navigator, grid and Load handlers, including
    /// Page_Load.
    /// </summary>
    override protected void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    { 
        this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
        this.btnAddNew.Click += new System.EventHandler(this.btnAddNew_Click);
        this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
        this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
        this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
        this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);
        this.dgOrder.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.dgOrder_ItemDataBound);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    #region Search button
    private void btnSearch_Click(object sender, System.EventArgs e)
    {
        // The right join keeps placed orders with no matching received order, whose distributor is
        // then null. Style 113 cut to char(11) leaves only the day, month name and year, which the
        // date filter compares against.
        string strSql = "select p.id,u.name as distillery,d.distributor as distributor, convert(char(11),p.[date],113) as placeddate, p.remarks,p.distilleryid from PDistributor d " +
                                " inner join orderreceivedmaster r on r.distributorid=d.id " +
                                " right join orderplacedmaster p on p.orderreceivedid=r.id inner join distillerymaster on " +
                                " p.distilleryid=distillerymaster.id inner join usermaster u on " +
                                " distillerymaster.userid=u.id order by p.id";

        DataTable dt = order.FillDropDown(strSql);


        DataView dv = new DataView(dt);
        string str_t = "";
        // Index 0 is the "--Select--" placeholder and means no distillery filter.
        if (ddlDistillery.SelectedIndex != 0)
        {
            str_t = "distilleryid='" + ddlDistillery.SelectedValue + "'";	//Forms the filter condition
        }
        if (txtDate.Text != "")
        {
            DateTime d;
            // Text that is not a date stops the search, leaving the grid and session as they were.
            if (!DateTime.TryParse(txtDate.Text, out d)) return;
            if (str_t != "")
            {
                str_t = str_t + " and placeddate='" + d.ToString("dd MMM yyyy") + "'";
            }
            else
            {
                str_t = "placeddate='" + d.ToString("dd MMM yyyy") + "'";
            }
        }
        if (txtRemarks.Text != "")
        {
            // Quotes are doubled for the RowFilter literal, and the trailing % makes this a prefix
            // match.
            string strRemarks = txtRemarks.Text.Replace("'", "''");
            if (str_t != "")
            {
                str_t = str_t + " and Remarks like '" + strRemarks + "%'";
            }
            else
            {
                str_t = " Remarks like '" + strRemarks + "%'";
            }
        }
        // An empty filter shows every row.
        dv.RowFilter = str_t;

        dgOrder.DataSource = dv;
        dgOrder.DataBind();
        if (dgOrder.Items.Count != 0) { navigatorSetting(true); }
        else { navigatorSetting(false); }

        // Session["ds"] holds the filtered view that BindGrid and btnDelete_Click read back.
        Session["OrderPlaced"] = dt;
        Session["ds"] = dv;
    }
    #endregion

    #region Delete button
    private void btnDelete_Click(object sender, System.EventArgs e)
    {
        DataView dv = (DataView)Session["ds"];
        foreach (DataGridItem dgi in dgOrder.Items)
        {
            CheckBox chk = (CheckBox)dgi.FindControl("ChkOrder");
            if (chk != null)
                if (chk.Checked)
                {
                    // Maps the grid item to its row in the view; for example, page size 10, page
                    // index 2 and item 3 give row 23.
                    int rowIndex = dgi.ItemIndex + (dgOrder.AllowPaging ? dgOrder.CurrentPageIndex * dgOrder.PageSize : 0);
                    // Detail rows are deleted before the master row they belong to.
                    string strSql = "delete orderplaceddetails where orderid='" + dv[rowIndex][0] + "'";
                    order.ExecuteNonQuery(strSql);
                    strSql = "delete orderplacedmaster where id='" + dv[rowIndex][0] + "'";
                    order.ExecuteNonQuery(strSql);
                }
        }
    }
    #endregion
    #region '-------------------ManageSelectedRows------------------'
    private void dgOrder_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
    }
    #endregion
    #region Add new button
    /// <summary>
    /// Opens Placement.htm in a new window.
    /// </summary>
    protected void btnAddNew_Click(object sender, System.EventArgs e)
    {
        string strWindowScript = "<Script language=javascript>mywin=window.open('','_blank','status=no,scrollbars=1,width=800,height=400,left=270,top=220');mywin.location.href='Placement.htm';mywin.focus();</script>";
        Response.Write(strWindowScript);
    }
    #endregion
    /// <summary>
    /// CommandArgument carries the order id, which is passed to EditOrderPlaced.aspx as ORDERID.
    /// </summary>
    protected void dgOrder_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        string id = (string)e.CommandArgument;
        String editOrderUrl = "EditOrderPlaced.aspx?ORDERID=" + id;

        String strWindowScript = "<Script language=javascript>mywin=window.open('','_blank','status=no,scrollbars=1,width=800,height=400,left=270,top=220');mywin.location.href='" + editOrderUrl + "';mywin.focus();</script>";

        Response.Write(strWindowScript);
    }

    #region BindGrid
    /// <summary>
    /// Rebinds from the view saved by the last search.
    /// </summary>
    private void BindGrid()
    {
        dgOrder.DataSource = (DataView)Session["ds"];
        dgOrder.DataBind();
    }
    #endregion

    #region dgLeftNav_Command
    /// <summary>
    /// The three navigator handlers do the same thing: CommandArgument gives the target page index,
    /// and after rebinding they store the index, page count and current item count.
    /// Session["Pages"] is the page count times the items on the shown page, for example 3 pages
    /// with 10 items gives 30.
    /// </summary>
    private void dgLeftNav_Command(Object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgOrder.CurrentPageIndex = Convert.ToInt32(e.CommandArgument);
        this.BindGrid();

        //Updated the current page info in session
        Session["CustMasterPgIndex"] = dgOrder.CurrentPageIndex;
        Session["CustMasterPgCount"] = dgOrder.PageCount;
        Session["OldDataSet"] = dgOrder.Items.Count;

        PageCount = Convert.ToInt32(Session["CustMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    #endregion

    #region dgCenterNav_Command
    private void dgCenterNav_Command(Object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgOrder.CurrentPageIndex = Convert.ToInt32(e.CommandArgument);
        this.BindGrid();

        //Updated the current page info in session
        Session["CustMasterPgIndex"] = dgOrder.CurrentPageIndex;
        Session["CustMasterPgCount"] = dgOrder.PageCount;
        Session["OldDataSet"] = dgOrder.Items.Count;

        PageCount = Convert.ToInt32(Session["CustMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    #endregion

    #region dgRightNav_Command
    private void dgRightNav_Command(Object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgOrder.CurrentPageIndex = Convert.ToInt32(e.CommandArgument);
        this.BindGrid();

        //Updated the current page info in session
        Session["CustMasterPgIndex"] = dgOrder.CurrentPageIndex;
        Session["CustMasterPgCount"] = dgOrder.PageCount;
        Session["OldDataSet"] = dgOrder.Items.Count;

        PageCount = Convert.ToInt32(Session["CustMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    #endregion

    #region Navigator values setting
    /// <summary>
    /// Shows or hides all three navigators together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }
    #endregion

    /// <summary>
    /// Hold values only while a navigator handler runs.
    /// </summary>
    private int Oldds;
    private int PageCount;
}
