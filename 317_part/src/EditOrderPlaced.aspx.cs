/*
 * Edits a placed order identified by the ORDERID query-string value. The first load fills the
 * distillery and item lists, loads the order's lines into dgDetail and copies the placed quantity
 * into each row's txtPlacedCase box. It also prefills distillery, date and remarks from the query
 * string. Add rebuilds the grid from its current rows plus one new item. Save updates the order
 * master, deletes all detail rows, then re-inserts one detail per grid row with a quantity, and
 * closes the window. Session ErrorLocation and ErrorPosition are updated as each step completes.
 */
using System;
using System.Data;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public class EditOrderPlaced : System.Web.UI.Page {
    protected Label lblDistillery;
    protected DropDownList ddlDistillery;
    protected Label lblDate;
    protected TextBox txtDate;
    protected Label lblRemark;
    protected TextBox txtRemark;
    protected Button btnSave;
    protected Label lblItem;
    protected DropDownList ddlItem;
    protected Label lblCases;
    protected TextBox txtCases;
    protected Button btnAdd;
    protected GridView dgDetail;
    protected HtmlForm Form1;

    private void Page_Load(object sender, EventArgs e) {
        // ErrorLocation and ErrorPosition record how far the method got. They are overwritten at
        // each step.
        Session["ErrorLocation"] = "Error in EditOrderPlaced.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before binding of the dropdownlists";
        try {
            if (!IsPostBack) {
                string grpQuery = "select distillerymaster.id,usermaster.name from distillerymaster,usermaster where distillerymaster.userid=usermaster.id";
                ddlDistillery.DataSource = order.FillDropDown(grpQuery);
                ddlDistillery.DataTextField = "name";
                ddlDistillery.DataValueField = "id";
                ddlDistillery.DataBind();
                Session["ErrorPosition"] = "After binding of the ddlDistillery dropdownlist";
                // The placeholder is inserted after DataBind, so it stays first even though
                // binding replaces the item list.
                ddlDistillery.Items.Insert(0,"--Select--");
                string strQuery = "select i.id,i.name +'-' + d.name as name from  itemmaster i,itemdetails,subgroupmaster d where i.id=itemdetails.itemid and itemdetails.groupid='ITEMSIZE' and itemdetails.subgroupid=d.id";
                ddlItem.DataSource = order.FillDropDown(strQuery);
                ddlItem.DataTextField = "name";
                ddlItem.DataValueField = "id";
                ddlItem.DataBind();
                Session["ErrorPosition"] = "After binding of the ddlItem dropdownlist";
                // Loads the lines placed under this order, together with the lines of the linked
                // received order that have no pid yet. UNION removes duplicate rows. The fourth
                // column, placed, is what fills the textboxes.
                string selectQuery = "select p.itemid,p.itemname,p.recv as cases,p.placed from orderplacement p where p.pid='"+SqlText(Request.QueryString["ORDERID"])+"' union "+
                            "select p.itemid,p.itemname,p.recv as cases,p.placed from orderplacement p where p.rid= (select orderreceivedid from orderplacedmaster where id='"+SqlText(Request.QueryString["ORDERID"])+"')  and p.pid=''";
                DataTable dt = order.FillDropDown(selectQuery);
                dgDetail.DataSource = dt;
                dgDetail.DataBind();
                Session["ErrorPosition"] = "After binding of the dgDetail datagrid";
                foreach (GridViewRow dr in dgDetail.Rows) {
                    TextBox tb = (TextBox)dr.FindControl("txtPlacedCase");
                    if(tb!=null){
                        // Row indexes match dt because the grid is bound directly to dt and paging
                        // is off.
                        tb.Text=dt.Rows[dr.RowIndex].ItemArray[3].ToString();
                    }
                }
                // An empty DISTILLERY value leaves the "--Select--" entry selected.
                if (Request.QueryString["DISTILLERY"] != null && Request.QueryString["DISTILLERY"] != "") {
                    ddlDistillery.SelectedValue = Request.QueryString["DISTILLERY"];
                }
                if (Request.QueryString["DATE"] != null) {
                    txtDate.Text = Request.QueryString["DATE"];
                }
                if (Request.QueryString["REMARKS"] != null) {
                    txtRemark.Text = Request.QueryString["REMARKS"];
                }
                // Paging stays off whatever the RowCount: save and add rebuild the order from the
                // grid's rows, so every line of the order must be a row of the grid.
                dgDetail.AllowPaging = false;
            }
        }
        catch (System.Data.Odbc.OdbcException err) {
            // Only ODBC errors are caught here. Any other exception propagates.
            exp.WriteToLog("EditOrderPlaced.aspx.cs:In Page_Load Function", err.ToString());
        }
    }

    #region Web Form Designer generated code

    override protected void OnInit(EventArgs e) {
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
    private void InitializeComponent() {
        this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
        this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion


    /// <summary>
    /// The three steps run as separate statements. If one of them throws, earlier steps stay
    /// applied, the error is logged, and the window-close script is still written.
    /// </summary>
    private void btnSave_Click(object sender, System.EventArgs e) {
        Session["ErrorLocation"] = "Error in EditOrderPlaced.aspx.cs:In btnSave_Click()";
        Session["ErrorPosition"] = "Before updating and deleting tables";
        try {
            // Each database step is logged to the audit trail both before and after it runs.
            auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"],Session.SessionID ,(string) Session["UserId"],"Before Updating OrderPlacedMaster",DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                
            string strOrderMaster = "update orderplacedmaster set date='" + SqlText(txtDate.Text) + "',remarks='" + SqlText(txtRemark.Text) + "' where id='" + SqlText(Request.QueryString["ORDERID"]) + "'";
            order.ExecuteNonQuery(strOrderMaster);

            auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"],Session.SessionID ,(string) Session["UserId"],"Updated OrderPlacedMaster",DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

            Session["ErrorPosition"] = "After update orderplacedmaster query";
            auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"],Session.SessionID ,(string) Session["UserId"],"Before Deleting OrderPlacedDetails",DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

            // All detail rows are removed, then rebuilt from the grid, so the grid must hold every
            // line of the order.
            strOrderMaster = "delete orderplaceddetails where orderid='" + SqlText(Request.QueryString["ORDERID"]) + "'";
            order.ExecuteNonQuery(strOrderMaster);
            
            auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"],Session.SessionID ,(string) Session["UserId"],"Deleted OrderPlacedDetails",DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                
            Session["ErrorPosition"] = "After delete orderplaceddetails query";
            string orderId=Request.QueryString["ORDERID"];
            // Rows whose quantity box is blank after trimming are not saved. The untrimmed text is
            // the value that gets saved.
            foreach (GridViewRow dr in dgDetail.Rows) {
                TextBox casesTextbox = (TextBox)dr.FindControl("txtPlacedCase");
                if(casesTextbox!=null && casesTextbox.Text.Trim() !="") {
                    // The item id comes from the fourth cell, which dgDetail_RowDataBound hides.
                    string itemId=dr.Cells[3].Text;
                    string cases=casesTextbox.Text;
                    order.SavePlacementDetails(orderId,itemId,cases);
                }
            }
        }
        catch (System.Data.Odbc.OdbcException err) {
            exp.WriteToLog("EditOrderPlaced.aspx.cs:In btnSave_Click Function", err.ToString());
        }
        // Runs after both success and a logged ODBC error.
        Response.Write("<script language='javascript' type='text/javascript'> {window.close(); }</script>");
    }

    /// <summary>
    /// Rebuilds the grid's data from what is on screen, keeping quantities the user has typed. It
    /// then appends the selected item and rebinds. An item that is already listed is added as a
    /// second row.
    /// </summary>
    private void btnAdd_Click(object sender, System.EventArgs e) {
        DataTable dtMyGridView = new DataTable();
        dtMyGridView.Columns.Add("ItemId");
        dtMyGridView.Columns.Add("ItemName");
        dtMyGridView.Columns.Add("Cases");
        dtMyGridView.Columns.Add("Placed");

        // Cell 0 holds the item name, cell 1 the cases, cell 3 the item id, and the textbox the
        // placed quantity. The new row uses the same column order as the query in Page_Load.
        foreach (GridViewRow dr in dgDetail.Rows) {
            TextBox casesTextbox = (TextBox)dr.FindControl("txtPlacedCase");
            if(casesTextbox!=null) {
                DataRow dR = dtMyGridView.NewRow();
                string itemId=dr.Cells[3].Text;
                string itemName=dr.Cells[0].Text;
                string cases=dr.Cells[1].Text;
                string placed=casesTextbox.Text;
                dR[0]=itemId;
                dR[1]=itemName;
                dR[2]=cases;
                dR[3]=placed;
                dtMyGridView.Rows.Add(dR);
            }
        }

        DataRow dataRow = dtMyGridView.NewRow();
        dataRow["ItemId"] = ddlItem.SelectedValue;
        dataRow["ItemName"] = ddlItem.SelectedItem.Text;
        // A newly added item has no received cases, so Cases is 0 and only Placed comes from
        // txtCases.
        dataRow["Cases"] = "0";
        dataRow["Placed"] = txtCases.Text;
        dtMyGridView.Rows.Add(dataRow);
        dgDetail.DataSource = dtMyGridView;
        dgDetail.DataBind();
        // After rebinding, the textboxes are filled again from the Placed column, the same way
        // Page_Load fills them.
        foreach (GridViewRow dr in dgDetail.Rows) {
            TextBox casesTextbox = (TextBox)dr.FindControl("txtPlacedCase");
            if(casesTextbox!=null) {
                casesTextbox.Text=dtMyGridView.Rows[dr.RowIndex].ItemArray[3].ToString();
            }
        }
    }

    /// <summary>
    /// Hides the fourth cell in any row with exactly four cells, which hides the item-id column.
    /// Save and Add still read it from Cells[3].
    /// </summary>
    protected void dgDetail_RowDataBound(object sender, GridViewRowEventArgs e) {
        if(e.Row.Cells.Count==4) {
            e.Row.Cells[3].Visible=false;
        }
    }

    /// <summary>
    /// Doubles single quotes for use inside quoted SQL literals. A null stays null, and
    /// concatenating it into a query gives an empty string.
    /// </summary>
    private static string SqlText(string value) {
        return value == null ? null : value.Replace("'", "''");
    }
    
    /// <summary>
    /// Data access used for the dropdown and grid queries, for the update and delete, and for
    /// saving each detail line.
    /// </summary>
    private Order order=new Order();
    Export exp=new Export();
    AreaTree auditTrail=new AreaTree();
}
