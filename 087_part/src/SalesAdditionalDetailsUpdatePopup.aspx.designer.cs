public partial class SalesAdditionalDetailsUpdatePopup
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.Label lblVoucherName;
    protected global::System.Web.UI.WebControls.TextBox txtCustomerCode;
    protected global::System.Web.UI.WebControls.HiddenField hdfCustomerid;
    protected global::System.Web.UI.WebControls.TextBox txtSurgeoun;
    protected global::System.Web.UI.WebControls.HiddenField hdfSurgeonId;
    protected global::System.Web.UI.WebControls.DropDownList ddlSalesRepName;
    protected global::System.Web.UI.WebControls.TextBox txtRemark;
    protected global::System.Web.UI.WebControls.Label errLabel;
    protected global::System.Web.UI.WebControls.Button btnUpdate;
    protected global::System.Web.UI.WebControls.Button btnCancel;
    protected global::System.Web.UI.WebControls.GridView gvItemDetails;
}
