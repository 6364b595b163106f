/*
 * Records a dispatch of cases against an order whose ids come from the query string. The first
 * load fills the item list and a grid of the order's items that still have undispatched cases.
 * btnAdd_Click adds the chosen item to the grid and keeps the typed values. btnSave_Click saves
 * one dispatch master, then one detail row per filled textbox, then clicks the opener window's
 * btnClose.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;

public partial class NewDispatchDetail : System.Web.UI.Page
{
    /// <summary>
    /// Every query and save on this page goes through this Order instance.
    /// </summary>
    Order order = new Order();
    private void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            // Each list entry shows the item name and size joined by a dash, and posts the item id
            // as its value.
            ddlItem.DataSource = order.FillDropDown("select itemid,item +'-' + ITEMSIZE as name from  PItem ORDER BY NAME");
            ddlItem.DataTextField = "name";
            ddlItem.DataValueField = "itemid";
            ddlItem.DataBind();
            // Without an ORDERID the grid stays empty until items are added.
            if (Request.QueryString["ORDERID"] != null && Request.QueryString["ORDERID"] != "")
            {
                // Cases is what remains per item: placed minus all dispatched so far. Placed 10
                // with dispatches 4 and 6 leaves 0, so HAVING drops that item.
                string qrySelectItem = "select itemname,placed-SUM(dispatched) as cases,itemid  from orderdispatch where pid='" + Request.QueryString["ORDERID"].Replace("'", "''") + "' GROUP BY PID,ITEMNAME,ITEMID,PLACED HAVING placed-SUM(dispatched)>0";
                gvDetail.DataSource = order.FillDropDown(qrySelectItem);
                gvDetail.DataBind();
            }
            // The date box defaults to today in a format such as 05/Mar/2024.
            txtDate.Text = DateTime.Now.ToString("dd/MMM/yyyy");
            int rowCnt = Convert.ToInt32(Session["RowCount"]);
            if (rowCnt > 0)
            {
                gvDetail.AllowPaging = true;
                gvDetail.PageSize = rowCnt;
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
        this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
        this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion

    private void btnSave_Click(object sender, System.EventArgs e)
    {
        string strOrderID = Request.QueryString["ORDERID"];
        string strDistillery = Request.QueryString["DISTILLERYID"];
        string strDistributor = Request.QueryString["DISTRIBUTORID"];
        string strDate = txtDate.Text;
        string strRemark = txtRemark.Text;
        // The id returned for the master row ties each detail row below to this dispatch.
        string strDID = order.SaveDispatchMaster(strOrderID, strDistillery, strDistributor, strDate, strRemark);
        foreach (GridViewRow gvrow in gvDetail.Rows)
        {
            TextBox tboxplaced = (TextBox)gvrow.FindControl("txtPlacedCase");
            // Rows whose textbox is blank are skipped, so only items with an entered amount are
            // saved.
            if (tboxplaced != null && tboxplaced.Text.Trim() != "")
            {
                // The item id is read from the fourth cell, the one gvDetail_RowDataBound hides.
                string strItemId = gvrow.Cells[3].Text;
                string strCases = tboxplaced.Text;
                order.SaveDispatchDetails(strDID, strItemId, strCases);
            }
        }
        lblMessage.Text = "Saved Successfully";
        gvDetail.Visible = false;
        txtRemark.Text = "";
        txtCases.Text = "";
        // Clicks the element with id btnClose in the opener window, so the opener has to contain
        // one.
        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnClose').click(); }</script>");
    }

    /// <summary>
    /// Rebuilds the grid from its own rows plus the selected item, because a rebind would otherwise
    /// lose the amounts already typed.
    /// </summary>
    private void btnAdd_Click(object sender, System.EventArgs e)
    {
        DataTable dt = new DataTable();
        dt.Columns.Add("ItemId");
        dt.Columns.Add("ItemName");
        dt.Columns.Add("Cases");
        dt.Columns.Add("Placed");
        DataRow dr;
        foreach (GridViewRow gvrow in gvDetail.Rows)
        {
            TextBox tboxplaced = (TextBox)gvrow.FindControl("txtPlacedCase");
            if (tboxplaced != null)
            {
                dr = dt.NewRow();
                string strItemId = gvrow.Cells[3].Text;
                string strItemName = gvrow.Cells[0].Text;
                string strCases = gvrow.Cells[1].Text;
                string strPlaced = tboxplaced.Text;
                dr[0] = strItemId;
                dr[1] = strItemName;
                dr[2] = strCases;
                dr[3] = strPlaced;
                dt.Rows.Add(dr);
            }
        }
        // The new item starts with 0 remaining cases, and txtCases is its placed amount.
        dr = dt.NewRow();
        dr["ItemId"] = ddlItem.SelectedValue;
        dr["ItemName"] = ddlItem.SelectedItem.Text;
        dr["Cases"] = "0";
        dr["Placed"] = txtCases.Text;
        dt.Rows.Add(dr);
        // Paging is turned off so that grid row i is table row i when the textboxes are refilled
        // below.
        gvDetail.AllowPaging = false;
        gvDetail.DataSource = dt;
        gvDetail.DataBind();
        foreach (GridViewRow gvrow in gvDetail.Rows)
        {
            TextBox tbox = (TextBox)gvrow.FindControl("txtPlacedCase");
            if (tbox != null)
            {
                // Puts back each row's Placed value, column index 3, into its textbox after
                // binding.
                tbox.Text = dt.Rows[gvrow.RowIndex].ItemArray[3].ToString();
            }
        }

    }
    /// <summary>
    /// Hides the fourth cell, the item id, in every row with exactly four cells, header included.
    /// </summary>
    protected void gvDetail_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.Cells.Count == 4)
        {
            e.Row.Cells[3].Visible = false;
        }
    }
}
