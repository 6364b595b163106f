public partial class ManualPurchaseEntry
{
    protected System.Web.UI.WebControls.Label lblErrorMsg;
    protected System.Web.UI.WebControls.DropDownList ddlDistributor;
    protected System.Web.UI.WebControls.DropDownList ddlSupplier;
    protected System.Web.UI.WebControls.DropDownList ddlItem;
    protected System.Web.UI.WebControls.Button btnAddDistributor;
    protected System.Web.UI.WebControls.Button btnAddItem;
    protected System.Web.UI.WebControls.Button btnAddSupplier;
    protected System.Web.UI.WebControls.TextBox txtVoucherNo;
    protected System.Web.UI.WebControls.TextBox txtVoucherDate;
    protected System.Web.UI.WebControls.TextBox txtBillNo;
    protected System.Web.UI.WebControls.TextBox txtBillDate;
    protected System.Web.UI.WebControls.TextBox txtPurchaseQty;
    protected System.Web.UI.WebControls.TextBox txtFreeQty;
    protected System.Web.UI.WebControls.TextBox txtPrToStock;
    protected System.Web.UI.WebControls.TextBox txtSupplier;
    protected System.Web.UI.WebControls.TextBox txtItemCode;
    protected System.Web.UI.WebControls.TextBox txtExpiryDate;
    protected System.Web.UI.WebControls.Button btnUpdate;
    protected System.Web.UI.WebControls.Button btnDelete;
    protected System.Web.UI.WebControls.Button btnCancel;
}
