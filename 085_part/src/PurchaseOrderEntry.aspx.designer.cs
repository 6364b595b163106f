public partial class PurchaseOrderEntry
{
    protected global::System.Web.UI.WebControls.DropDownList ddlDistributor;
    protected global::System.Web.UI.WebControls.DropDownList ddlShippingTo;
    protected global::System.Web.UI.WebControls.Label lblDistributorValue;
    protected global::System.Web.UI.WebControls.Label lblBillingTo;
    protected global::System.Web.UI.WebControls.Label lblOrderDate;
    protected global::System.Web.UI.WebControls.Label OrderNo;
    protected global::System.Web.UI.WebControls.Label lblOrderNo;
    protected global::System.Web.UI.WebControls.Label EditedDate;
    protected global::System.Web.UI.WebControls.Label lblEditDate;
    protected global::System.Web.UI.WebControls.Label ApprovedDate;
    protected global::System.Web.UI.WebControls.Label lblApprovedDate;
    protected global::System.Web.UI.WebControls.Label ApprovedBy;
    protected global::System.Web.UI.WebControls.Label lblApprovedBy;
    protected global::System.Web.UI.WebControls.Label lblRemark;
    protected global::System.Web.UI.WebControls.TextBox txtRemark;
    protected global::System.Web.UI.WebControls.GridView grdLeft;
    protected global::System.Web.UI.WebControls.GridView grdRight;
    protected global::System.Web.UI.WebControls.Label lblOrderValue;
    protected global::System.Web.UI.WebControls.Label lblSchemeName;
    protected global::System.Web.UI.WebControls.Label lblFromDate;
    protected global::System.Web.UI.WebControls.Label lblToDate;
    protected global::System.Web.UI.WebControls.Label lblMessage;
    protected global::System.Web.UI.WebControls.Button BtnSubmitOrder;
    protected global::System.Web.UI.WebControls.Button btnReset;
}
