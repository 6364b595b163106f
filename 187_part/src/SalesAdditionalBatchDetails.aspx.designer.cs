public partial class SalesAdditionalBatchDetails
{
    protected global::System.Web.UI.WebControls.Label lblVoucherName;
    protected global::System.Web.UI.WebControls.Label lblDistributorName;
    protected global::System.Web.UI.WebControls.Label errLabel;
    protected global::System.Web.UI.WebControls.GridView gdv;
}
