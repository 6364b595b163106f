/*
 * Records a dispatch against an order. The grid lists each order item with cases still
 * outstanding, computed as placed minus the sum already dispatched, and the user types the cases
 * to dispatch now or adds more items from the item list. btnAdd_Click copies the grid into a
 * DataTable kept in ViewState under DetailRows, so rows on other grid pages survive postbacks.
 * btnSave_Click saves a dispatch master from the query-string ids, date and remark, then one
 * detail row per item with a non-empty count. It takes the visible page from its text boxes and
 * the other pages from the ViewState copy, then asks the opener window to click its btnClose
 * button.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class NewDispatchDetail : System.Web.UI.Page
{
    Order order = new Order();
    private void Page_Load(object sender, System.EventArgs e)
    {
        if (!IsPostBack)
        {
            // Each item is listed as item name and size joined by a hyphen, with itemid as the
            // value that btnAdd_Click puts into new rows.
            ddlItem.DataSource = order.FillDropDown("select itemid,item +'-' + ITEMSIZE as name from  PItem ORDER BY NAME");
            ddlItem.DataTextField = "name";
            ddlItem.DataValueField = "itemid";
            ddlItem.DataBind();
            string strAddressSQL;
            if (Request.QueryString["ORDERID"] != null && Request.QueryString["ORDERID"] != "")
            {
                // HAVING keeps only items with cases left to dispatch. Example: 10 placed with
                // dispatches of 4 and 6 gives 0, so the item is dropped; 10 placed with 4
                // dispatched shows 6.
                strAddressSQL = "select itemname,placed-SUM(dispatched) as cases,itemid  from orderdispatch where pid='" + Request.QueryString["ORDERID"].Replace("'", "''") + "' GROUP BY PID,ITEMNAME,ITEMID,PLACED HAVING placed-SUM(dispatched)>0";
                gvDetail.DataSource = order.FillDropDown(strAddressSQL);
                gvDetail.DataBind();
            }
            // The default date uses the dd/MMM/yyyy pattern, and btnSave_Click passes this text on
            // as entered.
            txtDate.Text = DateTime.Now.ToString("dd/MMM/yyyy");                
            //added for cr-4394
            int intPageSize = Convert.ToInt32(Session["RowCount"]);
            // A missing Session["RowCount"] converts to 0, which turns paging off and shows every
            // row.
            if (intPageSize > 0)
            {
                gvDetail.AllowPaging = true;
                gvDetail.PageSize = intPageSize;
            }
            else
            {
                gvDetail.AllowPaging = false;
            }
            //end           
        }
    }
    #region Web Form Designer generated code
    override protected void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        // InitializeComponent runs before base.OnInit so the handlers, including Page_Load, are
        // attached before the Load event is raised.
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
        string strOrderId = Request.QueryString["ORDERID"];
        string strDistilleryId = Request.QueryString["DISTILLERYID"];
        string strDistributorId = Request.QueryString["DISTRIBUTORID"];
        string strDate = txtDate.Text;
        string strRemark = txtRemark.Text;
        // The master row is saved first because each detail row needs the dispatch id it returns.
        string strDispatchId = order.SaveDispatchMaster(strOrderId, strDistilleryId, strDistributorId, strDate, strRemark);

        TextBox txtDispatch;
        string strItemId, strPlaced;
        foreach (GridViewRow gr in gvDetail.Rows)
        {
            txtDispatch = (TextBox)gr.FindControl("txtPlacedCase");
            if (txtDispatch != null && txtDispatch.Text.Trim() != "")
            {
                // Cells[3] carries the item id, the column that gvDetail_RowDataBound hides when a
                // row has four cells.
                strItemId = gr.Cells[3].Text;
                strPlaced = txtDispatch.Text;
                order.SaveDispatchDetails(strDispatchId, strItemId, strPlaced);
            }

        }
        DataTable dtRows = ViewState["DetailRows"] as DataTable;
        // The offset is the position in DetailRows of the first row on the current page. Example:
        // PageSize 10 and PageIndex 2 give 20, and 0 when paging is off.
        int intOffset = gvDetail.AllowPaging ? gvDetail.PageIndex * gvDetail.PageSize : 0;
        if (dtRows != null)
        {
            for (int i = 0; i < dtRows.Rows.Count; i++)
            {
                // Rows shown on the current page were already saved from their text boxes above,
                // so only rows outside that range are taken from the stored copy. Example: offset
                // 20 with 10 visible rows saves stored rows 0–19 and 30 onwards.
                if ((i < intOffset || i >= intOffset + gvDetail.Rows.Count) && dtRows.Rows[i][3].ToString().Trim() != "")
                {
                    order.SaveDispatchDetails(strDispatchId, dtRows.Rows[i][0].ToString(), dtRows.Rows[i][3].ToString());
                }
            }
        }
        lblMessage.Text = "Saved Successfully";
        gvDetail.Visible = false;
        txtRemark.Text = "";
        txtCases.Text = "";
        // The script reaches the opener page and clicks its btnClose element, so this handler
        // expects the page to have been opened by another window.
        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnClose').click(); }</script>");

    }
    private void btnAdd_Click(object sender, System.EventArgs e)
    {
        DataTable dt = new DataTable();
        dt.Columns.Add("ItemId");
        dt.Columns.Add("ItemName");
        dt.Columns.Add("Cases");
        dt.Columns.Add("Placed");

        DataRow dr;
        TextBox txtPlaced;
        string strItemId, strItemName, strCases, strPlaced;
        // The previous snapshot supplies rows on pages other than the one shown now; it is null on
        // the first add, when the grid holds the rows from the order query.
        DataTable dtPrev = ViewState["DetailRows"] as DataTable;
        int intOffset = gvDetail.AllowPaging ? gvDetail.PageIndex * gvDetail.PageSize : 0;
        foreach (GridViewRow gr in gvDetail.Rows)
        {
            txtPlaced = (TextBox)gr.FindControl("txtPlacedCase");
            if (txtPlaced != null)
            {
                dr = dt.NewRow();
                strItemId = gr.Cells[3].Text;
                strItemName = gr.Cells[0].Text;
                strCases = gr.Cells[1].Text;
                strPlaced = txtPlaced.Text;
                dr[0] = strItemId;
                dr[1] = strItemName;
                dr[2] = strCases;
                dr[3] = strPlaced;
                dt.Rows.Add(dr);
            }
        }
        if (dtPrev != null)
        {
            int intCount = dt.Rows.Count;
            for (int i = 0; i < dtPrev.Rows.Count; i++)
            {
                // Rows before the current page are inserted at their own index and later rows are
                // appended. Example: 25 stored rows, offset 10 and 10 visible rows give rows 0–9
                // in front, the edited page rows at 10–19, and stored rows 20–24 after them.
                if (i < intOffset || i >= intOffset + intCount)
                {
                    DataRow drPrev = dt.NewRow();
                    drPrev.ItemArray = dtPrev.Rows[i].ItemArray;
                    dt.Rows.InsertAt(drPrev, i < intOffset ? i : dt.Rows.Count);
                }
            }
        }
        dr = dt.NewRow();
        dr["ItemId"] = ddlItem.SelectedValue;
        dr["ItemName"] = ddlItem.SelectedItem.Text;
        // Items added by hand have no outstanding placed count, so Cases is "0" and the typed
        // quantity goes into Placed.
        dr["Cases"] = "0";
        dr["Placed"] = txtCases.Text;
        dt.Rows.Add(dr);
        gvDetail.DataSource = dt;
        gvDetail.DataBind();
        // The full table, not just the visible page, is kept so that later adds and the save can
        // reach every page.
        ViewState["DetailRows"] = dt;

        TextBox txtPlaced1;
        foreach (GridViewRow gr in gvDetail.Rows)
        {
            txtPlaced1 = (TextBox)gr.FindControl("txtPlacedCase");
            if (txtPlaced1 != null)
            {
                // DataItemIndex is the row's position in the whole data source, so with paging it
                // still picks the matching DataTable row to fill the text box.
                txtPlaced1.Text = dt.Rows[gr.DataItemIndex].ItemArray[3].ToString();
            }
        }

    }
    protected void gvDetail_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        // Only rows with exactly four cells are changed, and the fourth cell is the item id that
        // the save and add handlers read.
        if (e.Row.Cells.Count == 4)
            e.Row.Cells[3].Visible = false;
    }
}
