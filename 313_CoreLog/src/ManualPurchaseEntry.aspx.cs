/*
 * Adds, edits or deletes one MANUALPURCHASEENTRY record from a popup window. Page_Load fills the
 * distributor, item and supplier lists and, when an id is in the query string, loads that record
 * into the text boxes and dropdowns. btnUpdate_Click checks that the voucher date is in range and
 * that free quantity does not exceed purchase quantity, then passes every field to
 * ManualPurchaseClass.Update. The save and delete handlers both finish by clicking
 * btnSelectedRecord in the opener window and closing the popup.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;

public partial class ManualPurchaseEntry : System.Web.UI.Page
{
    ManualPurchaseClass manualPurchase = new ManualPurchaseClass();
    GenClass cmGen = new GenClass();
    /// <summary>
    /// Session copies of the allowed voucher date range, used by the edit branch of
    /// btnUpdate_Click. The new-record branch reads its range from the query string instead.
    /// </summary>
    private String fromDate, toDate;

    private void Page_Load(object sender, System.EventArgs e)
    {
        // Reads the lower-case connectionstring key, while the rest of the page reads
        // ConnectionString. AppSettings lookups ignore case, so both name the same entry.
        string connectionstring = ConfigurationSettings.AppSettings["connectionstring"];
        fromDate = ((string)Session["FromDate"]);
        toDate = ((string)Session["ToDate"]);
        if (!Page.IsPostBack)
        {

            fillCombo();
            // Each button opens its add form in a new window, passing Form=ManualPurchaseEntry and
            // an empty ID. The onclick attribute is set once on first load and kept in view state.
            string strUrl = "DistributorDetails.aspx?Form=ManualPurchaseEntry&ID=";
            btnAddDistributor.Attributes.Add("onclick", "window.open(\"" + strUrl + "\",\"_blank\",\"status=no,scrollbars=1,width=600,height=300,left=250,top=125\")");

            strUrl = "AddNewItemClass.aspx?Form=ManualPurchaseEntry&ID=";
            btnAddItem.Attributes.Add("onclick", "window.open(\"" + strUrl + "\",\"_blank\",\"status=no,scrollbars=1,width=400,height=300,left=250,top=125\")");

            strUrl = "AddNewUser.aspx?Form=ManualPurchaseEntry&ID=";
            btnAddSupplier.Attributes.Add("onclick", "window.open(\"" + strUrl + "\",\"_blank\",\"status=no,scrollbars=1,width=600,height=300,left=250,top=125\")");

            // A missing id key reads as null, which is not equal to the empty string, so this edit
            // path also runs when the parameter is absent. Only an explicit empty id skips it.
            if (Request.QueryString["id"] != "")
            {
                OdbcConnection objConn = new OdbcConnection(connectionstring);
                objConn.Open();
                OdbcCommand cmd = new OdbcCommand();
                cmd.Connection = objConn;
                cmd.CommandText = "SELECT * FROM MANUALPURCHASEENTRY Where Id = ?";
                // The ?? turns a missing id into an empty string before binding, and ODBC fills
                // the ? by position.
                cmd.Parameters.AddWithValue("@Id", Request.QueryString["id"] ?? "");

                OdbcDataReader drow = cmd.ExecuteReader();
                if (drow.Read())
                {
                    // A column is copied only when it is not DBNull, so an empty column leaves its
                    // text box as it was.
                    if (drow["VoucherNumber"] != System.DBNull.Value)
                    {
                        this.txtVoucherNo.Text = drow["VoucherNumber"].ToString();
                    }
                    if (drow["VoucherDate"] != System.DBNull.Value)
                    {
                        this.txtVoucherDate.Text = drow["VoucherDate"].ToString();
                    }
                    if (drow["BillNumber"] != System.DBNull.Value)
                    {
                        this.txtBillNo.Text = drow["BillNumber"].ToString();
                    }
                    if (drow["BillDate"] != System.DBNull.Value)
                    {
                        this.txtBillDate.Text = drow["BillDate"].ToString();

                    }
                    if (drow["PurchaseQuantity"] != System.DBNull.Value)
                    {
                        this.txtPurchaseQty.Text = drow["PurchaseQuantity"].ToString();
                    }
                    if (drow["PriceToStockiest"] != System.DBNull.Value)
                    {
                        this.txtPrToStock.Text = drow["PriceToStockiest"].ToString();
                    }
                    if (drow["SupplierCode"] != System.DBNull.Value)
                    {
                        this.txtSupplier.Text = drow["SupplierCode"].ToString();
                    }
                    if (drow["ItemCode"] != System.DBNull.Value)
                    {
                        this.txtItemCode.Text = drow["ItemCode"].ToString();
                    }
                    if (drow["FreeQuantity"] != System.DBNull.Value)
                    {
                        this.txtFreeQty.Text = drow["FreeQuantity"].ToString();
                    }
                    if (drow["Expirydate"] != System.DBNull.Value)
                    {

                        this.txtExpiryDate.Text = drow["Expirydate"].ToString();
                    }
                }
                drow.Close();
                objConn.Close();

                // These three lookups build SQL by concatenation, so single quotes are doubled to
                // keep the id inside its quoted literal. Each returned id is assigned as
                // SelectedValue and must match an item that fillCombo has already bound, which is
                // why fillCombo runs first.
                string safeId = (Request.QueryString["id"] ?? "").Replace("'", "''");
                ddlDistributor.SelectedValue = manualPurchase.AssignToDropDown(connectionstring, "select DistributorId from MANUALPURCHASEENTRY where Id='" + safeId + "'");
                ddlSupplier.SelectedValue = manualPurchase.AssignToDropDown(connectionstring, "select SupplierId from MANUALPURCHASEENTRY where Id='" + safeId + "'");
                ddlItem.SelectedValue = manualPurchase.AssignToDropDown(connectionstring, "select ItemId from MANUALPURCHASEENTRY where Id='" + safeId + "'");
            }
        }

    }
    /// <summary>
    /// Binds each dropdown with Name as text and id as value, then inserts a prompt at index 0. The
    /// prompt's text and value are the same string, so an untouched list posts that string as its
    /// SelectedValue.
    /// </summary>
    private void fillCombo()
    {
        ddlDistributor.DataSource = cmGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "UserMaster where Type='3' ORDER BY Name");
        ddlDistributor.DataTextField = "Name";
        ddlDistributor.DataValueField = "id";
        ddlDistributor.DataBind();
        ddlDistributor.Items.Insert(0, "Select Distributor");

        ddlItem.DataSource = cmGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "ItemMaster");
        ddlItem.DataTextField = "Name";
        ddlItem.DataValueField = "id";
        ddlItem.DataBind();
        ddlItem.Items.Insert(0, "Select Item");

        ddlSupplier.DataSource = cmGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "SupplierMaster,UserMaster where userid = usermaster.id");
        ddlSupplier.DataTextField = "Name";
        ddlSupplier.DataValueField = "id";
        ddlSupplier.DataBind();
        ddlSupplier.Items.Insert(0, "Select Supplier");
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
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.txtBillDate.TextChanged += new System.EventHandler(this.txtBillDate_TextChanged);
        this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion

    /// <summary>
    /// Two independent ifs split new from edit. An id of exactly empty text takes the first block,
    /// which uses the FromDate and ToDate query parameters as the range. Any other value, a missing
    /// id included, takes the second block, which uses the session range. Both pass the same fields
    /// to Update: the new path sends upclick 0 and wild '0', the edit path sends the id and wild
    /// '1'.
    /// </summary>
    private void btnUpdate_Click(object sender, System.EventArgs e)
    {
        // Today's date at midnight, formatted by the server culture, is sent as the last text
        // argument.
        String forDate = DateTime.Today.ToString();
        String upclick = "0";

        char wild = '0';
        if (Request.QueryString["id"] == "")
        {
            DateTime checkfrom = Convert.ToDateTime(Request.QueryString["FromDate"]);
            DateTime checkto = Convert.ToDateTime(Request.QueryString["ToDate"]);
            DateTime checkvdate = Convert.ToDateTime(txtVoucherDate.Text.Trim());
            // Blank free quantity and price become 0 before conversion. Purchase quantity has no
            // default, so Convert.ToInt32 throws when it is blank.
            if (txtFreeQty.Text == "")
            {
                txtFreeQty.Text = "0";
            }
            if (txtPrToStock.Text == "")
            {
                txtPrToStock.Text = "0";
            }
            int Fqty = Convert.ToInt32(txtFreeQty.Text.Trim());
            int Pqty = Convert.ToInt32(txtPurchaseQty.Text.Trim());
            // Here an out-of-range date only sets the message and, unlike the edit branch, does
            // not return. The method still ends, because the second block's condition is false for
            // an empty id.
            if (checkvdate < checkfrom || checkvdate > checkto)
            {
                lblErrorMsg.Text = "Enter Date between " + checkfrom.ToShortDateString() + " And " + checkto.ToShortDateString();
            }
            else
            {
                // Free 5 against purchase 3 is refused; equal quantities pass.
                if (Fqty > Pqty)
                {
                    lblErrorMsg.Text = "Free Quantity cannot be greater than Purchase Quantity";
                    return;

                }
                else
                {
                    manualPurchase.Update(ConfigurationSettings.AppSettings["ConnectionString"], upclick, ddlDistributor.SelectedValue.ToString(), txtVoucherNo.Text.Trim(), txtVoucherDate.Text.Trim(), ddlSupplier.SelectedValue.ToString(), ddlItem.SelectedValue.ToString(), txtPurchaseQty.Text.Trim(), txtFreeQty.Text.Trim(), txtBillNo.Text.Trim(), txtBillDate.Text.Trim(), txtSupplier.Text.Trim(), txtItemCode.Text.Trim(), txtPrToStock.Text.Trim(), txtExpiryDate.Text.Trim(), forDate.Trim(), wild);
                    // Clicking the opener's btnSelectedRecord refreshes the calling page before
                    // this popup closes itself.
                    Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                    Response.Write("<script language='javascript'> {self.window.close();} </script>");
                }
            }
        }

        if (Request.QueryString["id"] != "")
        {
            wild = '1';
            // QueryString lookups ignore case, so Id here reads the same key as id above.
            upclick = Request.QueryString["Id"];
            DateTime checkfrom1 = Convert.ToDateTime(fromDate);
            DateTime checkto1 = Convert.ToDateTime(toDate);
            DateTime checkvdate = Convert.ToDateTime(txtVoucherDate.Text.Trim());
            if (txtFreeQty.Text == "")
            {
                txtFreeQty.Text = "0";
            }
            if (txtPrToStock.Text == "")
            {
                txtPrToStock.Text = "0";
            }
            int Fqty = Convert.ToInt32(txtFreeQty.Text.Trim());
            int Pqty = Convert.ToInt32(txtPurchaseQty.Text.Trim());
            if (checkvdate < checkfrom1 || checkvdate > checkto1)
            {
                lblErrorMsg.Text = "Enter Date between" + checkfrom1.ToShortDateString() + " And " + checkto1.ToShortDateString();
                return;
            }
            else
            {
                if (Fqty > Pqty)
                {
                    lblErrorMsg.Text = "Free Quantity cannot be greater than Purchase Quantity";
                    return;

                }
                else
                {
                    manualPurchase.Update(ConfigurationSettings.AppSettings["ConnectionString"], upclick, ddlDistributor.SelectedValue.ToString(), txtVoucherNo.Text.Trim(), txtVoucherDate.Text.Trim(), ddlSupplier.SelectedValue.ToString(), ddlItem.SelectedValue.ToString(), txtPurchaseQty.Text.Trim(), txtFreeQty.Text.Trim(), txtBillNo.Text.Trim(), txtBillDate.Text.Trim(), txtSupplier.Text.Trim(), txtItemCode.Text.Trim(), txtPrToStock.Text.Trim(), txtExpiryDate.Text.Trim(), forDate.Trim(), wild);
                    Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                    Response.Write("<script language='javascript'> {self.window.close();} </script>");
                }
            }
        }
    }

    private void txtBillDate_TextChanged(object sender, System.EventArgs e)
    {

    }

    /// <summary>
    /// Deletes the record named by the Id query parameter inside a transaction. An OdbcException
    /// rolls the transaction back and writes its message. The refresh-and-close scripts after the
    /// finally block run after a success and after an ODBC failure alike.
    /// </summary>
    protected void btnDelete_Click(object sender, EventArgs e)
    {
        OdbcConnection con = new OdbcConnection();
        OdbcCommand cmd = new OdbcCommand();
        OdbcTransaction Trans = null;
        try
        {
            con.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            con.Open();
            Trans = con.BeginTransaction();
            cmd.Connection = con;
            cmd.Transaction = Trans;
            string strDelete = "DELETE FROM MANUALPURCHASEENTRY WHERE Id=?";
            cmd.CommandText = strDelete;
            cmd.Parameters.AddWithValue("@Id", Request.QueryString["Id"] ?? "");
            cmd.ExecuteNonQuery();
            Trans.Commit();
            Response.Write("One Record Deleted !");
        }
        catch (OdbcException ex)
        {
            if (Trans != null)
            {
                Trans.Rollback();
            }
            Response.Write("Can't Delete Record !" + ex.Message.ToString());
        }
        finally
        {
            con.Close();
        }
        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }

    /// <summary>
    /// Closes the popup without saving or refreshing the opener.
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }
}
