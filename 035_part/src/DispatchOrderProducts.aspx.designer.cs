public partial class DispatchOrderProducts
{
    protected System.Web.UI.WebControls.Label lblOrderNo;
    protected System.Web.UI.WebControls.Label lblOrderDate;
    protected System.Web.UI.WebControls.Label lblSubDelearName;
    protected System.Web.UI.WebControls.TextBox txtInvoiceNo;
    protected System.Web.UI.WebControls.TextBox txtInvoiceDate;
    protected System.Web.UI.WebControls.GridView gvProductDetails;
    protected System.Web.UI.WebControls.Button btnSave;
    protected System.Web.UI.WebControls.Button btnCancel;
}
