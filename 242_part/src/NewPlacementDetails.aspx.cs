/*
 * Lets a user place cases of a received order with a distillery. On first load the page fills the
 * distillery and item lists and, when an ORDERID query value is present, fills the grid with each
 * item still left to place. btnAdd_Click rebuilds the grid from its current rows plus one new item
 * row. btnSave_Click writes one master record, then one detail record for each grid row with a
 * typed quantity, and finally clicks buttons on the opener window through script.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;


public partial class NewPlacementDetails : System.Web.UI.Page
{
    /// <summary>
    /// A new Order is created with each page instance, so it serves one request; all list and grid
    /// data comes from its FillDropDown.
    /// </summary>
    Order order = new Order();
    private void Page_Load(object sender, EventArgs e)
    {
                
        if (!IsPostBack)
        {
                        ddlDistillery.DataSource = order.FillDropDown("select distillerymaster.id,usermaster.name from distillerymaster,usermaster  where distillerymaster.userid=usermaster.id");
            ddlDistillery.DataTextField = "name";
            ddlDistillery.DataValueField = "id";
            ddlDistillery.DataBind();

            // The placeholder at index 0 is what btnSave_Click tests to reject a save with no
            // distillery chosen.
            ddlDistillery.Items.Insert(0, "--Select--");

            ddlItem.DataSource = order.FillDropDown("select itemid,item +'-' + ITEMSIZE as name from  PItem ORDER BY NAME");
            ddlItem.DataTextField = "name";
            ddlItem.DataValueField = "itemid";
            ddlItem.DataBind();

            if (Request.QueryString["ORDERID"] != null && Request.QueryString["ORDERID"] != "")
            {
                // For each item this gives the received count minus the sum placed so far, and
                // keeps only items with some left: recv 10 with placements of 3 and 4 gives 3
                // cases. Single quotes in ORDERID are doubled before being joined into the text.
                string strQuery = "select itemname,recv-sum(placed) as cases,itemid from orderplacement where rid='" + Request.QueryString["ORDERID"].Replace("'", "''") + "' group by rid,itemname,itemid,recv  having recv-sum(placed)>0";
                gvDetail.DataSource = order.FillDropDown(strQuery);
                gvDetail.DataBind();
            }
            txtDate.Text = DateTime.Now.ToString("dd/MMM/yyyy");

            // Paging stays off here so that every item is shown and saved.
            gvDetail.AllowPaging = false;
        }
        // Both labels are cleared on every request, so a message lasts only for the response that
        // set it.
        lblErrorMsg.Text = "";
        lblMessage.Text = "";
    }

    protected override void OnInit(EventArgs e)
    {
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        btnSave.Click += new System.EventHandler(btnSave_Click);
        btnAdd.Click += new System.EventHandler(btnAdd_Click);
        this.Load += new System.EventHandler(this.Page_Load);

    }

    /// <summary>
    /// The grid's rows are read back into a table and then bound again, because a new row can only
    /// be added through a fresh data source.
    /// </summary>
    private void btnAdd_Click(object sender, EventArgs e)
    {
        DataTable dtOrder = new DataTable();

        dtOrder.Columns.Add("ItemId");
        dtOrder.Columns.Add("ItemName");
        dtOrder.Columns.Add("Cases");
        dtOrder.Columns.Add("Placed");


        foreach (GridViewRow gvRow in gvDetail.Rows)
        {
            TextBox txtPlacedCase = (TextBox)gvRow.FindControl("txtPlacedCase");
            if (txtPlacedCase != null)
            {
                DataRow rwOrder = dtOrder.NewRow();
                string strItemId, strItemName, strCases, strPlaced;
                // Cells are read by position: 0 is the item name, 1 the remaining cases, and 3 the
                // item id hidden by gvDetail_RowDataBound.
                strItemId = gvRow.Cells[3].Text;
                strItemName = gvRow.Cells[0].Text;
                strCases = gvRow.Cells[1].Text;
                strPlaced = txtPlacedCase.Text;
                rwOrder[0] = strItemId;
                rwOrder[1] = strItemName;
                rwOrder[2] = strCases;
                rwOrder[3] = strPlaced;
                dtOrder.Rows.Add(rwOrder);
            }
        }

        DataRow rwNew = dtOrder.NewRow();
        rwNew["ItemId"] = ddlItem.SelectedValue;
        rwNew["ItemName"] = ddlItem.SelectedItem.Text;
        // An item added by hand has no remaining count from the order, so Cases starts at "0" and
        // the typed amount goes into Placed.
        rwNew["Cases"] = "0";
        rwNew["Placed"] = txtCases.Text;
        dtOrder.Rows.Add(rwNew);
        gvDetail.DataSource = dtOrder;
        gvDetail.DataBind();

        foreach (GridViewRow gvRow in gvDetail.Rows)
        {
            TextBox txtPlacedCase = (TextBox)gvRow.FindControl("txtPlacedCase");
            if (txtPlacedCase != null)
            {
                // DataBind does not fill the typed quantities back into the text boxes, so they
                // are copied from the Placed column. gvRow.RowIndex matches the table row only
                // because paging is off.
                txtPlacedCase.Text = dtOrder.Rows[gvRow.RowIndex].ItemArray[3].ToString();
            }
        }

    }
    protected void btnSave_Click(object sender, EventArgs e)
    {
        // Index 0 is the "--Select--" placeholder.
        if (ddlDistillery.SelectedIndex != 0)
        {
            string strOrderPlacementMaster = Request.QueryString["ORDERID"];
            if (strOrderPlacementMaster != null && strOrderPlacementMaster != "")
            {
                string strDistilleryId = ddlDistillery.SelectedValue;
                string strPlacedDate = txtDate.Text;
                string strRemark = txtRemark.Text;

                string strPlacementMasterId = order.SavePlacementMaster(strOrderPlacementMaster, strDistilleryId, strPlacedDate, strRemark);
                // An empty id from SavePlacementMaster means the master row was not written;
                // returning here writes no detail rows.
                if (strPlacementMasterId == "")
                {
                    lblErrorMsg.Text = "Record not saved";
                    return;
                }

                DataTable dtGridValues = (DataTable)gvDetail.DataSource;

                foreach (GridViewRow grdRow in gvDetail.Rows)
                {
                    TextBox txtPlacedCase = (TextBox)grdRow.FindControl("txtPlacedCase");
                    // Rows whose quantity box is blank after trimming are skipped, so only items
                    // given a quantity get a detail record.
                    if (txtPlacedCase != null && txtPlacedCase.Text.Trim() != "")
                    {
                        string strItemId, strPlacedQty;
                        strItemId = grdRow.Cells[3].Text;
                        strPlacedQty = txtPlacedCase.Text;
                        order.SavePlacementDetails(strPlacementMasterId, strItemId, strPlacedQty);
                    }
                }
                lblErrorMsg.Text = "";
                lblMessage.Text = "Saved Successfully";
                gvDetail.Visible = false;                
                txtRemark.Text = "";
                txtCases.Text = "";

                // After a successful save, script clicks btnClose on the window that opened this
                // page.
                Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnClose').click(); }</script>");


            }
            else
            {
                lblErrorMsg.Text = "Record not saved";
            }
        }
        else
        {
            lblErrorMsg.Text = "Select Distillery";
        }
        // This runs whatever the outcome, so the opener's search button is clicked after every
        // save attempt.
        Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('ctl00_ContentPlaceHolder1_btnSearch').click(); }</script>");
    
    }
    protected void gvDetail_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        // Only rows with exactly four cells have their fourth cell, the item id, hidden from view.
        if (e.Row.Cells.Count == 4)
        {
            e.Row.Cells[3].Visible = false;
        }
    }
}
