/*
 * Edits a received order in a popup: distributor, contact, indent and dispatch dates, remarks and
 * a grid of item lines. The lines live in a DataTable in Session["OrderRecv"] with columns
 * ItemName, Cases, ItemId, Status and Date. Page_Load creates or loads that table, and the Add,
 * Delete and Save handlers change it across postbacks. An ORDERID in the query string selects edit
 * mode. btnSave_Click passes the header fields and lines to Order.Save, then refreshes the opener
 * and closes the window.
 */
using System;
using System.Web.UI.WebControls;
using System.Data;

public partial class OrderReceived : System.Web.UI.Page
{
    /// <summary>
    /// Every query runs through order.FillDropDown, which returns a DataTable; order.Save stores
    /// the order.
    /// </summary>
    Order order = new Order();
    private void Page_Load(object sender, System.EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            // Distributors are limited to areas under those mapped to a fixed user id written into
            // the query.
            ddlDistributor.DataSource = order.FillDropDown("select Distributorid,Distributor from PDistributor  where Areaid in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='000000000000001') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') ORDER BY Distributor");
            ddlDistributor.DataTextField = "Distributor";
            ddlDistributor.DataValueField = "Distributorid";
            ddlDistributor.DataBind();

            // Each item is joined to its ITEMSIZE detail, so an entry reads the item name, a dash
            // and the size subgroup's name.
            ddlItem.DataSource = order.FillDropDown("select i.id,i.name +'-' + d.name as name from  itemmaster i,itemdetails,subgroupmaster d where i.id=itemdetails.itemid and itemdetails.groupid='ITEMSIZE' and itemdetails.subgroupid=d.id ORDER BY NAME");
            ddlItem.DataTextField = "name";
            ddlItem.DataValueField = "id";
            ddlItem.DataBind();

            // Empty line table with the column set every handler expects.
            DataTable dtHead = new DataTable();
            dtHead.Columns.Add("ItemName");
            dtHead.Columns.Add("Cases");
            dtHead.Columns.Add("ItemId");
            dtHead.Columns.Add("Status");
            dtHead.Columns.Add("Date");
            Session["OrderRecv"] = dtHead;

            if (Request.QueryString["ORDERID"] != null && Request.QueryString["ORDERID"] != "")
            {
                // Style 113 cut to char(11) keeps only the date part, as dd mon yyyy. The order
                // must exist, since with no row Rows[0] throws.
                string sqlorder = "select distributorid,contact,convert(char(11),indentdate,113) as indentdate,convert(char(11),dispatchdate,113) as dispatchdate,remarks from orderreceivedmaster where id='" + Request.QueryString["ORDERID"].Replace("'", "''") + "'";
                dtHead = order.FillDropDown(sqlorder);
                DataRow drHead = dtHead.Rows[0];
                ddlDistributor.SelectedValue = drHead["distributorid"].ToString();
                txtContact.Text = drHead["contact"].ToString();
                txtIndentDate.Text = drHead["indentdate"].ToString();
                txtDispatchDate.Text = drHead["dispatchdate"].ToString();
                txtRemarks.Text = drHead["remarks"].ToString();

                // Status is '1' when the order id joined to the item id matches an order-placed id
                // joined to its item id, else '0'. The loaded lines replace the empty table in
                // session.
                sqlorder = "select Itemid,i.name as itemname,qty as cases,convert(char(11),orderreceiveddetails.date,113) as date, case when orderid+itemid in (select id+itemid from orderplacedmaster,orderplaceddetails  where orderplacedmaster.id=orderplaceddetails.orderid) then '1' else '0' end as status from orderreceiveddetails,itemmaster i where orderreceiveddetails.itemid=i.id and orderid='" + Request.QueryString["ORDERID"].Replace("'", "''") + "'";
                dtHead = order.FillDropDown(sqlorder);
                Session["OrderRecv"] = dtHead;
                dgOrder.DataSource = dtHead;
                dgOrder.DataBind();
            }
            else
            {
                // A new order's dates default to today.
                txtIndentDate.Text = DateTime.Now.ToString("dd/MMM/yyyy");
                txtDispatchDate.Text = DateTime.Now.ToString("dd/MMM/yyyy");
            }
        }

