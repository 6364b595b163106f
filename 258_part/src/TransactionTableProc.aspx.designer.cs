public partial class TransactionTableProc
{
    protected global::System.Web.UI.WebControls.TextBox txtDealerName;
    protected global::System.Web.UI.WebControls.HiddenField hdfDistributorid;
    protected global::System.Web.UI.WebControls.DropDownList ddlFranchise;
    protected global::System.Web.UI.WebControls.TextBox txtFromDate;
    protected global::System.Web.UI.WebControls.TextBox txtToDate;
    protected global::System.Web.UI.WebControls.TextBox txtInvoice;
    protected global::System.Web.UI.WebControls.TextBox txtItemCode;
    protected global::System.Web.UI.WebControls.TextBox txtCustCode;
    protected global::System.Web.UI.WebControls.Label lblCustERPCode;
    protected global::System.Web.UI.WebControls.TextBox txtCustERPCode;
    protected global::System.Web.UI.WebControls.Button btnSearch;
    protected global::System.Web.UI.WebControls.Button btnReset;
    protected global::System.Web.UI.WebControls.Button btnExportToExcel;
    protected global::System.Web.UI.WebControls.Label lblErrormsg;
    protected global::System.Web.UI.WebControls.DataGrid dgInvoiceDetails;
}
