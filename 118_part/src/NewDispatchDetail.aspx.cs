/*
 * Records a dispatch against an order. The grid lists each item of the ORDERID order that still
 * has cases outstanding (placed minus dispatched so far), and the user types the cases to dispatch
 * on each row. btnAdd_Click rebuilds the grid from its current rows plus the item chosen in
 * ddlItem, carrying typed values through a DataTable. btnSave_Click saves one master record
 * through Order.SaveDispatchMaster, then one detail for each row with a filled count, and finally
 * clicks btnClose in the opener window.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public partial class NewDispatchDetail : System.Web.UI.Page
{
    Order order = new Order();

    private void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            ddlItem.DataSource = order.FillDropDown("select itemid,item +'-' + ITEMSIZE as name from  PItem ORDER BY NAME");
            ddlItem.DataTextField = "name";
            ddlItem.DataValueField = "itemid";
            ddlItem.DataBind();
            if (Request.QueryString["ORDERID"] != null && Request.QueryString["ORDERID"] != "")
            {
                // HAVING keeps only items still short, e.g. placed 10 with dispatches of 4 and 3
                // leaves 3 cases, while a fully dispatched item drops out; itemid is read back
                // later from cell 3.
                string sql = "select itemname,placed-SUM(dispatched) as cases,itemid " +
                    " from orderdispatch where pid='" + Request.QueryString["ORDERID"].Replace("'", "''") + "'" +
                    " GROUP BY PID,ITEMNAME,ITEMID,PLACED " +
                    " HAVING placed-SUM(dispatched)>0";
                gvDetail.DataSource = order.FillDropDown(sql);
                gvDetail.DataBind();
            }
            // This text goes to SaveDispatchMaster as is, unless the user edits it.
            txtDate.Text = DateTime.Now.ToString("dd/MMM/yyyy");

            #region "Pagination"

            // A missing session value converts to 0. Paging stays off either way, because Save and Add
            // read every item row from the grid.
            int rowctCount = Convert.ToInt32(Session["RowCount"]);
            if (rowctCount > 0)
            {
                gvDetail.AllowPaging = false;
                gvDetail.PageSize = rowctCount;
            }
            else
            {
                gvDetail.AllowPaging = false;
            }
            #endregion
        }
    }

    protected override void OnInit(EventArgs e)
    {
        // Attaches the click and Load handlers before base.OnInit, so Page_Load and both buttons
        // run through these delegates.
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
        this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }

    private void btnSave_Click(object sender, System.EventArgs e)
    {
        string ORDERID = Request.QueryString["ORDERID"];
        string DISTILLERYID = Request.QueryString["DISTILLERYID"];
        string DISTRIBUTORID = Request.QueryString["DISTRIBUTORID"];
        string DATE = txtDate.Text;
        string REMARK = txtRemark.Text;
        string ID = order.SaveDispatchMaster(ORDERID, DISTILLERYID, DISTRIBUTORID, DATE, REMARK);
        // An empty ID means the master was not saved, so no detail rows are written.
        if (ID == "")
        {
            lblMessage.Text = "Record not saved";
            return;
        }
        foreach (GridViewRow row in gvDetail.Rows)
        {
            TextBox txtDispatchCase = (TextBox)row.FindControl("txtPlacedCase");
            // Rows whose box is blank are skipped, so only items with a typed count get a detail
            // record.
            if (txtDispatchCase != null && txtDispatchCase.Text.Trim() != "")
            {
                // Cell 3 holds ItemId; gvDetail_RowDataBound hides that cell from the page.
                string ITEMID = row.Cells[3].Text;
                string CASES = txtDispatchCase.Text;
                order.SaveDispatchDetails(ID, ITEMID, CASES);
            }
        }
        lblMessage.Text = "Saved Successfully";
        gvDetail.Visible = false;
        txtRemark.Text = "";
        txtCases.Text = "";

        // Clicks the opener's btnClose so the parent page can react; this depends on the page
        // having been opened by another window.
        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnClose').click(); }</script>");
        
    }

    /// <summary>
    /// Copies each row's ItemId, name, outstanding cases and typed value into a DataTable, then
    /// appends the ddlItem choice with 0 outstanding and txtCases as its typed value. It rebinds
    /// the grid and refills the text boxes, because binding recreates the row controls.
    /// </summary>
    private void btnAdd_Click(object sender, System.EventArgs e)
    {
         DataTable table = new DataTable();
         table.Columns.Add("ItemId");
         table.Columns.Add("ItemName");
         table.Columns.Add("Cases");
         table.Columns.Add("Placed");
        foreach (GridViewRow row in gvDetail.Rows)
        {
            TextBox txtPlacedCase = (TextBox)row.FindControl("txtPlacedCase");
            if (txtPlacedCase != null)
            {
                DataRow dr = table.NewRow();
                string itemId = row.Cells[3].Text;
                string itemName = row.Cells[0].Text;
                string cases = row.Cells[1].Text;
                string placed = txtPlacedCase.Text;

                dr[0] = itemId;
                dr[1] = itemName;
                dr[2] = cases;
                dr[3] = placed;
                table.Rows.Add(dr);
            }
        }
        DataRow dr1 = table.NewRow();
        dr1["ItemId"] = ddlItem.SelectedValue;
        dr1["ItemName"] = ddlItem.SelectedItem.Text;
        dr1["Cases"] = "0";
        dr1["Placed"] = txtCases.Text;
        table.Rows.Add(dr1);
        gvDetail.AllowPaging = false;
        gvDetail.DataSource = table;
        gvDetail.DataBind();
        foreach (GridViewRow row1 in gvDetail.Rows)
        {
            TextBox txtPlacedCase = (TextBox)row1.FindControl("txtPlacedCase");
            if (txtPlacedCase != null)
            {
                // Paging is off, so RowIndex lines up with the table row order, e.g. grid row 2
                // takes its value from table row 2's Placed column.
                txtPlacedCase.Text = table.Rows[row1.RowIndex].ItemArray[3].ToString();
            }
        }
    }
    protected void gvDetail_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        // Only rows with exactly four cells lose the fourth one, which hides ItemId while keeping
        // it in the row for the button handlers.
        if (e.Row.Cells.Count == 4)
        {
            e.Row.Cells[3].Visible = false;
        }
    }
}
