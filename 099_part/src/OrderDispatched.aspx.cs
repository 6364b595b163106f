/*
 * Lists dispatch records and lets the user filter, page, delete and open them. The search handler
 * loads every dispatch row with its distillery and distributor names, then narrows it in memory
 * through a DataView RowFilter built from the dropdowns, date and remarks boxes. That filtered
 * view is stored in Session["ds"], which the delete handler indexes into and the three navigator
 * handlers rebind from. Deleting checked rows re-runs the search, so the grid and the session view
 * come back refreshed. The add and edit handlers write a script that opens a popup window.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public class OrderDispatched : System.Web.UI.Page
{

    /// <summary>
    /// Runs every query on the page: FillDropDown returns a DataTable for a select, and
    /// ExecuteNonQuery runs the delete statements.
    /// </summary>
    Order order = new Order();
    GenClass objGen = new GenClass();
    /// <summary>
    /// Oldds and PageCount are written only by the navigator handlers: the current page's item
    /// count and the grid's page count, read back from session.
    /// </summary>
    int Oldds;
    int PageCount;
    string strUserId;

    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.ScriptManager ScriptManager1;
    protected System.Web.UI.WebControls.Label lblDistillery;
    protected System.Web.UI.WebControls.DropDownList ddlDistillery;
    protected System.Web.UI.WebControls.Label lblDate;
    protected System.Web.UI.WebControls.TextBox txtDate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
    protected System.Web.UI.WebControls.Label Label1;
    protected System.Web.UI.WebControls.DropDownList ddlDistributor;
    protected System.Web.UI.WebControls.Label lblRemarks;
    protected System.Web.UI.WebControls.TextBox txtRemarks;
    protected System.Web.UI.WebControls.Button btnSearch;
    protected System.Web.UI.WebControls.Button btnAdd;
    protected System.Web.UI.WebControls.Button btnDelete;
    protected System.Web.UI.WebControls.DataGrid dgOrder;
    protected Smile.net.DataGridNavigator dgLeftNav;
    protected Smile.net.DataGridNavigator dgCenterNav;
    protected Smile.net.DataGridNavigator dgRightNav;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;

    private void Page_Load(object sender, System.EventArgs e)
    {

        // This is read on every request, but only the first-load distributor query uses it.
        strUserId = (string)Session["UserId"];
        if (!IsPostBack)
        {
            // The value field is distillerymaster.id, which the search filter later compares with
            // the distilleryid column of each dispatch row.
            ddlDistillery.DataSource = order.FillDropDown("select distillerymaster.id,usermaster.name from distillerymaster,usermaster where distillerymaster.userid=usermaster.id ORDER BY USERMASTER.NAME");
            ddlDistillery.DataTextField = "name";
            ddlDistillery.DataValueField = "id";
            ddlDistillery.DataBind();
            // The placeholder must stay at index 0, because the search treats SelectedIndex 0 as
            // "no distillery filter".
            ddlDistillery.Items.Insert(0, "--Select--");


            // Only distributors whose area appears in AreaParentList under an area mapped to the
            // current user are listed. The match is a substring LIKE on AreaParentId, and the user
            // id has its quotes doubled; a missing session user becomes an empty string.
            ddlDistributor.DataSource = order.FillDropDown("select DistributorId as Id,Distributor as Name from PDistributor,(select areaid from AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + (strUserId ?? "").Replace("'", "''") + "') as a where AreaParentId like  '%' + a.UserAreaId + '%') as usermultiarea where PDistributor.AREAID = usermultiarea.Areaid ORDER BY NAME");
            ddlDistributor.DataTextField = "name";
            ddlDistributor.DataValueField = "id";
            ddlDistributor.DataBind();
            ddlDistributor.Items.Insert(0, "--Select--");


            // The navigators stay hidden until a search binds at least one row.
            navigatorSetting(false);

            // Convert.ToInt32 turns a missing session value into 0, which switches paging off.
            // These grid settings are made only on first load; the DataGrid keeps them in view
            // state across postbacks.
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

    #region Web Form Designer generated code
    /// <summary>
    /// InitializeComponent runs before base.OnInit so that Page_Load and the button and navigator
    /// handlers are attached before the page raises those events.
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
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
        this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
        this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
        this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
        this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
        this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);
        this.dgOrder.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.dgOrder_ItemDataBound);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion

    /// <summary>
    /// Each call re-reads every dispatch row from the database. Each non-empty criterion adds one
    /// condition to the filter, joined with "and", and the result is bound starting at page 0.
    /// </summary>
    private void btnSearch_Click(object sender, System.EventArgs e)
    {
        // Style 113 cut to char(11) gives the date as "dd mon yyyy" text, so the date filter below
        // compares strings in that exact shape, not date values.
        string strQuery = "select d.id,u1.name as distillery,u2.name as distributor, convert(char(11),d.[date],113) as date ,d.remarks,d.distilleryid,d.distributorid from dispatchmaster d,usermaster u1,usermaster u2,distillerymaster,distributormaster where distillerymaster.id=d.distilleryid and distributormaster.id=d.distributorid and distillerymaster.userid=u1.id and distributormaster.userid=u2.id order by d.id";
        DataView dvQuery;
        DataTable dtQuery = order.FillDropDown(strQuery);
        dvQuery = new DataView(dtQuery);

        string rowFilter = "";

        // Index 0 is the "--Select--" placeholder, so selecting it adds no condition.
        if (ddlDistillery.SelectedIndex != 0)
        {
            rowFilter = "distilleryid='" + ddlDistillery.SelectedValue + "'";
        }

        if (ddlDistributor.SelectedIndex != 0)
        {
            if (rowFilter != "")
            {
                rowFilter = rowFilter + "and distributorid='" + ddlDistributor.SelectedValue + "'";
            }
            else
            {
                rowFilter = "distributorid='" + ddlDistributor.SelectedValue + "'";
            }
        }

        if (txtDate.Text != "")
        {
            DateTime txt;
            // An unparseable date returns before any binding, so the grid and the session keep the
            // previous search's results.
            if (!DateTime.TryParse(txtDate.Text, out txt))
            {
                return;
            }

            if (rowFilter != "")
            {
                // "dd MMM yyyy" produces the same text layout as the SQL date column, so equal
                // days compare equal as strings.
                rowFilter = rowFilter + " and date='" + txt.ToString("dd MMM yyyy") + "'";
            }
            else
            {
                rowFilter = "date='" + txt.ToString("dd MMM yyyy") + "'";
            }
        }

        if (txtRemarks.Text != "")
        {
            if (rowFilter != "")
            {
                // This is a prefix match: the escaped text is followed by a bare %. For example,
                // typing 50% gives LIKE '50[%]%', which matches remarks that begin with the
                // literal text 50%.
                rowFilter = rowFilter + " and Remarks like '" + EscapeLikeValue(txtRemarks.Text) + "%'";
            }
            else
            {
                rowFilter = " Remarks like '" + EscapeLikeValue(txtRemarks.Text) + "%'";
            }
        }


        // An empty filter string leaves every loaded row visible.
        dvQuery.RowFilter = rowFilter;
        dgOrder.DataSource = dvQuery;
        // Resetting to page 0 keeps a smaller result from leaving the page index past its last
        // page.
        dgOrder.CurrentPageIndex = 0;
        dgOrder.DataBind();
        if (dgOrder.Items.Count != 0)
        {
            this.navigatorSetting(true);
        }
        else
        {
            navigatorSetting(false);
        }

        Session["OrderDispatched"] = dtQuery;
        // This is the filtered view that BindGrid and the delete handler read, so paging and row
        // indexing follow the current filter.
        Session["ds"] = dvQuery;

    }

    /// <summary>
    /// Each checked grid row is mapped back to its row in the session view, and that dispatch is
    /// deleted from the database.
    /// </summary>
    private void btnDelete_Click(object sender, System.EventArgs e)
    {
        DataView dvData = (DataView)Session["ds"];
        CheckBox chkRow;
        foreach (DataGridItem DeleteGridItem in dgOrder.Items)
        {
            chkRow = (CheckBox)DeleteGridItem.FindControl("ChkOrder");
            if (chkRow != null && chkRow.Checked)
            {
                // This converts a grid position into an index within the whole view. For example,
                // page index 1 with page size 10 and item 3 gives row 13. With paging off the page
                // index stays 0, so the index is just ItemIndex.
                int rowIndex = dgOrder.CurrentPageIndex * dgOrder.PageSize + DeleteGridItem.ItemIndex;

                // Column 0 is d.id. The dispatchdetails rows with that orderid are removed before
                // the dispatchmaster row carrying the same id.
                string strDetleteOrderDetail = "delete dispatchdetails where orderid='" + dvData[rowIndex][0] + "'";
                order.ExecuteNonQuery(strDetleteOrderDetail);

                string strDetleteOrderMaster = "delete dispatchmaster where id='" + dvData[rowIndex][0] + "'";
                order.ExecuteNonQuery(strDetleteOrderMaster);
            }
        }
        dgOrder.CurrentPageIndex = 0;
        // Re-running the search re-queries the database with the current criteria, so deleted rows
        // disappear and Session["ds"] is replaced.
        btnSearch_Click(sender, e);
    }

    /// <summary>
    /// Makes user text literal inside a DataView LIKE pattern. [, ], % and * are each wrapped in
    /// brackets, and a single quote is doubled so the string literal stays closed. For example,
    /// a'b* becomes a''b[*].
    /// </summary>
    private static string EscapeLikeValue(string value)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder(value.Length);
        foreach (char c in value)
        {
            switch (c)
            {
                case '[':
                case ']':
                case '%':
                case '*':
                    sb.Append('[').Append(c).Append(']');
                    break;
                case '\'':
                    sb.Append("''");
                    break;
                default:
                    sb.Append(c);
                    break;
            }
        }
        return sb.ToString();
    }

    private void dgOrder_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
    {

    }
    protected void btnAdd_Click(object sender, System.EventArgs e)
    {
        string StrScript = "<Script language=javascript>mywin=window.open('','_blank','status=no,scrollbars=1,width=800,height=400,left=270,top=220');mywin.location.href='Dispatch.htm';mywin.focus();</script>";
        // Response.Write puts the script ahead of the rendered page markup; it opens Dispatch.htm
        // in an 800x400 window.
        Response.Write(StrScript);
    }

    protected void dgOrder_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        // The cast requires the command argument to be a string. The id is placed unchanged into
        // the EditDispatch.aspx query string.
        string OrderId = (string)e.CommandArgument;
        string redirect = "EditDispatch.aspx?ORDERID=" + OrderId;
        string StrScript = "<Script language=javascript>mywin=window.open('','_blank','status=no,scrollbars=1,width=800,height=400,left=270,top=220');" +
        "mywin.location.href='" + redirect + "';" +
        "mywin.focus();" +
        "</script>";
        Response.Write(StrScript);
    }

    /// <summary>
    /// Rebinds from the session view without re-querying; the caller sets CurrentPageIndex first.
    /// </summary>
    private void BindGrid()
    {
        DataView dtv = (DataView)Session["ds"];
        dgOrder.DataSource = dtv;
        dgOrder.DataBind();
    }

    private void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // The command argument must be a boxed int. Session["Pages"] becomes page count times
        // items on this page: 5 pages showing 10 items gives 50, but the last page holding 3 items
        // gives 15.
        dgOrder.CurrentPageIndex = (int)e.CommandArgument;

        BindGrid();

        Session["CustMasterPgIndex"] = dgOrder.CurrentPageIndex;
        Session["CustMasterPgCount"] = dgOrder.PageCount;
        Session["OldDataSet"] = dgOrder.Items.Count;
        PageCount = Convert.ToInt32(Session["CustMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;

    }

    private void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // Same steps as the left navigator handler.
        dgOrder.CurrentPageIndex = (int)e.CommandArgument;

        BindGrid();

        Session["CustMasterPgIndex"] = dgOrder.CurrentPageIndex;
        Session["CustMasterPgCount"] = dgOrder.PageCount;
        Session["OldDataSet"] = dgOrder.Items.Count;
        PageCount = Convert.ToInt32(Session["CustMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    private void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // Same steps as the left navigator handler.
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
    /// Shows or hides all three navigators together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;


    }
}
