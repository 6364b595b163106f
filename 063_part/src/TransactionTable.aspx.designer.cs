public partial class TransactionTable
{
    protected System.Web.UI.WebControls.TextBox txtDealerName;
    protected System.Web.UI.WebControls.HiddenField hdfDistributorid;
    protected System.Web.UI.WebControls.TextBox txtFromDate;
    protected System.Web.UI.WebControls.TextBox txtToDate;
    protected System.Web.UI.WebControls.TextBox txtInvoice;
    protected System.Web.UI.WebControls.TextBox txtItemCode;
    protected System.Web.UI.WebControls.TextBox txtCustCode;
    protected System.Web.UI.WebControls.Button btnSearch;
    protected System.Web.UI.WebControls.Button btnReset;
    protected System.Web.UI.WebControls.Label lblErrormsg;
    protected Smile.net.DataGridNavigator dgLeftNav;
    protected Smile.net.DataGridNavigator dgCenterNav;
    protected Smile.net.DataGridNavigator dgRightNav;
    protected System.Web.UI.WebControls.DataGrid dgInvoiceDetails;
}