        // Rebuilds the empty table when the session has lost it on a postback.
        if (Session["OrderRecv"] == null)
        {
            DataTable dtHead = new DataTable();
            dtHead.Columns.Add("ItemName");
            dtHead.Columns.Add("Cases");
            dtHead.Columns.Add("ItemId");
            dtHead.Columns.Add("Status");
            dtHead.Columns.Add("Date");
            Session["OrderRecv"] = dtHead;
        }
        // A missing RowCount converts to 0 and turns paging off; a positive value becomes the page
        // size.
        int rowCount = Convert.ToInt32(Session["RowCount"]);
        if (rowCount > 0)
        {
            dgOrder.AllowPaging = true;
            dgOrder.PageSize = rowCount;
        }
        else
            dgOrder.AllowPaging = false;
    }

    #region Web Form Designer generated code

    /// <summary>
    /// Wiring handlers before base.OnInit lets the Load event reach the private Page_Load.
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
        this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
        this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
        this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
        this.dgOrder.ItemDataBound += new DataGridItemEventHandler(this.dgOrder_ItemDataBound);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    private void btnSave_Click(object sender, System.EventArgs e)
    {
        // Copies each grid row's edited date back into the table row at the same ItemIndex. This
        // assumes the grid shows the table rows in order from the first.
        DataTable dt = (DataTable)Session["OrderRecv"];
        foreach (DataGridItem dgItem in dgOrder.Items)
        {
            TextBox theText = (TextBox)dgItem.FindControl("txtDate");
            if (theText != null)
                dt.Rows[dgItem.ItemIndex]["Date"] = theText.Text;
        }
        dt.AcceptChanges();
        Session["OrderRecv"] = dt;
        // The final true marks an update of the existing order, and false below a new one.
        if (Request.QueryString["ORDERID"] != null && Request.QueryString["ORDERID"] != "")
            order.Save(Request.QueryString["ORDERID"], ddlDistributor.SelectedValue, txtIndentDate.Text, txtDispatchDate.Text, txtRemarks.Text, txtContact.Text, ((DataTable)Session["OrderRecv"]), true);
        else
            order.Save("", ddlDistributor.SelectedValue, txtIndentDate.Text, txtDispatchDate.Text, txtRemarks.Text, txtContact.Text, ((DataTable)Session["OrderRecv"]), false);

        // Clicks the opener's search button so its list refreshes, then closes this window.
        Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('ctl00_ContentPlaceHolder1_btnSearch').click(); }</script>");
        Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
    }

    private void btnAdd_Click(object sender, System.EventArgs e)
    {
        DataTable dt = (DataTable)Session["OrderRecv"];
        // A new line starts with Status 0, takes the dispatch date as its date, and stores Cases
        // as typed.
        DataRow dr = dt.NewRow();
        dr["ItemName"] = ddlItem.SelectedItem.Text;
        dr["Cases"] = txtCases.Text;
        dr["ItemId"] = ddlItem.SelectedValue.ToString();
        dr["Status"] = "0";
        dr["Date"] = txtDispatchDate.Text;

        dt.Rows.Add(dr);
        dgOrder.DataSource = dt;
        dgOrder.DataBind();
        Session["OrderRecv"] = dt;
        txtCases.Text = "";
    }

    private void btnDelete_Click(object sender, System.EventArgs e)
    {
        DataTable dt = (DataTable)Session["OrderRecv"];
        // Clone copies the columns but no rows, so only unchecked lines are imported; a grid row
        // without ChkOrder is left out too.
        DataTable dtTemp = dt.Clone();
        foreach (DataGridItem dgItem in dgOrder.Items)
        {
            CheckBox chk = (CheckBox)dgItem.FindControl("ChkOrder");
            if (chk != null)
                if (!chk.Checked)
                    dtTemp.ImportRow(dt.Rows[dgItem.ItemIndex]);
        }
        Session["OrderRecv"] = dtTemp;
        dgOrder.DataSource = dtTemp;
        dgOrder.DataBind();
    }

    private void dgOrder_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
    {
        // Header and footer items have no txtDate, so only data rows are filled.
        TextBox textBox = (TextBox)e.Item.FindControl("txtDate");
        if (textBox != null)
            textBox.Text = DataBinder.Eval(e.Item.DataItem, "Date").ToString();
    }
}
