/*
 * This page edits a received order: distributor, contact, indent and dispatch dates, remarks, and
 * a list of item lines with case counts. The item lines live in a DataTable kept in
 * Session["OrderRecv"]. Add appends a row to it, Delete rebuilds it without the checked rows, and
 * Save copies each row's edited date from the grid back into it before passing everything to
 * Order.Save. When an ORDERID query string is present, the header and lines are loaded on first
 * load and Save passes that id with true; otherwise it passes an empty id with false. After
 * saving, the page triggers the opener's search button and closes itself.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.SqlClient;
using System.Web.SessionState;

public class OrderReceived : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected System.Web.UI.ScriptManager Scriptmanager1;
    protected System.Web.UI.WebControls.Label lblMode;
    protected System.Web.UI.WebControls.Label lblDistributor;
    protected System.Web.UI.WebControls.DropDownList ddlDistributor;
    protected System.Web.UI.WebControls.Label lblContact;
    protected System.Web.UI.WebControls.TextBox txtContact;
    protected System.Web.UI.WebControls.Label lblIndentDate;
    protected System.Web.UI.WebControls.TextBox txtIndentDate;
    protected System.Web.UI.WebControls.Label Label1;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
    protected System.Web.UI.WebControls.Label lblExpectedDispatch;
    protected System.Web.UI.WebControls.TextBox txtDispatchDate;
    protected System.Web.UI.WebControls.Label Label2;
    protected AjaxControlToolkit.CalendarExtender Calendarextender2;
    protected System.Web.UI.WebControls.Label lblRemarks;
    protected System.Web.UI.WebControls.TextBox txtRemarks;
    protected System.Web.UI.WebControls.Button btnSave;
    protected System.Web.UI.WebControls.Label lblItem;
    protected System.Web.UI.WebControls.DropDownList ddlItem;
    protected System.Web.UI.WebControls.Label lblCases;
    protected System.Web.UI.WebControls.TextBox txtCases;
    protected System.Web.UI.WebControls.Button btnAdd;
    protected System.Web.UI.WebControls.Button btnDelete;
    protected System.Web.UI.WebControls.DataGrid dgOrder;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;

    private void Page_Load(object sender, System.EventArgs e)
    {
        // A positive Session["RowCount"] sets the page size; for example, 20 gives pages of 20
        // rows. A missing or zero value converts to 0, which turns paging off.
        int DispPage = Convert.ToInt32(Session["RowCount"]);
        if (DispPage > 0) {
            dgOrder.AllowPaging = true;
            dgOrder.PageSize = DispPage;
        } else {
            dgOrder.AllowPaging = false;
        }
        if (!IsPostBack) {
            ddlDistributor.DataSource = order.FillDropDown("select Distributorid,Distributor from PDistributor " + " where Areaid in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping" + " where UserId ='000000000000001') as usermultiarea where AreaParentId like " + " '%' + usermultiarea.UserAreaId + '%') ORDER BY Distributor");
            ddlDistributor.DataTextField = "Distributor";
            ddlDistributor.DataValueField = "Distributorid";
            ddlDistributor.DataBind();
            ddlItem.DataSource = order.FillDropDown("select i.id,i.name +'-' + d.name as name from " + " itemmaster i,itemdetails,subgroupmaster d where i.id=itemdetails.itemid and itemdetails.groupid='ITEMSIZE' and " + "itemdetails.subgroupid=d.id ORDER BY NAME");
            ddlItem.DataTextField = "name";
            ddlItem.DataValueField = "id";
            ddlItem.DataBind();

            // A new visit starts with an empty line table whose columns are the ones btnAdd_Click
            // fills and the grid binds to.
            DataTable dt;
            dt = new DataTable();
            dt.Columns.Add("ItemName");
            dt.Columns.Add("Cases");
            dt.Columns.Add("ItemId");
            dt.Columns.Add("Status");
            dt.Columns.Add("Date");
            Session["OrderRecv"] = dt;
            // The id is put into the SQL text with single quotes doubled, so it stays inside the
            // quoted literal.
            if (Request.QueryString["ORDERID"] != null && Request.QueryString["ORDERID"] != "") {
                string sql;
                sql = "select distributorid,contact,convert(char(11),indentdate,113) as indentdate," + "convert(char(11),dispatchdate,113) as dispatchdate,remarks from orderreceivedmaster" + " where id='" + Request.QueryString["ORDERID"].Replace("'", "''") + "'";
                dt = order.FillDropDown(sql);
                System.Data.DataRow dr;
                // The id must match an order; with no matching row, Rows[0] throws.
                dr = dt.Rows[0];
                ddlDistributor.SelectedValue = dr["distributorid"].ToString();
                txtContact.Text = dr["contact"].ToString();
                txtIndentDate.Text = dr["indentdate"].ToString();
                txtDispatchDate.Text = dr["dispatchdate"].ToString();
                txtRemarks.Text = dr["remarks"].ToString();
                // Status is '1' when the same order id and item id appear together in the
                // placed-order tables, and '0' otherwise.
                sql = "select Itemid,i.name as itemname,qty as cases,convert(char(11),orderreceiveddetails.date,113) as " + "date, case when orderid+itemid in (select id+itemid from orderplacedmaster," + "orderplaceddetails  where orderplacedmaster.id=orderplaceddetails.orderid) then '1'" + " else '0' end as status from orderreceiveddetails,itemmaster i where orderreceiveddetails.itemid=i.id " + "and orderid='" + Request.QueryString["ORDERID"].Replace("'", "''") + "'";

                dt = order.FillDropDown(sql);
                // The loaded lines replace the empty table, so later Add, Delete and Save work on
                // the stored order.
                Session["OrderRecv"] = dt;

                dgOrder.DataSource = dt;
                dgOrder.DataBind();
            } else {
                // A new order defaults both dates to today, as day/abbreviated month/four-digit
                // year.
                txtIndentDate.Text = System.DateTime.Now.ToString("dd/MMM/yyyy");
                txtDispatchDate.Text = System.DateTime.Now.ToString("dd/MMM/yyyy");
            }
        }

        // This guards the handlers below, which cast the session table without a null check. If
        // the session was lost, the lines start over empty.
        if (Session["OrderRecv"] == null) {
            DataTable dt;
            dt = new DataTable();
            dt.Columns.Add("ItemName");
            dt.Columns.Add("Cases");
            dt.Columns.Add("ItemId");
            dt.Columns.Add("Status");
            dt.Columns.Add("Date");
            Session["OrderRecv"] = dt;
        }

    }

    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        btnSave.Click += new System.EventHandler(this.btnSave_Click);
        btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
        btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
        dgOrder.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.dgOrder_ItemDataBound);
        this.Load += new System.EventHandler(this.Page_Load);
    }

    private void btnSave_Click(object sender, System.EventArgs e)
    {
        // Each row's Date is taken from its txtDate box and written to the table row with the same
        // index.
        DataTable tbltemp = (DataTable)Session["OrderRecv"];
        foreach (DataGridItem dgRow in dgOrder.Items) {
            TextBox txtDate = (TextBox)dgRow.FindControl("txtDate");
            if (txtDate != null) {
                tbltemp.Rows[dgRow.ItemIndex]["Date"] = txtDate.Text;
            }
        }
        // AcceptChanges leaves every row in the Unchanged state before the table is saved.
        tbltemp.AcceptChanges();
        Session["OrderRecv"] = tbltemp;
        if (Request.QueryString["ORDERID"] != null && Request.QueryString["ORDERID"] != "") {
            order.Save(Request.QueryString["ORDERID"], ddlDistributor.SelectedValue, txtIndentDate.Text, txtDispatchDate.Text, txtRemarks.Text, txtContact.Text, (DataTable)Session["OrderRecv"], true);
        } else {
            order.Save("", ddlDistributor.SelectedValue, txtIndentDate.Text, txtDispatchDate.Text, txtRemarks.Text, txtContact.Text, (DataTable)Session["OrderRecv"],false);
        }
        // The first script clicks the opener's search button so that its list reflects the save.
        // The second closes this window.
        Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('ctl00_ContentPlaceHolder1_btnSearch').click(); }</script>");
        Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
    }

    /// <summary>
    /// This one helper serves the dropdown and order queries and the save.
    /// </summary>
    private Order order = new Order();

    private void btnAdd_Click(object sender, System.EventArgs e)
    {
        DataTable tbltemp = (DataTable)Session["OrderRecv"];
        DataRow row = tbltemp.NewRow();
        row["ItemName"] = ddlItem.SelectedItem.Text;
        // Cases are stored exactly as typed, without any numeric check.
        row["Cases"] = txtCases.Text;
        row["ItemId"] = ddlItem.SelectedValue.ToString();
        // New lines start with status "0" and take the current dispatch date as their date.
        row["Status"] = "0";
        row["Date"] = txtDispatchDate.Text;
        tbltemp.Rows.Add(row);
        dgOrder.DataSource = tbltemp;
        dgOrder.DataBind();
        Session["OrderRecv"] = tbltemp;
        // The cases box is cleared so the next line starts blank.
        txtCases.Text = "";
    }

    private void btnDelete_Click(object sender, System.EventArgs e)
    {
        DataTable dtable = (DataTable)Session["OrderRecv"];
        // Clone copies only the columns, so dttemp starts with no rows.
        DataTable dttemp = dtable.Clone();
        foreach (DataGridItem dg in dgOrder.Items) {
            CheckBox chk = (CheckBox)dg.FindControl("ChkOrder");
            if (chk != null) {
                // Only rows with an unchecked ChkOrder box are kept. A row without that box is
                // dropped as well.
                if (chk.Checked == false) {
                    dttemp.ImportRow(dtable.Rows[dg.ItemIndex]);
                }
            }
        }
        Session["OrderRecv"] = dttemp;
        dgOrder.DataSource = dttemp;
        dgOrder.DataBind();
    }

    private void dgOrder_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
    {
        TextBox txt = (TextBox)e.Item.FindControl("txtDate");
        if (txt != null) {
            // Each date box is filled from the bound row's Date, so Save reads back either that
            // value or the user's edit.
            txt.Text = System.Web.UI.DataBinder.Eval(e.Item.DataItem, "Date").ToString();
        }
    }
}
