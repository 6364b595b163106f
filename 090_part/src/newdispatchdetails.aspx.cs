/*
 * Records a dispatch against an order. On first load it fills the item list and, when ORDERID is
 * given, a grid of each item's cases still undispatched. The add button rebuilds the grid from its
 * current rows plus one new item row. The save button writes one dispatch master, then one detail
 * row for each grid row with a quantity entered, and finally clicks btnClose on the opener window.
 */
using Smile;
using System;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public partial class NewDispatchDetail : System.Web.UI.Page
{
    Order order = new Order();

    private void Page_Load(object sender, EventArgs e)
    {
        if (!this.IsPostBack)
        {
            ddlItem.DataSource = order.FillDropDown("select itemid,item +'-' + ITEMSIZE as name from  PItem ORDER BY NAME");
            ddlItem.DataTextField = "name";
            ddlItem.DataValueField = "itemid";
            ddlItem.DataBind();
            if (Request.QueryString["ORDERID"] != null && Request.QueryString["ORDERID"] != "")
            {
                // Shows placed minus total dispatched for each item and keeps only positive
                // balances. For example, 10 placed with 4 and 3 dispatched shows 3, and an item
                // with 10 placed and 10 dispatched is dropped.
                string strandqry = "select itemname,placed-SUM(dispatched) as cases,itemid  from orderdispatch where pid='" + Request.QueryString["ORDERID"].Replace("'", "''") + "' GROUP BY PID,ITEMNAME,ITEMID,PLACED HAVING placed-SUM(dispatched)>0";
                gvDetail.DataSource = order.FillDropDown(strandqry);
                gvDetail.DataBind();
            }
            // Defaults the dispatch date to today in dd/MMM/yyyy form.
            txtDate.Text = DateTime.Now.ToString("dd/MMM/yyyy");
            int RowCount = Convert.ToInt32(Session["RowCount"]);
            if (RowCount > 0)
            {
                gvDetail.AllowPaging = true;
                gvDetail.PageSize = RowCount;
            }
            else
            {
                gvDetail.AllowPaging = false;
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
        btnSave.Click += new System.EventHandler(btnSave_Click);
        btnAdd.Click += new System.EventHandler(btnAdd_Click);
        this.Load += new System.EventHandler(Page_Load);
    }
    #endregion

    private void btnSave_Click(object sender, System.EventArgs e)
    {
        string orderId = Request.QueryString["ORDERID"];
        string distilleryId = Request.QueryString["DISTILLERYID"];
        string distributorId = Request.QueryString["DISTRIBUTORID"];
        string dispatchDate = txtDate.Text;
        string remarks = txtRemark.Text;
        // The id returned for the master row links every detail row saved below.
        string masterId = order.SaveDispatchMaster(orderId, distilleryId, distributorId, dispatchDate, remarks);
        foreach (GridViewRow r in gvDetail.Rows)
        {
            TextBox txt = ((TextBox)(r.FindControl("txtPlacedCase")));
            if (txt != null)
            {
                // Rows whose quantity box is blank are skipped, so only entered quantities are
                // saved.
                if (txt.Text.Trim()!="")
                {
                    // The item id is read from the fourth cell, which gvDetail_RowDataBound hides.
                    string itemId = r.Cells[3].Text;//there is an hidden field
                    string cases = txt.Text;
                    order.SaveDispatchDetails(masterId, itemId, cases);
                }
            }
        }
        lblMessage.Text = "Saved Successfully";
        gvDetail.Visible = false;
        txtRemark.Text = "";
        txtCases.Text = "";
        // Clicks the btnClose element on the window that opened this page, so this page expects to
        // be opened as a pop-up.
        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnClose').click(); }</script>");

    }
    /// <summary>
    /// The grid keeps no data source across postbacks, so its rows are copied back into a table,
    /// typed quantities included, before the new item is appended. Adding an item twice gives two
    /// rows.
    /// </summary>
    private void btnAdd_Click(object sender, System.EventArgs e)
    {
        DataTable dt = new DataTable();
        dt.Columns.Add("ItemId");
        dt.Columns.Add("ItemName");
        dt.Columns.Add("Cases");
        dt.Columns.Add("Placed");
        DataRow dr ;
        foreach (GridViewRow r in gvDetail.Rows)
        {
            TextBox txtPlaced = ((TextBox)(r.FindControl("txtPlacedCase")));
            if (txtPlaced != null)
            {
                dr = dt.NewRow();
                string itemId = r.Cells[3].Text;
                string itemName = r.Cells[0].Text;
                string cases = r.Cells[1].Text;
                string placed = txtPlaced.Text;
                dr[0] = itemId;
                dr[1] = itemName;
                dr[2] = cases;
                dr[3] = placed;
                dt.Rows.Add(dr);
            }
        }
        dr = dt.NewRow();
        dr["ItemId"] = ddlItem.SelectedValue;
        dr["ItemName"] = ddlItem.SelectedItem.Text;
        // A manually added item has no undispatched balance, so its cases column starts at "0".
        dr["Cases"] = "0";
        dr["Placed"] = txtCases.Text;
        dt.Rows.Add(dr);
        // Paging is turned off so every row is bound on one page, letting each RowIndex below
        // match its row in dt.
        gvDetail.AllowPaging = false;
        gvDetail.DataSource = dt;
        gvDetail.DataBind();
        foreach (GridViewRow r in gvDetail.Rows)
        {
            TextBox txtPlaced = ((TextBox)(r.FindControl("txtPlacedCase")));
            if (txtPlaced != null)
            {
                // Binding does not fill the template text boxes, so each quantity is copied back
                // from column 3 of its table row.
                txtPlaced.Text = dt.Rows[r.RowIndex].ItemArray[3].ToString();
            }
        }
    }
    protected void gvDetail_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        // Only rows with exactly four cells have their fourth cell hidden.
        if (e.Row.Cells.Count == 4)
        {
            e.Row.Cells[3].Visible = false;
        }
    }
}
