/*
 * Lists received orders for the distributors in the logged-in user's areas and lets the user
 * filter, page, open, add and delete them. On the first request Page_Load fills the distributor
 * list and sets grid paging from Session["RowCount"]. btnSearch_Click loads every order row and
 * narrows the rows in memory with a DataView row filter built from the search controls. It then
 * binds the grid and keeps the table and view in Session["Order"] and Session["ds"]. The paging
 * handlers and btnDelete_Click read that view back from Session["ds"], so they act on the result
 * of the last search in the session. Opening or adding an order writes a script that shows
 * OrderReceived.aspx in a new window.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class OrderMaster : System.Web.UI.Page
{
    /// <summary>
    /// Data helper: FillDropDown runs a query and returns a DataTable, and ExecuteNonQuery runs the
    /// delete statements.
    /// </summary>
    Order order = new Order();
    /// <summary>
    /// Set by the three navigator handlers from the session page count and the row count of the
    /// shown page; their product goes to Session["Pages"].
    /// </summary>
    private int Oldds;
    private int PageCount;
    /// <summary>
    /// Supplies the page heading from the current file name.
    /// </summary>
    GenClass cmGen = new GenClass();
    private void Page_Load(object sender, EventArgs e)
    {
        // Fill only on the first request; rebinding the dropdown on a postback would replace its
        // items and reset the distributor the user chose.
        if (!Page.IsPostBack)
        {
            lblHeading.Text = cmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0);
            // Keeps distributors whose area's AreaParentId contains one of the user's mapped area
            // ids as a substring (LIKE '%id%'); the login id has its quotes doubled before it goes
            // into the literal.
            ddlDistributor.DataSource = order.FillDropDown("select Distributorid,Distributor from PDistributor  where Areaid in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + EscapeQuotes((string)Session["LoginId"]) + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') ORDER BY Distributor");
            ddlDistributor.DataTextField = "Distributor";
            ddlDistributor.DataValueField = "Distributorid";
            ddlDistributor.DataBind();
            // Placeholder at index 0; btnSearch_Click reads SelectedIndex 0 as no distributor
            // filter.
            ddlDistributor.Items.Insert(0, "--Select--");

            // The navigator stays hidden until a search returns at least one row.
            navigatorSetting(false);

            //Check whether All Records or 20 REcords to be displayed
            int n = Convert.ToInt32(Session["RowCount"]);
            // Convert.ToInt32 gives 0 for a missing session value, so zero or absent means one
            // unpaged list; a value of 20 shows 20 rows per page.
            if (n > 0)
            {
                dgOrder.AllowPaging = true;
                dgOrder.PageSize = n;
            }
            else
            {
                dgOrder.AllowPaging = false;
            }
        }
    }

    /// <summary>
    /// Doubles each single quote so the value stays one quoted literal in both SQL text and
    /// DataView filter expressions, e.g. a'b becomes a''b; null comes back as null.
    /// </summary>
    private static string EscapeQuotes(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    #region Web Form Designer generated code
    /// <summary>
    /// InitializeComponent must run before base.OnInit so the handlers, Page_Load included, are
    /// attached before the page raises its events.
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
    ///		Required method for Designer support - do not modify
    ///		the contents of this method with the code editor.
    /// </summary>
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
        // status is '1' when the order id appears in orderplacement with recv-placed at or below
        // zero, otherwise '0'. Dates become 11-character text (day, short month, year), so the
        // filters below compare them as strings in the same "dd MMM yyyy" form.
        string sql = "select orderreceivedmaster.id as orderid,PDistributor.distributor as distributorname,convert(char(11),indentdate,113) as indentdate,convert(char(11),dispatchdate,113) as dispatchdate, remarks,PDistributor.distributorid,contact, " +
            " case  when orderreceivedmaster.id in (select rid from orderplacement where (recv-placed)<=0) then '1' else '0' end as status " +
            " from orderreceivedmaster,PDistributor where orderreceivedmaster.distributorid=PDistributor.distributorid    order by orderreceivedmaster.id";

        // All orders are loaded and then filtered in memory, not in SQL.
        DataTable orderdt = order.FillDropDown(sql);
        DataView orderdv = new DataView(orderdt);
        string filterexpression = "";
        // Each condition is joined with " and " only when the expression already has text; e.g.
        // distributor 5 plus contact ab gives distributorid='5' and contact like 'ab%'.
        if (ddlDistributor.SelectedIndex != 0)
        {
            filterexpression = "distributorid='" + EscapeQuotes(ddlDistributor.SelectedValue) + "'";
        }
        if (txtIndentDate.Text != "")
        {
            DateTime indentdate;
            // An unparsable date returns before binding, so the grid and the session data from the
            // previous search stay unchanged.
            if (!DateTime.TryParse(txtIndentDate.Text, out indentdate))
                return;
            if (filterexpression != "")
            {
                filterexpression = filterexpression + " and indentdate='" + indentdate.ToString("dd MMM yyyy") + "'";
            }
            else
            {
                filterexpression = "indentdate='" + indentdate.ToString("dd MMM yyyy") + "'";
            }
        }
        if (txtDispatchDate.Text != "")
        {
            DateTime despatchdate;
            if (!DateTime.TryParse(txtDispatchDate.Text, out despatchdate))
                return;
            if (filterexpression != "")
            {
                filterexpression = filterexpression + " and dispatchdate='" + despatchdate.ToString("dd MMM yyyy") + "'";
            }
            else
            {
                filterexpression = "dispatchdate='" + despatchdate.ToString("dd MMM yyyy") + "'";
            }
        }
        if (txtContact.Text != "")
        {
            if (filterexpression != "")
            {
                filterexpression = filterexpression + " and contact like '" + EscapeQuotes(txtContact.Text) + "%'";
            }
            else
            {
                filterexpression = "contact like '" + EscapeQuotes(txtContact.Text) + "%'";
            }
        }
        // Option "1" keeps rows whose computed status is 0 and option "2" keeps status 1; index 0
        // applies no status filter.
        if (ddlOption.SelectedIndex > 0)
        {
            if (filterexpression != "")
            {
                filterexpression = filterexpression + " and";
            }
            if (ddlOption.SelectedValue == "1")
            {
                filterexpression = filterexpression + " status=0";
            }
            else if (ddlOption.SelectedValue == "2")
            {
                filterexpression = filterexpression + " status=1";
            }
        }

        orderdv.RowFilter = filterexpression;
        dgOrder.DataSource = orderdv;
        // Back to page 0 because the filtered view may have fewer pages than the current index.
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
        // The paging handlers and btnDelete_Click depend on Session["ds"].
        Session["Order"] = orderdt;
        Session["ds"] = orderdv;
    }

    /// <summary>
    /// An empty ORDERID opens the order form for a new order; Session["OrderRecv"] is cleared after
    /// the script is written.
    /// </summary>
    private void btnAddNew_Click(object sender, System.EventArgs e)
    {
        string Code;
        Code = "OrderReceived.aspx?ORDERID=";

        string strScript = "<Script language=javascript>mywin=window.open('','_blank','status=no,scrollbars=1,width=700,height=400,left=270,top=220');mywin.location.href='" + Code + "';mywin.focus();</script>";
        Response.Write(strScript);
        Session["OrderRecv"] = null;
    }

    /// <summary>
    /// Deletes each checked order shown on the current page, removing detail rows before the master
    /// row. The grid is not rebound here, so the deleted orders stay on screen until the next
    /// search.
    /// </summary>
    private void btnDelete_Click(object sender, System.EventArgs e)
    {
        DataView orderdv = (DataView)Session["ds"];
        if (orderdv == null) return;
        // ToTable copies the view's rows in view order, so row positions match the grid's item
        // order.
        DataTable orderdt = orderdv.ToTable();
        foreach (DataGridItem dgi in dgOrder.Items)
        {
            CheckBox chkorder = (CheckBox)dgi.FindControl("ChkOrder");
            if (chkorder != null)
            {
                if (chkorder.Checked)
                {
                    // With paging, a grid item maps to row page * PageSize + item index, e.g. page
                    // 2, size 20, item 3 gives row 43; without paging the item index is the row.
                    int rowIndex = dgOrder.AllowPaging ? dgOrder.CurrentPageIndex * dgOrder.PageSize + dgi.ItemIndex : dgi.ItemIndex;
                    string orderId = EscapeQuotes(orderdt.Rows[rowIndex]["OrderId"].ToString());
                    string sql = "delete orderreceiveddetails where orderid='" + orderId + "'";
                    order.ExecuteNonQuery(sql);
                    sql = "delete orderreceivedmaster where id='" + orderId + "'";
                    order.ExecuteNonQuery(sql);

                }
            }
        }
    }


    /// <summary>
    /// CommandArgument carries the order id. It is URL-encoded for the query string, and the whole
    /// URL is JavaScript-encoded because it sits inside a single-quoted script string.
    /// </summary>
    protected void dgOrder_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        string sdocid = (string)e.CommandArgument;
        string Code;
        Code = "OrderReceived.aspx?ORDERID=" + HttpUtility.UrlEncode(sdocid);

        string strScript = "<Script language=javascript>mywin=window.open('','_blank','status=no,scrollbars=1,width=700,height=400,left=270,top=220');mywin.location.href='" + HttpUtility.JavaScriptStringEncode(Code) + "';mywin.focus();</script>";
        Response.Write(strScript);
    }

    /// <summary>
    /// Rebinds from the view saved by the last search; the grid keeps the page index set by the
    /// caller.
    /// </summary>
    private void BindGrid()
    {
        dgOrder.DataSource = (DataView)Session["ds"];
        dgOrder.DataBind();
    }

    /// <summary>
    /// CommandArgument holds the target page index. After binding, the page index, the page count
    /// and the number of rows on the shown page go to session. Page count times rows is stored as
    /// Session["Pages"], e.g. 4 pages with 20 rows shown gives 80. dgCenterNav_Command and
    /// dgRightNav_Command do the same.
    /// </summary>
    private void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        dgOrder.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["CustMasterPgIndex"] = dgOrder.CurrentPageIndex;
        Session["CustMasterPgCount"] = dgOrder.PageCount;
        Session["OldDataSet"] = dgOrder.Items.Count;
        PageCount = Convert.ToInt32(Session["CustMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (PageCount * Oldds);
    }

    private void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        dgOrder.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["CustMasterPgIndex"] = dgOrder.CurrentPageIndex;
        Session["CustMasterPgCount"] = dgOrder.PageCount;
        Session["OldDataSet"] = dgOrder.Items.Count;
        PageCount = Convert.ToInt32(Session["CustMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (PageCount * Oldds);
    }

    private void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgOrder.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["CustMasterPgIndex"] = dgOrder.CurrentPageIndex;
        Session["CustMasterPgCount"] = dgOrder.PageCount;
        Session["OldDataSet"] = dgOrder.Items.Count;
        PageCount = Convert.ToInt32(Session["CustMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (PageCount * Oldds);
    }
    /// <summary>
    /// Shows or hides the three navigator controls together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        this.dgCenterNav.Visible = bVal;
        this.dgLeftNav.Visible = bVal;
        this.dgRightNav.Visible = bVal;
    }
}
