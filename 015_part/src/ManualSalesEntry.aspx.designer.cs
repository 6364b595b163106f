public partial class ManualSalesEntry
{
    protected System.Web.UI.WebControls.Label lblMode;
    protected System.Web.UI.WebControls.Label lblMessage;
    protected System.Web.UI.WebControls.DropDownList ddlDistributor;
    protected System.Web.UI.WebControls.Button btnAddDistributor;
    protected System.Web.UI.WebControls.TextBox txtVoucherNo;
    protected System.Web.UI.WebControls.TextBox txtVoucherDate;
    protected System.Web.UI.WebControls.DropDownList ddlCustomer;
    protected System.Web.UI.WebControls.Button btnAddCustomer;
    protected System.Web.UI.WebControls.TextBox txtCustomer;
    protected System.Web.UI.WebControls.DropDownList ddlItem;
    protected System.Web.UI.WebControls.Button btnAddItem;
    protected System.Web.UI.WebControls.TextBox txtItemCode;
    protected System.Web.UI.WebControls.TextBox txtSaleQty;
    protected System.Web.UI.WebControls.TextBox txtFreeQty;
    protected System.Web.UI.WebControls.TextBox txtChalanNo;
    protected System.Web.UI.WebControls.TextBox txtChalanDate;
    protected System.Web.UI.WebControls.TextBox txtPrToStock;
    protected System.Web.UI.WebControls.TextBox txtExpiryDate;
    protected System.Web.UI.WebControls.Button btnUpdate;
    protected System.Web.UI.WebControls.Button btnDelete;
    protected System.Web.UI.WebControls.Button btnCancel;
}
