public partial class SalesAdditionalDetailsPopup
{
    protected global::System.Web.UI.WebControls.Label lblVoucherName;
    protected global::System.Web.UI.WebControls.Label lblCustomerCode;
    protected global::System.Web.UI.WebControls.Label lblCustomerName;
    protected global::System.Web.UI.WebControls.TextBox txtCustomerCode;
    protected global::System.Web.UI.WebControls.HiddenField hdfCustomerid;
    protected global::System.Web.UI.WebControls.HiddenField hdfSurgeonId;
    protected global::System.Web.UI.WebControls.DropDownList ddlSalesRepName;
    protected global::System.Web.UI.WebControls.TextBox txtRemark;
    protected global::System.Web.UI.WebControls.Label errLabel;
    protected global::System.Web.UI.WebControls.Button btnUpdate;
    protected global::System.Web.UI.WebControls.Button btnCancel;
    protected global::System.Web.UI.WebControls.GridView gvItemDetails;
}
